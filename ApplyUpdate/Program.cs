using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using ObsaRen.Updater;

namespace ApplyUpdate
{
    static class Program
    {
        /// <summary>
        /// Started by Obderen when temp\__newVerInfo.bin is there: puts the downloaded files in
        /// place, removes the marker (else Obderen would hand over at every start) and starts
        /// Obderen again. A failed update leaves the marker and says so.
        /// </summary>
        [STAThread]
        static void Main()
        {
            var update = new Update(false, Application.StartupPath, null, null, null, null, 0);
            if (!update.FinishUpdateByCopy())
                return;
            File.Delete(Application.StartupPath + @"\temp\__newVerInfo.bin");
            Process.Start("Obderen.exe");
        }
    }
}
