/*
 * Reads and writes the Settings, EventLog and DBVersion tables through NPoco. Each method opens a
 * TransactionManager under its own name, takes an IDatabase from it and disposes both on leaving.
 * Only the methods that change data call Commit, and they do so before the using blocks close.
 * Reads return NPoco-mapped Settings, EventLog or DBVersion objects.
 */
using NPoco;
using Obderen.Base.Manager;
using Obderen.Contracts.Criteria;
using Obderen.Contracts.NPoco;
using Obderen.Data.Transaction;
using System.Collections.Generic;
using System.Linq;

namespace Obderen.Data.DAL
{
    public class SettingsDal
    {
        public Settings GetByKey(string key)
        {
            Settings obj;
            using (TransactionManager tmgr = TransactionManager.GetManager("SettingsDal.GetByKey"))
            {
                using (IDatabase db = tmgr.GetDatabase())
                {
                    // Returns null when no row has this key. Key is bracketed because KEY is a
                    // reserved word in SQL Server.
                    obj = db.SingleOrDefault<Settings>("select * from Settings where [Key] = @k", new { k = key });
                }
            }

            return obj;
        }

        public List<Settings> GetList()
        {
            List<Settings> list;
            using (TransactionManager tmgr = TransactionManager.GetManager("SettingsDal.GetList"))
            {
                using (IDatabase db = tmgr.GetDatabase())
                {
                    list = db.Fetch<Settings>("select * from Settings");
                }
            }

            return list;
        }

        public void SaveList(List<Settings> list)
        {
            using (TransactionManager tmgr = TransactionManager.GetManager("SettingsDal.SaveList"))
            {
                using (IDatabase db = tmgr.GetDatabase())
                {
                    // New objects are inserted first. Existing objects are then updated only when
                    // dirty, so unchanged rows send no statement, and a new object is never also
                    // updated.
                    foreach (Settings obj in list.Where(x => x.IsNewNP))
                    {
                        db.Insert(obj);
                    }

                    foreach (Settings obj in list.Where(x => !x.IsNewNP && x.IsDirtyNP))
                    {
                        db.Update(obj);
                    }

                    // A single commit after both loops covers all the inserts and updates
                    // together.
                    tmgr.Commit();
                }
            }
        }

        public void DeleteAll()
        {
            using (TransactionManager tmgr = TransactionManager.GetManager("SettingsDal.DeleteAll"))
            {
                using (IDatabase db = tmgr.GetDatabase())
                {
                    // No filter, so every Settings row is removed.
                    db.Execute("delete Settings");
                    tmgr.Commit();
                }
            }
        }

        public List<EventLog> GetEventLogList(EventLogCriteria criteria)
        {
            List<EventLog> list; 
            using (TransactionManager tmgr = TransactionManager.GetManager("SettingsDal.GetEventLogList"))
            {
                using (IDatabase db = tmgr.GetDatabase())
                {
                    // The left outer join keeps log rows whose EmployeeId matches no Employee. For
                    // those rows EmployeeName comes back null.
                    string sql = @"select el.*, e.Name + ' ' + e.Surname as EmployeeName 
                               from EventLog el
                               left outer join Employee e on e.Id = el.EmployeeId";
                    SqlBuilder builder = new SqlBuilder();
                    var template = builder.AddTemplate(sql + " where /**where**/ order by el.Id");

                    if (criteria.EmployeeId.HasValue)
                    {
                        builder.Where("el.EmployeeId = @0", criteria.EmployeeId.Value);
                    }

                    if (criteria.DateFrom.HasValue)
                    {
                        // The lower date bound is inclusive.
                        builder.Where("el.Created >= @0", criteria.DateFrom.Value);
                    }

                    if (criteria.DateTo.HasValue)
                    {
                        // The upper bound is inclusive too.
                        builder.Where("el.Created <= @0", criteria.DateTo.Value);
                    }

                    if (criteria.TypeList != null && criteria.TypeList.Any())
                    {
                        // TypeList values are written into the SQL text, not passed as parameters.
                        // For example, a list of 1, 2 and 3 gives "el.TypeId in (1, 2, 3)". A null
                        // or empty list adds no type filter.
                        builder.Where(string.Format("el.TypeId in ({0})", string.Join(", ", criteria.TypeList)));
                    }

                    list = db.Fetch<EventLog>(template);
                }
            }

            return list;
        }

        public List<DBVersion> GetDBVersionList(bool onlyNotShown)
        {
            List<DBVersion> list;
            using (TransactionManager tmgr = TransactionManager.GetManager("SettingsDal.GetDBVersionList"))
            {
                using (IDatabase db = tmgr.GetDatabase())
                {
                    if (onlyNotShown)
                    {
                        // When onlyNotShown is true, only rows with ShowMsg = 1 are returned.
                        list = db.Fetch<DBVersion>("select * from DBVersion where ShowMsg = 1");
                    }
                    else
                    {
                        list = db.Fetch<DBVersion>("select * from DBVersion");
                    }
                }
            }

            return list;
        }

        public void Save(DBVersion obj)
        {
            using (TransactionManager tmgr = TransactionManager.GetManager("SettingsDal.Save DBVersion"))
            {
                using (IDatabase db = tmgr.GetDatabase())
                {
                    // NPoco's Save decides between insert and update based on whether obj is new.
                    db.Save(obj);
                    tmgr.Commit();
                }
            }
        }
    }
}
