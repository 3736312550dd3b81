/*
 * On load, fills the employee list and preselects one employee. OK compares the typed password
 * with the selected employee's; on a match it sets SelectedEmployee and closes with OK. On a
 * mismatch, or with no employee selected, a notice appears and the form stays open for another
 * try.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obderen.Contracts.NPoco;
using Obderen.Data.DAL;

namespace Obderen
{
    /// <summary>
    /// Login: the employee and the password. OK with the employee's password sets
    /// SelectedEmployee and closes; Cancel leaves it null.
    /// </summary>
    public class UserLoginForm : Form
    {
        private readonly int employeeId;
        private Label label1;
        private ComboBox cbEmployee;
        private Label label2;
        private TextBox tbPassword;
        private Label lWrongPassword;
        private Button btnOK;
        private Button btnCancel;

        public Employee SelectedEmployee { get; private set; }

        /// <summary>
        /// employeeId is preselected (-1: the first employee); at program start there is no main
        /// window yet, so the login shows in the taskbar.
        /// </summary>
        public UserLoginForm(int employeeId, bool onStartup)
        {
            InitializeComponent();
            this.employeeId = employeeId;
            ShowInTaskbar = onStartup;
        }

        private void UserLoginForm_Load(object sender, EventArgs e)
        {
            var employees = new EmployeeDal().GetList(false);
            cbEmployee.DataSource = employees;
            // An employeeId that matches no employee, such as -1, falls back to the first
            // employee. With no employees at all, nothing is selected.
            cbEmployee.SelectedItem = employees.FirstOrDefault(x => x.Id == employeeId) ?? employees.FirstOrDefault();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            var employee = cbEmployee.SelectedItem as Employee;
            // A null password counts as empty, so such an employee logs in with an empty box. The
            // == comparison is ordinal and case-sensitive.
            if (employee != null && (employee.Password ?? "") == tbPassword.Text)
            {
                SelectedEmployee = employee;
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            // The typed password is selected and focused, so the next attempt replaces it.
            lWrongPassword.Visible = true;
            tbPassword.SelectAll();
            tbPassword.Focus();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            cbEmployee = new ComboBox();
            label2 = new Label();
            tbPassword = new TextBox();
            lWrongPassword = new Label();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            label1.AutoSize = true;
            label1.Location = new Point(12, 12);
            label1.Name = "label1";
            label1.Text = "Uporabnik:";
            cbEmployee.DisplayMember = "Name";
            cbEmployee.DropDownStyle = ComboBoxStyle.DropDownList;
            cbEmployee.Font = new Font("Microsoft Sans Serif", 12F);
            cbEmployee.Location = new Point(12, 30);
            cbEmployee.Name = "cbEmployee";
            cbEmployee.Size = new Size(300, 28);
            cbEmployee.TabIndex = 0;
            label2.AutoSize = true;
            label2.Location = new Point(12, 66);
            label2.Name = "label2";
            label2.Text = "Geslo:";
            tbPassword.Font = new Font("Microsoft Sans Serif", 12F);
            tbPassword.Location = new Point(12, 84);
            tbPassword.Name = "tbPassword";
            tbPassword.Size = new Size(300, 26);
            tbPassword.TabIndex = 1;
            tbPassword.UseSystemPasswordChar = true;
            lWrongPassword.AutoSize = true;
            lWrongPassword.ForeColor = Color.Maroon;
            lWrongPassword.Location = new Point(12, 116);
            lWrongPassword.Name = "lWrongPassword";
            lWrongPassword.Text = "Napačno geslo.";
            lWrongPassword.Visible = false;
            btnCancel.Image = Properties.Resources.cross;
            btnCancel.ImageAlign = ContentAlignment.MiddleLeft;
            btnCancel.Location = new Point(12, 140);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(110, 36);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Prekliči";
            btnCancel.Click += new EventHandler(btnCancel_Click);
            btnOK.Image = Properties.Resources.accept;
            btnOK.ImageAlign = ContentAlignment.MiddleLeft;
            btnOK.Location = new Point(202, 140);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(110, 36);
            btnOK.TabIndex = 2;
            btnOK.Text = "Prijava";
            btnOK.Click += new EventHandler(btnOK_Click);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(324, 188);
            Controls.Add(label1);
            Controls.Add(cbEmployee);
            Controls.Add(label2);
            Controls.Add(tbPassword);
            Controls.Add(lWrongPassword);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "UserLoginForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Obderen - prijava";
            Load += new EventHandler(UserLoginForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
