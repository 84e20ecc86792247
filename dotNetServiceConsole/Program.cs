/*
 * Loads the context file from the current working directory and prints the message that loading
 * returns, or prints the path it looked for; it then waits for a key.
 */
using Common.Logging;
using DotNetServiceLib;
using System;
using System.IO;
using System.Reflection;

namespace dotNetServiceConsole
{
	internal class Program
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private static void Main(string[] args)
		{
			log.Info("Starting console application!");
			log.Info("Starting console application!");

			// Resolved against the working directory, not the executable's folder.
			string applicationPath = Directory.GetCurrentDirectory() + "\\" + ApplicationContext.FileName;
			if (File.Exists(applicationPath))
			{
				ApplicationContext context = new ApplicationContext(applicationPath);
				string message = "";
				// Load reports its outcome through message.
				context.Load(ref message);
				Console.WriteLine(message);
			}
			else
			{
				Console.WriteLine(string.Format("Spring context's file could not be found in: {0}", applicationPath));
			}
			Console.ReadKey();
		}
	}
}
