/*
 * Describes a database transaction scope: its name, user, optional connection id and connection
 * string. It also holds the isolation level, whether connection state is logged, and optionally an
 * existing connection to reuse. The constructor chain fills in defaults: logging on and
 * ReadCommitted unless given. When no connection or connection string is supplied, the connection
 * string is looked up by name through the IConnectionManager from the Ninject kernel.
 */
using Obderen.Base;
using Obderen.Base.Data;
using Obderen.Base.Manager;
using System.Data;
using Ninject;
using Ninject.Parameters;

namespace Obderen.Data.Transaction
{
    public class DbTransactionInfo : TransactionInfo, IDbTransactionInfo
    {
        public string ConnectionString { get; set; }

        public IDataConnection Connection { get; protected set; }

        /// <summary>
        /// True when the info was built around an existing connection; DbTransactionManager then
        /// does not commit, roll back or close that connection.
        /// </summary>
        public bool UsesExternalConnection => Connection != null;

        public IsolationLevel IsolationLevel { get; set; }

        public bool LogConnectionState { get; set; }

        protected DbTransactionInfo() { }

        public DbTransactionInfo(string name, string user) : this(name, user, (int?)null){ }
        public DbTransactionInfo(string name, string user, int? connectionId) : this(name, user, true, connectionId) { }
        public DbTransactionInfo(string name, string user, bool logConnectionState, int? connectionId) : this(name, user, logConnectionState, connectionId, IsolationLevel.ReadCommitted) { }
        /// <summary>
        /// Takes the name and user from the existing connection's DbName and User.
        /// </summary>
        public DbTransactionInfo(DataConnection connection) : this(connection.DbName, connection.User, connection, null) { }


        public DbTransactionInfo(string name, string user, int? connectionId, IsolationLevel isolationLevel) : this(name, user, true, connectionId, isolationLevel) { }
        public DbTransactionInfo(string name, string user, bool logConnectionState, int? connectionId, IsolationLevel isolationLevel) : this(name, user, logConnectionState, null, connectionId, isolationLevel) { }
        public DbTransactionInfo(string name, string user, IDataConnection connection, int? connectionId) : this(name, user, connection, connectionId, IsolationLevel.ReadCommitted) { }


        protected DbTransactionInfo(string name, string user, IDataConnection connection, int? connectionId, IsolationLevel isolationLevel) : this(name, user, true, connection, connectionId, isolationLevel) { }

        /// <summary>
        /// With a connection, the connection string is copied from the underlying connection.
        /// Without one, it comes from GetConnectionString(name), so the scope name is also used as
        /// the connection name.
        /// </summary>
        protected DbTransactionInfo(string name, string user, bool logConnectionState, IDataConnection connection, int? connectionId, IsolationLevel isolationLevel) : base(name, user, connectionId)
        {
            if (connection == null)
            {
                ConnectionString = GetConnectionString(name);
            }
            else
            {
                ConnectionString = connection.Connection.ConnectionString;
            }
            IsolationLevel = isolationLevel;
            Connection = connection;
            LogConnectionState = logConnectionState;
        }

        public DbTransactionInfo(string name, string user, int? connectionId, string connectionString) : this(name, user, connectionId, connectionString, IsolationLevel.ReadCommitted) { }
        public DbTransactionInfo(string name, string user, int? connectionId, string connectionString, IsolationLevel isolationLevel) : this(name, user, true, connectionId, connectionString, isolationLevel) { }
        /// <summary>
        /// Uses the given connection string as it is, with no IConnectionManager lookup. Connection
        /// stays null, so the manager opens its own connection.
        /// </summary>
        public DbTransactionInfo(string name, string user, bool logConnectionState, int? connectionId, string connectionString, IsolationLevel isolationLevel) : base(name, user, connectionId)
        {
            IsolationLevel = isolationLevel;
            ConnectionString = connectionString;
            LogConnectionState = logConnectionState;
        }

        public override string GetContextName()
        {
            return "";
        }

        /// <summary>
        /// Accepts any DbTransactionManager. For any other manager, it falls back to the base class
        /// check and that check's error message.
        /// </summary>
        public override bool ValidateManager(TransactionManager manager, out string errorMessage)
        {
            if (!(manager is DbTransactionManager))
            {
                return base.ValidateManager(manager, out errorMessage);
            }
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Virtual, so a subclass can resolve connection strings another way. The default resolves
        /// IConnectionManager from the Ninject kernel on every call.
        /// </summary>
        public virtual string GetConnectionString(string name)
        {
            return NinjectKernel.Instance.Get<IConnectionManager>().GetConnectionString(name);
        }
    }
}
