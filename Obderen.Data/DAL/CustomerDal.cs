/*
 * Reads and writes Customer rows and each customer's ingredient selections through NPoco. Each
 * method opens its own named TransactionManager scope and takes an IDatabase from it with
 * GetDatabase, which binds that scope's connection transaction. Queries and writes run inside that
 * transaction. Write methods call Commit on the manager inside the using blocks, before the
 * manager is disposed; read methods do not call Commit. Both SaveList overloads run all their
 * deletes before their inserts, within one scope.
 */
using Obderen.Base.Data;
using Obderen.Base.Manager;
using Obderen.Contracts.NPoco;
using Obderen.Data.Transaction;
using NPoco;
using Obderen.Contracts.Criteria;
using System.Collections.Generic;
using System.Linq;

namespace Obderen.Data.DAL
{
    public class CustomerDal
    {
        /// <summary>
        /// Returns every Customer whose TaxNumber equals taxNo exactly, or an empty list when none
        /// match.
        /// </summary>
        public List<Customer> GetListByTaxNumber(string taxNo)
        {
            using (var man = TransactionManager.GetManager("CustomerDal.GetListByTaxNumber"))
            {
                using (var db = man.GetDatabase())
                {
                    return db.Fetch<Customer>("select * from Customer where TaxNumber = @tn", new { tn = taxNo });
                }
            }
        }

        public List<Customer> GetList(CustomerCriteria criteria)
        {
            using (var man = TransactionManager.GetManager("CustomerDal.GetList"))
            {
                using (var db = man.GetDatabase())
                {
                    // Builds the select head. When criteria.Top is set, for example to 10, the
                    // text becomes "select top(10) c.*"; otherwise no row limit is added.
                    var sqlt = $@"
                select {(criteria.Top != null ? $"top({criteria.Top})" : "")} c.* 
                from Customer c 
                ";
                    var sql = new SqlBuilder();
                    var t = sql.AddTemplate(sqlt + " where /**where**/ order by " + (criteria.OrderById == true? "c.Id": "c.Name"));
                    if (criteria.Id != null)
                    {
                        // Parameters are positional, and each Where call numbers its own
                        // parameters from @0.
                        sql.Where("c.Id = @0", criteria.Id.Value);
                    }
                    if (!string.IsNullOrWhiteSpace(criteria.SearchTxt))
                    {
                        // Wraps SearchTxt in % so it matches anywhere in the listed columns, so
                        // "123" becomes "%123%". The extra TaxNumber branch prefixes the pattern
                        // with 'SI', giving "SI%123%". The text is not escaped, so a % or _ typed
                        // by the user acts as a wildcard.
                        sql.Where(@"((Name LIKE @0) OR (Email LIKE @0) OR (Telephone LIKE @0) OR (TaxNumber LIKE @0) OR (TaxNumber LIKE 'SI' + @0) OR (City LIKE @0) OR (Street LIKE @0) OR (PostNumber LIKE @0)) ", "%"+ criteria.SearchTxt + "%");
                    }
                    return db.Fetch<Customer>(t);
                }
            }
        }

        /// <summary>
        /// The caller supplies the LIKE patterns, and no % is added here, so callers pass their own
        /// wildcards. name is matched against the name, contact, note and address columns. taxNo is
        /// matched against TaxNumber both as given and with 'SI' in front. When top is set, it
        /// limits the result with top(n).
        /// </summary>
        public List<Customer> GetListByNameOrTaxNumber(string name, string taxNo, bool orderById, int? top)
        {
            // Holds only the order by clause, which is appended after the WHERE condition.
            string sql = "";
            if (orderById)
            {
                sql += " order by Id";
            }
            else
            {
                sql += " order by Name";
            }
            using (var man = TransactionManager.GetManager("CustomerDal.GetListByTaxNumber"))
            {
                using (var db = man.GetDatabase())
                {
                    return db.Fetch<Customer>($@"select {(top != null? $"top({top})":"")} * from Customer 
                WHERE ((Name LIKE @name) OR
                 (Email LIKE @name) OR
                 (Telephone LIKE @name) OR
                 (Note LIKE @name) OR
                 (TaxNumber LIKE @taxn) OR
                 (TaxNumber LIKE 'SI' + @taxn) OR
                 (City LIKE @name) OR
                 (Street LIKE @name) OR
                 (PostNumber LIKE @name)) {sql}",
                       new { name = name, taxn = taxNo });
                }
            }
        }

