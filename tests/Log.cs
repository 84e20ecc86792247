using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace DotNetService.Tests
{
    /// <summary>
    /// Trace listener of the tests' App.config: keeps every line that Common.Logging and log4net
    /// write.
    /// </summary>
    public class Log : TraceListener
    {
        private static readonly List<string> lines = new List<string>();

        public override void Write(string message)
        {
            WriteLine(message);
        }

        public override void WriteLine(string message)
        {
            lock (lines)
            {
                lines.Add(message);
            }
        }

        /// <summary>
        /// Waits up to ten seconds for a line that holds all the given texts.
        /// </summary>
        public static bool Has(params string[] texts)
        {
            return Wait(() => Count(texts) > 0);
        }

        public static int Count(params string[] texts)
        {
            lock (lines)
            {
                return lines.Count(l => texts.All(l.Contains));
            }
        }

        public static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }
    }
}
