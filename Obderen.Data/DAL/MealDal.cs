/*
 * Reads and writes planned meals and their plan items through NPoco. Every method opens a
 * TransactionManager under a label naming the operation, takes a database from it and runs its
 * queries. Write methods call Commit before the using blocks close, while reads return without
 * committing. The Complete methods chain a single planned-meal lookup with GetPlanItemList to fill
 * the item list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obderen.Base.Manager;
using Obderen.Contracts.NPoco;
using Obderen.Data.Transaction;
using Obderen.Contracts.Criteria;

namespace Obderen.Data.DAL
{
    /// <summary>
    /// Has no fields, so every call depends only on its arguments and the database.
    /// </summary>
    public class MealDal
    {
        /// <summary>
        /// Loads one planned meal by key with MealName from the joined Meal row; NPoco's Single
        /// throws unless exactly one row comes back, so an unknown id, or a planned meal whose Meal
        /// row is missing, raises rather than returning null.
        /// </summary>
        public PlannedMeal GetPlannedMeal(Int32 id)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.GetMeal"))
            {
                using (var db = tm.GetDatabase())
                {
                    return db.Single<PlannedMeal>(@"select pm.*, m.Name as MealName 
                                            from PlannedMeal pm
                                            inner join Meal m on m.Id = pm.MealId
                                            where pm.Id = @id", new { id });
                }
            }
        }

        /// <summary>
        /// Matches the planned meal of this meal whose Time lies within one minute either side of
        /// dateTime, inclusive: for 12:00:00 that is 11:59:00 through 12:01:00. SingleOrDefault
        /// yields null when nothing falls in the window.
        /// </summary>
        public PlannedMeal GetPlannedMeal(Int32 mealId, DateTime dateTime)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.GetMeal"))
            {
                using (var db = tm.GetDatabase())
                {
                    return db.SingleOrDefault<PlannedMeal>(@"select pm.*, m.Name as MealName 
                                            from PlannedMeal pm
                                            inner join Meal m on m.Id = pm.MealId
                                            where pm.MealId = @id and pm.Time >= @time1 and pm.Time <= @time2 ", new { id = mealId, time1 = dateTime.AddMinutes(-1), time2 = dateTime.AddMinutes(1) });
                }
            }
        }

        /// <summary>
        /// Lists planned meals with MealName, ordered by Time; a null DateFrom or DateTo leaves
        /// that side open, and criteria itself must not be null.
        /// </summary>
        public List<PlannedMeal> GetPlannedMealList(MealCriteria criteria)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.GetPlannedMealList"))
            {
                using (var db = tm.GetDatabase())
                {
                    var str = $@"select pm.*, m.Name as MealName 
                                            from PlannedMeal pm
                                            inner join Meal m on m.Id = pm.MealId";

                    var whereSql = new NPoco.SqlBuilder();
                    var template = whereSql.AddTemplate(str + " where /**where**/  order by pm.Time");

                    if (criteria.DateFrom != null)
                    {
                        // Both bounds are inclusive; each Where call numbers its own argument from
                        // @0.
                        whereSql.Where("pm.Time >= @0", criteria.DateFrom.Value);
                    }
                    
                    if (criteria.DateTo != null)
                    {
                        whereSql.Where("pm.Time <= @0", criteria.DateTo.Value);
                    }

                    return db.Fetch<PlannedMeal>(template);
                }
            }
        }

        /// <summary>
        /// Returns the items of one planned meal by PlanId, with menu name, persons count and
        /// category name; the inner join drops items whose menu row is missing, and the left join
        /// leaves CategoryName null for menus without a category.
        /// </summary>
        public List<PlanItem> GetPlanItemList(Int32 plannedMealId)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.GetPlanItemList"))
            {
                using (var db = tm.GetDatabase())
                {
                    return db.Fetch<PlanItem>(@"select pi.*, m.Name as MenuName, m.Persons as MenuPersons, c.Name as CategoryName
                                                    from PlanItem pi
                                                    inner join Menu m on m.Id = pi.MenuId
                                                    left join Category c on c.Id = m.CategoryId
                                                    where pi.PlanId = @pid", new { pid = plannedMealId });
                }
            }
        }

        /// <summary>
        /// Loads a planned meal and fills MealItems, with both helper reads made while this
        /// method's own manager is open.
        /// </summary>
        public PlannedMeal GetPlannedMealComplete(Int32 id)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.GetPlannedMealComplete"))
            using (var db = tm.GetDatabase())
            {
                
                var entity = this.GetPlannedMeal(id);
                if (entity != null)
                {
                    entity.MealItems = this.GetPlanItemList(id);
                }

                return entity;
            }
        }

        /// <summary>
        /// Finds the meal through the one-minute window, then loads items by the found entity's Id,
        /// because PlanId refers to the planned meal's key, not to mealId.
        /// </summary>
        public PlannedMeal GetPlannedMealComplete(Int32 mealId, DateTime dateTime)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.GetPlannedMealComplete"))
            using (var db = tm.GetDatabase())
            {

                var entity = this.GetPlannedMeal(mealId, dateTime);
                if (entity != null)
                {
                    entity.MealItems = this.GetPlanItemList(entity.Id);
                }

                return entity;
            }
        }

        /// <summary>
        /// Inserts the meal when NPoco treats it as new and updates it otherwise.
        /// </summary>
        public void Save(PlannedMeal meal)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.Save PlannedMeal"))
            using (var db = tm.GetDatabase())
            {
                db.Save(meal);
                tm.Commit();
            }
        }

        public void Delete(PlannedMeal meal)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.Delete PlannedMeal"))
            using (var db = tm.GetDatabase())
            {
                db.Delete(meal);
                tm.Commit();
            }
        }

        public void Save(PlanItem bi)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.Save PlanItem"))
            using (var db = tm.GetDatabase())
            {
                db.Save(bi);
                tm.Commit();
            }
        }

        public void Insert(PlanItem bi)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.Insert PlanItem"))
            using (var db = tm.GetDatabase())
            {
                db.Insert(bi);
                tm.Commit();
            }
        }

        public void Delete(PlanItem bi)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.Delete PlanItem"))
            using (var db = tm.GetDatabase())
            {
                db.Delete(bi);
                tm.Commit();
            }
        }

        /// <summary>
        /// Applies a whole edit of a plan's items under one manager and one Commit: deletions
        /// first, then inserts of IsNewNP items, then updates of existing items flagged IsDirtyNP;
        /// items neither new nor dirty are not written. Both lists must be non-null.
        /// </summary>
        public void SaveList(List<PlanItem> list, List<PlanItem> deletedList)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.SaveList PlanItem"))
            using (var db = tm.GetDatabase())
            {
                foreach (var item in deletedList)
                    db.Delete(item);

                foreach (var item in list.Where(x => x.IsNewNP))
                    db.Insert(item);

                foreach (var item in list.Where(x => !x.IsNewNP && x.IsDirtyNP))
                    db.Update(item);

                tm.Commit();
            }
        }

        /// <summary>
        /// Deletes the PlanItem rows before the PlannedMeal row so no item is left referring to a
        /// removed meal; both statements run before the single Commit.
        /// </summary>
        public void DeletePlannedMealById(Int32 id)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MealDal.DeletePlannedMealById"))
            using (var db = tm.GetDatabase())
            {
                var sql = "delete PlanItem where PlanId = @id";
                db.Execute(sql, new { id });

                sql = "delete PlannedMeal where Id = @id";
                db.Execute(sql, new { id });
                tm.Commit();
            }
        }
    }
}
