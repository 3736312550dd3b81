/*
 * Starts the desktop application and guards its UI thread against unhandled errors. Main reads one
 * optional switch, hands off to a pending update if one is waiting, then brings the database and
 * settings up and loads the license through InitSettings. It then sets the UI culture, installs
 * the thread exception handler, optionally asks for a login, and runs MainForm. The chosen
 * employee and the backup mode are kept in static fields for the rest of the program, and
 * CheckSystemPassword reads the license loaded at startup.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ninject;
using Obderen.Base;
using Obderen.Business;
using Obderen.Business.Settings;
using Obderen.Contracts;
using Obderen.Contracts.NPoco;

namespace Obderen
{
    static class Program
    {
        /// <summary>
        /// Assigned first thing in Main, so it is null for any code that runs before Main.
        /// </summary>
        public static ILog log;

        public static Employee currentEmployee = null;
        public static int currentEmployeeId = -1;
        /// <summary>
        /// 0=normal; -1=turned off; 1=onUpdateOnly
        /// </summary>
        public static int dataBaseBackupMode;


        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            log = new Logger("Program", null, null, true);

            log.Info("Starting...");

            NinjectKernel.Instance.Load(Assembly.GetExecutingAssembly());

            dataBaseBackupMode = 0;

            bool disableApplyUpdate = false;
            // Only the first argument is read, and it is lower-cased first. A "-dbu" switch with
            // any other suffix leaves the mode at 0, and any argument starting with "-noau" blocks
            // the update hand-off.
            if (args.Length > 0)
            {
                var arg = args[0].ToLower();
                if (arg.StartsWith("-dbu"))
                {
                    if (arg == "-dbuoff")
                    {
                        dataBaseBackupMode = -1;
                    }
                    else if (arg == "-dbuon")
                    {
                        dataBaseBackupMode = 1;
                    }
                    else if (arg == "-dbunormal")
                    {
                        dataBaseBackupMode = 0;
                    }
                }
                else if (arg.StartsWith("-noau"))
                {
                    disableApplyUpdate = true;
                }
            }

            // AutoUpdater ------------------
            if (File.Exists(Application.StartupPath + @"\temp\__newVerInfo.bin"))
            {
                // When the update marker file exists, the updater is launched and Main returns
                // before any form runs. If the launch throws, the error is logged and startup goes
                // on with the current version.
                if (disableApplyUpdate)
                {
                    log.Error("Update: disableApplyUpdate:true");
                }
                else
                {
                    try
                    {
                        Process.Start("ApplyUpdate.exe");
                        Application.Exit();
                        return;
                    }
                    catch (Exception e)
                    {
                        log.Error("Update", e);
                    }
                }
            }

            // Settings ------------------
            log.Info("InitSettings...");
            // A failure here ends startup after the message box, because the settings and license
            // that the rest of Main needs would be missing.
            try
            {
                InitSettings();
            }
            catch (Exception e)
            {
                log.Error("Error while loading data", e);
                var pb = new SystemMsgBox("ERRORACCESSINGDATABASE");
                pb.ShowDialog();
                return;
            }

            log.Info("Culture...");

            // Only the UI culture is set, so number and date formatting still follow the thread's
            // current culture.
            var culture = "sl-SI";
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);


            // Registered before Application.Run, so exceptions raised on the UI thread reach
            // CustomExceptionHandler and do not end the process.
            Application.ThreadException += new ThreadExceptionEventHandler(new CustomExceptionHandler().OnThreadException);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            

            // The login runs only when user security is enabled. Closing the form without choosing
            // an employee ends the program before MainForm is created.
            if (currentEmployee == null && GlobalSettings.appSettings.UseUserSecurity)
            {
                log.Info("Login Form...");
                UserLoginForm fLogin = new UserLoginForm(-1, true);
                fLogin.ShowDialog();

                if (fLogin.SelectedEmployee == null)
                {
                    Application.Exit();
                    return;
                }
                else
                {
                    currentEmployee = fLogin.SelectedEmployee;

                    if (currentEmployee.EmployeeGroupId == null)
                        currentEmployee.EmployeeGroupId = 3;
                }

            }


            log.Info("MainForm RUN!");
            Application.Run(new MainForm());

        }



        public static void InitAppSettings()
        {
            GlobalSettings.appSettings = new ApplicationSSSettings();
        }

        public static void InitSettings()
        {
            // The settings live in the database, so it is brought to the program's level first.
            new DBUpdate.DBUpdater().CheckForUpdate();

            // These values come from the executing assembly's attributes. The product name is the
            // settings provider's name, so it is set before the settings are created.
            GlobalSettings.ApplicationProductName = Application.ProductName;
            GlobalSettings.ApplicationCompanyName = Application.CompanyName;
            GlobalSettings.ApplicationProductVersion = Application.ProductVersion;

            InitAppSettings();
            // Runs after InitAppSettings because it receives the settings object that was just
            // created.
            new License().InitLicense(GlobalSettings.appSettings);
        }


        /// <summary>
        /// In demo mode the password is a fixed text. Otherwise it is built from the serial number:
        /// with serial "AB12CD/20EF" it is "12" + the text + "CDEF". Serials shorter than four
        /// characters make Substring throw.
        /// </summary>
        internal static bool CheckSystemPassword(string txt)
        {
            if (License.Current.Demo)
            {
                return txt == "shopsimple";
            }
            else
            {
                var tsn = License.Current.SerialNumber;
                return txt == tsn.Substring(2, 2) + "shopsimple" + tsn.Substring(4).Replace("/20", "");
            }
        }

    }

    /// <summary>
    /// Decides how UI-thread exceptions are reported and whether the program keeps running after
    /// them.
    /// </summary>
    class CustomExceptionHandler
    {
        public void OnThreadException(object sender, ThreadExceptionEventArgs t)
        {
            // Concurrency conflicts are logged as warnings and SQL errors are not logged. In both
            // cases the user only sees a message and the program keeps running.
            if (t.Exception is DBConcurrencyException)
            {
                Program.log.Warning("DBConcurrencyException Exception", t.Exception);
                new SystemMsgBox("RECORDWASALREADYCHANGEDONTHEDATABASEBEFORESABINGTRYAGAIN") { TopMost = true }.ShowDialog();
                return;
            }
            if (t.Exception is SqlException)
            {
                new SystemMsgBox("CONNECTIONTIMELIMITREACHEDTRYAGAINPOLITE") { TopMost = true }.ShowDialog();
                return;
            }
            DialogResult result = DialogResult.Cancel;
            // If the detail dialog itself fails, a fixed fallback box is shown and the application
            // exits whatever the user picks.
            try
            {
                result = this.ShowThreadExceptionDialog(t.Exception);
            }
            catch (Exception)
            {
                try
                {
                    MessageBox.Show("Kritična napaka", "Kritična napaka", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Stop);
                }
                finally
                {
                    Application.Exit();
                    // Exits the whole application.
                }
            }

            // Retry and Ignore both leave the program running.
            if (result == DialogResult.Abort)  // Exits the program when the user clicks Abort.
            {
                Application.Exit(); // Exits the whole application.
            }
        }

        /// <summary>
        /// Shows the exception message and stack trace, and returns the button the user clicked.
        /// </summary>
        private DialogResult ShowThreadExceptionDialog(Exception e)
        {
            DialogResult result = MessageBox.Show("AnErrorOccurredPleaseContactTheAdminstratorWithTheFollowingInformation:" +
                    "\n\n" + e.Message +
                    "\n\nStack Trace:\n" + e.StackTrace, "ApplicationError",
                    MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Stop);
            return result;
        }
    }
}
