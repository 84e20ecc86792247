namespace DotNetServiceLib.Core
{
    /// <summary>
    /// Interface to be implemented by all task classes containing a strongly
    /// defined contract between the service and any implementation.
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// Task name, something of you preference that can be used to distinguish
        /// the different events that occur between several tasks.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Target for the task. The specific value set to target depends on
        /// each individual implementation of ITask interface, but might be
        /// a path to a directory or a file. The implementation will have a better
        /// definition of target.
        /// </summary>
        string Target { get; set; }

        /// <summary>
        /// Optional arguments to be sent to either method or configuration file.
        /// </summary>
        string Arguments { get; set; }

        /// <summary>
        /// For those tasks related to .Net methods, the *fully qualified* class name.
        /// </summary>
        string ClassName { get; set; }

        /// <summary>
        /// For those tasks related to .Net methods, the method to fire.
        /// </summary>
        string MethodName { get; set; }

        /// <summary>
        /// Enables or disables logging in operations within the task.
        /// </summary>
        bool LoggingIsEnabled { get; set; }
    }
}
