using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using DotNetServiceLib;

namespace DotNetService.Tests
{
    /// <summary>
    /// Writes context files whose scheduler fires each job at once and then every interval.
    /// </summary>
    public static class Context
    {
        static Context()
        {
            // Each loaded context's Quartz scheduler holds a pool thread for as long as the tests
            // run; the jobs need pool threads of their own to fire on time.
            ThreadPool.SetMinThreads(100, 100);
        }

        /// <summary>
        /// A job of a task class of DotNetServiceLib.Core, with its job data given as key, value, ...
        /// </summary>
        public static string Job(string task, params string[] data)
        {
            string entries = string.Concat(Enumerable.Range(0, data.Length / 2).Select(i => string.Format(
                "<entry key='{0}' value='{1}'/>", data[2 * i], SecurityElement.Escape(data[2 * i + 1]))));
            return string.Format(
                "<property name='JobType' value='DotNetServiceLib.Core.{0}, DotNetServiceLib'/>" +
                "<property name='JobDataAsMap'><dictionary>{1}</dictionary></property>", task, entries);
        }

        /// <summary>
        /// The objects file: a scheduler, and a trigger and a job object for each job.
        /// </summary>
        private static string Objects(string interval, params string[] jobs)
        {
            string refs = string.Concat(jobs.Select((job, i) => string.Format("<ref object='trigger{0}'/>", i)));
            string objects = string.Concat(jobs.Select((job, i) => string.Format(
                "<object id='trigger{0}' type='Spring.Scheduling.Quartz.SimpleTriggerObject, Spring'>" +
                "<property name='JobDetail' ref='job{0}'/><property name='RepeatInterval' value='{1}'/></object>" +
                "<object id='job{0}' type='Spring.Scheduling.Quartz.JobDetailObject, Spring'>{2}</object>", i, interval, job)));
            return string.Format(
                "<objects xmlns='http://www.springframework.net'>" +
                "<object id='scheduler' type='Spring.Scheduling.Quartz.SchedulerFactoryObject, Spring'>" +
                "<property name='Triggers'><list>{0}</list></property></object>{1}</objects>", refs, objects);
        }

        /// <summary>
        /// Loads the objects file through ApplicationContext.Load and returns Load's line.
        /// </summary>
        public static string Load(string interval, params string[] jobs)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, Objects(interval, jobs));
            string message = "";
            new ApplicationContext(path).Load(ref message);
            return message;
        }

        /// <summary>
        /// Full path of a file beside the tests, such as DotNetServiceAssembly.dll.
        /// </summary>
        public static string Beside(string file)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
        }
    }
}
