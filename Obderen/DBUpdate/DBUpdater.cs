/*
 * Brings the database schema up to the program's assembly version by running versioned SQL script
 * packages. CheckForUpdate compares the highest version recorded in the database with the assembly
 * version. It picks the packages still to run from IScript and hands them to UpdatePackages, which
 * asks the user and then runs each package through UpdatePackage in its own transaction. Each
 * committed package is recorded as a version row by ConfirmDBVersion. Rows that cannot be saved
 * yet wait in the unconfirmed list, which lives as long as the DBUpdater instance.
 * RecheckAllUpdates offers a manual pass over every package that has no version row.
 */
using Obderen.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obderen.Base.Manager;
using Obderen.Base;
using System.Reflection;
using System.Data;
using Obderen.Contracts.NPoco;
using Obderen.Data.Transaction;
using Obderen.Settings;

namespace Obderen.DBUpdate
{
    public class DBUpdater
    {
        /// <summary>
        /// Set to SQLCompact by the constructor; it selects which script set IScript returns.
        /// </summary>
        private IScript.DBProvider provider;
        /// <summary>
        /// Packages whose version row could not be saved yet; kept across UpdatePackage calls on
        /// this instance so that a later successful save records them too.
        /// </summary>
        private readonly List<ScriptUpdatePackage> unconfirmed = new List<ScriptUpdatePackage>();
        public DBUpdater()
        {
            provider = IScript.DBProvider.SQLCompact;
        }

        //returns number of updates done
        public int CheckForUpdate()
        {
            Program.log.Info("CheckForUpdate");
            IScript iScript = new IScript(provider);
            Version assyVersion = this.GetType().Assembly.GetName().Version;
            Version curDBVersion = GetCurrentDBVersion();

            // A database newer than the program gets a warning and -1, and no script runs.
            if (curDBVersion > assyVersion)
            {
                SystemMsgBox msgb = new SystemMsgBox("DBUPGRADEDETECTEDOLDPROGRAM");
                msgb.ShowDialog();
                return -1;
            }
            if (curDBVersion == assyVersion) return 0;

            // Shortcuts: if the database already matches the last package there is nothing to do,
            // and if it matches the previous package only the last one runs.
            ScriptUpdatePackage lastPackage = iScript.GetLastPackage();
            if (lastPackage.Version == curDBVersion)
                return 0;
            ScriptUpdatePackage previousPackage = iScript.GetPreviousPackage();
            if (previousPackage.Version == curDBVersion)
            {
                UpdatePackages(new ScriptUpdatePackage[] { lastPackage });
                return 1;
            }

            ScriptUpdatePackage[] pendingPackages = (from x in iScript.GetAllPackages()
                                              where x.Version > curDBVersion
                                              orderby x.Sequence
                                              select x).ToArray();

            UpdatePackages(pendingPackages);

            return pendingPackages.Length;
        }

        public Version GetCurrentDBVersion()
        {
            try
            {
                Version ver = (from x in new Obderen.Data.DAL.SettingsDal().GetDBVersionList(false)
                               select new Version(x.Ver)).Max();

                if (ver == null)
                    throw new Exception();
                return ver;
            }
            catch
            {
                return new Version(0, 1, 0, 0);
            }
        }

        /// <summary>
        /// Nothing runs unless the user answers Yes to the first dialog; otherwise the method
        /// returns 0.
        /// </summary>
        private int UpdatePackages(ScriptUpdatePackage[] packages)
        {
            SystemMsgBox msgb = new SystemMsgBox("DBUPDATE2");
            if (msgb.ShowDialog() != DialogResult.Yes)
                return 0;

            int i = 0;
            int statementCount = 0;
            string reports = "";
            foreach (ScriptUpdatePackage sup in packages)
            {
                string report = UpdatePackage(sup, false, ref i);
                // A failed package was rolled back and its error shown; the later packages need its
                // schema, so none of them runs and no success is reported.
                if (report == null)
                    return statementCount;
                reports += report;
                // i is reset per package, so statementCount counts the statements of the committed
                // packages, not packages.
                statementCount += i;
            }
            // The success summary shows the total statement count followed by every package's
            // "RA:" report lines.
            ScrollMsgBox smb = new ScrollMsgBox(ScrollMsgType.Info, "Obderen (posodobitev baze)", "Nadgradnja podatkovne baze uspešno zaključena.",
                        "Nadgradnja zaključena. Izvršenih je bilo: " + statementCount + " posodobitev." + Environment.NewLine +
                        Environment.NewLine + "Podatkovno poročilo:" + Environment.NewLine + reports); smb.ShowDialog();
            return statementCount;
        }

