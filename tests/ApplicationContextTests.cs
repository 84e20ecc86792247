/*
 * Loads objects files through ApplicationContext.Load and checks two outcomes. A file that Context
 * builds with one TaskMethod job must come back with Load's line naming its objects, and the job's
 * logged return. A missing file and a malformed file must throw, and message must stay empty.
 */
using System;
using System.IO;
using System.Xml;
using DotNetServiceLib;
using Xunit;

namespace DotNetService.Tests
{
    public class ApplicationContextTests
    {
        [Fact]
        public void LoadStartsTheContextsTasks()
        {
            // An interval of an hour means the trigger fires once at start, and the next firing
            // comes long after the test ends. 7000000001 is larger than Int32's 2147483647, so it
            // can only come back whole as an Int64.
            string message = Context.Load("01:00:00", Context.Job("TaskMethod",
                "Target", Context.Beside("DotNetServiceAssembly.dll"),
                "ClassName", "DotNetServiceAssembly.InstanceMethod.ValueType",
                "MethodName", "WithLongParameter",
                "Arguments", "System.Int64 | 7000000001"));

            // The ids are in file order: Objects writes the scheduler first, then trigger0 and
            // job0 for the one job.
            Assert.Contains("was loaded with objects: scheduler, trigger0, job0.", message);
            // The job fires on a Quartz thread, so Log.Has waits for the line.
            Assert.True(Log.Has("Returned object: 7000000001."));
        }

        [Fact]
        public void LoadThrowsForAContextFileThatCannotBeRead()
        {
            // A fresh Guid name in the temp folder, so no such file exists.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            string broken = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // The root element is never closed, so XDocument.Load fails while parsing.
            File.WriteAllText(broken, "<objects>");
            string message = "";

            Assert.Throws<FileNotFoundException>(() => new ApplicationContext(missing).Load(ref message));
            Assert.Throws<XmlException>(() => new ApplicationContext(broken).Load(ref message));
            // Neither failing Load writes to message.
            Assert.Equal("", message);
        }
    }
}
