using System;
using System.Net;
using System.Reflection;
using Common.Logging;
using Quartz;
using Spring.Scheduling.Quartz;

namespace DotNetServiceLib.Core
{
    /// <summary>
    /// Class containing all the requirements to execute a task bases off
    /// a provided URL available in the Internet.
    /// This class is meant to be inherited by an actual ITask implementation.
    /// </summary>
    public class TaskURL : QuartzJobObject, ITask
    {
        private string name = "";
        private string target = "";
        private string arguments = "";
        private bool loggingIsEnabled = true;

        #region Log

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        protected override void ExecuteInternal(JobExecutionContext context)
        {
            // An empty target is logged; a malformed one throws UriFormatException from Create,
            // which is outside the try.
            if (!String.IsNullOrEmpty(target))
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target);
                // The referer is set to the requested address itself.
                request.Referer = target;
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.0; WOW64; Trident/4.0; SLCC1; .NET CLR 2.0.50727; Media Center PC 5.0; .NET CLR 3.5.21022; .NET CLR 3.5.30729; .NET CLR 3.0.30618; InfoPath.2; OfficeLiveConnector.1.3; OfficeLivePatch.0.0)";

                try
                {
                    // GetResponse throws WebException for 4xx and 5xx codes, so the non-OK branch
                    // sees only other statuses such as 204.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                    // Log result for the time being.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        if (loggingIsEnabled)
                            log.Info(string.Format("HTTP petition to {0} returned OK 200.", target));
                    }
                    else
                    {
                        log.Error(string.Format("URL return status was not OK 200 {0}", (int)response.StatusCode));
                    }

                    // Skipped when an exception is thrown after the response is obtained, leaving
                    // its connection open.
                    response.Close();
                }
                catch (WebException exc)
                {
                    // Let's take a peak at the Error Code.
                    log.Error(string.Format("An error occured while firing URL {0}: {1}", target, exc.ToString()));
                    // An error status comes with its response, which is closed to free its connection.
                    if (exc.Response != null)
                        exc.Response.Close();
                }
            }
            else
            {
                log.Error("No URL was provided.");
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
        /// Url's address.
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
        /// Not applicable to this task; only kept to satisfy the ITask interface.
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
        #endregion
    }
}
