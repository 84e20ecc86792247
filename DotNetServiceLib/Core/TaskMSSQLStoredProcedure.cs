using System.Reflection;
using System.Data;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System;
using Quartz;
using Spring.Scheduling.Quartz;
using Common.Logging;

namespace DotNetServiceLib.Core
{
    /// <summary>
    /// Class containing all the requirements to execute a task bases off
    /// its available stored procedure.
    /// This class is meant to be inherited by an actual ITask implementation.
    /// </summary>
    public class TaskMSSQLStoredProcedure : QuartzJobObject, ITask
    {
        private string name = "";
        private string sqlConnectionString = "";
        private string storedProcedureName = "";

        // Non-applicable attributes:
        private string target = "";
        private string className = "";
        private string methodName = "";
        private string arguments = "";
        private bool loggingIsEnabled = true;

        #region Log

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        /// <summary>
        /// Runs the named procedure with no parameters and discards any rows it returns.
        /// </summary>
        protected override void ExecuteInternal(JobExecutionContext context)
        {
            // Prepare stored procedure.
            using (SqlConnection connection = new SqlConnection(sqlConnectionString))
            {
                // CreateCommand already binds the connection; the later assignment repeats it.
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = storedProcedureName;
                command.Connection = connection;

                try
                {
                    connection.Open();

                    // Execute call.
                    log.Info(string.Format("Invoking stored procedure '{0}'.", storedProcedureName));
                    // Uses the default 30-second command timeout of SqlCommand.
                    command.ExecuteNonQuery();
                }
                catch (SqlException exc)
                {
                    log.Error(string.Format("Invoking stored procedure '{0}' throwed error {1}.", storedProcedureName, exc.ToString()));
                    // Returning inside the using block still disposes the connection; the finally
                    // Close runs first.
                    return;
                }
                catch (Exception exc)
                {
                    log.Error(string.Format("Invoking stored procedure '{0}' throwed error {1}.", storedProcedureName, exc.ToString()));
                    // Catches everything else, including an invalid connection string or an empty
                    // procedure name, so the job never fails in Quartz.
                    return;
                }
                finally
                {
                    connection.Close();
                }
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
        /// Connection string to SQL database.
        /// </summary>
        public string SqlConnectionString
        {
            get
            {
                return sqlConnectionString;
            }
            set
            {
                sqlConnectionString = value;
            }
        }

        /// <summary>
        /// Name of the stored procedure to be executed.
        /// </summary>
        public string StoredProcedureName
        {
            get
            {
                return storedProcedureName;
            }
            set
            {
                storedProcedureName = value;
            }
        }

        /// <summary>
        /// Not applicable to this task; only kept to satisfy the ITask interface.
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
        /// Not applicable to this task; only kept to satisfy the ITask interface.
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
