/*
 * Shows a modal notice or yes/cancel question chosen by a string key. A constructor stores the key
 * and optional detail text, and the Load handler turns the key into a heading, picture, body font,
 * body text and Cancel visibility. The fields must be set before the form loads, because only Load
 * reads them. OK closes with DialogResult.Yes and Cancel with DialogResult.Cancel, so a caller
 * that shows the form as a dialog can branch on the result. Detail text appears in the small label
 * and turns on a button that copies the whole message to the clipboard.
 */
namespace Obderen
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Obderen.Business;

    public partial class SystemMsgBox : Form
    {
        /// <summary>
        /// Key matched by the switch in SystemMsgBox_Load; an empty, null or unknown key falls
        /// through to the default placeholder display.
        /// </summary>
        string systemInput = "";
        /// <summary>
        /// Extra text for the small label. It stays empty with the one-argument constructor, which
        /// leaves the copy button hidden.
        /// </summary>
        string detailMsg = "";
        #region subformMotionOverrides
        /// <summary>
        /// Body fonts for the cases: this one is 10 pt and the next is 9 pt. Each form instance
        /// creates its own pair. A case that sets neither keeps the 12 pt designer font.
        /// </summary>
        Font label2F = new Font("Microsoft Sans Serif", 10); 
        Font label1F = new Font("Microsoft Sans Serif", 9); 
        #endregion
        #region subformInit
        /// <summary>
        /// Use for a plain notice with no detail text; detailMsg and additionalData keep their
        /// empty defaults.
        /// </summary>
        public SystemMsgBox(string systemInput)
        {
            InitializeComponent();

            this.systemInput = systemInput;
        }

        /// <summary>
        /// Set only by the three-argument constructor. It defaults to an empty string so that it is
        /// never null.
        /// </summary>
        string additionalData = "";

        /// <summary>
        /// detailMsg usually carries technical text such as an exception message. Anything other
        /// than an empty string makes the copy button visible when the form loads.
        /// </summary>
        public SystemMsgBox(string systemInput, string detailMsg, string additionalData = "")
        {
            InitializeComponent();

            this.systemInput = systemInput;
            this.detailMsg = detailMsg;
            this.additionalData = additionalData;
        }

        /// <summary>
        /// The designer also gives this button DialogResult.Cancel, so setting it here gives the
        /// same result; Close then ends the dialog.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Copies heading, body and detail text as three lines. For example, "NAPAKA", then the
        /// body sentence, then the detail message, each separated by Environment.NewLine.
        /// </summary>
        private void BtnCopySystemInfo_Click(object sender, EventArgs e)
        {
            // Any exception from the clipboard call, for example when another process holds the
            // clipboard, is caught and ignored, so the dialog stays open and nothing is copied.
            try
            {
                if (lSystemInfo.Text != null)
                {
                    // label1 and label2 are read at click time, so the copy holds the texts that
                    // Load already set for the current key.
                    Clipboard.SetDataObject(label1.Text + Environment.NewLine + label2.Text + Environment.NewLine + lSystemInfo.Text);
                }
            }
            catch { }
        }

        /// <summary>
        /// The designer gives the OK button no DialogResult, so this assignment is the only thing
        /// that makes OK return Yes instead of the default.
        /// </summary>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Yes;
            this.Close();
        }

        /// <summary>
        /// Runs once before the form is first shown. It fills every label from the stored fields,
        /// so later changes to those fields have no effect on a form that is already displayed.
        /// </summary>
        private void SystemMsgBox_Load(object sender, EventArgs e)
        {
            // The detail text is set before the switch. Only lSystemInfo and the copy button
            // depend on it, and no case overwrites either.
            lSystemInfo.Text = detailMsg;

            // The copy button starts hidden in the designer and is shown only when there is detail
            // text. The label itself reads as not visible here, as Load runs before the form shows.
            if (lSystemInfo.Text != "") btnCopySystemInfo.Visible = true;

            // The match is exact and case-sensitive. Every branch sets btnCancel.Visible
            // explicitly, because the designer leaves Cancel visible and a branch that skipped the
            // assignment would show it. Label Tag values mostly repeat the body Text.
            switch (systemInput)
            {
                // The next several keys all use the 10 pt font, hide Cancel and differ only in
                // heading, picture and body sentence.
                case "NAPAKAPRISHRANJEVANJU":
                    label1.Text = "OPOZORILO";
                    pictureBox1.Image = Obderen.Properties.Resources.info_128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = "Napaka pri shranjevanju.\n\nPreverite vpisane podatke.";
                    label2.Tag = "Napaka pri shranjevanju.\n\nPreverite vpisane podatke.";
                    break;

                case "ERRORSENDINGMAIL":
                    label1.Text = "NAPAKA";
                    pictureBox1.Image = Obderen.Properties.Resources.mailer128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = "Težava z kreiranjem e-pošte.";
                    label2.Tag = "Težava z kreiranjem e-pošte.";
                    break;

                case "ERROROPENWEBBROWSERCORE":
                    label1.Text = "NAPAKA";
                    pictureBox1.Image = Obderen.Properties.Resources.linked_128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = "Težava z odpiranjem spletne strani.";
                    label2.Tag = "Težava z odpiranjem spletne strani.";
                    break;

                // This key and the previous one give the same display, so callers may pass either.
                case "ERROROPENWEBBROWSER":
                    label1.Text = "NAPAKA";
                    pictureBox1.Image = Obderen.Properties.Resources.linked_128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = "Težava z odpiranjem spletne strani.";
                    label2.Tag = "Težava z odpiranjem spletne strani.";
                    break;

                case "ERRORNODATAROWSELECTED":
                    label1.Text = "OPOZORILO";
                    pictureBox1.Image = Obderen.Properties.Resources.info_128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = "Za izvedbo funkcije izberite celotno vrstico.";
                    label2.Tag = "Za izvedbo funkcije izberite celotno vrstico.";
                    break;

                // Two stacked labels share one body: both database-access keys show the same
                // database picture and sentence.
                case "ERRORACCESSINGDATABASE":
                case "ERRORSAVEDATABASE":
                    label1.Text = "NAPAKA";
                    pictureBox1.Image = Obderen.Properties.Resources.ErrorAccessingDatabase_128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = "Napaka pri dostopu do podatkovne baze.";
                    label2.Tag = "Napaka pri dostopu do podatkovne baze.";
                    break;

                case "YOURCHANGESARENOTSAVEDCUSTOMERWASCHANGEDINTHEMEANTIME":
                    label1.Text = "NAPAKA";
                    pictureBox1.Image = Obderen.Properties.Resources.error_sign_128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = "Vaše spremembe niso shranjene.\nMedtem je bila stranka spremenjena.";
                    label2.Tag = "Vaše spremembe niso shranjene.\nMedtem je bila stranka spremenjena.";
                    break;

                // The two duplicate-supplier keys and DBUPDATE2 show Cancel, so only they let the
                // caller choose between Yes and Cancel. All other keys offer OK only.
                case "CUSTOMERWITHTHISVASNUMBERALREADYEXISTSUPDATEIT":
                    label1.Text = "OPOZORILO";
                    pictureBox1.Image = Obderen.Properties.Resources.delivery128;
                    label2.Font = label2F;
                    btnCancel.Visible = true;
                    label2.Text = "Dobavitelj s to davčno številko že obstaja.\nAli želite posodobiti obstoječe podatke?";
                    label2.Tag = "Dobavitelj s to davčno številko že obstaja.\nAli želite posodobiti obstoječe podatke?";
                    break;

                // The body text differs from the update case only in its question, so the caller
                // decides from the key what a Yes answer means.
                case "CUSTOMERWITHTHISVASNUMBERALREADYEXISTSDUPLICATEIT":
                    label1.Text = "OPOZORILO";
                    pictureBox1.Image = Obderen.Properties.Resources.delivery128;
                    label2.Font = label2F;
                    btnCancel.Visible = true;
                    label2.Text = "Dobavitelj s to davčno številko že obstaja.\nAli želite vpisati podvojen zapis?";
                    label2.Tag = "Dobavitelj s to davčno številko že obstaja.\nAli želite vpisati podvojen zapis?";
                    break;

                // This and the following keys until the workstation case switch to the 9 pt font,
                // which fits their three- and four-line bodies into the fixed 494×194 client area.
                case "PDFNIPODPRT":
                    label1.Text = "INFORMACIJA";
                    pictureBox1.Image = Obderen.Properties.Resources.pdf_128;
                    label2.Font = label1F;
                    btnCancel.Visible = false;
                    label2.Text = "Datotečna pripona ni podprta v trenutnem\noperacijskem sistemu.\nPreverite če imate naložen ustrezen .PDF bralnik.";
                    label2.Tag = "Datotečna pripona ni podprta v trenutnem\noperacijskem sistemu.\nPreverite če imate naložen ustrezen .PDF bralnik.";
                    break;


                // Heading, picture and a multi-line body with contact lines; Cancel is hidden, so
                // the user can only acknowledge.
                case "NOVARAZLICICA":
                    label1.Text = "ZAHTEVANA NADGRADNJA";
                    pictureBox1.Image = Obderen.Properties.Resources.posodobitev_128;
                    label2.Font = label1F;
                    btnCancel.Visible = false;
                    label2.Text = "Potrebujete novo različico aplikacije.\nKontaktirajte podjetje Vzorec d.o.o.\nTelefon: 000 000 000\nE-pošta: info@podjetje.example";
                    label2.Tag = "Potrebujete novo različico aplikacije.\nKontaktirajte podjetje Vzorec d.o.o.\nTelefon: 000 000 000\nE-pošta: info@podjetje.example";
                    break;

                case "NEPRAVILENFORMATDATOTEKE":
                    label1.Text = "OPOZORILO";
                    pictureBox1.Image = Obderen.Properties.Resources.error_sign_128;
                    label2.Font = label1F;
                    btnCancel.Visible = false;
                    label2.Text = "Nepravilni format datoteke!\n\nPreverite strukturo uvozne datoteke.";
                    label2.Tag = "Nepravilni format datoteke!\n\nPreverite strukturo uvozne datoteke.";
                    break;

                case "INSUFFICIENTDATAFULFILLED":
                    label1.Text = "OPOZORILO";
                    pictureBox1.Image = Obderen.Properties.Resources.info_128;
                    label2.Font = label1F;
                    btnCancel.Visible = false;
                    label2.Text = "Vpisali ste neobstoječe aktivacijsko geslo.\n\nPreverite vpisane podatke in ponovite postopek.";
                    label2.Tag = "Vpisali ste neobstoječe aktivacijsko geslo.\n\nPreverite vpisane podatke in ponovite postopek.";
                    break;

                // Same contact-style body as the upgrade case but with the larger 10 pt font and
                // the generic info picture.
                case "WORKSTATIONCHANGERECOGNIZEDINVOICINGISDISABLED":
                    label1.Text = "OPOZORILO";
                    pictureBox1.Image = Obderen.Properties.Resources.info_128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = "Zaznana je bila sprememba delovne postaje.\nKontaktirajte podjetje Vzorec d.o.o.\nTelefon: 000 000 000\nE-pošta: info@podjetje.example";
                    label2.Tag = "Zaznana je bila sprememba delovne postaje.\nKontaktirajte podjetje Vzorec d.o.o.\nTelefon: 000 000 000\nE-pošta: info@podjetje.example";
                    break;


                case "REQUESTSUBMITTEDSUCCESSFULLY":
                    label1.Text = "INFORMACIJA";
                    pictureBox1.Image = Obderen.Properties.Resources.info_128;
                    label2.Font = label1F;
                    btnCancel.Visible = false;
                    label2.Text = "Zahteva uspešno posredovana.\n\nNa vaš e-poštni naslov boste prejeli ponudbo.";
                    label2.Tag = "Zahteva uspešno posredovana.\n\nNa vaš e-poštni naslov boste prejeli ponudbo.";
                    break;

                // From here several cases pass the sentence through Util.BreakText with no width
                // argument, and they store that processed result in both Text and Tag.
                case "ATLEASTONEADMINISTRATORMUSTBEMARKEDASANACTIVEPERSON":
                    label1.Text = "INFORMACIJA";
                    pictureBox1.Image = Obderen.Properties.Resources.info_128;
                    label2.Font = label1F;
                    btnCancel.Visible = false;
                    label2.Text = Util.BreakText("Vsaj en skrbnik mora biti označen kot aktivna oseba.");
                    label2.Tag = Util.BreakText("Vsaj en skrbnik mora biti označen kot aktivna oseba.");
                    break;

                case "ATLEASTONEACTIVEUSERMUSTBEMARKEDASVISIBLEPERSON":
                    label1.Text = "INFORMACIJA";
                    pictureBox1.Image = Obderen.Properties.Resources.info_128;
                    label2.Font = label1F;
                    btnCancel.Visible = false;
                    label2.Text = Util.BreakText("Vsaj en aktiven uporabnik mora biti označen kot vidna oseba.");
                    label2.Tag = Util.BreakText("Vsaj en aktiven uporabnik mora biti označen kot vidna oseba.");
                    break;

                case "LASTNAMEISREQUIREDINFORMATION":
                    label1.Text = "INFORMACIJA";
                    pictureBox1.Image = Obderen.Properties.Resources.info_128;
                    label2.Font = label1F;
                    btnCancel.Visible = false;
                    label2.Text = Util.BreakText("Priimek je obvezen podatek.");
                    label2.Tag = Util.BreakText("Priimek je obvezen podatek.");
                    break;

                case "FIRSTNAMEISREQUIREDINFORMATION":
                    label1.Text = "INFORMACIJA";
                    pictureBox1.Image = Obderen.Properties.Resources.info_128;
                    label2.Font = label1F;
                    btnCancel.Visible = false;
                    label2.Text = Util.BreakText("Ime je obvezen podatek.");
                    label2.Tag = Util.BreakText("Ime je obvezen podatek.");
                    break;

                // The only case that builds the body in a local variable before assigning it.
                case "ERRORFIXANDPROCEED":
                    // Calls the overload that takes an explicit 48 as its second argument, unlike
                    // the other BreakText calls in this switch.
                    string message = Util.BreakText("Napaka pri zadnjem vnosu. Popravite ali izbrišite vnos in nadaljujte.", 48);

                    label1.Text = "OPOZORILO";
                    pictureBox1.Image = Obderen.Properties.Resources.error_sign_128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = message;
                    // Unlike the other BreakText cases, Tag keeps the sentence as written while
                    // Text shows the processed version, so anything reading Tag gets the
                    // unprocessed text.
                    label2.Tag = "Napaka pri zadnjem vnosu. Popravite ali izbrišite vnos in nadaljujte.";
                    break;

                case "INCORRECTSEARCHMETHOD":
                    label1.Text = "INFORMACIJA";
                    pictureBox1.Image = Obderen.Properties.Resources.info_128;
                    label2.Font = label1F;
                    btnCancel.Visible = false;
                    label2.Text = Util.BreakText("Nepravilen način iskanja.");
                    label2.Tag = Util.BreakText("Nepravilen način iskanja.");
                    break;

                // Uses the same picture and font as the record-conflict case, but tells the user
                // to install a newer program.
                case "DBUPGRADEDETECTEDOLDPROGRAM":
                    label1.Text = "OPOZORILO";
                    pictureBox1.Image = Obderen.Properties.Resources.error_sign_128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = "Podatkovna baza je novejša od programa.\nNamestite novejšo različico programa.";
                    label2.Tag = "Podatkovna baza je novejša od programa.\nNamestite novejšo različico programa.";
                    break;

                // Stored in label1, so the question heading that the designer shows reappears
                // here, together with the update picture and the Yes or Cancel choice.
                case "DBUPDATE2":
                    label1.Text = "VPRAŠANJE";
                    pictureBox1.Image = Obderen.Properties.Resources.posodobitev_128;
                    label2.Font = label2F;
                    btnCancel.Visible = true;
                    label2.Text = "Podatkovno bazo je treba nadgraditi.\nAli želite nadaljevati?";
                    label2.Tag = "Podatkovno bazo je treba nadgraditi.\nAli želite nadaljevati?";
                    break;

                // This key and the customer-conflict key both report a concurrent change that was
                // not saved, and both offer OK only.
                case "RECORDWASALREADYCHANGEDONTHEDATABASEBEFORESABINGTRYAGAIN":
                    label1.Text = "OPOZORILO";
                    pictureBox1.Image = Obderen.Properties.Resources.error_sign_128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = "Zapis je bil pred shranjevanjem že spremenjen.\nPonovno odprite podatke in poskusite znova.";
                    label2.Tag = "Zapis je bil pred shranjevanjem že spremenjen.\nPonovno odprite podatke in poskusite znova.";
                    break;

                case "CONNECTIONTIMELIMITREACHEDTRYAGAINPOLITE":
                    label1.Text = "NAPAKA";
                    pictureBox1.Image = Obderen.Properties.Resources.ErrorAccessingDatabase_128;
                    label2.Font = label2F;
                    btnCancel.Visible = false;
                    label2.Text = "Povezava s podatkovno bazo je potekla.\nProsimo, poskusite znova.";
                    label2.Tag = "Povezava s podatkovno bazo je potekla.\nProsimo, poskusite znova.";
                    break;

                // Reached for a null key as well as an unknown one. It sets no font, so label2
                // keeps the designer's 12 pt font.
                default:
                    // A slash in heading, body and Tag marks an unmapped key, and the generic
                    // unknown picture replaces any case-specific image.
                    label1.Text = "/";
                    pictureBox1.Image = Obderen.Properties.Resources.unknown;
                    btnCancel.Visible = false;
                    label2.Text = "/";
                    label2.Tag = "/";
                    break;
            }
        }
        #endregion
    }
}
