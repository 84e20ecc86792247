using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace DotNetService.Tests
{
    /// <summary>
    /// Runs the two programs from copies of their build output, as their users start them.
    /// </summary>
    public static class Programs
    {
        /// <summary>
        /// Copies a program's output folder (e.g. "DotNetService") to a new folder; the shipped
        /// spring-objects.xml is replaced by the given text, or removed when it is null.
        /// </summary>
        public static string Copy(string part, string springObjects)
        {
            DirectoryInfo tests = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            string output = Path.Combine(tests.FullName, "..", "..", "..", "..", part, "bin", tests.Parent.Name, "net48");
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(output))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            File.Delete(Path.Combine(folder, "spring-objects.xml"));
            if (springObjects != null)
            {
                File.WriteAllText(Path.Combine(folder, "spring-objects.xml"), springObjects);
            }
            return folder;
        }

        /// <summary>
        /// Starts a command in a folder with MONO_IOMAP=all; what it prints is gathered in output.
        /// </summary>
        public static Process Start(string folder, string command, string arguments, StringBuilder output)
        {
            ProcessStartInfo start = new ProcessStartInfo(command, arguments)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process process = new Process { StartInfo = start };
            DataReceivedEventHandler gather = (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
            process.OutputDataReceived += gather;
            process.ErrorDataReceived += gather;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Waits up to ten seconds for the text to show in what a program printed.
        /// </summary>
        public static bool Shows(StringBuilder output, string text)
        {
            return Log.Wait(() => { lock (output) { return output.ToString().Contains(text); } });
        }

        /// <summary>
        /// Waits up to ten seconds for the text to show in a file that a program writes.
        /// </summary>
        public static bool Shows(string file, string text)
        {
            return Log.Wait(() => File.Exists(file) && Read(file).Contains(text));
        }

        private static string Read(string file)
        {
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
