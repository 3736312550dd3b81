/*
 * Reads and writes menus and their menu items through NPoco. Each method opens a named
 * TransactionManager and gets a database from it, and write methods commit before disposal.
 * GetMenuList builds its filter at run time from MenuCriteria with SqlBuilder, including
 * subqueries over menu items and their ingredients. GetMenuComplete combines GetMenu with
 * GetMenuItemList.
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
    public class MenuDal
    {
        /// <summary>
        /// Single throws unless exactly one menu has this id; the left join keeps menus without a
        /// category, leaving CategoryName null.
        /// </summary>
        public Menu GetMenu(Int32 id)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MenuDal.GetMenu"))
            {
                using (var db = tm.GetDatabase())
                {
                    return db.Single<Menu>(@"select m.*, c.Name as CategoryName 
                                            from Menu m
                                            left join Category c on c.Id = m.CategoryId
                                            where m.Id = @id", new { id });
                }
            }
        }

        /// <summary>
        /// Lists menus ordered by Name; each criterion that is set adds one condition, joined with
        /// the others by AND, and unset ones add none.
        /// </summary>
        public List<Menu> GetMenuList(MenuCriteria criteria)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MenuDal.GetMenuList"))
            {
                using (var db = tm.GetDatabase())
                {
                    var str = $@"select m.*, c.Name as CategoryName 
                                            from Menu m
                                            left join Category c on c.Id = m.CategoryId";

                    var whereSql = new NPoco.SqlBuilder();
                    var template = whereSql.AddTemplate(str + " where /**where**/ order by m.Name");

                    if (criteria.CategoryId != null)
                    {
                        whereSql.Where("m.CategoryId = @0", criteria.CategoryId.Value);
                    }

                    if (!string.IsNullOrWhiteSpace(criteria.SearchTxt))
                    {
                        // The text is wrapped in % for a contains match on name or description:
                        // "soup" becomes "%soup%". The one argument serves both uses of @0.
                        whereSql.Where("m.Description like @0 OR m.Name like @0", $"%{criteria.SearchTxt}%");
                    }

                    if (criteria.ExcludeAlergenIds != null)
                    {
                        // Drops any menu that has at least one ingredient whose AllergenId,
                        // AllergenId2 or AllergenId3 is in the list. NPoco expands the list into
                        // the IN clause, and the three union branches cover the three columns.
                        // Example: excluding allergen 3 removes a menu whose only match is an
                        // ingredient with AllergenId2 = 3.
                        whereSql.Where("not exists (select * from menuitem mi inner join ingredient i on i.id = mi.ingredientid where mi.menuid = m.id and i.AllergenId in (@0) union all select * from menuitem mi inner join ingredient i on i.id = mi.ingredientid where mi.menuid = m.id and i.AllergenId2 in (@0) union all select * from menuitem mi inner join ingredient i on i.id = mi.ingredientid where mi.menuid = m.id and i.AllergenId3 in (@0))", criteria.ExcludeAlergenIds);
                    }

                    // The comparison with true means null and false both add no filter; when true,
                    // a menu stays only if at least one ingredient has LocalProduction = 1.
                    if (criteria.HasLocalProduction == true)
                    {
                        whereSql.Where($@"exists (select * from menuitem mi inner join ingredient i on i.id = mi.ingredientid where mi.menuid = m.id and i.LocalProduction = 1)");
                    }

                    // Same rule for organic ingredients; with both flags set, both conditions must
                    // hold, though different ingredients may satisfy them.
                    if (criteria.HasOrganicProduction == true)
                    {
                        whereSql.Where($@"exists (select * from menuitem mi inner join ingredient i on i.id = mi.ingredientid where mi.menuid = m.id and i.OrganicProduction = 1)");
                    }

                    return db.Fetch<Menu>(template);
                }
            }
        }

        /// <summary>
        /// Loads items for several menus at once by expanding the id list into the IN clause, with
        /// ingredient name, EM tag short description, production flags and allergen ids; the left
        /// joins keep items with no ingredient or tag, leaving those columns null.
        /// </summary>
        public List<MenuItem> GetMenuItemList(List<Int32> menuId)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MenuDal.GetMenuItemList"))
            {
                using (var db = tm.GetDatabase())
                {
                    return db.Fetch<MenuItem>(@"select mi.*, i.Name as IngredientName, e.ShortDesc as IngredientEMName, i.LocalProduction, i.OrganicProduction, i.AllergenId, i.AllergenId2, i.AllergenId3
                                                    from MenuItem mi
                                                    left join Ingredient i on i.Id = mi.IngredientId
                                                    left join EMTag e on e.Id = i.EmTagId
                                                    where mi.MenuId in (@mid)", new { mid = menuId });
                }
            }
        }

        /// <summary>
        /// Loads one menu and attaches its items by passing the id as a one-element list to
        /// GetMenuItemList.
        /// </summary>
        public Menu GetMenuComplete(Int32 id)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MenuDal.GetMenuComplete"))
            using (var db = tm.GetDatabase())
            {
                var entity = this.GetMenu(id);
                if (entity != null)
                {
                    entity.MenuItems = this.GetMenuItemList(new List<Int32> { id });
                }

                return entity;
            }
        }

        /// <summary>
        /// Inserts the menu when NPoco treats it as new and updates it otherwise.
        /// </summary>
        public void Save(Menu menu)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MenuDal.Save Menu"))
            using (var db = tm.GetDatabase())
            {
                db.Save(menu);
                tm.Commit();
            }
        }

        public void Delete(Menu menu)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MenuDal.Delete Menu"))
            using (var db = tm.GetDatabase())
            {
                db.Delete(menu);
                tm.Commit();
            }
        }

        public void Save(MenuItem bi)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MenuDal.Save MenuItem"))
            using (var db = tm.GetDatabase())
            {
                db.Save(bi);
                tm.Commit();
            }
        }

        public void Insert(MenuItem bi)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MenuDal.Insert MenuItem"))
            using (var db = tm.GetDatabase())
            {
                db.Insert(bi);
                tm.Commit();
            }
        }

        public void Delete(MenuItem bi)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MenuDal.Delete MenuItem"))
            using (var db = tm.GetDatabase())
            {
                db.Delete(bi);
                tm.Commit();
            }
        }

        /// <summary>
        /// Deletes first, then inserts IsNewNP items, then updates existing items flagged
        /// IsDirtyNP, all before one Commit; both lists must be non-null.
        /// </summary>
        public void SaveList(List<MenuItem> list, List<MenuItem> deletedList)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MenuDal.SaveList MenuItem"))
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
        /// Deletes the MenuItem rows before the Menu row so no item is left pointing at a removed
        /// menu; both run before the one Commit.
        /// </summary>
        public void DeleteMenuById(Int32 id)
        {
            using (TransactionManager tm = TransactionManager.GetManager("MenuDal.DeleteMenuById"))
            using (var db = tm.GetDatabase())
            {
                var sql = "delete MenuItem where MenuId = @id";
                db.Execute(sql, new {id});

                sql = "delete Menu where Id = @id";
                db.Execute(sql, new { id });
                tm.Commit();
            }
        }
    }
}
