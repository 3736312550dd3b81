/*
 * Tests the updater and licensing clients. For each test, LicensingTests points
 * WebRequest.DefaultWebProxy at a local LicenceServer and restores the saved proxy in Dispose, so
 * the clients' HTTP calls reach that server. The server's answers give no price, refuse orders and
 * report no new version. UpdaterMsgBoxTests drives the updater's message box with a Forms timer.
 * FinishUpdateTests builds an installation folder and a temp folder with an update list, then
 * checks how FinishUpdateByCopy applies each entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml.Serialization;
using LanbeNo.PriviTorActivation;
using ObsaRen.Updater;
using Xunit;

namespace Obderen.Tests
{
    /// <summary>
    /// The licensing calls go to the stand-in through a proxy, as the programs do with http_proxy.
    /// </summary>
    public class LicensingTests : IDisposable
    {
        private readonly LicenceServer.LicenceServer server = new LicenceServer.LicenceServer(0);
        /// <summary>
        /// The proxy in effect before the test is kept so that Dispose can put it back, because
        /// DefaultWebProxy applies to the whole process.
        /// </summary>
        private readonly IWebProxy savedProxy = WebRequest.DefaultWebProxy;

        public LicensingTests()
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = savedProxy;
            server.Dispose();
        }

        [Fact]
        public void TheServiceGivesNoPriceAndRefusesTheOrder()
        {
            // Whatever host the URL names, the request goes through the proxy to the local server.
            var client = new SimpleLicence { Url = "http://licensing.example/Activation/SimpleLicence.svc", Timeout = 5000 };
            var price = client.GetPrice("2.5.0.0", "DEMO/2019 ", Guid.Empty.ToString(), 4, true, 1, true, "Obderen");
            // AmountSpecified being false means the response carries no amount at all.
            Assert.False(price.AmountSpecified);

            var order = client.PlaceOrder("2.5.0.0", "DEMO/2019 ", Guid.Empty.ToString(), 4, true, 1, true,
                "ana@novak.si", "041 000 000", "", "sl", "Obderen");
            Assert.False(order.Success);
            Assert.False(string.IsNullOrEmpty(order.Error));
        }

        [Fact]
        public void UpdateChecksFindNoNewVersion()
        {
            Assert.Equal((int)UpdateRet.NoNewVersions,
                Update.CheckForNewVersion(false, Path.GetTempPath(), "2.5.0.0", "DEMO/2019 ", Guid.Empty.ToString(), 4));

            // When a server answers, Do returns a result object with Success false, an error text
            // and no versions, unlike the null it gives when nothing answers.
            var result = new LanbeNo.Check().Do("2.5.0.0", "AB12/2019", Guid.Empty.ToString(), 4, 0);
            Assert.False(result.Success);
            Assert.False(string.IsNullOrEmpty(result.Error));
            Assert.Null(result.Versions);
        }
    }

    public class UpdaterMsgBoxTests
    {
        [Fact]
        public void TheMessageBoxShowsItsCaptionMessageAndButtonTexts()
        {
            using (var box = new update.UpdaterMsgBox())
            using (var timer = new Timer { Interval = 50 })
            {
                string[] seen = null;
                // The timer keeps ticking while ShowT waits, because ShowT returns only after the
                // click. The first tick that finds the box visible stops the timer, records the
                // caption, label and button texts, and presses the second button.
                timer.Tick += (s, e) =>
                {
                    if (!box.Visible)
                        return;
                    timer.Stop();
                    var buttons = box.Controls.OfType<Button>().ToList();
                    seen = new[] { box.Text, box.Controls.OfType<Label>().Single().Text, buttons[0].Text, buttons[1].Text };
                    buttons[1].PerformClick();
                };
                timer.Start();
                // ShowT takes the message first, the caption second and then the two button texts,
                // and pressing the second button yields DialogResult.Cancel.
                Assert.Equal(DialogResult.Cancel, box.ShowT("Na voljo je nova različica.", "Posodobitev", "Namesti", "Kasneje"));
                Assert.Equal(new[] { "Posodobitev", "Na voljo je nova različica.", "Namesti", "Kasneje" }, seen);
            }
        }
    }

    public class FinishUpdateTests
    {
        [Fact]
        public void DownloadedFilesAreCopiedAppendedAndDeleted()
        {
            // The folder plays the installation, with a temp subfolder holding the downloaded
            // copies, each named by its file name plus its list index.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obderen-update-" + Guid.NewGuid().ToString("N"))).FullName;
            var temp = Directory.CreateDirectory(Path.Combine(dir, "temp")).FullName;
            File.WriteAllText(Path.Combine(dir, "Obderen.exe"), "old program");
            File.WriteAllText(Path.Combine(temp, "Obderen.exe0"), "new program");
            File.WriteAllText(Path.Combine(dir, "DBUPDATE.TXT"), "first\n");
            File.WriteAllText(Path.Combine(temp, "DBUPDATE.TXT1"), "second\n");
            File.WriteAllText(Path.Combine(dir, "Old.dll"), "old library");
            File.WriteAllText(Path.Combine(dir, "Kept.dll"), "kept");

            var files = new List<Update.FileDownloadStructure>
            {
                Download(dir, temp, "Obderen.exe", 0),
                Download(dir, temp, "DBUPDATE.TXT", 1),
                new Update.FileDownloadStructure { filename = "/Old.dll", localFileName = Path.Combine(dir, "Old.dll"), delete = true },
                new Update.FileDownloadStructure { filename = "/Kept.dll", localFileName = Path.Combine(dir, "Kept.dll") },
            };
            using (var file = File.Create(Path.Combine(temp, "__newVerInfo.bin")))
                new XmlSerializer(typeof(List<Update.FileDownloadStructure>)).Serialize(file, files);

            // FinishUpdateByCopy reads the list serialized to __newVerInfo.bin in temp and applies
            // each entry according to its flags.
            Assert.True(new Update(false, dir, null, "2.5.0.0", null, null, 0).FinishUpdateByCopy());

            Assert.Equal("new program", File.ReadAllText(Path.Combine(dir, "Obderen.exe")));
            // DBUPDATE.TXT is appended to rather than replaced, so the downloaded text follows the
            // existing text.
            Assert.Equal("first\nsecond\n", File.ReadAllText(Path.Combine(dir, "DBUPDATE.TXT")));
            // An entry flagged delete removes the installed file, while an entry with neither flag
            // leaves its file untouched.
            Assert.False(File.Exists(Path.Combine(dir, "Old.dll")));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(dir, "Kept.dll")));
            // The downloaded copies in temp are removed once they have been applied.
            Assert.False(File.Exists(Path.Combine(temp, "Obderen.exe0")));
            Assert.False(File.Exists(Path.Combine(temp, "DBUPDATE.TXT1")));
        }

        /// <summary>
        /// Builds a downloaded entry whose temp name is the file name with the index appended,
        /// matching the files written above.
        /// </summary>
        private static Update.FileDownloadStructure Download(string dir, string temp, string name, int index)
        {
            return new Update.FileDownloadStructure
            {
                filename = "/" + name,
                shortFileName = name,
                localFileName = Path.Combine(dir, name),
                tempFileName = Path.Combine(temp, name + index),
                download = true
            };
        }
    }
}
