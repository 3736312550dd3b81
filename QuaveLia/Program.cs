using System;
using System.Diagnostics;
using System.Threading;

namespace QuaveLia
{
    class Program
    {
        static void Main(string[] args)
        {
            if (CountProcesses("KeepRunning") >= 1 || CountProcesses("Obderen") >= 1)
            {
                Process[] keepRunningProcesses = Process.GetProcessesByName("KeepRunning");
                Process[] obderenProcesses = Process.GetProcessesByName("Obderen");

                // The watchdog is killed first so it cannot relaunch Obderen while that is being
                // closed.
                foreach (Process proc in keepRunningProcesses)
                {
                    proc.Kill();
                    proc.WaitForExit();
                    Console.WriteLine("Closing Keep Running...");
                }
                foreach (Process proc in obderenProcesses)
                {
                    proc.Kill();
                    proc.WaitForExit();
                    Console.WriteLine("Closing Obderen...");
                }

                Console.WriteLine("Starting Obderen...");
                // The killed processes have exited; a short pause lets them let go of their files.
                Thread.Sleep(500);
                // Relative path: resolved against the working directory, so launching from
                // elsewhere fails to find the executable.
                Process.Start("Obderen.exe");
            }
        }

        static int CountProcesses(string name)
        {
            int count = 0;
            foreach (Process p in Process.GetProcesses())
            {
                // Case-sensitive match on the name without ".exe"; returns how many instances run.
                if (p.ProcessName.CompareTo(name) == 0)
                {
                    count += 1;
                }
            }

            return count;
        }
    }
}
