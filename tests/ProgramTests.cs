/*
 * Copies each program into a folder of its own, with the shipped objects file or with none, and
 * runs it as a separate process. The checks read the log file or the console output for Load's
 * line, the task's return and the program's end. The service runs as a daemon: its process id is
 * read from the lock file, and kill is used to stop it or to test that it is alive. The console
 * program gets its key through a terminal.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace DotNetService.Tests
{
    /// <summary>
    /// The service under mono-service, its installer under installutil and the console program
    /// under mono, each with the spring-objects.xml that the build ships.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// The tests that run without a context pass null in place of this text.
        /// </summary>
        private static string Shipped
        {
            get { return File.ReadAllText(Context.Beside("spring-objects.xml")); }
        }

        /// <summary>
        /// Starts the service from the folder as the README does; returns its process id.
        /// </summary>
        private static string StartService(string folder)
        {
            // mono-service writes the daemon's process id to the file named by -l.
            string lockFile = Path.Combine(folder, "service.lock");
            Programs.Start(folder, "mono-service", "-d:" + folder + " -l:" + lockFile + " DotNetService.exe", new StringBuilder()).WaitForExit();
            // The daemon writes its process id once the starting process has exited.
            Log.Wait(() => File.Exists(lockFile) && File.ReadAllText(lockFile) != "");
            // This is the process id that the tests later hand to kill.
            return File.ReadAllText(lockFile);
        }

        [Fact]
        public void ServiceLogsLoadAndItsTaskThenItsStop()
        {
            string folder = Programs.Copy("DotNetService", Shipped);
            string log = Path.Combine(folder, "DotNetService.log");
            string pid = StartService(folder);

            // These ids come from the shipped file, not from Context.
            Assert.True(Programs.Shows(log, "was loaded with objects: scheduler, methodTrigger, methodJob."));
            Assert.True(Programs.Shows(log, "The method WithIntParameter was succesfully invoked."));
            // The shipped job's call returns 5.
            Assert.True(Programs.Shows(log, "Returned object: 5."));
            // kill with no signal sends SIGTERM, and the stop line shows the service handled it.
            Process.Start("kill", pid).WaitForExit();
            Assert.True(Programs.Shows(log, "'DotNetCustomService' was stopped."));
        }

        [Fact]
        public void ServiceWithoutContextLogsFatalAndStaysUp()
        {
            string folder = Programs.Copy("DotNetService", null);
            string log = Path.Combine(folder, "DotNetService.log");
            string pid = StartService(folder);

            // Without a context, the load failure is logged at FATAL, together with the folder
            // that was searched.
            Assert.True(Programs.Shows(log, "[FATAL]"));
            Assert.True(Programs.Shows(log, "Spring context was not found in: " + folder));
            // kill -0 sends no signal; it exits with 0 only while the process exists, so the
            // daemon stayed up after the failure.
            Process alive = Process.Start("kill", "-0 " + pid);
            alive.WaitForExit();
            Assert.Equal(0, alive.ExitCode);
            // Ends the daemon, which would otherwise outlive the test.
            Process.Start("kill", pid).WaitForExit();
        }

        [Fact]
        public void InstallUtilRunsProjectInstaller()
        {
            string folder = Programs.Copy("DotNetService", Shipped);
            StringBuilder output = new StringBuilder();
            // Mono's installutil runs the installers in DotNetService.exe; OnAfterInstall in the
            // output shows that the project installer's hook ran.
            Process install = Programs.Start(folder, "mono", "/usr/lib/mono/4.5/installutil.exe DotNetService.exe", output);
            install.WaitForExit();

            Assert.Equal(0, install.ExitCode);
            Assert.Contains("OnAfterInstall", output.ToString());
        }

        [Fact]
        public void ConsolePrintsLoadAndItsTaskUntilAKey()
        {
            string folder = Programs.Copy("dotNetServiceConsole", Shipped);
            StringBuilder output = new StringBuilder();
            // script gives the program a terminal, from which Console.ReadKey reads the key.
            Process console = Programs.Start(folder, "script", "-qfec \"mono dotNetServiceConsole.exe\" /dev/null", output);

            // The same ids and return as the service's, here read from the console output.
            Assert.True(Programs.Shows(output, "was loaded with objects: scheduler, methodTrigger, methodJob."));
            Assert.True(Programs.Shows(output, "Returned object: 5."));
            // After its task has run, the program is still waiting for a key.
            Assert.False(console.HasExited);
            // The "x" written to script's input reaches the program's terminal as a key press,
            // which lets it exit.
            console.StandardInput.Write("x");
            console.StandardInput.Flush();
            Assert.True(console.WaitForExit(10000));
        }

        [Fact]
        public void ConsoleWithoutContextPrintsWhereItLooked()
        {
            string folder = Programs.Copy("dotNetServiceConsole", null);
            StringBuilder output = new StringBuilder();
            Process console = Programs.Start(folder, "mono", "dotNetServiceConsole.exe", output);
            // Closed at once, so the program gets no input from it.
            console.StandardInput.Close();

            Assert.True(console.WaitForExit(10000));
            // The message names the folder and file that the program looked for.
            Assert.True(Programs.Shows(output, "Spring context's file could not be found in: " + folder + "\\spring-objects.xml"));
        }
    }
}
