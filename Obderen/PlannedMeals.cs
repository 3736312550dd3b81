/*
 * Lists the meals planned between two dates and, for the selected meal, its plan items, and lets
 * the user add meals and menus, edit cells, save and delete. LoadMeals replaces the meal list and
 * empties loadedItems. ShowItems reads a meal's items the first time the meal is shown, keeps them
 * in its MealItems and stores a copy in loadedItems. Cell edits set IsDirtyNP. Save writes new or
 * dirty meals, then their items, and passes as deletions the items that were read but are no
 * longer in MealItems; then everything is reloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obderen.Contracts.Criteria;
using Obderen.Contracts.NPoco;
using Obderen.Data.DAL;

namespace Obderen
{
    /// <summary>
    /// The meals planned in a period and, for the selected one, its plan items: which menu, for
    /// how many persons.
    /// </summary>
    public class PlannedMeals : BaseForm
    {
        private DateTimePicker dtpFrom;
        private DateTimePicker dtpTo;
        private Button btnShow;
        private DataGridView dgvMeals;
        private DataGridView dgvItems;
        private ComboBox cbMeal;
        private Button btnAddMeal;
        private ComboBox cbMenu;
        private Button btnAddItem;
        private Button btnSave;
        private Button btnDelete;

        private BindingList<PlannedMeal> plannedMeals;
        /// <summary>
        /// Holds one entry for each meal whose items ShowItems has read, with the list as it was
        /// read. ShowItems adds the entry whenever it sets MealItems, so the loadedItems[meal]
        /// lookup in btnSave_Click finds it.
        /// </summary>
        private readonly Dictionary<PlannedMeal, List<PlanItem>> loadedItems = new Dictionary<PlannedMeal, List<PlanItem>>();

        public PlannedMeals()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The selected row's meal: Mono's grid leaves CurrentRow where it was on a row-header click.
        /// </summary>
        private PlannedMeal SelectedMeal => dgvMeals.SelectedRows.Cast<DataGridViewRow>().FirstOrDefault()?.DataBoundItem as PlannedMeal;

        private void LoadMeals()
        {
            // DateTo is the last tick of the dtpTo day, so meals at any time on that day are
            // included. For example, 10 May gives 11 May 00:00 minus one tick, which is 10 May
            // 23:59:59.9999999.
            plannedMeals = new BindingList<PlannedMeal>(new MealDal().GetPlannedMealList(new MealCriteria
            {
                DateFrom = dtpFrom.Value.Date,
                DateTo = dtpTo.Value.Date.AddDays(1).AddTicks(-1)
            }));
            // The reloaded meals are new objects, so entries for the old ones would never be
            // looked up again.
            loadedItems.Clear();
            dgvMeals.DataSource = plannedMeals;
            // Refreshes the items grid for the row now selected, or clears it when no row is
            // selected.
            ShowItems();
        }

        /// <summary>
        /// The selected meal's plan items are read once and kept in its MealItems until saved; those
        /// read and no longer there were deleted in the grid (Mono's grid raises no UserDeletingRow).
        /// </summary>
        private void ShowItems()
        {
            var meal = SelectedMeal;
            if (meal == null)
            {
                dgvItems.DataSource = null;
                return;
            }
            if (meal.MealItems == null)
            {
                // A meal that has not been saved (Id 0) has nothing stored yet, so it starts with
                // an empty list. It still gets its loadedItems entry below.
                meal.MealItems = meal.Id > 0 ? new MealDal().GetPlanItemList(meal.Id) : new List<PlanItem>();
                // This is a copy, so rows deleted in the grid leave it unchanged. Save later
                // subtracts MealItems from it to find those rows.
                loadedItems[meal] = meal.MealItems.ToList();
            }
            // The BindingList wraps MealItems itself, so rows added or deleted in the grid change
            // the meal's list directly.
            dgvItems.DataSource = new BindingList<PlanItem>(meal.MealItems);
        }

        private void PlannedMeals_Load(object sender, EventArgs e)
        {
            cbMeal.DataSource = new GeneralDal<Meal>().GetList();
            cbMenu.DataSource = new MenuDal().GetMenuList(new MenuCriteria());
            LoadMeals();
        }

        private void btnShow_Click(object sender, EventArgs e)
        {
            LoadMeals();
        }

        private void dgvMeals_SelectionChanged(object sender, EventArgs e)
        {
            ShowItems();
        }

        /// <summary>
        /// Rows are added here, the meal or menu chosen beside the button, rather than in the
        /// grids' new row and combo cells, which Mono's grid mishandles.
        /// </summary>
        private void btnAddMeal_Click(object sender, EventArgs e)
        {
            if (!(cbMeal.SelectedItem is Meal meal))
                return;
            plannedMeals.Add(new PlannedMeal
            {
                MealId = meal.Id,
                MealName = meal.Name,
                Time = dtpFrom.Value.Date.AddHours(meal.Hour ?? 0).AddMinutes(meal.Minutes ?? 0)
            });
            // BindingList.Add appends, so the new meal is the last row, and its Time cell is put
            // up for editing.
            dgvMeals.CurrentCell = dgvMeals.Rows[dgvMeals.Rows.Count - 1].Cells["Time"];
        }

        private void btnAddItem_Click(object sender, EventArgs e)
        {
            // The items grid has a BindingList only while a meal is selected, so without a
            // selection nothing is added.
            if (cbMenu.SelectedItem is Contracts.NPoco.Menu menu && dgvItems.DataSource is BindingList<PlanItem> items)
            {
                // Persons starts at the menu's own count; MenuPersons keeps that count.
                items.Add(new PlanItem { MenuId = menu.Id, MenuName = menu.Name, MenuPersons = menu.Persons, Persons = menu.Persons });
                dgvItems.CurrentCell = dgvItems.Rows[dgvItems.Rows.Count - 1].Cells["Persons"];
            }
        }

        private void dgvMeals_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for a header cell, which has no meal behind it.
            if (e.RowIndex >= 0 && dgvMeals.Rows[e.RowIndex].DataBoundItem is PlannedMeal meal)
                meal.IsDirtyNP = true;
        }

        private void dgvItems_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && dgvItems.Rows[e.RowIndex].DataBoundItem is PlanItem item)
                item.IsDirtyNP = true;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Commits a cell still in edit, so its value and its dirty flag reach the objects
            // before they are saved.
            dgvMeals.EndEdit();
            dgvItems.EndEdit();
            var dal = new MealDal();
            foreach (var meal in plannedMeals)
            {
                // Id 0 marks a meal that has never been saved.
                if (meal.Id == 0 || meal.IsDirtyNP)
                    dal.Save(meal);
                // Items that were never shown were never read, so there is nothing to write or
                // delete.
                if (meal.MealItems == null)
                    continue;
                foreach (var item in meal.MealItems)
                {
                    // The items take the meal's Id only after the meal itself has been saved.
                    item.PlanId = meal.Id;
                    item.IsNewNP = item.Id == 0;
                }
                // Items that were read but are gone from MealItems are passed as the ones to
                // delete.
                dal.SaveList(meal.MealItems, loadedItems[meal].Except(meal.MealItems).ToList());
            }
            // Reloading replaces every meal and item with what is now stored.
            LoadMeals();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            var meal = SelectedMeal;
            if (meal == null)
                return;
            // A meal that was never saved exists only in the list, so removing it from the list is
            // enough.
            if (meal.Id == 0)
            {
                plannedMeals.Remove(meal);
                return;
            }
            // The database delete happens at once, and the reload that follows discards any other
            // changes on the form that were not saved.
            new MealDal().DeletePlannedMealById(meal.Id);
            LoadMeals();
        }

        private void InitializeComponent()
        {
            dtpFrom = new DateTimePicker();
            dtpTo = new DateTimePicker();
            btnShow = new Button();
            dgvMeals = new DataGridView();
            dgvItems = new DataGridView();
            cbMeal = new ComboBox();
            btnAddMeal = new Button();
            cbMenu = new ComboBox();
            btnAddItem = new Button();
            btnSave = new Button();
            btnDelete = new Button();
            ((ISupportInitialize)dgvMeals).BeginInit();
            ((ISupportInitialize)dgvItems).BeginInit();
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
            btnShow.Location = new Point(244, 10);
            btnShow.Name = "btnShow";
            btnShow.Size = new Size(90, 24);
            btnShow.Text = "Prikaži";
            btnShow.Click += new EventHandler(btnShow_Click);
            dgvMeals.AllowUserToAddRows = false;
            dgvMeals.AllowUserToDeleteRows = false;
            dgvMeals.AutoGenerateColumns = false;
            dgvMeals.Columns.AddRange(new DataGridViewColumn[] {
                new DataGridViewTextBoxColumn { DataPropertyName = "MealName", HeaderText = "Obrok", Name = "MealName", Width = 150, ReadOnly = true },
                new DataGridViewTextBoxColumn { DataPropertyName = "Time", HeaderText = "Čas", Name = "Time", Width = 130 },
                new DataGridViewTextBoxColumn { DataPropertyName = "Quantity", HeaderText = "Količina", Name = "Quantity", Width = 80 },
                new DataGridViewTextBoxColumn { DataPropertyName = "Description", HeaderText = "Opis", Name = "Description", Width = 200 } });
            dgvMeals.Location = new Point(12, 40);
            dgvMeals.MultiSelect = false;
            dgvMeals.Name = "dgvMeals";
            dgvMeals.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvMeals.Size = new Size(620, 200);
            dgvMeals.CellValueChanged += new DataGridViewCellEventHandler(dgvMeals_CellValueChanged);
            dgvMeals.SelectionChanged += new EventHandler(dgvMeals_SelectionChanged);
            dgvItems.AllowUserToAddRows = false;
            dgvItems.AutoGenerateColumns = false;
            dgvItems.Columns.AddRange(new DataGridViewColumn[] {
                new DataGridViewTextBoxColumn { DataPropertyName = "MenuName", HeaderText = "Meni", Name = "MenuName", Width = 250, ReadOnly = true },
                new DataGridViewTextBoxColumn { DataPropertyName = "Persons", HeaderText = "Osebe", Name = "Persons", Width = 80 },
                new DataGridViewTextBoxColumn { DataPropertyName = "Description", HeaderText = "Opis", Name = "Description", Width = 230 } });
            dgvItems.Location = new Point(12, 248);
            dgvItems.Name = "dgvItems";
            dgvItems.Size = new Size(620, 180);
            dgvItems.CellValueChanged += new DataGridViewCellEventHandler(dgvItems_CellValueChanged);
            cbMeal.DisplayMember = "Name";
            cbMeal.DropDownStyle = ComboBoxStyle.DropDownList;
            cbMeal.Location = new Point(390, 11);
            cbMeal.Name = "cbMeal";
            cbMeal.Size = new Size(126, 21);
            btnAddMeal.Location = new Point(522, 10);
            btnAddMeal.Name = "btnAddMeal";
            btnAddMeal.Size = new Size(110, 24);
            btnAddMeal.Text = "Dodaj obrok";
            btnAddMeal.Click += new EventHandler(btnAddMeal_Click);
            cbMenu.DisplayMember = "Name";
            cbMenu.DropDownStyle = ComboBoxStyle.DropDownList;
            cbMenu.Location = new Point(168, 443);
            cbMenu.Name = "cbMenu";
            cbMenu.Size = new Size(200, 21);
            btnAddItem.Location = new Point(374, 436);
            btnAddItem.Name = "btnAddItem";
            btnAddItem.Size = new Size(110, 36);
            btnAddItem.Text = "Dodaj meni";
            btnAddItem.Click += new EventHandler(btnAddItem_Click);
            btnDelete.Image = Properties.Resources.cross;
            btnDelete.ImageAlign = ContentAlignment.MiddleLeft;
            btnDelete.Location = new Point(12, 436);
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new Size(150, 36);
            btnDelete.Text = "Briši obrok";
            btnDelete.Click += new EventHandler(btnDelete_Click);
            btnSave.Image = Properties.Resources.accept;
            btnSave.ImageAlign = ContentAlignment.MiddleLeft;
            btnSave.Location = new Point(512, 436);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(120, 36);
            btnSave.Text = "Shrani";
            btnSave.Click += new EventHandler(btnSave_Click);
            ClientSize = new Size(644, 484);
            Controls.Add(dtpFrom);
            Controls.Add(dtpTo);
            Controls.Add(btnShow);
            Controls.Add(dgvMeals);
            Controls.Add(dgvItems);
            Controls.Add(cbMeal);
            Controls.Add(btnAddMeal);
            Controls.Add(cbMenu);
            Controls.Add(btnAddItem);
            Controls.Add(btnDelete);
            Controls.Add(btnSave);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "PlannedMeals";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Načrtovani obroki";
            Load += new EventHandler(PlannedMeals_Load);
            ((ISupportInitialize)dgvMeals).EndInit();
            ((ISupportInitialize)dgvItems).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
