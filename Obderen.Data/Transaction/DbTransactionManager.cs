/*
 * Transaction manager that owns a database connection for its scope, or reuses one passed in
 * through its DbTransactionInfo. On construction it picks a connection id, from the local
 * application context if one is stored there or else a random one, and creates the connection. On
 * OuterClose it runs the before-commit actions and commits, or rolls back on failure or when no
 * commit was requested. After removal it runs the after-commit actions, and on disposal it closes
 * the connection it created.
 */
using System;
using System.Linq;
using Ninject;
using Obderen.Base;
using Obderen.Base.Data;
using Obderen.Base.Manager;
using Obderen.Contracts.Nested;

namespace Obderen.Data.Transaction
{
    public class DbTransactionManager : TransactionManager
    {
        public IDataConnection Connection { get; set; }

        /// <summary>
        /// Hides the base Info with a typed view, which is null if the base Info is not a
        /// DbTransactionInfo.
        /// </summary>
        public new DbTransactionInfo Info
        {
            get => base.Info as DbTransactionInfo; 
            set => base.Info = value;
        }

        protected DbTransactionManager(string name, string user, IDataConnection connection, int? connectionId) : this(new DbTransactionInfo(name, user, connection, connectionId)) { }
        public DbTransactionManager(DbTransactionInfo info) : base(info)
        {
            if (info.Connection == null)
            {
                if (!info.ConnectionId.HasValue)
                {
                    // Reuses a connection id stored in the local context under this manager's
                    // context key. Otherwise it derives a non-negative id from the hash of a new
                    // Guid.
                    if (ApplicationContext.LocalContext.Contains(GetContextNameConnectionId()))
                    {
                        info.ConnectionId = ApplicationContext.LocalContext[GetContextNameConnectionId()] as int?;
                    }
                    if (!info.ConnectionId.HasValue)
                    {
                        info.ConnectionId = Math.Abs(Guid.NewGuid().GetHashCode());
                    }
                }
                Connection = CreateConnection();
            }
            else
            {
                Connection = info.Connection;
            }
            
        }

        /// <summary>
        /// Builds a DataConnection from Info's user, name, connection string, isolation level and
        /// logging flag, plus a connection and a data adapter from the IConnectionManager. Virtual,
        /// so subclasses can supply another connection.
        /// </summary>
        protected virtual IDataConnection CreateConnection()
        {
            IConnectionManager conManager = NinjectKernel.Instance.Get<IConnectionManager>();
            return new DataConnection(
                Info.User,
                Info.Name,
                Info.ConnectionString,
                conManager.GetConnection(),
                conManager.GetDataAdapter(),
                Info.IsolationLevel,
                Info.LogConnectionState);
        }

        protected override void AppendInfo(TransactionInfo info)
        {
            base.AppendInfo(info);
            // Keeps the connection's User in step with the user of the current info after an info
            // is added; RemoveInfo does the same after one is removed.
            Connection.User = Info.GetUser();
        }

        protected override void RemoveInfo()
        {
            base.RemoveInfo();
            Connection.User = Info.GetUser();
        }

        /// <summary>
        /// Rejects an info that is not a TransactionInfo or that fails ValidateManager for this
        /// manager; a DbTransactionInfo, for example, accepts any DbTransactionManager.
        /// </summary>
        public override void OnRetrieved(INestedInfo info)
        {
            if (!(info is TransactionInfo))
            {
                throw new ArgumentException("Info must be of type TransactionInfo!", "info");
            }
            if (!(info as TransactionInfo).ValidateManager(this, out var err))
            {
                throw new InvalidOperationException(err);
            }
            base.OnRetrieved(info);
        }

        public override void OuterClose()
        {
            base.OuterClose();
            if (Info.UsesExternalConnection)
            {
                return;
            }
            // If a before-commit action or the commit throws, DoCommit is cleared, so later checks
            // such as the one in OnRemoved see false. The connection is then rolled back and the
            // exception is rethrown.
            if (DoCommit)
            {
                try
                {
                    ExecuteBeforeCommitActions();
                    Connection.Commit();
                }
                catch (Exception)
                {
                    DoCommit = false;
                    Connection.Rollback();
                    throw;
                }
            }
            else
            {
                Connection.Rollback();
            }
        }

        public override void OnRemoved(INestedInfo info)
        {
            base.OnRemoved(info);
            if (DoCommit)
            {
                ExecuteAfterCommitActions();
            }
        }

        /// <summary>
        /// Closes and disposes only a connection this manager created; an external connection is
        /// left open.
        /// </summary>
        public override void OnDisposed()
        {
            if (Info.UsesExternalConnection)
            {
                return;
            }
            Connection.Close();
            Connection.Dispose();
        }
    }
}
