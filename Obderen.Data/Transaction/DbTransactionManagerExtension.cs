/*
 * Extension methods that expose the connection, the transaction or an NPoco IDatabase of a
 * TransactionManager that is a DbTransactionManager. For other managers, GetConnection and
 * GetTransaction return null, while GetDatabase throws. The IDatabase is bound to the connection's
 * current transaction, so its statements run inside the scope.
 */
using System;
using Obderen.Base.Data;
using Obderen.Base.Manager;
using NPoco;
using System.Data.Common;

namespace Obderen.Data.Transaction
{
    public static class DbTransactionManagerExtension
    {
        public static IDataConnection GetConnection(this TransactionManager manager)
        {
            if (!(manager is DbTransactionManager dbMan))
            {
                return null;
            }
            return dbMan.Connection;
        }

        public static DbTransaction GetTransaction(this TransactionManager manager)
        {
            var dbMan = manager as DbTransactionManager;
            if (dbMan == null)
            {
                return null;
            }
            // Also returns null when the connection's Transaction is not a DbTransaction.
            return dbMan.Connection.Transaction as DbTransaction;
        }

        public static IDatabase GetDatabase(this TransactionManager manager)
        {
            if (!(manager is DbTransactionManager dbMan))
            {
                throw new Exception("Cannot create IDatabase on non-database TransactionManager");
            }
            return CreateDatabase(dbMan.Connection);
        }

        /// <summary>
        /// Requires an open transaction on the connection: a null connection throws
        /// ArgumentNullException, and a null Transaction throws NullReferenceException. Each call
        /// builds a new DefaultNPocoDatabase, which the DAL methods dispose with using.
        /// </summary>
        private static IDatabase CreateDatabase(IDataConnection connection)
        {
            if (connection == null || connection.Connection == null)
            {
                throw new ArgumentNullException("connection", "Connection cannot be null!");
            }
            if (connection.Transaction == null)
            {
                throw new NullReferenceException();
            }
            var db = new DefaultNPocoDatabase(connection);
            db.SetTransaction(connection.Transaction as DbTransaction);
            return db;
        }
    }
}
