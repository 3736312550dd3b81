/*
 * Supplies DBUpdater with the update packages for the database provider chosen at construction.
 * Each call switches between the static ScriptSQLCE and ScriptSQL sets. GetAllPackages joins the
 * last, previous and older packages into one array, which callers sort by Sequence.
 */
using System.Collections.Generic;

namespace Obderen.DBUpdate
{
    public class IScript
    {
        public enum DBProvider {SQLCompact,SQL}
        //interface omogoca da sql server iz gui izvede serijo scriptov
        private DBProvider provider;

        public IScript(DBProvider dbp)
        {
            this.provider = dbp;
        }

        /// <summary>
        /// Private, so every instance must be built with a provider.
        /// </summary>
        private IScript() {}

        //zadnji paket, ki se drzi v svoži verziji
        public ScriptUpdatePackage GetLastPackage()
        {
            switch (provider)
            {
                case DBProvider.SQLCompact: return ScriptSQLCE.GetLastPackage();
                case DBProvider.SQL: return ScriptSQL.GetLastPackage();
                // Reached only for a value outside the two enum members, which gets null.
                default: return null;
            }
        }
        //predhodni paket do svoži verziji
        public ScriptUpdatePackage GetPreviousPackage()
        {
            switch (provider)
            {
                case DBProvider.SQLCompact: return ScriptSQLCE.GetPreviousPackage();
                case DBProvider.SQL: return ScriptSQL.GetPreviousPackage();
                default: return null;
            }
        }
        //stare verzije paketov, samo za popolnost
        public ScriptUpdatePackage[] GetOldPackages()
        {
            switch (provider)
            {
                case DBProvider.SQLCompact: return ScriptSQLCE.GetOldPackages();
                case DBProvider.SQL: return ScriptSQL.GetOldPackages();
                default: return null;
            }
        }
        public ScriptUpdatePackage[] GetAllPackages()
        {
            // The order is last, previous, then old, not by version or Sequence.
            List<ScriptUpdatePackage> sups = new List<ScriptUpdatePackage>() { GetLastPackage(),GetPreviousPackage()};
            sups.AddRange(GetOldPackages());
            return sups.ToArray();
        }
    }
}
