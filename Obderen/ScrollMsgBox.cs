/*
 * Shows a title, a bold header and a possibly long text in a read-only box that scrolls both ways,
 * with an icon picked from the message type. OK closes the form with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obderen.Contracts;

namespace Obderen
{
    /// <summary>
    /// A message whose text may be long: the header above, the text in a read-only box that
    /// scrolls, and OK.
    /// </summary>
    public class ScrollMsgBox : Form
    {
        private PictureBox pictureBox1;
        private Label lHeader;
        private TextBox tbText;
        private Button btnOK;

        public ScrollMsgBox(ScrollMsgType type, string title, string header, string text)
        {
            InitializeComponent();
            Text = title;
            lHeader.Text = header;
            tbText.Text = text;
            // Error gives the error icon, YesNo the question icon, and any other type the
            // information icon. Every type offers only the OK button.
            pictureBox1.Image = (type == ScrollMsgType.Error ? SystemIcons.Error
                : type == ScrollMsgType.YesNo ? SystemIcons.Question
                : SystemIcons.Information).ToBitmap();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            pictureBox1 = new PictureBox();
            lHeader = new Label();
            tbText = new TextBox();
            btnOK = new Button();
            SuspendLayout();
            pictureBox1.Location = new Point(12, 12);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(32, 32);
            lHeader.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            lHeader.Location = new Point(56, 12);
            lHeader.Name = "lHeader";
            lHeader.Size = new Size(416, 32);
            tbText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbText.Location = new Point(12, 52);
            tbText.Multiline = true;
            tbText.Name = "tbText";
            tbText.ReadOnly = true;
            tbText.ScrollBars = ScrollBars.Both;
            tbText.Size = new Size(460, 250);
            tbText.TabIndex = 1;
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Image = Properties.Resources.accept;
            btnOK.Location = new Point(372, 312);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(100, 34);
            btnOK.TabIndex = 0;
            btnOK.Text = "V redu";
            btnOK.Click += new EventHandler(btnOK_Click);
            AcceptButton = btnOK;
            ClientSize = new Size(484, 358);
            Controls.Add(pictureBox1);
            Controls.Add(lHeader);
            Controls.Add(tbText);
            Controls.Add(btnOK);
            Name = "ScrollMsgBox";
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
