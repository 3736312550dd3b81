/*
 * On load, checks whether the licensing host resolves and may check for and download a program
 * update. It may also show the shortcuts window and the subscription renewal reminder. The menu
 * opens the calculation, planned meals and supplier windows, reusing a window already open under
 * the same name, and asks the database updater to recheck its upgrades.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Obderen.Business;
using Obderen.Business.Settings;
using Obderen.DBUpdate;
using Obderen.Settings;
using ObsaRen.Updater;

namespace Obderen
{
    /// <summary>
    /// The main window: a menu that opens the program's forms, or brings an open one forward.
    /// </summary>
    public class MainForm : Form
    {
        private const string licensingHost = "licensing.example";

        /// <summary>
        /// Whether the licensing service's host name resolves; set when the window loads.
        /// </summary>
        public static bool hasInternetConnection;

        private MenuStrip menuStrip1;
        private ToolStripMenuItem izračunToolStripMenuItem;
        private ToolStripMenuItem pregledToolStripMenuItem;
        private ToolStripMenuItem customerListToolStripMenuItem;
        private ToolStripMenuItem bazaToolStripMenuItem;
        private ToolStripMenuItem recheckUpdatesToolStripMenuItem;

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Only a DNS lookup; it does not show whether the service itself answers.
            hasInternetConnection = HostResolves(licensingHost);

            if (GlobalSettings.appSettings.EnableAutoUpdater)
            {
                CheckForNewVersion();
            }

            if (GlobalSettings.appSettings.EnableShortcutsTop)
            {
                new ShortcutsTop().Show(this);
            }
            // The setting must be a yyyyMMdd date or ParseExact throws; the renewal window appears
            // once that date is past.
            if (DateTime.ParseExact(GlobalSettings.appSettings.DontShowSubRenewalUntil, "yyyyMMdd", null) < DateTime.Today)
            {
                new SubscriptionRenewal().Show(this);
            }
        }

        /// <summary>
        /// Asks the licensing service for a newer version and downloads it (after asking, when the
        /// settings say so); the download leaves temp\__newVerInfo.bin, and ApplyUpdate.exe puts
        /// the files in place at the next start. A failing check is logged, not shown.
        /// </summary>
        private static void CheckForNewVersion()
        {
            var settings = GlobalSettings.appSettings;
            var licence = License.Current;
            try
            {
                var found = (UpdateRet)ObsaRen.Updater.Update.CheckForNewVersion(settings.UseBetaChannel, Application.StartupPath,
                    GlobalSettings.AppVersion, licence.SerialNumber, licence.Gid, licence.LicenceVersion);
                Program.log.Info("AutoUpdater: the update check answered " + found);
                // Every answer other than NewVersionAvailable has already been logged and ends the
                // check here.
                if (found != UpdateRet.NewVersionAvailable)
                    return;
                if (settings.ConfirmBeforeAutoUpdateFileTranfer
                    && MessageBox.Show("Na voljo je nova različica programa. Jo prenesem?", "Obderen posodobitev",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
                var update = new ObsaRen.Updater.Update(true, Application.StartupPath, null, GlobalSettings.AppVersion,
                    licence.SerialNumber, licence.Gid, licence.LicenceVersion);
                // The handler only logs, so the user is not told how the download ended.
                update.UpdateProgress += (s, e) =>
                {
                    if (e.Type == UpdateProgressType.CompletedOK)
                        Program.log.Info("AutoUpdater: the new version is downloaded; it is applied at the next start");
                    else if (e.Type == UpdateProgressType.Error)
                        Program.log.Error("AutoUpdater: " + e.Msg + " " + e.Exc);
                };
                update.StartUpdate(settings.UseBetaChannel);
            }
            catch (Exception ex)
            {
                // An exception thrown by the check, the question or the start of the download ends
                // here, so a failed update does not stop the window from loading.
                Program.log.Error("AutoUpdater: the update check failed", ex);
            }
        }

        private static bool HostResolves(string host)
        {
            try
            {
                // An empty result, or any lookup exception such as having no network, counts as
                // not resolving.
                return Dns.GetHostAddresses(host).Length > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void IzračunToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowForm("Calculation", () => new Calculation());
        }

        public static void pregledToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowForm("PlannedMeals", () => new PlannedMeals());
        }

        public static void customerListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowForm("CustomerList", () => new CustomerList());
        }

        private void recheckUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new DBUpdater().RecheckAllUpdates();
        }

        /// <summary>
        /// Brings forward the open form of that Name, or opens a new one.
        /// </summary>
        private static void ShowForm(string name, Func<Form> create)
        {
            // Application.OpenForms lists every open form, so a repeated menu click activates the
            // existing window instead of opening a duplicate. The name passed in must equal the
            // Name that the form's InitializeComponent sets.
            foreach (Form frm in Application.OpenForms)
            {
                if (frm.Name == name)
                {
                    frm.Activate();
                    return;
                }
            }
            // The form is built through the delegate only when none is open, so no unused instance
            // is created.
            create().Show();
        }

        private void InitializeComponent()
        {
            menuStrip1 = new MenuStrip();
            izračunToolStripMenuItem = new ToolStripMenuItem();
            pregledToolStripMenuItem = new ToolStripMenuItem();
            customerListToolStripMenuItem = new ToolStripMenuItem();
            bazaToolStripMenuItem = new ToolStripMenuItem();
            recheckUpdatesToolStripMenuItem = new ToolStripMenuItem();
            menuStrip1.SuspendLayout();
            SuspendLayout();
            menuStrip1.Items.AddRange(new ToolStripItem[] {
                izračunToolStripMenuItem, pregledToolStripMenuItem, customerListToolStripMenuItem, bazaToolStripMenuItem });
            menuStrip1.Name = "menuStrip1";
            izračunToolStripMenuItem.Name = "izračunToolStripMenuItem";
            izračunToolStripMenuItem.Text = "Izračun";
            izračunToolStripMenuItem.Click += new EventHandler(IzračunToolStripMenuItem_Click);
            pregledToolStripMenuItem.Name = "pregledToolStripMenuItem";
            pregledToolStripMenuItem.Text = "Načrtovani obroki";
            pregledToolStripMenuItem.Click += new EventHandler(pregledToolStripMenuItem_Click);
            customerListToolStripMenuItem.Name = "customerListToolStripMenuItem";
            customerListToolStripMenuItem.Text = "Dobavitelji";
            customerListToolStripMenuItem.Click += new EventHandler(customerListToolStripMenuItem_Click);
            bazaToolStripMenuItem.DropDownItems.Add(recheckUpdatesToolStripMenuItem);
            bazaToolStripMenuItem.Name = "bazaToolStripMenuItem";
            bazaToolStripMenuItem.Text = "Baza";
            recheckUpdatesToolStripMenuItem.Name = "recheckUpdatesToolStripMenuItem";
            recheckUpdatesToolStripMenuItem.Text = "Preveri posodobitve baze";
            recheckUpdatesToolStripMenuItem.Click += new EventHandler(recheckUpdatesToolStripMenuItem_Click);
            ClientSize = new Size(1000, 650);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Obderen";
            WindowState = FormWindowState.Maximized;
            Load += new EventHandler(MainForm_Load);
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
