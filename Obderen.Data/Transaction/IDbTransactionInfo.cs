/*
 * Describes a database transaction's settings: its connection string, connection, isolation level,
 * and whether the connection comes from outside.
 */
using Obderen.Base.Data;
using Obderen.Contracts;
using Obderen.Contracts.Nested;
using System.Data;

namespace Obderen.Data.Transaction
{
    public interface IDbTransactionInfo : ITransactionInfo, INestedInfo
    {
        string ConnectionString { get; set; }

        IDataConnection Connection { get; }

        bool UsesExternalConnection { get; }

        IsolationLevel IsolationLevel { get; set; }
    }
}
