/*
 * A Windows Forms dialog that asks for a customer's e-mail and phone, shows a renewal price
 * fetched from a licensing web service, and places a renewal order with that service. Load fetches
 * the price when online; if anything in it fails, it shows the warning and disables sending. Send
 * checks the e-mail and the connection, calls StoreSettings, then places the order; on success it
 * closes the form. Cancel calls StoreSettings and closes. All these paths share one settings
 * value, DontShowSubRenewalUntil, which is written and parsed in yyyyMMdd form.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Obderen.Business;
using Obderen.Business.Settings;
using LanbeNo.PriviTorActivation;
using ObsaRen.Updater;

namespace Obderen.Settings
{
    /// <summary>
    /// A fixed-size, topmost dialog. Its handlers are subscribed in InitializeComponent, not by
    /// attributes, so renaming a handler means editing the wiring there too.
    /// </summary>
    public class SubscriptionRenewal : BaseForm
    {
        /// <summary>
        /// Holds the tooltip, so Dispose releases it through this container.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button btnSend;
        private Button btnCancel;
        private Label label1;
        private TextBox tbCustomerEmail;
        private Label label2;
        private TextBox tbCustomerPhone;
        private Label label3;
        /// <summary>
        /// When checked, StoreSettings moves the suppression date three months ahead; when clear,
        /// it may cut a running suppression short.
        /// </summary>
        private CheckBox cbDisableAutoShow;
        /// <summary>
        /// Error icon next to the e-mail box; btnSend_Click hides it at the start of every attempt
        /// and shows it again only when validation fails.
        /// </summary>
        private PictureBox pbEmail;
        private ToolTip toolTip1;
        private Label label4;
        private Label lPayment;
        /// <summary>
        /// Made visible on a failed load or an offline send; nothing in this form hides it again.
        /// </summary>
        private Label lWarning;
        /// <summary>
        /// Both keyboard buttons are disabled in InitializeComponent, so their click handlers are
        /// not reached through the UI.
        /// </summary>
        private Button btnShowQWERTYKeyboardCustomerPhone;
        private Button btnCustomerPhoneClear;
        private Button btnCustomerEmailClear;
        private Button btnShowQWERTYKeyboardCustomerEmail;

        public SubscriptionRenewal()
        {
            // Must run before any handler touches a control field, because it creates the controls
            // and subscribes the handlers.
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancelling still keeps the checkbox choice.
            StoreSettings();

            Close();
        }

        /// <summary>
        /// Reads and rewrites the shared suppression date. It is called on Cancel and on Send
        /// before the order request, never from Load.
        /// </summary>
        private void StoreSettings()
        {
            if (cbDisableAutoShow.Checked)
            {
                // AddMonths clamps to the month's last day, so 30 November gives the end of
                // February.
                GlobalSettings.appSettings.DontShowSubRenewalUntil = DateTime.Now.AddMonths(3).ToString("yyyyMMdd");
                GlobalSettings.appSettings.Save();
            }
            else
            {
                // The stored value must be in yyyyMMdd form, or ParseExact throws. Because
                // StoreSettings runs outside any try block, that exception reaches the click
                // handler.
                if (DateTime.ParseExact
                        (GlobalSettings.appSettings.DontShowSubRenewalUntil,
                         "yyyyMMdd", null) > DateTime.Today)
                {
                    // Clearing the checkbox lifts a suppression only while one is still in effect.
                    // A date already past is left as it is.
                    GlobalSettings.appSettings.DontShowSubRenewalUntil = "20101231";
                    GlobalSettings.appSettings.Save();
                }
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // Hidden first so that a corrected address no longer shows the earlier error icon.
            pbEmail.Visible = false;
            // A whitespace-only entry fails the first test, and the || short-circuits, so
            // EmailIsValid is not called for it.
            if (tbCustomerEmail.Text.Trim() == "" || (!Util.EmailIsValid(tbCustomerEmail.Text.Trim())))
            {
                tbCustomerEmail.BackColor = Color.LightCyan;
                pbEmail.Visible = true;
                // Leaves the form open with nothing saved, so the user can correct the address and
                // send again.
                return;
            }
            // When offline, nothing is sent or stored and the form stays open.
            if (!MainForm.hasInternetConnection)
            {
                lWarning.Visible = true;
            }
            else
            {
                // Runs before the request, so the checkbox choice is saved even when the order
                // later fails or throws.
                StoreSettings();
                // Starts as null so that the catch path falls through to the generic failure
                // message below.
                PriviTorUpdateType response = null;
                try
                {
                    // Timeout is in milliseconds. This synchronous call can block the UI thread
                    // for about five seconds.
                    var client = new SimpleLicence
                                     {
                                         Url = 
                                         "https://licensing.example/Activation/SimpleLicence.svc",
                                         Timeout = 5000
                                     };
                    // The e-mail and phone are sent as typed, because only the validation above
                    // trims them.
                    response = client.PlaceOrder(ObsaRen.Updater.Update.GetCurrentVersion(GlobalSettings.AppVersion, Application.StartupPath),
                                                 License.Current.SerialNumber,
                                                 License.Current.Gid,
                                                 License.Current.LicenceVersion,
                                                 true,
                                                 1,
                                                 true,
                                                 tbCustomerEmail.Text,
                                                 tbCustomerPhone.Text,
                                                 "",
                                                 Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName,
                                                 "Obderen");
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed, so the user sees only the message
                    // that follows.
                    Program.log.Error("SubscriptionRenewal", ex);
                }
                // Stays null both when the call threw and when it returned null. Both cases get
                // the same generic message.
                if (response == null)
                {
                    MessageBox.Show("Zahteva neuspešna!",
                                    "Napaka",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                }
                else
                {
                    // The service can answer without throwing and still refuse; its Error text is
                    // shown after a blank line.
                    if (!response.Success)
                    {
                        MessageBox.Show(String.Format("Zahteva neuspešna!\n\n{0}",
                                                      response.Error),
                                        "Napaka",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                    }
                    else
                    {
                        // The confirmation is modal, so the settings below are written only after
                        // the user dismisses it.
                        var SSMsmBox = new SystemMsgBox("REQUESTSUBMITTEDSUCCESSFULLY");
                        SSMsmBox.ShowDialog();
                        // Replaces whatever StoreSettings saved before the request, including the
                        // three-month value. A successful order therefore always hides the dialog
                        // for only three days.
                        GlobalSettings.appSettings.DontShowSubRenewalUntil = DateTime.Now.AddDays(3).ToString("yyyyMMdd");
                        GlobalSettings.appSettings.Save();
                        // The form closes only here; every failure branch keeps it open so the
                        // user can retry.
                        Close();
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the price for the label. If anything in the try block throws, the form stays
        /// usable only for Cancel.
        /// </summary>
        private void SubscriptionRenewal_Load(object sender, EventArgs e)
        {
            try
            {
                // The Version constructor throws on a malformed AppVersion string; the catch below
                // then disables sending even when online.
                Version v = new Version(GlobalSettings.AppVersion);
                Version n = new Version(v.Major + 1, v.Minor, v.Build, v.Revision);
                // When offline, no price is fetched, yet sending stays enabled and is blocked
                // later in btnSend_Click.
                if (MainForm.hasInternetConnection)
                {
                    var client = new SimpleLicence
                                     {
                                         Url = 
                                         "https://licensing.example/Activation/SimpleLicence.svc",
                                         Timeout = 5000
                                     };
                    // Sends the same identifying arguments as PlaceOrder in btnSend_Click, but
                    // without the contact fields.
                    PriviTorPrice price = client.GetPrice(ObsaRen.Updater.Update.GetCurrentVersion(GlobalSettings.AppVersion, Application.StartupPath),
                                                       License.Current.SerialNumber,
                                                       License.Current.Gid,
                                                       License.Current.LicenceVersion,
                                                       true,
                                                       1,
                                                       true,
                                                       "Obderen");
                    // The service marks Amount as optional. When it is absent, the label keeps its
                    // "/" placeholder.
                    if (price.AmountSpecified)
                    {
                        // N2 follows the current culture, so 1234.5 shows as "1,234.50" or
                        // "1.234,50".
                        lPayment.Text = price.Amount.ToString("N2");
                    }
                }
            }
            catch (Exception ex)
            {
                Program.log.Error("SubscriptionRenewal", ex);
                // Reached on any failure here, including the 5000 ms timeout of GetPrice.
                lWarning.Visible = true;
                // With Send disabled, only Cancel or closing the window is left, and closing the
                // window does not call StoreSettings.
                btnSend.Enabled = false;
            }
        }

        /// <summary>
        /// Subscribed in InitializeComponent but does nothing, so closing through the title bar
        /// saves no checkbox choice.
        /// </summary>
        private void SubscriptionRenewal_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void btnShowQWERTYKeyboard_Click(object sender, EventArgs e)
        {
            // Forwards to the phone box's double-click handler, which is empty, so this has no
            // visible effect.
            tbCustomerPhone_DoubleClick(tbCustomerPhone, e);
        }

        private void tbCustomerPhone_DoubleClick(object sender, EventArgs e)
        {
        }

        private void tbCustomerPhoneClear_Click(object sender, EventArgs e)
        {
            // Only the text is cleared; the highlight colour set by a failed validation is left
            // unchanged.
            tbCustomerPhone.Text = "";
        }

        private void btnCustomerEmailClear_Click(object sender, EventArgs e)
        {
            tbCustomerEmail.Text = "";
        }

        private void btnShowQWERTYKeyboardCustomerEmail_Click(object sender, EventArgs e)
        {
            // Forwards to the e-mail box's double-click handler, which is empty.
            tbCustomerEmail_DoubleClick(tbCustomerEmail, e);
        }

        private void tbCustomerEmail_DoubleClick(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // components is null only if InitializeComponent never ran.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places every control, then subscribes the click, load and close handlers.
        /// MinimumSize equals MaximumSize, so the window cannot be resized. BeginInit and EndInit
        /// around the picture box, and SuspendLayout and ResumeLayout around the form, defer layout
        /// until all properties are set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SubscriptionRenewal));
            this.label1 = new Label();
            this.tbCustomerEmail = new TextBox();
            this.label2 = new Label();
            this.tbCustomerPhone = new TextBox();
            this.label3 = new Label();
            this.cbDisableAutoShow = new CheckBox();
            this.toolTip1 = new ToolTip(this.components);
            this.label4 = new Label();
            this.lPayment = new Label();
            this.lWarning = new Label();
            this.btnShowQWERTYKeyboardCustomerPhone = new Button();
            this.btnShowQWERTYKeyboardCustomerEmail = new Button();
            this.btnCustomerEmailClear = new Button();
            this.btnCustomerPhoneClear = new Button();
            this.pbEmail = new PictureBox();
            this.btnCancel = new Button();
            this.btnSend = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.pbEmail)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 9.75F);
            this.label1.ImeMode = ImeMode.NoControl;
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(572, 32);
            this.label1.TabIndex = 6;
            this.label1.Text = "Za prejem uradne ponudbe za podaljšanje naročnine na posodobitve izpolnite spodnji obrazec\r\nin ga potrdite. Vsa nadaljna navodila z ponudbo prejmete na spodaj navedeno e-pošto.";
            // 
            // tbCustomerEmail
            // 
            this.tbCustomerEmail.BackColor = SystemColors.Info;
            this.tbCustomerEmail.Font = new Font("Microsoft Sans Serif", 15.75F);
            this.tbCustomerEmail.Location = new Point(12, 64);
            this.tbCustomerEmail.Name = "tbCustomerEmail";
            this.tbCustomerEmail.Size = new Size(406, 31);
            this.tbCustomerEmail.TabIndex = 1;
            this.tbCustomerEmail.DoubleClick += new EventHandler(this.tbCustomerEmail_DoubleClick);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold);
            this.label2.ImeMode = ImeMode.NoControl;
            this.label2.Location = new Point(12, 46);
            this.label2.Name = "label2";
            this.label2.Size = new Size(259, 15);
            this.label2.TabIndex = 7;
            this.label2.Text = "E-pošta na katero bo poslana ponudba:";
            // 
            // tbCustomerPhone
            // 
            this.tbCustomerPhone.BackColor = SystemColors.Info;
            this.tbCustomerPhone.Font = new Font("Microsoft Sans Serif", 15.75F);
            this.tbCustomerPhone.Location = new Point(12, 116);
            this.tbCustomerPhone.Name = "tbCustomerPhone";
            this.tbCustomerPhone.Size = new Size(318, 31);
            this.tbCustomerPhone.TabIndex = 2;
            this.tbCustomerPhone.DoubleClick += new EventHandler(this.tbCustomerPhone_DoubleClick);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold);
            this.label3.ImeMode = ImeMode.NoControl;
            this.label3.Location = new Point(12, 98);
            this.label3.Name = "label3";
            this.label3.Size = new Size(119, 15);
            this.label3.TabIndex = 8;
            this.label3.Text = "Kontaktni telefon:";
            // 
            // cbDisableAutoShow
            // 
            this.cbDisableAutoShow.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cbDisableAutoShow.AutoSize = true;
            this.cbDisableAutoShow.Font = new Font("Microsoft Sans Serif", 9.75F);
            this.cbDisableAutoShow.ImeMode = ImeMode.NoControl;
            this.cbDisableAutoShow.Location = new Point(148, 237);
            this.cbDisableAutoShow.Name = "cbDisableAutoShow";
            this.cbDisableAutoShow.Size = new Size(182, 20);
            this.cbDisableAutoShow.TabIndex = 4;
            this.cbDisableAutoShow.Text = "Samodejno ne prikaži več";
            this.cbDisableAutoShow.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            this.label4.ForeColor = Color.Maroon;
            this.label4.ImeMode = ImeMode.NoControl;
            this.label4.Location = new Point(12, 160);
            this.label4.Name = "label4";
            this.label4.Size = new Size(142, 16);
            this.label4.TabIndex = 52;
            this.label4.Text = "ZA PLAČILO (EUR):";
            // 
            // lPayment
            // 
            this.lPayment.AutoSize = true;
            this.lPayment.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            this.lPayment.ImeMode = ImeMode.NoControl;
            this.lPayment.Location = new Point(17, 181);
            this.lPayment.Name = "lPayment";
            this.lPayment.Size = new Size(13, 16);
            this.lPayment.TabIndex = 53;
            this.lPayment.Text = "/";
            // 
            // lWarning
            // 
            this.lWarning.AutoSize = true;
            this.lWarning.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            this.lWarning.ForeColor = Color.Purple;
            this.lWarning.ImeMode = ImeMode.NoControl;
            this.lWarning.Location = new Point(12, 204);
            this.lWarning.Name = "lWarning";
            this.lWarning.Size = new Size(370, 16);
            this.lWarning.TabIndex = 54;
            this.lWarning.Text = "Preverite internetno povezavo in poskusite ponovno.";
            this.lWarning.Visible = false;
            // 
            // btnShowQWERTYKeyboardCustomerPhone
            // 
            this.btnShowQWERTYKeyboardCustomerPhone.Enabled = false;
            this.btnShowQWERTYKeyboardCustomerPhone.Image = Properties.Resources.keyboard32;
            this.btnShowQWERTYKeyboardCustomerPhone.ImeMode = ImeMode.NoControl;
            this.btnShowQWERTYKeyboardCustomerPhone.Location = new Point(388, 116);
            this.btnShowQWERTYKeyboardCustomerPhone.Name = "btnShowQWERTYKeyboardCustomerPhone";
            this.btnShowQWERTYKeyboardCustomerPhone.Size = new Size(104, 31);
            this.btnShowQWERTYKeyboardCustomerPhone.TabIndex = 72;
            this.btnShowQWERTYKeyboardCustomerPhone.UseVisualStyleBackColor = true;
            this.btnShowQWERTYKeyboardCustomerPhone.Click += new EventHandler(this.btnShowQWERTYKeyboard_Click);
            // 
            // btnShowQWERTYKeyboardCustomerEmail
            // 
            this.btnShowQWERTYKeyboardCustomerEmail.Enabled = false;
            this.btnShowQWERTYKeyboardCustomerEmail.Image = Properties.Resources.keyboard32;
            this.btnShowQWERTYKeyboardCustomerEmail.ImeMode = ImeMode.NoControl;
            this.btnShowQWERTYKeyboardCustomerEmail.Location = new Point(476, 64);
            this.btnShowQWERTYKeyboardCustomerEmail.Name = "btnShowQWERTYKeyboardCustomerEmail";
            this.btnShowQWERTYKeyboardCustomerEmail.Size = new Size(104, 31);
            this.btnShowQWERTYKeyboardCustomerEmail.TabIndex = 75;
            this.btnShowQWERTYKeyboardCustomerEmail.UseVisualStyleBackColor = true;
            this.btnShowQWERTYKeyboardCustomerEmail.Click += new EventHandler(this.btnShowQWERTYKeyboardCustomerEmail_Click);
            // 
            // btnCustomerEmailClear
            // 
            this.btnCustomerEmailClear.Image = Properties.Resources.clear_32;
            this.btnCustomerEmailClear.ImeMode = ImeMode.NoControl;
            this.btnCustomerEmailClear.Location = new Point(424, 64);
            this.btnCustomerEmailClear.Name = "btnCustomerEmailClear";
            this.btnCustomerEmailClear.Size = new Size(46, 31);
            this.btnCustomerEmailClear.TabIndex = 74;
            this.btnCustomerEmailClear.UseVisualStyleBackColor = true;
            this.btnCustomerEmailClear.Click += new EventHandler(this.btnCustomerEmailClear_Click);
            // 
            // btnCustomerPhoneClear
            // 
            this.btnCustomerPhoneClear.Image = Properties.Resources.clear_32;
            this.btnCustomerPhoneClear.ImeMode = ImeMode.NoControl;
            this.btnCustomerPhoneClear.Location = new Point(336, 116);
            this.btnCustomerPhoneClear.Name = "btnCustomerPhoneClear";
            this.btnCustomerPhoneClear.Size = new Size(46, 31);
            this.btnCustomerPhoneClear.TabIndex = 73;
            this.btnCustomerPhoneClear.UseVisualStyleBackColor = true;
            this.btnCustomerPhoneClear.Click += new EventHandler(this.tbCustomerPhoneClear_Click);
            // 
            // pbEmail
            // 
            this.pbEmail.Image = Properties.Resources.error_provider_32_T;
            this.pbEmail.ImeMode = ImeMode.NoControl;
            this.pbEmail.Location = new Point(586, 63);
            this.pbEmail.Name = "pbEmail";
            this.pbEmail.Size = new Size(32, 32);
            this.pbEmail.TabIndex = 51;
            this.pbEmail.TabStop = false;
            this.pbEmail.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnCancel.Image = Properties.Resources.cross;
            this.btnCancel.ImeMode = ImeMode.NoControl;
            this.btnCancel.Location = new Point(12, 223);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(130, 34);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnSend
            // 
            this.btnSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSend.Image = Properties.Resources.accept;
            this.btnSend.ImeMode = ImeMode.NoControl;
            this.btnSend.Location = new Point(448, 217);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new Size(170, 44);
            this.btnSend.TabIndex = 3;
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            // 
            // SubscriptionRenewal
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(630, 269);
            this.Controls.Add(this.btnShowQWERTYKeyboardCustomerEmail);
            this.Controls.Add(this.btnCustomerEmailClear);
            this.Controls.Add(this.btnCustomerPhoneClear);
            this.Controls.Add(this.btnShowQWERTYKeyboardCustomerPhone);
            this.Controls.Add(this.lWarning);
            this.Controls.Add(this.lPayment);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.pbEmail);
            this.Controls.Add(this.cbDisableAutoShow);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbCustomerPhone);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbCustomerEmail);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSend);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new Size(646, 308);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(646, 308);
            this.Name = "SubscriptionRenewal";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Obnova naročnine";
            this.TopMost = true;
            this.FormClosed += new FormClosedEventHandler(this.SubscriptionRenewal_FormClosed);
            this.Load += new EventHandler(this.SubscriptionRenewal_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbEmail)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
