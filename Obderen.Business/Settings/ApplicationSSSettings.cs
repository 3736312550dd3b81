namespace Obderen.Business.Settings
{
    using System;
    using System.Configuration;
    using System.Windows.Forms;
    using Contracts;

    /// <summary>
    /// The main shared settings for the application
    /// </summary>
    [SettingsProvider(typeof(DataBaseSettingsProvider))]
    public class ApplicationSSSettings : ApplicationSettingsBase, IApplicationSSSettings
    {

        #region [ Properties ]

        /// <summary>
        /// Indicator that tells if settings wizard is needed
        /// </summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("true")]
        public bool SettingsWizardNeeded
        {
            get
            {
                // The cast assumes the provider always yields a bool; when the database has no
                // row, the DefaultSettingValue "true" is deserialized instead.
                return ((bool)(this["SettingsWizardNeeded"]));
            }
            set
            {
                this["SettingsWizardNeeded"] = value;
            }
        }

        /// <summary>
        /// The flag telling if user must login within the desktop app
        /// </summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("true")]
        public bool UseUserSecurity {
            // With no stored row this defaults to true, so a fresh database requires login.
            get {
                return ((bool)(this["UseUserSecurity"]));
            }
            set {
                this["UseUserSecurity"] = value;
            }
        }

        /// <summary>
        /// The flag telling if user enabled shortcut bar at the top
        /// </summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("true")]
        public bool EnableShortcutsTop
        {
            get
            {
                return ((bool)(this["EnableShortcutsTop"]));
            }
            set
            {
                this["EnableShortcutsTop"] = value;
            }
        }

        /// <summary>
        /// The flag telling if we should automatically login with the last user
        /// </summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("false")]
        public bool SmartLoginOnUserSecurity
        {
            // Defaults to false; it only makes sense together with UseUserSecurity and
            // LastLoggedUserId.
            get
            {
                return ((bool)(this["SmartLoginOnUserSecurity"]));
            }
            set
            {
                this["SmartLoginOnUserSecurity"] = value;
            }
        }

        /// <summary>
        /// Workstation scoped setting for the user that did the last login
        /// </summary>
        [WorkstationScopedSetting()]
        [DefaultSettingValue("-1")]
        public int LastLoggedUserId
        {
            // Workstation scoped: the provider stores this under the key "LastLoggedUserId_" plus
            // ApplicationID, e.g. "LastLoggedUserId_MainApp".
            get
            {
                // -1 is the default when no login has been recorded on this workstation.
                return ((int)(this["LastLoggedUserId"]));
            }
            set
            {
                this["LastLoggedUserId"] = value;
            }
        }

        /// <summary>
        /// A date telling when our license is valid to
        /// </summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("1990-01-01")]
        public DateTime LicenseValidTo
        {
            get
            {
                // The default 1990-01-01 lies in the past, so without a stored value the licence
                // reads as expired.
                return ((DateTime)(this["LicenseValidTo"]));
            }
            set
            {
                this["LicenseValidTo"] = value;
            }
        }

        /// <summary>
        /// If set the application will use beta channel for the updates
        /// </summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("false")]
        public bool UseBetaChannel {
            get {
                return ((bool)(this["UseBetaChannel"]));
            }
            set {
                this["UseBetaChannel"] = value;
            }
        }

        /// <summary>
        /// If set the application will ask the user to confirm the file transfer when
        /// automatically updating to the new version
        /// </summary>
        [WorkstationScopedSetting()]
        [DefaultSettingValue("false")]
        public bool ConfirmBeforeAutoUpdateFileTranfer
        {
            // Workstation scoped, so each ApplicationID keeps its own row in the settings table.
            get
            {
                return ((bool)(this["ConfirmBeforeAutoUpdateFileTranfer"]));
            }
            set
            {
                this["ConfirmBeforeAutoUpdateFileTranfer"] = value;
            }
        }

        /// <summary>
        /// If set the application will periodically check for updates and perform the update if newer is found
        /// </summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("true")]
        public bool EnableAutoUpdater
        {
            get
            {
                return ((bool)(this["EnableAutoUpdater"]));
            }
            set
            {
                this["EnableAutoUpdater"] = value;
            }
        }

        /// <summary>
        /// Setting that holds a date telling when to show data about license renewal
        /// </summary>
        [ApplicationScopedSetting()]
        [DefaultSettingValue("20001231")]
        public string DontShowSubRenewalUntil
        {
            // Kept as a string in yyyyMMdd form, e.g. the default "20001231"; callers must parse
            // it themselves.
            get
            {
                return ((string)(this["DontShowSubRenewalUntil"]));
            }
            set
            {
                this["DontShowSubRenewalUntil"] = value;
            }
        }

        #endregion
    }
}
