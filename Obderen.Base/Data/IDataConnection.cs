/*
 * Declares a disposable database connection that exposes its connection, adapter and a settable
 * transaction, and creates commands.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Obderen.Base.Data
{
    public interface IDataConnection : IDisposable
    {
        IDbTransaction Transaction { get; set; }
        IDbConnection Connection { get; }
        IDbDataAdapter Adapter { get; }
        string User { get; set; }
        string DbName { get; }
        /// <summary>
        /// Reports whether the object has already been disposed.
        /// </summary>
        bool IsDisposed { get; }

        IDbCommand CreateCommand();
        void Commit();
        void Rollback();
        void Close();
    }
}