        /// <summary>
        /// Runs one package in a single transaction and records its version before committing. A
        /// failure rolls back, shows the error and returns null.
        /// </summary>
        private string UpdatePackage(ScriptUpdatePackage sup, bool allowConfirmOnError, ref int i)
        {
            Program.log.Info("UpdatePacket :" + sup.VersionStr);
            string sql = "";
            try
            {
                // Commit is reached only after every statement has run; an exception skips it and
                // leaves the using blocks, which dispose the manager and the command.
                using (TransactionManager mgr = TransactionManager.GetManager("DBUpdater.UpdatePacket"))
                using (IDbCommand dbCmd = mgr.GetConnection().CreateCommand())
                {
                    // i counts only non-blank statements that ran or hit a tolerated error.
                    // Because it is passed by ref, the caller sees it even after a failure.
                    i = 0;
                    string results = "";
                    foreach (string stmt in sup.Statements)
                    {
                        // Entries that are blank after trimming are skipped and not counted.
                        sql = stmt.Trim();
                        if (sql == string.Empty) continue;
                        Program.log.Debug(sql);
                        dbCmd.CommandText = sql;
                        int rv = 0;
                        try
                        {
                            rv = dbCmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            Program.log.Error("UpdatePacket: " + sql, ex);
                            // Errors saying an object already exists become negative codes, so a
                            // script re-run against a schema that already has the change keeps
                            // going. The specific messages are tested before the general "already
                            // exists" check, which would also match them. Example: adding a column
                            // that already exists records "RA: -99". Any other error is rethrown
                            // to the outer catch and stops the package.
                            if (ex.Message == "A column ID occurred more than once in the specification." ||
                                ex.Message.StartsWith("Column names in each table must be unique. Column name"))
                                rv = -99;
                            else if (ex.Message.StartsWith("The specified table already exists.") ||ex.Message.StartsWith("There is already an object named"))
                                rv = -98;
                            else if (ex.Message.Contains("already has a primary key"))
                                rv = -97;
                            else if (ex.Message.StartsWith("Constraint already exists."))
                                rv = -96;
                            else if (ex.Message.StartsWith("The specified index already exists."))
                                rv = -95;
                            else if (ex.Message.Contains("already exists"))
                                rv = -100;
                            else throw ex;
                        }
                        // Each statement adds one line holding its affected-row count or one of
                        // the codes above.
                        results += "RA: " + rv.ToString() + "\r\n";
                        i++;
                    }
                    // The version rows are saved before the commit. A package run before the
                    // version table exists (package 2.0.0.0 creates it) stays unconfirmed until a
                    // later package finds the table and confirms it too.
                    unconfirmed.Add(sup);
                    // A failure to save the version rows is only logged; the package still commits
                    // and the unsaved packages stay in the list.
                    try
                    {
                        unconfirmed.ForEach(ConfirmDBVersion);
                        // Reached only if every pending row was saved.
                        unconfirmed.Clear();
                    }
                    catch (Exception ex)
                    {
                        Program.log.Warning("UpdatePacket: version not confirmed yet " + sup.VersionStr, ex);
                    }
                    mgr.Commit();
                    Program.log.Info("UpdatePacket :" + i.ToString() + "\n" + results);
                    return results;
                }
            }
            catch (Exception ex)
            {
                Program.log.Error("DBSQLUpdate:" + sql, ex);
                ScrollMsgBox smb = new ScrollMsgBox(ScrollMsgType.Error, "Napaka pri podatkovni nadgradnji.",
                        "Napaka pri nadgradnji podatkovne baze.", "Podatkovno poročilo:" + Environment.NewLine + ex.Message); smb.ShowDialog();
                // Only the RecheckAllUpdates path passes true, which lets the user record the
                // version even though the scripts failed.
                if (allowConfirmOnError && MessageBox.Show("Potrditev (verzije) izvedene nadgradnje?", "Vprašanje",MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    ConfirmDBVersion(sup);
                }
                
            }
            // Reached only after the error path; null tells UpdatePackages to stop.
            return null;
        }

        public void RecheckAllUpdates()
        {
            // The stored version list is read once, before the loop.
            Obderen.Data.DAL.SettingsDal sDal = new Obderen.Data.DAL.SettingsDal();
            IScript iScript = new IScript(provider);
            var dbVersionList = sDal.GetDBVersionList(false);
            foreach (ScriptUpdatePackage dbupd in (from x in iScript.GetAllPackages()
                                                     orderby x.Sequence
                                                     select x).ToList())
            {
                if (!dbVersionList.Any(x=>x.Ver==dbupd.VersionStr))
                {
                    // Yes runs the package and confirms it, No only records the version row, and
                    // Cancel skips it. A failed run does not stop the loop over the remaining
                    // packages.
                    DialogResult res = MessageBox.Show("Izvedem in potrdim-YES, Samo potrdim-NO, Preskoči-Cancel:"+Environment.NewLine+Environment.NewLine + string.Join(Environment.NewLine, dbupd.Statements), "Manjkajoča posodobitev: " + dbupd.VersionStr, MessageBoxButtons.YesNoCancel);
                    if (res == DialogResult.Yes)
                    {
                        int i = 0;
                        UpdatePackage(dbupd, true, ref i);
                    }
                    if (res == DialogResult.No)
                    {
                        ConfirmDBVersion(dbupd);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one version row tagged with source "App" and the local time. It is static so it
        /// can be passed to List.ForEach.
        /// </summary>
        private static void ConfirmDBVersion(ScriptUpdatePackage sup)
        {
            Obderen.Data.DAL.SettingsDal sDal = new Obderen.Data.DAL.SettingsDal();
            DBVersion dbv = new DBVersion();
            dbv.Ver = sup.VersionStr;
            dbv.Source = "App";
            dbv.Applied = DateTime.Now;
            dbv.ShowMsg = sup.ShowMsg;
            sDal.Save(dbv);
        }

    }
}
