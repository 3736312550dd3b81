/*
 * Reads machine identifiers used to bind a licence to a computer. The processor ID and
 * operating-system serial come from WMI queries, a disk serial from the physical media list, and
 * MAC addresses from the .NET network interface API. The getters return an empty string or null
 * when nothing is found.
 */
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;


namespace Obderen.Business
{
    public class LicenseHelper
    {
        public static string GetProcessorID()
        {
            string cpuInfo = "";

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor");

            // With several processors the loop keeps overwriting, so the last returned ID wins;
            // with no results the empty string is returned.
            foreach (ManagementObject queryObj in searcher.Get())
            {
                cpuInfo = (string)queryObj["ProcessorId"];
            }

            return cpuInfo;
        }

        public static string GetMACaddress()
        {
            // Picks the fastest adapter that is up, is not loopback, has a non-empty address and
            // has neither "Virtual" nor "Pseudo" in its description. The choice can therefore
            // change when adapters go up or down.
            var bestNic = NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => (nic.OperationalStatus == OperationalStatus.Up) && !nic.Description.Contains("Virtual") && !nic.Description.Contains("Pseudo") && // Only NICs that are functional and are not virtual
                  (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback) && (nic.GetPhysicalAddress().ToString() != "")) // Not a loopback adapter & Has a MAC address
                .OrderByDescending(nic => nic.Speed) // Prefer NICs with the highest supported bandwidth
                .FirstOrDefault();

            if (bestNic == null) return ""; // No MAC address

            return bestNic.GetPhysicalAddress().ToString().Replace(":", "");
        }

        public static bool CheckMACaddress(string mac)
        {
            // Tests every adapter, including ones that are down or virtual. Colons are removed on
            // both sides, so "00:11:22:33:44:55" matches "001122334455".
            var matchingNic = NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => (nic.GetPhysicalAddress().ToString().Replace(":", "") == mac.Replace(":", ""))) // Has a MAC address
                .FirstOrDefault();
            if (matchingNic == null) return false;
            return true;
        }

        public static string GetWindowsID()
        {
            string cpuInfo = "";

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_OperatingSystem");

            foreach (ManagementObject queryObj in searcher.Get())
            {
                // As in GetProcessorID, the last returned row wins.
                cpuInfo = (string)queryObj["SerialNumber"];
            }

            return cpuInfo;
        }

        public static string GetHDDID()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            foreach (ManagementObject wmi_HD in searcher.Get())
            {
                // Only the first physical medium is examined: its serial is returned, or null if
                // it has none.
                if (wmi_HD["SerialNumber"] == null) { return null; }
                return wmi_HD["SerialNumber"].ToString();
            }
            return null;
        }
    }
}
