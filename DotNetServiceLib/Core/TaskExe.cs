using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Xml.Serialization;
using Common.Logging;
using Quartz;
using Spring.Scheduling.Quartz;

namespace DotNetServiceLib.Core
{
    /// <summary>
    /// Class containing all the requirements to execute a task bases off
    /// its executable file.
    /// This class is meant to be inherited by an actual ITask implementation.
    /// </summary>
    public class TaskExe : QuartzJobObject, ITask
    {

        #region Log

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        private string name = "";
        private string target = "";
        private string arguments = "";
        private bool loggingIsEnabled = true;

        /// <summary>
        /// Starts the executable only when no process with the same file name is running on the
        /// machine.
        /// </summary>
        protected override void ExecuteInternal(JobExecutionContext context)
        {
            
            // Validate File
            if (File.Exists(target))
            {
                Process process = new Process();
                try
                {
                    // Validate that process is not already executed by checking its name.
                    string name = Path.GetFileName(target);
                    // Matches by file name alone, so a same-named program from another folder or
                    // user also blocks the start.
                    if (!ProcessUtil.IsProcessOpen(name))
                    {
                        // Shell execute is off so the file is run directly, which also allows
                        // CreateNoWindow to take effect.
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.FileName = target;
                        process.StartInfo.Arguments = arguments;
                        process.StartInfo.CreateNoWindow = true;
                        process.Start();

                        if (loggingIsEnabled)
                        {
                            log.Info(string.Format(
                                "{0}, path: {1}, args: {2}, next fire time {3}",
                                this.name,
                                target,
                                arguments,
                                context.NextFireTimeUtc?.ToLocalTime()));
                        }
                    }
                    else
                    {
                        // Prevent process from being launched since there's already one running.
                        log.Info(string.Format("The following process {0} is already running. To prevent abusive memory usage, no new process could be launched.", name));
                    }
                }
                catch (Exception exc)
                {
                    //Log failure if something goes wrong.
                    log.Info(string.Format("An error occured while executing file {0}", exc.ToString()));
                }
                finally
                {
                    if (process != null)
                    {
                        // Close releases only this handle; the started program keeps running.
                        process.Close();
                    }
                }
            }
            else
            {
                log.Info(string.Format("Executable file could not be found at {0}", target));
                return;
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
        /// Path to the executable file.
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
        /// Arguments to be sent to the executable file.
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
        /// NOT IMPLEMENTED! This should be here because we inherit from ITask interface.
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        public string ClassName
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// NOT IMPLEMENTED! This should be here because we inherit from ITask interface.
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        public string MethodName
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion


        /// <summary>
        /// Explicit implementations win when the job is used through ITask, so every access through
        /// the interface throws even though the public properties work.
        /// </summary>
        string ITask.Name
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        string ITask.Target
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        string ITask.Arguments
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        string ITask.ClassName
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        string ITask.MethodName
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        bool ITask.LoggingIsEnabled
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
    }
}
