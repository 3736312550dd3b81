/*
 * Read-write application settings covering the setup wizard, license expiry, update channel and
 * auto-updater options.
 */
using System;

namespace Obderen.Contracts
{
    public interface IApplicationSSSettings
    {
        bool SettingsWizardNeeded { get; set; }
        DateTime LicenseValidTo { get; set; }
        bool UseBetaChannel { get; set; }
        bool ConfirmBeforeAutoUpdateFileTranfer { get; set; }
        bool EnableAutoUpdater { get; set; }
        /// <summary>
        /// Unlike LicenseValidTo, this date-like value is typed as a string.
        /// </summary>
        String DontShowSubRenewalUntil { get; set; }
    }
}
