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
            this.contextFileName = contextFileName;
        }

        /// <summary>
        /// Loads the Spring context from the stored path, which starts its scheduled tasks.
        /// </summary>
        /// <param name="message">Set to a line naming the file and the objects it defined.</param>
        public void Load(ref string message)
        {
            IApplicationContext context = new XmlApplicationContext(contextFileName);
            message = string.Format("Spring context '{0}' was loaded with objects: {1}.", contextFileName, string.Join(", ", context.GetObjectDefinitionNames()));
        }
    }
}
