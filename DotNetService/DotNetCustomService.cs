using System;
using System.ServiceProcess;
using System.Reflection;
using System.IO;

using Common.Logging;

using DotNetServiceLib;

namespace DotNetService
{
    public partial class DotNetCustomService : ServiceBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DotNetCustomService));

        public DotNetCustomService()
        {
            InitializeComponent();
            log.Info("Initializing 'DotNetCustomService'");
        }

        /// <summary>
        /// Method called when service is started.
        /// Load up spring context. Spring objects will create threads
        /// or whatever they need.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // load paths
            string assemblyLoc = Assembly.GetExecutingAssembly().Location;
            // Services start with System32 as working directory, so the file is looked up beside
            // the executable instead.
            assemblyLoc = Path.GetDirectoryName(assemblyLoc);
            string path2CFile = assemblyLoc + "\\" + ApplicationContext.FileName;

            try
            {
                // load spring xml context
                ApplicationContext context = new ApplicationContext(path2CFile);

                // Load fills this through ref; it is logged as returned, even if empty.
                string message = "";
                
                // init spring objects
                context.Load(ref message);

                log.Info(message);
            }
            catch (Exception ex)
            {
                // Failures are logged, not rethrown, so OnStart returns normally and the service
                // keeps running.
                log.Fatal(string.Format("Spring context was not loaded succesfully: {0}\n", ex.ToString()));
                // Logged on every failure, not only when the file is absent.
                log.Fatal(string.Format("Spring context was not found in: {0}\n", path2CFile));
            }
        }

        /// <summary>
        /// Called when service is stoped
        /// </summary>
        protected override void OnStop()
        {
            log.Info("'DotNetCustomService' was stopped.");
        }
    }
}
