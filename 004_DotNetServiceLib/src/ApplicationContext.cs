using Spring.Context;
using Spring.Context.Support;
using Common.Logging;

namespace DotNetServiceLib
{
    /// <summary>
    /// Spring .NET ApplicationContext wrapper
    /// </summary>
    public class ApplicationContext
    {
        #region Log

        private static readonly ILog log = LogManager.GetLogger(typeof(ApplicationContext));

        #endregion

        /// <summary>
        /// Application context default filename.
        /// </summary>
        public static string FileName = "spring-objects.xml";

        /// <summary>
        /// Internal holder for context's full path.
        /// </summary>
        private string contextFileName = "";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="contextFileName">Context filename.</param>
        public ApplicationContext(string contextFileName)
        {
            // Only stores the path; nothing in this class reads it or loads a Spring context from
            // it.
            this.contextFileName = contextFileName;
        }
    }
}
