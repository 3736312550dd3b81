/*
 * Opens the connection, begins one transaction on it and enlists every command created through it,
 * so all work through one instance shares that transaction. Callers commit or roll back through
 * the instance, then close and dispose it.
 */
using System;
using System.Data;

namespace Obderen.Base.Data
{
    /// <summary>
    /// An open connection with one transaction begun on it; the commands it creates are enlisted
    /// in that transaction.
    /// </summary>
    public class DataConnection : IDataConnection
    {
        private static readonly Logger log = new Logger("DataConnection", null, null, true);
        /// <summary>
        /// Set once by the constructor; it decides whether opening and closing are written to the
        /// debug log.
        /// </summary>
        private readonly bool logConnectionState;

        public IDbTransaction Transaction { get; set; }
        public IDbConnection Connection { get; private set; }
        public IDbDataAdapter Adapter { get; private set; }
        public string User { get; set; }
        public string DbName { get; private set; }
        public bool IsDisposed { get; private set; }

        public DataConnection(string user, string dbName, string connectionString, IDbConnection connection,
            IDbDataAdapter adapter, IsolationLevel isolationLevel, bool logConnectionState)
        {
            User = user;
            DbName = dbName;
            Connection = connection;
            Adapter = adapter;
            this.logConnectionState = logConnectionState;
            // The connection string has to be set before Open, and the transaction can only be
            // begun on an open connection, so these steps keep this order.
            Connection.ConnectionString = connectionString;
            Connection.Open();
            if (logConnectionState)
                log.Debug($"Open {DbName} {User}");
            Transaction = Connection.BeginTransaction(isolationLevel);
        }

        public IDbCommand CreateCommand()
        {
            var cmd = Connection.CreateCommand();
            // Gives the command the transaction begun in the constructor, so it runs as part of
            // that transaction and not on its own.
            cmd.Transaction = Transaction;
            return cmd;
        }

        public void Commit()
        {
            Transaction.Commit();
        }

        public void Rollback()
        {
            Transaction.Rollback();
        }

        public void Close()
        {
            if (logConnectionState)
                log.Debug($"Close {DbName} {User}");
            Connection.Close();
        }

        public void Dispose()
        {
            // A second call returns here, so the transaction and the connection are disposed at
            // most once.
            if (IsDisposed)
                return;
            Transaction?.Dispose();
            Connection.Dispose();
            IsDisposed = true;
        }
    }
}