        public Customer Get(int id)
        {
            using (var man = TransactionManager.GetManager("CustomerDal.Get"))
            {
                using (var db = man.GetDatabase())
                {
                    // SingleOrDefault returns null when no row has this id.
                    return db.SingleOrDefault<Customer>("select * from Customer where id = @tn", new { tn = id });
                }
            }
        }

        public void Save(Customer c)
        {
            using (var man = TransactionManager.GetManager("CustomerDal.Save"))
            {
                using (var db = man.GetDatabase())
                {
                    // NPoco's Save inserts or updates the row depending on whether its primary key
                    // is already set.
                    db.Save(c);
                    man.Commit();
                }
            }
        }

        /// <summary>
        /// First deletes every item in deletedList. Then it inserts the items flagged IsNewNP and
        /// updates the items that are not new but are IsDirtyNP. Unchanged items are skipped, and
        /// all statements share one transaction.
        /// </summary>
        public void SaveList(List<Customer> list, List<Customer> deletedList)
        {
            using (var man = TransactionManager.GetManager("CustomerDal.SaveList Customer"))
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

        /// <summary>
        /// Returns one row per Ingredient, left-joined to this customer's CustomerIngredient link
        /// if there is one. A linked row has Selected 1 and Id set to the link id; an unlinked row
        /// has Selected 0 and a null Id. Linked ingredients sort first, then all rows sort by name.
        /// CustomerId is taken from the parameter, so unlinked rows carry it too.
        /// </summary>
        public List<CustomerIngredient> GetCustomerIngredientList(int customerId)
        {
            using (var man = TransactionManager.GetManager("CustomerDal.GetCustomerIngredientList"))
            {
                using (var db = man.GetDatabase())
                {
                    var s = $@"
                select ci.Id, @customerId as CustomerId, i.Id as IngredientId, i.Name as IngredientName, case when ci.Id is null then 0 else 1 end as Selected 
                from Ingredient i
                left join CustomerIngredient ci on ci.IngredientId = i.Id and ci.customerId = @customerId
                order by case when ci.Id is null then 0 else 1 end desc, i.Name";
                    return db.Fetch<CustomerIngredient>(s,
                       new { customerId = customerId });
                }
            }
        }

        /// <summary>
        /// Turns the checklist from GetCustomerIngredientList back into link rows. Rows in
        /// deletedList are deleted, and so are existing links (Id &gt; 0) that are now unselected.
        /// New rows (Id 0) that are now selected are inserted, and rows whose state did not change
        /// are left alone. For example, a row loaded with Id 7 and Selected true, then unchecked,
        /// is deleted.
        /// </summary>
        public void SaveList(List<CustomerIngredient> list, List<CustomerIngredient> deletedList)
        {
            using (var man = TransactionManager.GetManager("CustomerDal.SaveList CustomerIngredient"))
            {
                using (var db = man.GetDatabase())
                {
                    foreach (var item in deletedList)
                    {
                        db.Delete(item);
                    }

                    var del = list.Where(x => x.Id > 0 && !x.Selected);
                    foreach (var item in del)
                    {
                        db.Delete(item);
                    }

                    var ins = list.Where(x => x.Id == 0 && x.Selected);
                    foreach (var item in ins)
                    {
                        db.Insert(item);
                    }

                    man.Commit();
                }
            }
        }
    }
}
