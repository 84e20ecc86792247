// Stand-in for the members of System.Management that ProcessUtil calls: there is no WMI here and
// Mono's System.Management throws NotImplementedException. Win32_Process lists the processes of
// this machine from /proc, each Name being the file name that the process was started from.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    /// <summary>
    /// A WMI class; only Win32_Process is known.
    /// </summary>
    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// One object a running process, with its "Name".
        /// </summary>
        public ManagementObject[] GetInstances()
        {
            if (path != "Win32_Process")
            {
                throw new NotSupportedException(string.Format("WMI class {0} is not known.", path));
            }

            List<ManagementObject> processes = new List<ManagementObject>();
            foreach (string directory in Directory.GetDirectories("/proc").Where(d => int.TryParse(Path.GetFileName(d), out _)))
            {
                try
                {
                    string name = File.ReadAllText(Path.Combine(directory, "comm")).TrimEnd('\n');
                    // The kernel keeps only the first 15 characters; the full name is in the command line.
                    if (name.Length == 15)
                    {
                        name = File.ReadAllText(Path.Combine(directory, "cmdline")).Split('\0')
                            .Select(Path.GetFileName).FirstOrDefault(n => n.StartsWith(name)) ?? name;
                    }
                    processes.Add(new ManagementObject(name));
                }
                catch (IOException)
                {
                    // The process ended while it was read.
                }
            }
            return processes.ToArray();
        }
    }

    /// <summary>
    /// One instance of a WMI class.
    /// </summary>
    public class ManagementObject
    {
        private readonly string name;

        public ManagementObject(string name)
        {
            this.name = name;
        }

        public object this[string propertyName]
        {
            get
            {
                if (propertyName != "Name")
                {
                    throw new NotSupportedException(string.Format("WMI property {0} is not known.", propertyName));
                }
                return name;
            }
        }
    }
}
