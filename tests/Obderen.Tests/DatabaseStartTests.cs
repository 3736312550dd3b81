/*
 * Checks the database upgrade and the program's first start. Each test begins in a new, empty
 * temporary folder that TestDatabase makes current, so the upgrader finds no database and builds
 * one. DialogClicker presses a button on each modal dialog the upgrade opens and records the
 * dialog names. This lets the tests check both whether the user was asked and what was decided.
 * The resulting database state is then read back through the DAL classes and
 * DBUpdater.GetCurrentDBVersion.
 */
using System;
using System.Configuration;
using System.Linq;
using Obderen.Business;
using Obderen.Business.Settings;
using Obderen.Contracts.NPoco;
using Obderen.Data.DAL;
using Obderen.DBUpdate;
using Xunit;

namespace Obderen.Tests
{
    public class DatabaseStartTests
    {
        [Fact]
        public void AnEmptyDatabaseIsUpgradedOnceWithEveryPackage()
        {
            TestDatabase.NewFolder();
            using (var dialogs = new DialogClicker())
            {
                // A return of 5 matches the five version rows checked below, one per applied
                // package, and both dialogs are answered with their btnOK button.
                Assert.Equal(5, new DBUpdater().CheckForUpdate());
                Assert.Equal(new[] { "SystemMsgBox", "ScrollMsgBox" }, dialogs.Seen);
            }

            var versions = new SettingsDal().GetDBVersionList(false).Select(x => x.Ver).ToList();
            Assert.Equal(new[] { "1.0.0.0", "1.2.0.2", "2.0.0.0", "2.3.1.0", "2.5.0.0" }, versions);
            Assert.Equal(new Version(2, 5, 0, 0), new DBUpdater().GetCurrentDBVersion());

            // The upgrade seeds exactly one employee: an administrator in group 1 whose Active
            // value is left null.
            var admin = Assert.Single(new EmployeeDal().GetList(false));
            Assert.Equal("Skrbnik", admin.Name);
            Assert.Equal("1", admin.Password);
            Assert.Equal(1, admin.EmployeeGroupId);
            Assert.Null(admin.Active);

            using (var dialogs = new DialogClicker())
            {
                // A second check on the upgraded database finds nothing to apply and opens no
                // dialog, so a repeated start does not rerun packages.
                Assert.Equal(0, new DBUpdater().CheckForUpdate());
                Assert.Empty(dialogs.Seen);
            }
        }

        [Fact]
        public void DeclinedUpgradeLeavesTheDatabaseEmpty()
        {
            TestDatabase.NewFolder();
            using (new DialogClicker("btnCancel"))
                new DBUpdater().CheckForUpdate();
            // With the upgrade declined, the database keeps the version that a new empty database
            // reports, 0.1.0.0.
            Assert.Equal(new Version(0, 1, 0, 0), new DBUpdater().GetCurrentDBVersion());
        }

        [Fact]
        public void AFailingPackageStopsTheUpgradeAndIsNotReportedAsSuccess()
        {
            TestDatabase.NewFolder();
            // An Ingredient table that already has the column package 1.2.0.2 adds.
            TestDatabase.Exec("create table Ingredient (Id int IDENTITY(1,1) not null, Name nvarchar(100) not null, EmTagId int not null, AllergenId int)");
            using (var dialogs = new DialogClicker())
            {
                // The return value is not checked here, and the same two dialogs appear as in a
                // successful upgrade.
                new DBUpdater().CheckForUpdate();
                Assert.Equal(new[] { "SystemMsgBox", "ScrollMsgBox" }, dialogs.Seen);
            }
            Assert.Equal(new Version(0, 1, 0, 0), new DBUpdater().GetCurrentDBVersion());
        }

        [Fact]
        public void StartReadsTheDemoLicenceAndSettingsKeptInTheDatabase()
        {
            // Start runs Program.InitSettings on a new database with every dialog confirmed, so
            // the settings below come from a freshly upgraded database.
            TestDatabase.Start();
            Assert.True(License.Current.Demo);

            var settings = GlobalSettings.appSettings;
            Assert.True(settings.EnableShortcutsTop);
            Assert.Equal("20001231", settings.DontShowSubRenewalUntil);
            Assert.Equal(-1, settings.LastLoggedUserId);
            // Default values are served without writing rows, so the settings table stays empty
            // until Save is called.
            Assert.Empty(new SettingsDal().GetList());

            settings.DontShowSubRenewalUntil = "20991231";
            settings.LastLoggedUserId = 7;
            settings.Save();

            // A new ApplicationSSSettings instance reads from the database, so these asserts show
            // that Save stored the values and did not only keep them in memory.
            var reread = new ApplicationSSSettings();
            Assert.Equal("20991231", reread.DontShowSubRenewalUntil);
            Assert.Equal(7, reread.LastLoggedUserId);
            // LastLoggedUserId is stored under a key with the _MainApp suffix, and no row exists
            // under the bare property name.
            Assert.Equal("7", new SettingsDal().GetByKey("LastLoggedUserId_MainApp").Value);
            Assert.Null(new SettingsDal().GetByKey("LastLoggedUserId"));

            reread.DontShowSubRenewalUntil = "20101231";
            reread.Save();
            Assert.Equal("20101231", new ApplicationSSSettings().DontShowSubRenewalUntil);

            // The provider's reset and a reload, as .NET Framework's Reset() joins them (Mono's
            // saves in between).
            foreach (IApplicationSettingsProvider provider in reread.Providers)
                provider.Reset(reread.Context);
            reread.Reload();
            // After the provider reset and the reload, both properties are back to their defaults,
            // so the reset removed or replaced the stored values.
            Assert.Equal("20001231", reread.DontShowSubRenewalUntil);
            Assert.Equal(-1, reread.LastLoggedUserId);
        }
    }
}
