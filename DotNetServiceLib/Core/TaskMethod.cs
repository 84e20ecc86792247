using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;
using Common.Logging;
using Quartz;
using Spring.Scheduling.Quartz;


namespace DotNetServiceLib.Core
{
    /// <summary>
    /// Class containing all the requirements to execute a task bases off
    /// its assembly, type and method.
    /// This class is meant to be inherited by an actual ITask implementation.
    /// </summary>
    public class TaskMethod : QuartzJobObject, ITask
    {

        #region Log
        
        /// <summary>
        /// Uses log4net directly, unlike the other tasks, which log through Common.Logging.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion
        
        private string name = "";
        private string target = "";
        private string arguments = "";
        private bool loggingIsEnabled = true;

        private string className = "";
        private string methodName = "";

        private List<KeyValuePair<string, string>> listOfArguments;

        /// <summary>
        /// Will execute a given method of a given class.
        /// Please refere to ITask implementation for more information.
        /// </summary>
        /// <param name="context">Execution Context.</param>
        protected override void ExecuteInternal(JobExecutionContext context)
        {
            // A new activator per run avoids carrying assembly state between firings.
            MethodActivator activator = new MethodActivator();
            activator.LoggingIsEnabled = loggingIsEnabled;

            object returnedValue = null;

            // Execute instance class method.
            listOfArguments = activator.ProcessArguments(this.arguments);
            // Failures are only logged by the activator; this job never throws back to Quartz.
            activator.Fire(target, className, methodName, listOfArguments, ref returnedValue);
        }

        #region Public attributes

        /// <summary>
        /// Task name.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Path to the assembly containing the required classes/methods.
        /// </summary>
        public string Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }

        /// <summary>
        /// Arguments to be sent to the method.
        /// </summary>
        public string Arguments
        {
            get
            {
                return arguments;
            }
            set
            {
                arguments = value;
            }
        }

        /// <summary>
        /// Whether or not logging is enabled on methods executed.
        /// </summary>
        public bool LoggingIsEnabled
        {
            get
            {
                return loggingIsEnabled;
            }
            set
            {
                loggingIsEnabled = value;
            }
        }

        /// <summary>
        /// Destination class name.
        /// </summary>
        public string ClassName
        {
            get
            {
                return className;
            }
            set
            {
                className = value;
            }
        }

        /// <summary>
        /// Destination class method name.
        /// </summary>
        public string MethodName
        {
            get
            {
                return methodName;
            }
            set
            {
                methodName = value;
            }
        }

        #endregion

    }
}
