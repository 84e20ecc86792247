/*
 * Each test builds a context file from Context.Job entries, loads it with Context.Load and then
 * checks the effects. Tasks that call methods, URLs or a database are checked through the log;
 * TaskExe and TaskMSSQLStoredProcedure are also checked against a script's file or the TDS
 * server's printed output. Web servers and the TDS server are started on free loopback ports
 * first, so each job's Target can name them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace DotNetService.Tests
{
    /// <summary>
    /// Each task run from a context file loaded through ApplicationContext.Load.
    /// </summary>
    public class TaskTests
    {
        /// <summary>
        /// Assembly path used as Target and TargetDestination by every method task below.
        /// </summary>
        private static readonly string assembly = Context.Beside("DotNetServiceAssembly.dll");

        [Fact]
        public void TaskMethodCallsStaticMethodsAndTheHostsConfigLoaders()
        {
            Context.Load("01:00:00",
                Context.Job("TaskMethod", "Target", assembly, "ClassName", "DotNetServiceAssembly.StaticMethod.ReferenceType",
                    "MethodName", "WithStringParameter", "Arguments", "System.String | from a static method"),
                Context.Job("TaskMethod", "Target", assembly, "ClassName", "DotNetServiceAssembly.LoadAppSettings.AppSettingLoader",
                    "MethodName", "TryToLoad", "Arguments", "System.String | SampleSetting"),
                Context.Job("TaskMethod", "Target", assembly, "ClassName", "DotNetServiceAssembly.LoadAppSettings.ConnectionStringLoader",
                    "MethodName", "TryToLoad", "Arguments", "System.String | SampleConnection"));

            Assert.True(Log.Has("Returned object: from a static method."));
            Assert.True(Log.Has("Returned object: Value of SampleSetting."));
            Assert.True(Log.Has("Returned object: Data Source=127.0.0.1,1433;Initial Catalog=Sample;"));
        }

        [Fact]
        public void TaskExeStartsItsTargetUnlessItRuns()
        {
            // A fresh temporary folder keeps started.txt empty until the script first runs.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string script = Path.Combine(folder, "exe-task.sh");
            string started = Path.Combine(folder, "started.txt");
            // The script appends its arguments to started.txt and then sleeps four seconds.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" >> " + started + "\nsleep 4\n");
            // Waiting for chmod ensures the script is executable before the job can fire.
            Process.Start("chmod", "+x " + script).WaitForExit();
            // With the one-second value and the four-second sleep, a later firing finds the script
            // still running, so started.txt holds exactly one line.
            Context.Load("00:00:01", Context.Job("TaskExe", "Target", script, "Arguments", "first second"));

            Assert.True(Log.Has(script + ", args: first second, next fire time"));
            Assert.True(Log.Has("The following process exe-task.sh is already running."));
            Assert.Equal(new[] { "first second" }, File.ReadAllLines(started));
        }

        [Fact]
        public void TaskMethodInteropHandsTheOriginsValueToTheDestination()
        {
            // 4000000001 is above Int32.MaxValue (2147483647) but within UInt32, so the value must
            // reach the origin method as a UInt32.
            Context.Load("01:00:00", Context.Job("TaskMethodInterop",
                "Target", assembly, "ClassName", "DotNetServiceAssembly.InstanceMethod.ValueType",
                "MethodName", "WithUInt32Parameter", "Arguments", "System.UInt32 | 4000000001",
                "TargetDestination", assembly, "ClassNameDestination", "DotNetServiceAssembly.InstanceMethod.ReferenceType",
                "MethodNameDestination", "WithStringParameter", "ArgumentsDestination", "System.String | destination got returnValue"));

            // The placeholder returnValue in the destination's argument is replaced by the
            // origin's result, turning "destination got returnValue" into "destination got
            // 4000000001".
            Assert.True(Log.Has("Returned object: destination got 4000000001."));
        }

        [Fact]
        public void TaskMSSQLStoredProcedureRunsTheProcedureOnTheServer()
        {
            // Binding to port 0 lets the OS pick a free port, which is read and released so that
            // TdsServer.exe can listen on it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            StringBuilder output = new StringBuilder();
            Process server = Programs.Start(AppDomain.CurrentDomain.BaseDirectory, "mono", "TdsServer.exe " + port + " NightlyCleanup", output);
            // The server must be listening before the jobs fire, or the first connections would
            // fail.
            Assert.True(Programs.Shows(output, "Listening on 127.0.0.1:" + port));
            string connection = "Data Source=127.0.0.1," + port + ";Initial Catalog=Sample;User ID=sa;Password=sample";
            Context.Load("00:00:01",
                Context.Job("TaskMSSQLStoredProcedure", "SqlConnectionString", connection, "StoredProcedureName", "NightlyCleanup"),
                Context.Job("TaskMSSQLStoredProcedure", "SqlConnectionString", connection, "StoredProcedureName", "NoSuchProcedure"));

            Assert.True(Programs.Shows(output, "NightlyCleanup"));
            // The server reports unknown procedures as errors, and that error text must reach the
            // log.
            Assert.True(Log.Has("Invoking stored procedure 'NoSuchProcedure' throwed error", "Could not find stored procedure 'NoSuchProcedure'."));
            // More than one logged invocation shows that a failing procedure keeps being fired on
            // later runs.
            Assert.True(Log.Wait(() => Log.Count("Invoking stored procedure 'NoSuchProcedure'.") > 1));
            server.Kill();
        }

        [Fact]
        public void TaskURLGetsTheURLAndLogsItsStatus()
        {
            Web web = new Web();
            // Status 204 is a success code, but it is still logged as not OK, so this pair checks
            // that exactly 200 counts as OK.
            Context.Load("01:00:00", Context.Job("TaskURL", "Target", web.Url + "status/200"), Context.Job("TaskURL", "Target", web.Url + "status/204"));

            Assert.True(web.Received("GET /status/200"));
            Assert.True(Log.Has("HTTP petition to " + web.Url + "status/200 returned OK 200."));
            Assert.True(web.Received("GET /status/204"));
            Assert.True(Log.Has("URL return status was not OK 200 204"));
        }

        [Fact]
        public void TaskWebServicePostsAndLogsTheResponse()
        {
            Web web = new Web();
            Context.Load("01:00:00", Context.Job("TaskWebService", "Target", web.Url + "status/200"));

            Assert.True(web.Received("POST /status/200"));
            // The Web server's body echoes "answer to POST /status/200", which proves the response
            // body is logged.
            Assert.True(Log.Has("Webservice's response was: answer to POST /status/200."));
        }

        [Fact]
        public void TaskFailuresAreLogged()
        {
            Web web = new Web();
            Context.Load("01:00:00",
                Context.Job("TaskMethod", "Target", assembly, "ClassName", "DotNetServiceAssembly.LoadAppSettings.AppSettingLoader",
                    "MethodName", "TryToLoad", "Arguments", "System.String | MissingSetting"),
                Context.Job("TaskMethodInterop", "Target", assembly, "ClassName", "DotNetServiceAssembly.InstanceMethod.ReferenceType",
                    "MethodName", "ReceiveString", "Arguments", "System.String | nothing back"),
                Context.Job("TaskURL", "Target", web.Url + "status/500"),
                Context.Job("TaskExe", "Target", "/no/such/exe-task"),
                Context.Job("TaskURL"),
                Context.Job("TaskWebService"));

            Assert.True(Log.Has("Setting with name MissingSetting could not be loaded."));
            Assert.True(Log.Has("Invoking method 'ReceiveString' on class 'DotNetServiceAssembly.InstanceMethod.ReferenceType' had no result value."));
            Assert.True(Log.Has("An error occured while firing URL " + web.Url + "status/500"));
            Assert.True(Log.Has("No URL was provided."));
            Assert.True(Log.Has("Executable file could not be found at /no/such/exe-task"));
            Assert.True(Log.Has("Webservice's URL is missing."));
        }
    }
}
