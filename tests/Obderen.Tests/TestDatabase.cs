using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ninject;
using Obderen.Base;
using Obderen.Base.Manager;
using Obderen.Base.Utils;
using Obderen.Data.Transaction;
using Obderen.DataAccess;
using Xunit;

// The transaction scopes and the settings are process-wide, as in the program.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obderen.Tests
{
    /// <summary>
    /// A fresh folder as the current one, so the program's "Obderen.sdf" is a new database there.
    /// </summary>
    internal static class TestDatabase
    {
        private static bool moduleLoaded;

        public static string NewFolder()
        {
            if (!moduleLoaded)
            {
                NinjectKernel.Instance.Load(typeof(ObderenModule).Assembly);
                Program.log = new Logger("Tests");
                moduleLoaded = true;
            }
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obderen-" + Guid.NewGuid().ToString("N"))).FullName;
            Environment.CurrentDirectory = folder;
            return folder;
        }

        /// <summary>
        /// The program's start on a new database: the upgrade (confirmed), the settings and the
        /// licence.
        /// </summary>
        public static void Start()
        {
            NewFolder();
            using (new DialogClicker())
                Program.InitSettings();
        }

        /// <summary>
        /// Runs a statement with its values as parameters @0, @1, ... and commits.
        /// </summary>
        public static void Exec(string sql, params object[] values)
        {
            using (var tm = TransactionManager.GetManager("TestDatabase.Exec"))
            using (var cmd = tm.GetConnection().CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    cmd.AddWithValue("@" + i, values[i]);
                cmd.ExecuteNonQuery();
                tm.Commit();
            }
        }
    }

    /// <summary>
    /// Presses a button of every modal dialog that opens while it lives, and notes the dialogs.
    /// </summary>
    internal sealed class DialogClicker : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 50 };
        public readonly List<string> Seen = new List<string>();

        public DialogClicker(string button = "btnOK")
        {
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    if (form.Controls.Find(button, true).FirstOrDefault() is Button b)
                    {
                        Seen.Add(form.Name);
                        b.PerformClick();
                    }
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
