/*
 * Generic data access for any NPocoBaseType, using the type's class name as the table name. Each
 * method opens its own named transaction scope and gets an IDatabase bound to that scope's
 * transaction. Write methods call Commit before the scope is disposed. SaveList applies deletes,
 * inserts of new items and updates of dirty items in one transaction.
 */
using Obderen.Base.Manager;
using Obderen.Contracts.NPoco;
using Obderen.Data.Transaction;
using System.Collections.Generic;
using System.Linq;

namespace Obderen.Data.DAL
{
    public class GeneralDal<T>
        where T : NPocoBaseType
    {
        public List<T> GetList()
        {
            using (var man = TransactionManager.GetManager("GeneralDal.GetList"))
            {
                using (var db = man.GetDatabase())
                {
                    // The table name is typeof(T).Name, so T = Allergen reads the table Allergen.
                    return db.Fetch<T>("select * from " + typeof(T).Name);
                }
            }
        }

        /// <summary>
        /// Runs deletes from deletedList first, then inserts the IsNewNP items, then updates the
        /// items that are not new but are IsDirtyNP. Clean items are skipped.
        /// </summary>
        public void SaveList(List<T> list, List<T> deletedList)
        {
            using (var man = TransactionManager.GetManager("GeneralDal.SaveList"))
            {
                using (var db = man.GetDatabase())
                {
                    foreach (var item in deletedList)
                    {
                        db.Delete(item);
                    }

                    var ins = list.Where(x => x.IsNewNP);
                    foreach (var item in ins)
                    {
                        db.Insert(item);
                    }

                    var upd = list.Where(x => !x.IsNewNP && x.IsDirtyNP);
                    foreach (var item in upd)
                    {
                        db.Update(item);
                    }
                    man.Commit();
                }
            }
        }

        public void Save(T obj)
        {
            using (var man = TransactionManager.GetManager("GeneralDal.Save"))
            {
                using (var db = man.GetDatabase())
                {
                    db.Save(obj);
                    man.Commit();
                }
            }
        }

        public void Delete(T obj)
        {
            using (var man = TransactionManager.GetManager("GeneralDal.Delete"))
            {
                using (var db = man.GetDatabase())
                {
                    db.Delete(obj);
                    man.Commit();
                }
            }
        }

        /// <summary>
        /// Runs the given SQL and returns the first column of the first row as an int. It commits
        /// afterwards, so the statement may also change data.
        /// </summary>
        public int ExecuteScalarInt(string sql)
        {
            using (var man = TransactionManager.GetManager("GeneralDal.ExecuteScalarInt"))
            {
                using (var db = man.GetDatabase())
                {
                    var ret = db.ExecuteScalar<int>(sql);
                    man.Commit();
                    return ret;
                }
            }
        }
    }
}
