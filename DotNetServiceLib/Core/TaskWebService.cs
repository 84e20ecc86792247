using System;
using System.Net;
using System.IO;
using System.Reflection;
using Common.Logging;
using Quartz;
using Spring.Scheduling.Quartz;

namespace DotNetServiceLib.Core
{
    /// <summary>
    /// Class containing all the requirements to execute a task bases off
    /// a web service endpoint.
    /// This class is meant to be inherited by an actual ITask implementation.
    /// </summary>
    public class TaskWebService : QuartzJobObject, ITask
    {
        private string name = "";
        private string target = "";
        private bool loggingIsEnabled = true;

        #region Log

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        protected override void ExecuteInternal(JobExecutionContext context)
        {
            // Sends a POST with no body and no content type.
            if (!string.IsNullOrEmpty(target))
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target);
                request.Method = "POST";
                string responseFromServer = "";
                try
                {
                    // The response object is not disposed; only the reader and its stream are.
                    using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        responseFromServer = reader.ReadToEnd();
                        // Display the content.
                        if (loggingIsEnabled && !string.IsNullOrEmpty(responseFromServer))
                        {
                            // Logs the whole body, with no size limit.
                            log.Info(string.Format("Webservice's response was: {0}.", responseFromServer));
                        }
                    }
                }
                catch (WebException exc)
                {
                    // Let's take a peak at the Error Code.
                    log.Error(string.Format("An error occured while firing Webservice {0}: {1}", target, exc.ToString()));
                    // An error status comes with its response, which is closed to free its connection.
                    if (exc.Response != null)
                        exc.Response.Close();
                }
            }
            else
            {
                log.Error("Webservice's URL is missing.");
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
        /// Webservice's URL.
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
        /// Will return an exception since we're violating ITask interface. <c>NotImplementedException</c>.
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        public string Arguments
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
        /// Will return an exception since we're violating ITask interface. <c>NotImplementedException</c>.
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
        /// Will return an exception since we're violating ITask interface. <c>NotImplementedException</c>.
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
    }

    #endregion
}
