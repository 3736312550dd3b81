/*
 * Declares access to named connection strings, database connections, data adapters and the
 * database provider type.
 */
using System.Data;
using Obderen.Contracts.Consts;

namespace Obderen.Base.Data
{
    public interface IConnectionManager
    {
        string GetConnectionString(string name);
        IDbConnection GetConnection();
        IDbDataAdapter GetDataAdapter();
        DBProviderType DBProvider { get; }
    }
}
