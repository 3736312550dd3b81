/*
 * NPoco Database over the DbConnection held by an IDataConnection. Automatic select generation is
 * switched off, and query failures are logged with the user, the database name and the last
 * command.
 */
using Obderen.Base.Data;
using Obderen.Base;
using Obderen.Contracts;
using NPoco;
using System.Data.Common;
using System;

namespace Obderen.Data.Transaction
{
    public class DefaultNPocoDatabase : Database
    {
        protected IDataConnection conn;

        private static ILog traceLog;

        public DefaultNPocoDatabase(IDataConnection conn) : base(conn.Connection as DbConnection)
        {
            // With EnableAutoSelect off, NPoco does not add a select clause, so every query must
            // spell out its own.
            EnableAutoSelect = false;
            this.conn = conn;
            // Double-checked lock, so the shared static logger is created once even when several
            // instances are built on different threads.
            if (traceLog == null)
            {
                lock (typeof(DefaultNPocoDatabase))
                {
                    if (traceLog == null)
                    {
                        traceLog = new Logger("DefaultNPocoDatabase", null, null, true);
                    }
                }
            }
        }

        protected override void OnException(Exception x)
        {
            // Logs the failure first, then lets the base handling run.
            traceLog.Error(string.Format("Executing Query: {0} {1} {2}", conn.User, conn.DbName, LastCommand), x);
            base.OnException(x);
        }

        protected override void OnExecutedCommand(DbCommand cmd)
        {
            base.OnExecutedCommand(cmd);
        }
    }
}
