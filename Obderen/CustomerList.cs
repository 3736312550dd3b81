/*
 * Edits the suppliers in a grid bound to a BindingList copy of the loaded list. Adding, editing
 * and deleting rows only change that copy and its flags. SaveCustomers marks the new rows, passes
 * the list and the removed rows to the data layer, and reloads. Closing with unsaved work asks
 * whether to save, discard or stay.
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
    /// The suppliers: searched, added, edited and deleted in the grid, written by Save.
    /// </summary>
    public class CustomerList : BaseForm
    {
        private TextBox tbSearch;
        private Button btnSearch;
        private DataGridView dgvCustomers;
        private Button btnAdd;
        private Button btnSave;

        private BindingList<Customer> customers;
        /// <summary>
        /// The list as last loaded, kept apart from customers so that rows removed from the grid
        /// can be found by comparing the two.
        /// </summary>
        private List<Customer> loadedCustomers;
        /// <summary>
        /// Set by adding a row or editing a cell and cleared by every load. Deletions are tracked
        /// only through DeletedCustomers.
        /// </summary>
        private bool dataChanged;

        public CustomerList()
        {
            InitializeComponent();
        }

        private void LoadCustomers()
        {
            loadedCustomers = new CustomerDal().GetList(new CustomerCriteria { SearchTxt = tbSearch.Text.Trim() });
            // ToList builds a new list of the same Customer objects. Removing a grid row leaves
            // loadedCustomers intact, while cell edits show in both lists.
            customers = new BindingList<Customer>(loadedCustomers.ToList());
            dgvCustomers.DataSource = customers;
            dataChanged = false;
        }

        /// <summary>
        /// The loaded suppliers whose rows the grid deleted: it only takes them out of the list
        /// (Mono's grid raises no UserDeletingRow).
        /// </summary>
        private List<Customer> DeletedCustomers => loadedCustomers.Except(customers).ToList();

        private void SaveCustomers()
        {
            // Commits the cell still being edited, so its value and IsDirtyNP reach the object
            // before saving.
            dgvCustomers.EndEdit();
            foreach (var customer in customers)
            {
                // A row added by btnAdd still has the default Id 0, which marks it for insert.
                customer.IsNewNP = customer.Id == 0;
            }
            new CustomerDal().SaveList(customers.ToList(), DeletedCustomers);
            // Reloading clears dataChanged and brings back the ids the database assigned.
            LoadCustomers();
        }

        private void CustomerList_Load(object sender, EventArgs e)
        {
            LoadCustomers();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            LoadCustomers();
        }

        /// <summary>
        /// Rows are added here rather than in the grid's new row, which Mono's grid mishandles.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            customers.Add(new Customer());
            dataChanged = true;
            // Moves the current cell to the new last row so the user can type into its first
            // column.
            dgvCustomers.CurrentCell = dgvCustomers.Rows[dgvCustomers.Rows.Count - 1].Cells[0];
            dgvCustomers.Focus();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            SaveCustomers();
        }

        private void dgvCustomers_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && dgvCustomers.Rows[e.RowIndex].DataBoundItem is Customer customer)
            {
                customer.IsDirtyNP = true;
                dataChanged = true;
            }
        }

        private void CustomerList_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!dataChanged && DeletedCustomers.Count == 0)
                return;
            var answer = new SystemMsgBoxYNC("DataChangeSaveQuestion").ShowDialog();
            if (answer == DialogResult.Yes)
                SaveCustomers();
            else if (answer == DialogResult.Cancel)
                e.Cancel = true;
        }

        private static DataGridViewTextBoxColumn Column(string property, string header, int width)
        {
            return new DataGridViewTextBoxColumn { DataPropertyName = property, HeaderText = header, Name = property, Width = width };
        }

        private void InitializeComponent()
        {
            tbSearch = new TextBox();
            btnSearch = new Button();
            dgvCustomers = new DataGridView();
            btnAdd = new Button();
            btnSave = new Button();
            ((ISupportInitialize)dgvCustomers).BeginInit();
            SuspendLayout();
            tbSearch.Location = new Point(12, 14);
            tbSearch.Name = "tbSearch";
            tbSearch.Size = new Size(300, 20);
            btnSearch.Location = new Point(318, 12);
            btnSearch.Name = "btnSearch";
            btnSearch.Size = new Size(90, 24);
            btnSearch.Text = "Išči";
            btnSearch.Click += new EventHandler(btnSearch_Click);
            dgvCustomers.AllowUserToAddRows = false;
            dgvCustomers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgvCustomers.AutoGenerateColumns = false;
            dgvCustomers.Columns.AddRange(new DataGridViewColumn[] {
                Column("Name", "Naziv", 200), Column("Street", "Ulica", 160), Column("PostNumber", "Pošta", 60),
                Column("City", "Kraj", 120), Column("TaxNumber", "Davčna številka", 100),
                Column("Email", "E-pošta", 150), Column("Telephone", "Telefon", 100) });
            dgvCustomers.Location = new Point(12, 42);
            dgvCustomers.Name = "dgvCustomers";
            dgvCustomers.Size = new Size(936, 440);
            dgvCustomers.CellValueChanged += new DataGridViewCellEventHandler(dgvCustomers_CellValueChanged);
            btnAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnAdd.Location = new Point(12, 490);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new Size(120, 36);
            btnAdd.Text = "Dodaj";
            btnAdd.Click += new EventHandler(btnAdd_Click);
            btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnSave.Image = Properties.Resources.accept;
            btnSave.ImageAlign = ContentAlignment.MiddleLeft;
            btnSave.Location = new Point(828, 490);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(120, 36);
            btnSave.Text = "Shrani";
            btnSave.Click += new EventHandler(btnSave_Click);
            ClientSize = new Size(960, 538);
            Controls.Add(tbSearch);
            Controls.Add(btnSearch);
            Controls.Add(dgvCustomers);
            Controls.Add(btnAdd);
            Controls.Add(btnSave);
            Name = "CustomerList";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Dobavitelji";
            FormClosing += new FormClosingEventHandler(CustomerList_FormClosing);
            Load += new EventHandler(CustomerList_Load);
            ((ISupportInitialize)dgvCustomers).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
