using System;
using System.Management;
using System.Reflection;

namespace PIG.LicenseManagers
{
    /// <summary>
    /// Collects the Windows user name, the add-in version and the first processor and baseboard ids
    /// that WMI reports.
    /// </summary>
    class AdsClicks
    {
        /// <summary>
        /// Current Windows user name
        /// </summary>
        public String User { get; set; }

        /// <summary>
        /// PC ID for user software activation
        /// </summary>
        public String ProcessorId { get; }

        /// <summary>
        /// User Motherboard id for software activation
        /// </summary>
        public String MotherboardId { get; }

        /// <summary>
        /// Application version for safety
        /// </summary>
        public String AppVersion { get; }
        
        public String Ad { get; set; }

        /// <summary>
        /// Constructor to set default information needed.
        /// </summary>
        public AdsClicks()
        {

            User = Environment.UserName;
            AppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            ManagementObjectSearcher searcherProcessorId = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor");

            // Only the first row is used. If WMI returns no rows, ProcessorId stays null.
            foreach (ManagementObject queryObj in searcherProcessorId.Get())
            {
                ProcessorId = (string)queryObj["ProcessorId"];
                break;
            }

            ManagementObjectSearcher myMboardIdSrch = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");

            // All Win32_BaseBoard columns are queried, but only SerialNumber of the first row is
            // kept; with no rows it stays null.
            foreach (ManagementObject objMboardIdSrch in myMboardIdSrch.Get())
            {
                MotherboardId = (string)objMboardIdSrch["SerialNumber"];
                break;
            }
        }


    }
}
