using System.ServiceProcess;

namespace DotNetService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new DotNetCustomService() 
			};
            // Blocks until the services stop; works only when started by the Service Control
            // Manager.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
