namespace Obderen
{
    using System;
    using System.Windows.Forms;

    public partial class ShortcutsTop : BaseForm
    {
        public ShortcutsTop()
        {
            InitializeComponent();
        }
        #region Leave or Delete
        /// <summary>
        /// Forms are matched by their Name property, so a renamed form is never found and a second
        /// copy opens. Every matching form is focused, not only the first.
        /// </summary>
        private void btnShortcut1_Click(object sender, EventArgs e)
        {
            // If the form is already open, bring it to the top 
            FormCollection fc = Application.OpenForms;

            bool isFormOpen = false;
            foreach (Form frm in fc)
            {
                if (frm.Name == "Calculation")
                {
                    frm.Focus();
                    isFormOpen = true;
                }
            }

            // if the form is not open, open it when clicking hyperlink
            if (isFormOpen == false)
            {
                // The menu handler is called with a null sender and null args, so it must not read
                // either.
                MainForm.IzračunToolStripMenuItem_Click(null, null);
            }
        }
        /// <summary>
        /// Same lookup as btnShortcut1; only the name "PlannedMeals" and the fallback handler
        /// differ.
        /// </summary>
        private void btnShortcut2_Click(object sender, EventArgs e)
        {
            // If the form is already open, bring it to the top 
            FormCollection fc = Application.OpenForms;

            bool isFormOpen = false;
            foreach (Form frm in fc)
            {
                if (frm.Name == "PlannedMeals")
                {
                    frm.Focus();
                    isFormOpen = true;
                }
            }

            // if the form is not open, open it when clicking hyperlink
            if (isFormOpen == false)
            {
                MainForm.pregledToolStripMenuItem_Click(null, null);
            }
        }

        /// <summary>
        /// Same lookup as btnShortcut1; only the name "CustomerList" and the fallback handler
        /// differ.
        /// </summary>
        private void btnShortcut3_Click(object sender, EventArgs e)
        {
            // If the form is already open, bring it to the top 
            FormCollection fc = Application.OpenForms;

            bool isFormOpen = false;
            foreach (Form frm in fc)
            {
                if (frm.Name == "CustomerList")
                {
                    frm.Focus();
                    isFormOpen = true;
                }
            }

            // if the form is not open, open it when clicking hyperlink
            if (isFormOpen == false)
            {
                MainForm.customerListToolStripMenuItem_Click(null, null);
            }
        }
        #endregion
    }
}
