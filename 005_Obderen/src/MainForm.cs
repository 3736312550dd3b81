using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Obderen.Business.Settings;
using Obderen.DBUpdate;
using Obderen.Settings;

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
            hasInternetConnection = HostResolves(licensingHost);

            if (GlobalSettings.appSettings.EnableShortcutsTop)
            {
                new ShortcutsTop().Show(this);
            }
            if (DateTime.ParseExact(GlobalSettings.appSettings.DontShowSubRenewalUntil, "yyyyMMdd", null) < DateTime.Today)
            {
                new SubscriptionRenewal().Show(this);
            }
        }

        private static bool HostResolves(string host)
        {
            try
            {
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
            foreach (Form frm in Application.OpenForms)
            {
                if (frm.Name == name)
                {
                    frm.Activate();
                    return;
                }
            }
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
