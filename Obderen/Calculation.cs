/*
 * Sums, over a date range, the ingredients needed by all planned meals. Calculate loads the
 * planned meals in the range, then their plan items, then the menu items of the menus used. It
 * scales each menu item and groups the results by ingredient. The button fills the grid with the
 * list it returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obderen.Contracts.Criteria;
using Obderen.Data.DAL;

namespace Obderen
{
    /// <summary>
    /// How much of each ingredient the meals planned in a period need.
    /// </summary>
    public class Calculation : BaseForm
    {
        /// <summary>
        /// One grid row; its property names match the DataPropertyName values of the grid columns.
        /// </summary>
        public class IngredientQuantity
        {
            public string Ingredient { get; set; }
            public string Unit { get; set; }
            public decimal Quantity { get; set; }
        }

        private DateTimePicker dtpFrom;
        private DateTimePicker dtpTo;
        private Button btnCalculate;
        private DataGridView dgvIngredients;

        public Calculation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A menu's quantities are for its own persons, so each plan item takes
        /// MenuItem.Quantity × PlanItem.Persons / PlanItem.MenuPersons of every ingredient.
        /// </summary>
        public List<IngredientQuantity> Calculate(DateTime from, DateTime to)
        {
            var mealDal = new MealDal();
            var planItems = mealDal.GetPlannedMealList(new MealCriteria { DateFrom = from, DateTo = to })
                .SelectMany(meal => mealDal.GetPlanItemList(meal.Id))
                .ToList();
            // With no plan items there are no menu ids to look up, so the menu query is skipped.
            if (planItems.Count == 0)
                return new List<IngredientQuantity>();

            var menuItems = new MenuDal().GetMenuItemList(planItems.Select(x => x.MenuId).Distinct().ToList());
            // Example: a menu for 4 persons uses 2 kg of flour and is planned for 10 persons,
            // giving 2 × 10 / 4 = 5 kg. Other plan items using flour add to that sum. A
            // MenuPersons of 0 throws DivideByZeroException.
            return (from planItem in planItems
                    join menuItem in menuItems on planItem.MenuId equals menuItem.MenuId
                    group menuItem.Quantity * planItem.Persons / planItem.MenuPersons
                        by new { menuItem.IngredientId, menuItem.IngredientName, menuItem.IngredientEMName } into ingredient
                    orderby ingredient.Key.IngredientName
                    select new IngredientQuantity
                    {
                        Ingredient = ingredient.Key.IngredientName,
                        Unit = ingredient.Key.IngredientEMName,
                        Quantity = ingredient.Sum()
                    }).ToList();
        }

        private void btnCalculate_Click(object sender, EventArgs e)
        {
            // The upper bound is the last tick of the To day, so meals planned at any time on that
            // day are included.
            dgvIngredients.DataSource = Calculate(dtpFrom.Value.Date, dtpTo.Value.Date.AddDays(1).AddTicks(-1));
        }

        private void InitializeComponent()
        {
            dtpFrom = new DateTimePicker();
            dtpTo = new DateTimePicker();
            btnCalculate = new Button();
            dgvIngredients = new DataGridView();
            ((ISupportInitialize)dgvIngredients).BeginInit();
            SuspendLayout();
            dtpFrom.Format = DateTimePickerFormat.Short;
            dtpFrom.Location = new Point(12, 12);
            dtpFrom.Name = "dtpFrom";
            dtpFrom.Size = new Size(110, 20);
            dtpTo.Format = DateTimePickerFormat.Short;
            dtpTo.Location = new Point(128, 12);
            dtpTo.Name = "dtpTo";
            dtpTo.Size = new Size(110, 20);
            dtpTo.Value = DateTime.Today.AddDays(7);
            btnCalculate.Location = new Point(244, 10);
            btnCalculate.Name = "btnCalculate";
            btnCalculate.Size = new Size(90, 24);
            btnCalculate.Text = "Izračunaj";
            btnCalculate.Click += new EventHandler(btnCalculate_Click);
            dgvIngredients.AllowUserToAddRows = false;
            dgvIngredients.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgvIngredients.AutoGenerateColumns = false;
            dgvIngredients.Columns.AddRange(new DataGridViewColumn[] {
                new DataGridViewTextBoxColumn { DataPropertyName = "Ingredient", HeaderText = "Sestavina", Name = "Ingredient", Width = 250 },
                new DataGridViewTextBoxColumn { DataPropertyName = "Quantity", HeaderText = "Količina", Name = "Quantity", Width = 100 },
                new DataGridViewTextBoxColumn { DataPropertyName = "Unit", HeaderText = "Enota", Name = "Unit", Width = 80 } });
            dgvIngredients.Location = new Point(12, 40);
            dgvIngredients.Name = "dgvIngredients";
            dgvIngredients.ReadOnly = true;
            dgvIngredients.Size = new Size(500, 400);
            ClientSize = new Size(524, 452);
            Controls.Add(dtpFrom);
            Controls.Add(dtpTo);
            Controls.Add(btnCalculate);
            Controls.Add(dgvIngredients);
            Name = "Calculation";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Izračun";
            ((ISupportInitialize)dgvIngredients).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
