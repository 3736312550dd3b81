/*
 * Checks the data layer and three forms against the database: xUnit makes a new instance for each
 * test, so the constructor's TestDatabase.Start runs before every one. SeedIngredients, SeedMenu
 * and SeedPlannedMeal build data in dependency order. Each saves a parent before its children, so
 * the children can carry the Id that Save filled in. The seeds name rows by fixed ids (category 1,
 * tags and allergens 1 and 2), which match only when those tables start empty. Form tests show a
 * form, drive its grids through non-public DataGridView handlers found by reflection, and answer
 * message boxes with DialogClicker.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Obderen.Contracts.Criteria;
using Obderen.Contracts.NPoco;
using Obderen.Data;
using Obderen.Data.DAL;
using Xunit;
using WinForms = System.Windows.Forms;

namespace Obderen.Tests
{
    /// <summary>
    /// The data layer on a database made by the program's start, with data each test writes.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// A fixed day at midnight: times are built as day plus hours, and
        /// day.AddDays(1).AddTicks(-1) is that day's last tick, so a period from day to it takes
        /// 12:00 and 18:00 but not the next day's 12:00.
        /// </summary>
        private readonly DateTime day = new DateTime(2026, 3, 2);

        public DataTests()
        {
            TestDatabase.Start();
        }

        /// <summary>
        /// IsNewNP marks the customer as one for SaveList to insert; rows edited later are marked
        /// with IsDirtyNP instead, as bled is below.
        /// </summary>
        private static Customer NewCustomer(string name, string taxNumber, string city)
        {
            return new Customer { Name = name, TaxNumber = taxNumber, City = city, IsNewNP = true };
        }

        /// <summary>
        /// Category 1, tags 1 (kg) and 2 (l), allergens 1 and 2; ingredients Moka (kg, allergen 1,
        /// local), Mleko (l, allergen 2, organic) and Sol (kg).
        /// </summary>
        private static Dictionary<string, Ingredient> SeedIngredients()
        {
            // Inserted in this order so that, in empty tables, the category gets Id 1 as SeedMenu
            // expects, kilogram and liter get 1 and 2, and Gluten and Laktoza get 1 and 2; the
            // ingredients below use those numbers directly.
            TestDatabase.Exec("insert into Category (Name) values (@0)", "Glavne jedi");
            TestDatabase.Exec("insert into EMTag (Description, ShortDesc) values (@0, @1)", "kilogram", "kg");
            TestDatabase.Exec("insert into EMTag (Description, ShortDesc) values (@0, @1)", "liter", "l");
            TestDatabase.Exec("insert into Allergen (Name, Description) values (@0, @1)", "Gluten", "");
            TestDatabase.Exec("insert into Allergen (Name, Description) values (@0, @1)", "Laktoza", "");
            var dal = new GeneralDal<Ingredient>();
            var list = new[]
            {
                new Ingredient { Name = "Moka", EmTagId = 1, AllergenId = 1, LocalProduction = true },
                new Ingredient { Name = "Mleko", EmTagId = 2, AllergenId3 = 2, OrganicProduction = true },
                new Ingredient { Name = "Sol", EmTagId = 1 },
            };
            // Save fills in each ingredient's Id, which SeedMenu reads when it links items to a
            // menu.
            foreach (var ingredient in list)
                dal.Save(ingredient);
            // Keyed by name so tests can write i["Moka"]; ToDictionary would throw on a repeated
            // name.
            return list.ToDictionary(x => x.Name);
        }

        /// <summary>
        /// The menu is saved first so menu.Id exists for its items, and CategoryId 1 needs
        /// SeedIngredients to have run. Persons is the head count the item quantities are for; the
        /// calculation test scales it against a plan item's Persons.
        /// </summary>
        private static Menu SeedMenu(string name, decimal persons, params (Ingredient ingredient, decimal quantity)[] items)
        {
            var dal = new MenuDal();
            var menu = new Menu { Name = name, CategoryId = 1, Persons = persons };
            dal.Save(menu);
            foreach (var item in items)
                dal.Save(new MenuItem { MenuId = menu.Id, IngredientId = item.ingredient.Id, Quantity = item.quantity });
            return menu;
        }

        /// <summary>
        /// The meal must already be saved, since its Id is copied here; the planned meal is saved
        /// before its items so they get its Id as PlanId.
        /// </summary>
        private PlannedMeal SeedPlannedMeal(Meal meal, DateTime time, params (Menu menu, decimal persons)[] items)
        {
            var dal = new MealDal();
            var planned = new PlannedMeal { MealId = meal.Id, Time = time, Quantity = 1 };
            dal.Save(planned);
            foreach (var item in items)
                dal.Save(new PlanItem { PlanId = planned.Id, MenuId = item.menu.Id, Persons = item.persons });
            return planned;
        }

        [Fact]
        public void CustomersAreSearchedLimitedSavedAndGuardedByTheirVersion()
        {
            var dal = new CustomerDal();
            // The second list holds rows to delete; it is empty here, and all three customers are
            // new, so all are inserted.
            dal.SaveList(new List<Customer>
            {
                NewCustomer("Mlekarna Bled", "SI12345679", "Bled"),
                NewCustomer("Pekarna Kranj", "87654321", "Kranj"),
                NewCustomer("Kmetija Novak", null, "Bled"),
            }, new List<Customer>());

            // With no criteria, every customer comes back, ordered by name.
            Assert.Equal(new[] { "Kmetija Novak", "Mlekarna Bled", "Pekarna Kranj" }, dal.GetList(new CustomerCriteria()).Select(x => x.Name));
            // Lowercase bled finds both: Mlekarna Bled by its name and Kmetija Novak only by its
            // City.
            Assert.Equal(new[] { "Kmetija Novak", "Mlekarna Bled" }, dal.GetList(new CustomerCriteria { SearchTxt = "bled" }).Select(x => x.Name));
            Assert.Equal("Mlekarna Bled", Assert.Single(dal.GetList(new CustomerCriteria { SearchTxt = "SI12345679" })).Name);
            // The name matches nothing, yet 12345679 finds the customer stored as SI12345679.
            Assert.Equal("Mlekarna Bled", Assert.Single(dal.GetListByNameOrTaxNumber("nothing", "12345679", false, null)).Name);
            // Ordered by Id and cut to one row, the first inserted customer comes back, not
            // Kmetija Novak, who is first by name.
            Assert.Equal("Mlekarna Bled", Assert.Single(dal.GetList(new CustomerCriteria { Top = 1, OrderById = true })).Name);
            var bled = Assert.Single(dal.GetListByTaxNumber("SI12345679"));
            Assert.Equal("Bled", dal.Get(bled.Id).City);

            // This second copy keeps the version the row has before the update below.
            var stale = dal.Get(bled.Id);
            bled.City = "Bled ob jezeru";
            bled.IsDirtyNP = true;
            var kranj = dal.GetListByTaxNumber("87654321").Single();
            // One call updates bled, marked dirty, and deletes kranj, which is in the delete list.
            dal.SaveList(new List<Customer> { bled }, new List<Customer> { kranj });
            Assert.Equal("Bled ob jezeru", dal.Get(bled.Id).City);
            Assert.Null(dal.Get(kranj.Id));

            stale.City = "Lesce";
            // stale still carries the row's old version, so its save is refused and the city from
            // the earlier update stays.
            Assert.Throws<DBConcurrencyException>(() => dal.Save(stale));
            Assert.Equal("Bled ob jezeru", dal.Get(bled.Id).City);
        }

        [Fact]
        public void ASuppliersIngredientsAreSelectedAndUnselected()
        {
            var ingredients = SeedIngredients();
            var dal = new CustomerDal();
            var customer = NewCustomer("Mlekarna Bled", null, "Bled");
            dal.Save(customer);

            // Before any selection, every ingredient is listed by name with Selected false and Id
            // 0, meaning no row is stored for it yet, each already carrying the customer's Id.
            var list = dal.GetCustomerIngredientList(customer.Id);
            Assert.Equal(new[] { "Mleko", "Moka", "Sol" }, list.Select(x => x.IngredientName));
            Assert.All(list, x => { Assert.False(x.Selected); Assert.Equal(0, x.Id); Assert.Equal(customer.Id, x.CustomerId); });

            list.Single(x => x.IngredientName == "Sol").Selected = true;
            list.Single(x => x.IngredientName == "Mleko").Selected = true;
            dal.SaveList(list, new List<CustomerIngredient>());
            list = dal.GetCustomerIngredientList(customer.Id);
            // Selected ingredients now come first, each group by name: Mleko and Sol, then Moka.
            Assert.Equal(new[] { "Mleko", "Sol", "Moka" }, list.Select(x => x.IngredientName));
            Assert.Equal(new[] { true, true, false }, list.Select(x => x.Selected));

            list.Single(x => x.IngredientName == "Sol").Selected = false;
            // The delete list stays empty; clearing Selected and saving is what removes Sol.
            dal.SaveList(list, new List<CustomerIngredient>());
            Assert.Equal(new[] { "Mleko" }, dal.GetCustomerIngredientList(customer.Id).Where(x => x.Selected).Select(x => x.IngredientName));
        }

        [Fact]
        public void MenusAreFilteredByTextCategoryAllergensAndProduction()
        {
            var i = SeedIngredients();
            var palacinke = SeedMenu("Palačinke", 4, (i["Moka"], 0.5m), (i["Mleko"], 1m));
            var kruh = SeedMenu("Kruh", 10, (i["Moka"], 2m), (i["Sol"], 0.05m));
            var juha = SeedMenu("Slana juha", 2, (i["Sol"], 0.01m));
            var dal = new MenuDal();

            Assert.Equal(new[] { "Kruh", "Palačinke", "Slana juha" }, dal.GetMenuList(new MenuCriteria()).Select(x => x.Name));
            Assert.Equal("Glavne jedi", dal.GetMenuList(new MenuCriteria()).First().CategoryName);
            Assert.Equal(new[] { "Slana juha" }, dal.GetMenuList(new MenuCriteria { SearchTxt = "juha" }).Select(x => x.Name));
            Assert.Empty(dal.GetMenuList(new MenuCriteria { CategoryId = 2 }));
            // Excluding allergen 2 drops Palačinke, because Mleko carries allergen 2 in
            // AllergenId3, so that third column is checked too.
            Assert.Equal(new[] { "Kruh", "Slana juha" }, dal.GetMenuList(new MenuCriteria { ExcludeAlergenIds = new List<int> { 2 } }).Select(x => x.Name));
            // Only Slana juha is left, because its only ingredient, Sol, has no allergen.
            Assert.Equal(new[] { "Slana juha" }, dal.GetMenuList(new MenuCriteria { ExcludeAlergenIds = new List<int> { 1, 2 } }).Select(x => x.Name));
            // A menu counts when any of its ingredients is local: Kruh and Palačinke have Moka,
            // while Slana juha has only Sol.
            Assert.Equal(new[] { "Kruh", "Palačinke" }, dal.GetMenuList(new MenuCriteria { HasLocalProduction = true }).Select(x => x.Name));
            Assert.Equal(new[] { "Palačinke" }, dal.GetMenuList(new MenuCriteria { HasOrganicProduction = true }).Select(x => x.Name));

            // Items of both menus come in one list: two from Palačinke and one from Slana juha,
            // each with its ingredient's unit, production flags and allergens.
            var items = dal.GetMenuItemList(new List<int> { palacinke.Id, juha.Id });
            Assert.Equal(3, items.Count);
            var mleko = items.Single(x => x.IngredientName == "Mleko");
            Assert.Equal("l", mleko.IngredientEMName);
            Assert.Equal(1m, mleko.Quantity);
            Assert.True(mleko.OrganicProduction);
            Assert.Equal(2, mleko.AllergenId3);

            Assert.Equal(2, dal.GetMenuComplete(kruh.Id).MenuItems.Count);
            // Deleting a menu takes its items with it, as the empty item list below shows.
            dal.DeleteMenuById(kruh.Id);
            Assert.Equal(new[] { "Palačinke", "Slana juha" }, dal.GetMenuList(new MenuCriteria()).Select(x => x.Name));
            Assert.Empty(dal.GetMenuItemList(new List<int> { kruh.Id }));
        }

        [Fact]
        public void PlannedMealsAreFoundByPeriodAndByMealWithinAMinute()
        {
            var i = SeedIngredients();
            var palacinke = SeedMenu("Palačinke", 4, (i["Moka"], 0.5m));
            var kosilo = new Meal { Name = "Kosilo", Hour = 12 };
            var vecerja = new Meal { Name = "Večerja", Hour = 18 };
            new GeneralDal<Meal>().Save(kosilo);
            new GeneralDal<Meal>().Save(vecerja);
            var monday = SeedPlannedMeal(kosilo, day.AddHours(12), (palacinke, 8m));
            SeedPlannedMeal(vecerja, day.AddHours(18));
            SeedPlannedMeal(kosilo, day.AddDays(1).AddHours(12));
            var dal = new MealDal();

            // The period ends on the day's last tick, so the next day's Kosilo is left out.
            var list = dal.GetPlannedMealList(new MealCriteria { DateFrom = day, DateTo = day.AddDays(1).AddTicks(-1) });
            Assert.Equal(new[] { "Kosilo", "Večerja" }, list.Select(x => x.MealName));
            // With no dates set, all three planned meals are returned.
            Assert.Equal(3, dal.GetPlannedMealList(new MealCriteria()).Count);

            // 50 seconds past the stored 12:00 still finds the lunch. Two minutes past finds
            // nothing, and so does another meal at the same time.
            Assert.Equal(monday.Id, dal.GetPlannedMeal(kosilo.Id, day.AddHours(12).AddSeconds(50)).Id);
            Assert.Null(dal.GetPlannedMeal(kosilo.Id, day.AddHours(12).AddMinutes(2)));
            Assert.Null(dal.GetPlannedMeal(vecerja.Id, day.AddHours(12)));

            var item = Assert.Single(dal.GetPlanItemList(monday.Id));
            Assert.Equal("Palačinke", item.MenuName);
            // MenuPersons is the menu's own 4, while Persons is the 8 planned for this meal.
            Assert.Equal(4m, item.MenuPersons);
            Assert.Equal("Glavne jedi", item.CategoryName);
            Assert.Equal(8m, item.Persons);
            Assert.Single(dal.GetPlannedMealComplete(kosilo.Id, day.AddHours(12)).MealItems);

            item.Persons = 10;
            item.IsDirtyNP = true;
            // The edited item is marked dirty and the added one new, so one call updates the first
            // and inserts the second; they read back as 10, then 2.
            dal.SaveList(new List<PlanItem> { item, new PlanItem { PlanId = monday.Id, MenuId = palacinke.Id, Persons = 2, IsNewNP = true } }, new List<PlanItem>());
            Assert.Equal(new[] { 10m, 2m }, dal.GetPlanItemList(monday.Id).Select(x => x.Persons));

            // Deleting the planned meal removes its items too and leaves only Večerja on that day.
            dal.DeletePlannedMealById(monday.Id);
            Assert.Empty(dal.GetPlanItemList(monday.Id));
            Assert.Single(dal.GetPlannedMealList(new MealCriteria { DateFrom = day, DateTo = day.AddDays(1).AddTicks(-1) }));
        }

        [Fact]
        public void EmployeesAndIngredientsAreFoundByNameActivityTextAndTag()
        {
            var employees = new EmployeeDal();
            // Ana joins the Skrbnik row the database starts with; Skr matches his name and her
            // surname Skrbec.
            new GeneralDal<Employee>().Save(new Employee { Name = "Ana", Surname = "Skrbec", Active = 1 });
            Assert.Equal(new[] { "Skrbnik", "Ana" }, employees.GetListByName("Skr", false).Select(x => x.Name));
            // With true, Skrbnik is left out and only Ana, whose Active is 1, remains;
            // GetList(true) gives the same.
            Assert.Equal(new[] { "Ana" }, employees.GetListByName("Skr", true).Select(x => x.Name));
            Assert.Equal(new[] { "Ana" }, employees.GetList(true).Select(x => x.Name));
            // krb sits inside both Skrbnik and Skrbec yet finds nothing, so the text is matched
            // from the start of a name.
            Assert.Empty(employees.GetListByName("krb", false));

            SeedIngredients();
            var ingredients = new IngredientDal();
            // GetList takes a text and a tag Id, with null meaning no filter; tag 1, kg, keeps
            // Moka and Sol.
            Assert.Equal(new[] { "Mleko", "Moka", "Sol" }, ingredients.GetList(null, null).Select(x => x.Name));
            Assert.Equal(new[] { "Moka", "Sol" }, ingredients.GetList(null, 1).Select(x => x.Name));
            Assert.Equal(new[] { "Mleko", "Moka" }, ingredients.GetList("m", null).Select(x => x.Name));
            // Ingredient text also matches inside a name: ok finds Moka, unlike the employee
            // search above.
            var moka = Assert.Single(ingredients.GetList("ok", 1));
            // The ingredient comes back with its tag's short name and its allergen's name joined
            // in.
            Assert.Equal("kg", moka.EmTagName);
            Assert.Equal("Gluten", moka.AllergenName);
        }

        [Fact]
        public void GeneralDalReadsAndWritesTheTableOfItsType()
        {
            var dal = new GeneralDal<Meal>();
            var zajtrk = new Meal { Name = "Zajtrk", Hour = 7 };
            dal.Save(zajtrk);
            // Malica gets no Hour or Minutes, and its Minutes reads back empty, printed as
            // Malica:.
            var malica = new Meal { Name = "Malica", IsNewNP = true };
            zajtrk.Minutes = 30;
            zajtrk.IsDirtyNP = true;
            // zajtrk, already stored and now marked dirty, is updated; malica, marked new, is
            // inserted.
            dal.SaveList(new List<Meal> { zajtrk, malica }, new List<Meal>());
            Assert.Equal(new[] { "Zajtrk:30", "Malica:" }, dal.GetList().Select(x => x.Name + ":" + x.Minutes));

            dal.Delete(zajtrk);
            Assert.Equal("Malica", Assert.Single(dal.GetList()).Name);
            Assert.Equal(1, dal.ExecuteScalarInt("select count(*) from Meal"));
        }

        [Fact]
        public void DataAccessRenamesTheDefaultRowsAndReadsIds()
        {
            // One row changes, and that renamed row is then the only employee.
            Assert.Equal(1, Data.DataAccess.UpdateDefaultEmployee("Administrator", "Sistem"));
            var admin = new EmployeeDal().GetList(false).Single();
            Assert.Equal("Administrator Sistem", admin.Name + " " + admin.Surname);

            // The names go to the default groups in order; the second, Napredni, becomes the name
            // of the group with ID 2.
            Assert.Equal(0, Data.DataAccess.UpdateDefaultEmployeeGroup("Admin", "Napredni", "Osnovni", "Blagajnik", "Izdaja", "Računovodstvo"));
            Assert.Equal("Napredni", DataAccessHelper.ExecuteScalar("select Name from EmployeeGroup where ID = 2"));
            // Each % and _ is wrapped in brackets and each single quote is doubled: 50% a_b 'x'
            // becomes 50[%] a[_]b ''x''.
            Assert.Equal("50[%] a[_]b ''x''", DataAccessHelper.EscapeLikeValue("50% a_b 'x'"));

            // With no customer stored, the rename changes nothing; once one is saved it changes
            // one row, and customer 1 carries the new name.
            Assert.Equal(0, Data.DataAccess.UpdateDefaultCustomer("Kupec"));
            new CustomerDal().Save(NewCustomer("Prvi", null, null));
            Assert.Equal(1, Data.DataAccess.UpdateDefaultCustomer("Kupec"));
            Assert.Equal("Kupec", new CustomerDal().Get(1).Name);

            // Employee holds only the default row and gives 1; the empty Meal table gives 0.
            Assert.Equal(1, Data.DataAccess.GetMaxId("Employee"));
            Assert.Equal(0, Data.DataAccess.GetMaxId("Meal"));
            // The path is the Data Source value without its quotes; |DataDirectory| is replaced by
            // the application's base directory with the rest kept, and Password plays no part.
            Assert.Equal("Obderen.sdf", Data.DataAccess.GetDBPath("Data Source=\"Obderen.sdf\""));
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory + @"\x.sdf",
                Data.DataAccess.GetDBPath("Data Source=\"|DataDirectory|\\x.sdf\";Password=p"));
        }

        [Fact]
        public void CalculationSumsIngredientsOfThePeriodsPlanItems()
        {
            var i = SeedIngredients();
            var palacinke = SeedMenu("Palačinke", 4, (i["Moka"], 2m), (i["Mleko"], 1m));
            var kruh = SeedMenu("Kruh", 2, (i["Moka"], 0.5m));
            var kosilo = new Meal { Name = "Kosilo" };
            new GeneralDal<Meal>().Save(kosilo);
            SeedPlannedMeal(kosilo, day.AddHours(12), (palacinke, 8m), (kruh, 3m));
            SeedPlannedMeal(kosilo, day.AddHours(13), (kruh, 1m));
            SeedPlannedMeal(kosilo, day.AddDays(1).AddHours(12), (palacinke, 100m));

            // Each item is scaled by planned persons over menu persons and summed per ingredient.
            // Mleko is 1 × 8/4 = 2 l. Moka is 2 × 8/4 + 0.5 × 3/2 + 0.5 × 1/2 = 4 + 0.75 + 0.25 =
            // 5 kg. The next day's 100 persons fall after the period.
            var rows = new Calculation().Calculate(day, day.AddDays(1).AddTicks(-1));
            Assert.Equal(new[] { "Mleko 2 l", "Moka 5 kg" }, rows.Select(x => $"{x.Ingredient} {x.Quantity:0.##} {x.Unit}"));
            // A period with no planned meals gives an empty list.
            Assert.Empty(new Calculation().Calculate(day.AddDays(2), day.AddDays(3)));
        }

        /// <summary>
        /// A user's click on a row's header, as the grid takes it.
        /// </summary>
        private static void ClickRowHeader(WinForms.DataGridView grid, int row)
        {
            // Column -1 is the row header; a point 5 pixels in from its corner lies inside it, so
            // the grid takes the press as one on that header.
            var header = grid.GetCellDisplayRectangle(-1, row, false);
            var click = new WinForms.MouseEventArgs(WinForms.MouseButtons.Left, 1, header.X + 5, header.Y + 5, 0);
            // Down, then up, in the order a real click sends them.
            CallGrid(grid, "OnMouseDown", click);
            CallGrid(grid, "OnMouseUp", click);
        }

        private static void PressDelete(WinForms.DataGridView grid)
        {
            // Delete goes through the grid's own non-public key handling, so the grid treats it as
            // the user's Delete key.
            CallGrid(grid, "ProcessDataGridViewKey", new WinForms.KeyEventArgs(WinForms.Keys.Delete));
        }

        private static void CallGrid(WinForms.DataGridView grid, string method, EventArgs e)
        {
            // The method is found by name and by the exact type of e, so for example
            // OnMouseDown(MouseEventArgs) is picked out; a name that isn't found gives null, and
            // Invoke then throws.
            typeof(WinForms.DataGridView).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null)
                .Invoke(grid, new object[] { e });
        }

        private static WinForms.DataGridView Grid(WinForms.Form form, string name)
        {
            // Searches all nested controls, and Single throws unless exactly one control has the
            // name.
            return (WinForms.DataGridView)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void ASupplierDeletedInTheGridIsAskedAboutAndDeletedOnClosing()
        {
            new CustomerDal().SaveList(new List<Customer> { NewCustomer("Mlekarna Bled", null, "Bled"), NewCustomer("Pekarna Kranj", null, "Kranj") }, new List<Customer>());
            var form = new CustomerList();
            form.Show();
            var grid = Grid(form, "dgvCustomers");
            // Row 1 is Pekarna Kranj, the customer the database no longer holds at the end.
            ClickRowHeader(grid, 1);
            PressDelete(grid);
            // The row leaves the grid at once; the database change comes with closing.
            Assert.Equal(1, grid.Rows.Count);

            // Closing raises one message box, SystemMsgBoxYNC, which DialogClicker answers with
            // btnYes; Seen lists the boxes it met.
            using (var clicker = new DialogClicker("btnYes"))
            {
                form.Close();
                Assert.Equal(new[] { "SystemMsgBoxYNC" }, clicker.Seen);
            }
            Assert.Equal(new[] { "Mlekarna Bled" }, new CustomerDal().GetList(new CustomerCriteria()).Select(x => x.Name));
        }

        [Fact]
        public void PlannedMealsActOnTheMealSelectedByItsRowHeader()
        {
            var i = SeedIngredients();
            var palacinke = SeedMenu("Palačinke", 4, (i["Moka"], 0.5m));
            var kruh = SeedMenu("Kruh", 2, (i["Moka"], 1m));
            var zajtrk = new Meal { Name = "Zajtrk" };
            var kosilo = new Meal { Name = "Kosilo" };
            new GeneralDal<Meal>().Save(zajtrk);
            new GeneralDal<Meal>().Save(kosilo);
            // Both planned meals are set on today's date, and the form lists them on opening;
            // morning comes first, so row 1 is the noon meal.
            var morning = SeedPlannedMeal(zajtrk, DateTime.Today.AddHours(7), (kruh, 2m));
            var noon = SeedPlannedMeal(kosilo, DateTime.Today.AddHours(12), (palacinke, 8m), (kruh, 3m));
            var dal = new MealDal();

            using (var form = new PlannedMeals())
            {
                form.Show();
                var meals = Grid(form, "dgvMeals");
                var items = Grid(form, "dgvItems");
                ClickRowHeader(meals, 1);
                Assert.Equal(new[] { "Palačinke", "Kruh" }, items.Rows.Cast<WinForms.DataGridViewRow>().Select(x => ((PlanItem)x.DataBoundItem).MenuName));
                PressDelete(meals);
                // Delete in the meals grid removes nothing, and both rows stay.
                Assert.Equal(2, meals.Rows.Count);

                // Row 0 of the items grid is Palačinke; deleting it and pressing btnSave leaves
                // noon with only Kruh and morning untouched.
                ClickRowHeader(items, 0);
                PressDelete(items);
                ((WinForms.Button)form.Controls.Find("btnSave", true).Single()).PerformClick();
                Assert.Equal(new[] { "Kruh" }, dal.GetPlanItemList(noon.Id).Select(x => x.MenuName));
                Assert.Single(dal.GetPlanItemList(morning.Id));

                // btnDelete removes the selected noon meal with its items; morning's item stays,
                // as the checks after the form is disposed show.
                ClickRowHeader(meals, 1);
                ((WinForms.Button)form.Controls.Find("btnDelete", true).Single()).PerformClick();
            }
            Assert.Equal(new[] { "Zajtrk" }, dal.GetPlannedMealList(new MealCriteria()).Select(x => x.MealName));
            Assert.Single(dal.GetPlanItemList(morning.Id));
        }

        [Fact]
        public void LoginTakesTheEmployeesPasswordOnly()
        {
            using (var login = new UserLoginForm(-1, true))
            {
                login.Show();
                var password = login.Controls.Find("tbPassword", true).Single();
                var ok = (System.Windows.Forms.Button)login.Controls.Find("btnOK", true).Single();

                // A wrong password leaves no employee chosen, shows lWrongPassword and keeps the
                // form open.
                password.Text = "2";
                ok.PerformClick();
                Assert.Null(login.SelectedEmployee);
                Assert.True(login.Controls.Find("lWrongPassword", true).Single().Visible);
                Assert.True(login.Visible);

                // The right password chooses Skrbnik and sets DialogResult to OK.
                password.Text = "1";
                ok.PerformClick();
                Assert.Equal("Skrbnik", login.SelectedEmployee.Name);
                Assert.Equal(System.Windows.Forms.DialogResult.OK, login.DialogResult);
            }
        }
    }
}
