/*
 * Reads Employee rows through a named transaction scope, optionally limited to active employees;
 * rows whose Active is null count as inactive.
 */
using Obderen.Base.Data;
using Obderen.Base.Manager;
using Obderen.Contracts.NPoco;
using Obderen.Data.Transaction;
using NPoco;
using System.Collections.Generic;

namespace Obderen.Data.DAL
{
    public class EmployeeDal
    {
        /// <summary>
        /// Matches name as a prefix of Name or Surname, so "Ana" becomes "Ana%". When onlyActive is
        /// set, the active filter is ANDed after the bracketed name condition.
        /// </summary>
        public List<Employee> GetListByName(string name, bool onlyActive)
        {
            using (var man = TransactionManager.GetManager("EmployeeDal.GetListByName"))
            {
                using (var db = man.GetDatabase())
                {
                    return db.Fetch<Employee>($@"select * from Employee e
                {""}
                WHERE ((Name LIKE @name) OR
                 (Surname LIKE @name))
                {(onlyActive? " and coalesce(Active, 0) = 1":"")}
                ",
                       new { name = name + "%"});
                }
            }
        }

        public List<Employee> GetList(bool onlyActive)
        {
            using (var man = TransactionManager.GetManager("EmployeeDal.GetList"))
            {
                using (var db = man.GetDatabase())
                {
                    return db.Fetch<Employee>($@"select * from Employee 
                {""}
                {(onlyActive ? " WHERE coalesce(Active, 0) = 1" : "")}
                ");
                }
            }
        }
    }
}
