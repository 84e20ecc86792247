using System;
using System.Reflection;
using System.Collections.Generic;
using System.Xml.Serialization;
using Common.Logging;
using Quartz;
using Spring.Scheduling.Quartz;

namespace DotNetServiceLib.Core
{
    /// <summary>
    /// This tasklet will merely allow to execute a given method of a given class and simultaneously,
    /// fire off a method on a destination (class & method) based in what the first class' method
    /// returned.
    /// </summary>
    public class TaskMethodInterop : QuartzJobObject, ITask
    {
        #region Log

        /// <summary>
        /// Resolves to TaskMethodInterop when the type loads.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        private string name = "";
        private string target = "";
        private string arguments = "";
        private bool loggingIsEnabled = true;

        private string className = "";
        private string methodName = "";

        private string targetDestination = "";
        private string classNameDestination = "";
        private string methodNameDestination = "";
        private string argumentsDestination = "";

        private List<KeyValuePair<string, string>> listOfArguments;
        private List<KeyValuePair<string, string>> listOfArgumentsDestination;

        /// <summary>
        /// Will execute a given method of a given class and send its returned
        /// object to the destination (class and method) specified.
        /// Please refere to ITask implementation for more information.
        /// </summary>
        /// <param name="context">Execution Context.</param>
        protected override void ExecuteInternal(JobExecutionContext context)
        {
            // Copy a few parameters from this class.
            MethodActivator activatorOriginator = new MethodActivator();
            // Both calls share this activator, so the logging setting applies to the origin and
            // the destination alike.
            activatorOriginator.LoggingIsEnabled = loggingIsEnabled;

            // Prepare destination class and method to be fired off
            object returnedValueFromOriginator = null;

            // Execute instance class method.
            listOfArguments = activatorOriginator.ProcessArguments(this.arguments);
            // The Boolean result is ignored; a failed origin call leaves the value null and goes
            // to the else branch.
            activatorOriginator.Fire(target, className, methodName, listOfArguments, ref returnedValueFromOriginator);

            // Do stuff with returned value (ie: wrap it in a string) and parse arguments.
            if (returnedValueFromOriginator != null)
            {
                // Replace token 'returnValue' wihtin destination's definition with retrieved 'string'
                // value from the previous method's call.
                argumentsDestination = argumentsDestination.Replace("returnValue", returnedValueFromOriginator.ToString());

                // Parse arguments.
                listOfArgumentsDestination = activatorOriginator.ProcessArguments(argumentsDestination);

                // Execute instance class method.
                activatorOriginator.Fire(targetDestination, classNameDestination, methodNameDestination, listOfArgumentsDestination);
            }
            else
            {
                // A void method or one that returns null also ends here, as does any failure to
                // load or invoke the origin.
                log.Error(string.Format("Invoking method '{0}' on class '{1}' had no result value.", methodName, className));
            }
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
        /// Arguments to be sent to first method.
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
        /// Origin's class name.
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
        /// Origin's class method name.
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


        /// <summary>
        /// Path to the assembly containing the required classes/methods of destination.
        /// </summary>
        public string TargetDestination
        {
            get
            {
                return targetDestination;
            }
            set
            {
                targetDestination = value;
            }
        }

        /// <summary>
        /// Destination's Class name.
        /// </summary>
        public string ClassNameDestination
        {
            get
            {
                return classNameDestination;
            }
            set
            {
                classNameDestination = value;
            }
        }

        /// <summary>
        /// Destination's Class method name.
        /// </summary>
        public string MethodNameDestination
        {
            get
            {
                return methodNameDestination;
            }
            set
            {
                methodNameDestination = value;
            }
        }

        /// <summary>
        /// Arguments for destination method.
        /// </summary>
        public string ArgumentsDestination
        {
            get
            {
                return argumentsDestination;
            }
            set
            {
                argumentsDestination = value;
            }
        }

        #endregion
    }
}
