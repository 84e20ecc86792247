using System.Diagnostics;
using System.Management;

namespace DotNetServiceLib
{
    /// <summary>
    /// Looks up running processes through WMI rather than System.Diagnostics.Process.
    /// </summary>
    public class ProcessUtil
    {
        /// <summary>
        /// Validates process existance within running ones on this machine.
        /// </summary>
        /// <param name="name">Process name, including extension. ie: System.IO.dll</param>
        /// <returns>True if process is running on this machine, false otherwise.</returns>
        public static bool IsProcessOpen(string name)
        {
            //here we're going to get a list of all running processes on
            //the computer
            ManagementClass mgmtClass = new ManagementClass("Win32_Process");
            bool processOpen = false;
            foreach (ManagementObject proc in mgmtClass.GetInstances())
            {
                // Compares the WMI Name, which includes the extension, exactly and
                // case-sensitively; processes of every user and session count.
                if (proc["Name"].ToString() == name)
                {
                    //the process is running, clean up properly and return
                    //true
                    processOpen = true;
                    break;
                }
            }

            return processOpen;
        }
    }
}
