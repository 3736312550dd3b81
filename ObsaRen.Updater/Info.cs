using System.Drawing;
using System.Windows.Forms;

namespace ObsaRen.Updater
{
    /// <summary>
    /// Shows the release notes (RTF) of the versions an update brings.
    /// </summary>
    public class Info : Form
    {
        private readonly RichTextBox rtbInfo;

        public Info()
        {
            rtbInfo = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, BackColor = SystemColors.Window };
            Controls.Add(rtbInfo);
            ClientSize = new Size(600, 400);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Obderen posodobitev";
        }

        public void SetContent(string rtf)
        {
            rtbInfo.Rtf = rtf;
        }
    }
}
