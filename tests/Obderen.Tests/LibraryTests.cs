/*
 * Exercises helper libraries one at a time: serial-code hashing and list checks, Util's text and
 * number rules, and the demo licence fallback. It also covers the file logger's level filter,
 * Excel export, reading the installed version from v.txt, the language filter for downloads, and
 * the licence check when no service answers. The logger, Excel and version tests work in fresh
 * temporary paths named with a new Guid, so repeated runs do not share files. SelectLanguage is
 * driven through static calls, so a selection made in its test is not undone afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Obderen.Base;
using Obderen.Base.Util.ExportToExcel;
using Obderen.Business;
using ObsaRen.Updater;
using UpdateCheckLib;
using Xunit;

namespace Obderen.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void SerialCodesMatchTheListAndHonourTheirExpiry()
        {
            // GetCode turns a serial into 40 uppercase hex digits, and a one-character change in
            // the serial gives a different code.
            var code = SimpleShopCrypt.GetCode("AB12/2019");
            Assert.Matches("^[0-9A-F]{40}$", code);
            Assert.NotEqual(code, SimpleShopCrypt.GetCode("AB13/2019"));

            // An entry matches when it equals the code once trailing line breaks are ignored, and
            // unrelated entries such as "X" elsewhere in the array do not prevent the match.
            Assert.True(SimpleShopCrypt.CheckArrayToSerial("AB12/2019", new[] { "X", code + "\r\n" }));
            Assert.False(SimpleShopCrypt.CheckArrayToSerial("AB13/2019", new[] { code }));
            var tomorrow = DateTime.Today.AddDays(1).ToString("ddMMyyyy");
            var yesterday = DateTime.Today.AddDays(-1).ToString("ddMMyyyy");
            // An entry may carry an expiry written as "##" followed by a ddMMyyyy date: tomorrow's
            // date still passes and yesterday's fails.
            Assert.True(SimpleShopCrypt.CheckArrayToSerial("AB12/2019", new[] { code + "##" + tomorrow }));
            Assert.False(SimpleShopCrypt.CheckArrayToSerial("AB12/2019", new[] { code + "##" + yesterday }));

            // The common variant compares the serial itself, trimmed of surrounding spaces,
            // against each entry, and an entry that is only a prefix of it does not match.
            Assert.True(SimpleShopCrypt.CheckArrayToSerialCommon(" AB12 ", new[] { "x", "AB12" }));
            Assert.False(SimpleShopCrypt.CheckArrayToSerialCommon("AB12", new[] { "AB1" }));
        }

        [Fact]
        public void UtilRulesCheckTaxNumbersMailAndBreakText()
        {
            // Only the last digit differs between the accepted 12345679 and the rejected 12345678,
            // so the rule checks more than length; seven digits or an SI prefix are also rejected.
            Assert.True(Util.CheckSITaxNumber("12345679"));
            Assert.False(Util.CheckSITaxNumber("12345678"));
            Assert.False(Util.CheckSITaxNumber("1234567"));
            Assert.False(Util.CheckSITaxNumber("SI123456"));

            // An address with nothing after the @ sign, or one starting with a dot, is rejected.
            Assert.True(Util.EmailIsValid("ana.novak@podjetje.example"));
            Assert.False(Util.EmailIsValid("ana.novak@"));
            Assert.False(Util.EmailIsValid(".ana@podjetje.example"));

            var text = "Napaka pri zadnjem vnosu. Popravite ali izbrišite vnos in nadaljujte.";
            // BreakText wraps at word boundaries into lines of at most 48 characters joined with
            // Environment.NewLine. The first line stops at 40 characters, keeping its trailing
            // space, because the next nine-letter word would bring it to 49.
            var lines = Util.BreakText(text, 48).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(new[] { "Napaka pri zadnjem vnosu. Popravite ali ", "izbrišite vnos in nadaljujte." }, lines);
            // Text that already fits the width comes back unchanged, with no line break added.
            Assert.Equal("Kratko.", Util.BreakText("Kratko.", 48));

            // SplitString cuts fixed-width chunks from the start, and the last chunk holds
            // whatever is left, here 2 of the 10 characters.
            Assert.Equal(new[] { "SI12", "3456", "79" }, Util.SplitString("SI12345679", 4));
            Assert.Equal(new[] { "1234", "5678" }, Util.SplitString("12345678", 4));
        }

        [Fact]
        public void WithoutLicenceFilesTheDemoLicenceIsCurrent()
        {
            // The demo fallback depends on no licence file being in the current folder, which
            // TestDatabase.NewFolder changes for other tests, so this assert guards that
            // precondition.
            Assert.False(File.Exists("Litoolsce.dll"));
            // InitLicense(null) reports failure, and License.Current falls back to the demo
            // licence: its serial ends in a space, its version is 4 and it is not expired.
            Assert.False(new License().InitLicense(null));
            Assert.True(License.Current.Demo);
            Assert.Equal("DEMO/2019 ", License.Current.SerialNumber);
            Assert.Equal(4, License.Current.LicenceVersion);
            Assert.False(License.Current.Expired);
        }

        [Fact]
        public void LoggerWritesOnlyUpToItsLevel()
        {
            var dir = Path.Combine(Path.GetTempPath(), "obderen-log-" + Guid.NewGuid().ToString("N"));
            // With WARNING as the level, Debug and Info lines are dropped. Warning and Error
            // lines, including the exception's message, go to dir in a file named after the
            // current date with the "t" suffix.
            var log = new Logger("Test", "WARNING", "t", dir);
            log.Debug("d-line");
            log.Info("i-line");
            log.Warning("w-line");
            log.Error("e-line", new InvalidOperationException("boom"));

            var text = File.ReadAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + "_t.log"));
            Assert.DoesNotContain("d-line", text);
            Assert.DoesNotContain("i-line", text);
            // Each entry puts the level and the logger's name, each after a | and before a tab,
            // ahead of the message.
            Assert.Contains("|WARNING\t|Test\t|w-line", text);
            Assert.Contains("|ERROR\t|Test\t|e-line", text);
            Assert.Contains("boom", text);
        }

        /// <summary>
        /// Row's properties become the sheet's columns in declaration order, with their names
        /// forming the header row.
        /// </summary>
        public class Row
        {
            public string Name { get; set; }
            public int? Count { get; set; }
        }

        [Fact]
        public void CreateExcelFileWritesAWorkbookFromAList()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            var rows = new List<Row> { new Row { Name = "Moka", Count = 3 }, new Row { Name = "Sol" } };
            Assert.True(CreateExcelFile.CreateExcelDocument(rows, file, new Dictionary<string, string>()));

            using (var doc = SpreadsheetDocument.Open(file, false))
            {
                var sheet = doc.WorkbookPart.Workbook.Sheets.GetFirstChild<Sheet>();
                var data = ((WorksheetPart)doc.WorkbookPart.GetPartById(sheet.Id)).Worksheet.GetFirstChild<SheetData>();
                var texts = new List<string>();
                foreach (var cell in data.Descendants<Cell>())
                    texts.Add(cell.InnerText);
                // The second row's null Count produces no cell at all, so the sheet holds five
                // cells rather than six.
                Assert.Equal(new[] { "Name", "Count", "Moka", "3", "Sol" }, texts);
            }
        }

        [Fact]
        public void CurrentVersionIsReadFromVTxtInItsForms()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var vtxt = Path.Combine(dir, "v.txt");
            // Without a v.txt file, the default version passed in is returned as it is.
            Assert.Equal("2.5.0.0", Update.GetCurrentVersion("2.5.0.0", dir));
            File.WriteAllText(vtxt, "250001");
            // The digits split into the first digit, the second digit, the middle and the last
            // three digits. So 250001 gives 2, 5, 0 and 001, and 2510012 gives 2, 5, 10 and 012,
            // with everything from # onward ignored.
            Assert.Equal("2.5.0.001", Update.GetCurrentVersion("2.5.0.0", dir));
            File.WriteAllText(vtxt, "2510012#SQL");
            Assert.Equal("2.5.10.012", Update.GetCurrentVersion("2.5.0.0", dir));
            File.WriteAllText(vtxt, "25001");
            // A text of five digits, or one with a letter among its digits, is not used, and the
            // default is returned.
            Assert.Equal("2.5.0.0", Update.GetCurrentVersion("2.5.0.0", dir));
            File.WriteAllText(vtxt, "25a001");
            Assert.Equal("2.5.0.0", Update.GetCurrentVersion("2.5.0.0", dir));
        }

        [Fact]
        public void LanguageFilesAreDownloadedOnlyForSelectedLanguages()
        {
            // Files outside Resources are always downloaded, while of the resource folders only de
            // is downloaded at first.
            Assert.True(SelectLanguage.CheckFileDownload("/Obderen.exe"));
            Assert.True(SelectLanguage.CheckFileDownload("/help.chm"));
            Assert.True(SelectLanguage.CheckFileDownload("/Resources/de/Obderen.resources.dll"));
            Assert.False(SelectLanguage.CheckFileDownload("/Resources/sl/Obderen.resources.dll"));
            // After AddLanguageManual is called with an empty string, later checks also allow the
            // sl and en resource folders.
            SelectLanguage.AddLanguageManual("");
            Assert.True(SelectLanguage.CheckFileDownload("/Resources/sl/Obderen.resources.dll"));
            Assert.True(SelectLanguage.CheckFileDownload("/Resources/en/Obderen.resources.dll"));
        }

        [Fact]
        public void LicenceCheckGivesNullWhenTheServiceCannotBeReached()
        {
            // With no proxy redirecting it, the check cannot reach its service and returns null
            // rather than a result object.
            Assert.Null(new LanbeNo.Check().Do("2.5.0.0", "AB12/2019", Guid.Empty.ToString(), 4, 0));
        }
    }
}
