using Obderen.Properties;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using Obderen.Base.Data;
using Obderen.Contracts.Consts;

namespace Obderen.DataAccess
{
    /// <summary>
    /// Connection settings for the local SQL Server Compact database.
    /// </summary>
    public class DbConnectionManagerSQLCE : IConnectionManager
    {
        public DBProviderType DBProvider => DBProviderType.SqlCE;

        /// <summary>
        /// The name argument is ignored, and every call returns the same setting. The token
        /// "obsaren" is replaced with "PASSWORD_PLACEHOLDER" before the string is returned, so the
        /// stored setting must contain that exact, case-sensitive token.
        /// </summary>
        public string GetConnectionString(string name)
        {
            return Properties.Settings.Default.dbConnectionString.Replace("obsaren", "PASSWORD_PLACEHOLDER");
        }

        /// <summary>
        /// Returns a new connection with no connection string set. The caller must assign one and
        /// open it, and also dispose of it.
        /// </summary>
        public IDbConnection GetConnection()
        {
            return new SqlCeConnection();
        }

        public IDbDataAdapter GetDataAdapter()
        {
            return new SqlCeDataAdapter();
        }
    }

    /// <summary>
    /// Connection settings for the SQL Server database. This is the counterpart of the Compact
    /// manager, with the same members.
    /// </summary>
    public class DbConnectionManagerSQL : IConnectionManager
    {
        public DBProviderType DBProvider => DBProviderType.MSSQLServer;

        /// <summary>
        /// The name argument is ignored, and the setting is returned unchanged.
        /// </summary>
        public string GetConnectionString(string name)
        {
            return Properties.Settings.Default.dbConnectionStringSQL;
        }

        public IDbConnection GetConnection()
        {
            return new SqlConnection();
        }

        public IDbDataAdapter GetDataAdapter()
        {
            return new SqlDataAdapter();
        }
    }
}
