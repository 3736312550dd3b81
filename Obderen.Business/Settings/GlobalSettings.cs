/*
 * Holds process-wide static values shared by the settings classes and others: the chosen database
 * provider, the application ID that suffixes workstation-scoped setting keys, product, company and
 * version strings, and a cached assembly version. Also defines the attribute that marks
 * workstation-scoped settings. The database settings provider reports ApplicationProductName as
 * its application name.
 */
namespace Obderen.Business.Settings
{
    using System;
    using System.Configuration;
    using System.Windows.Forms;
    using System.Reflection;
    using Obderen.Data;
    using Obderen.Data.DAL;
    using Obderen.Contracts;
    using Obderen.Contracts.NPoco;

    /// <summary>
    /// Global settings class
    /// </summary>
    public class GlobalSettings
    {

        #region [ Constants ]

        public const string DefaultApplicationID = "MainApp";
 
        public static ApplicationSSSettings appSettings;

        #endregion

        #region [ Public Static Properties ]

        /// <summary>
        /// Starts as -1 and changes only through InitGlobalDBProvider.
        /// </summary>
        private static Contracts.Consts.DBProviderType dbProvider = (Contracts.Consts.DBProviderType)(-1);
        public static Contracts.Consts.DBProviderType DBProvider
        {
            get { return dbProvider; }
            private set { dbProvider = value; }
        }
        public static void InitGlobalDBProvider(Contracts.Consts.DBProviderType dbprov)
        { DBProvider = dbprov; }

        public static string ApplicationID
        {
            get
            {
                // Always the constant, so every workstation-scoped key gets the same suffix, e.g.
                // "LastLoggedUserId_MainApp".
                return DefaultApplicationID;
            }
        }

        public static string ApplicationProductName { get; set; }
        public static string ApplicationCompanyName { get; set; }
        public static string ApplicationProductVersion { get; set; }

        private static string appVersion = null;
        public static string AppVersion
        {
            get
            {
                // Read once and cached. If the entry assembly lookup throws, for example because
                // no entry assembly exists, the executing assembly's version is used instead.
                if (appVersion == null)
                {
                    try
                    {
                        appVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
                    }
                    catch
                    {
                        appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    }
                }

                return appVersion;
            }
        }

        public static bool LearningMode { get; set; }

        #endregion

    }

    /// <summary>
    /// Attribute for a workstation scoped setting
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WorkstationScopedSettingAttribute : SettingAttribute
    { }


}
