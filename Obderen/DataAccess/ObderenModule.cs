using Ninject.Modules;
using Obderen.Base.Data;
using Obderen.Base.Manager;
using Obderen.Data.Transaction;

namespace Obderen.DataAccess
{
    /// <summary>
    /// Loaded by Program from this assembly: the data layer works on the local SQL Server Compact
    /// database through database transaction scopes.
    /// </summary>
    public class ObderenModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IConnectionManager>().To<DbConnectionManagerSQLCE>();
            Bind<TransactionInfo>().To<DbTransactionInfo>();
            Bind<TransactionManager>().To<DbTransactionManager>();
        }
    }
}
