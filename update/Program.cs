using System;
using System.Windows.Forms;

namespace update
{
    static class Program
    {
        /// <summary>
        /// The standalone updater: updates the installation it is started in.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new mainForm(false, Application.StartupPath, null));
        }
    }
}
