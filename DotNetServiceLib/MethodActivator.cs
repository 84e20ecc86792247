using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;

namespace DotNetServiceLib
{
    /// <summary>
    /// Given an assembly this class will load fire a method call on a given class.
    /// </summary>
    public class MethodActivator
    {
        Assembly _assembly;

        bool _loggingIsEnabled = false;
        public bool LoggingIsEnabled
        {
            set { _loggingIsEnabled = value; }
        }

        bool _methodIsStatic = false;
        public bool MethodIsStatic
        {
            set { _methodIsStatic = value; }
        }

        #region Log

        /// <summary>
        /// Resolves to MethodActivator at type load, the same as typeof(MethodActivator).
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        /// <summary>
        /// Will execute a given method on a given class.
        /// Arguments should be provided in the following format, ",all arguments need to be separated by a comma."
        ///     System.String | Hello World,
        ///     System.String | Hello World 2,
        ///     System.String | Hello World 3,
        /// Arguments will be automatically parsed to one of the following types:
        /// Data Types:
        ///     Boolean
        ///     Integer
        ///     String
        ///     DateTime
        ///     Single
        ///     Double
        ///     Char
        ///     Byte
        /// </summary>
        /// <param name="assemblyLocation">Full path to assembly's dll.</param>
        /// <param name="className">Fully qualified class name to be created, like System.IO.Directory</param>
        /// <param name="methodName">A valid method belonging to the previously specified class.</param>
        /// <param name="listOfArguments">List containing the arguments to be called on the specified method.</param>
        /// <returns>True if the class could be initalized and the method could be executed, False otherwise.</returns>
        public bool Fire(
            string assemblyLocation,
            string className,
            string methodName,
            List<KeyValuePair<string, string>> listOfArguments)
        {
            // Discards the return value; the result is the same as the overload that takes a ref.
            object returnValue = new object();
            return Fire(assemblyLocation, className, methodName, listOfArguments, ref returnValue);
        }

        /// <summary>
        /// Will execute a given method on a given class.
        /// Arguments should be provided in the following format, ",all arguments need to be separated by a comma."
        ///     System.String | Hello World,
        ///     System.String | Hello World 2,
        ///     System.String | Hello World 3,
        /// Arguments will be automatically parsed to one of the following types:
        /// Data Types:
        ///     Boolean
        ///     Integer
        ///     String
        ///     DateTime
        ///     Single
        ///     Double
        ///     Char
        ///     Byte
        /// </summary>
        /// <param name="assemblyLocation">Full path to assembly's dll.</param>
        /// <param name="className">Fully qualified class name to be created, like System.IO.Directory</param>
        /// <param name="methodName">A valid method belonging to the previously specified class.</param>
        /// <param name="listOfArguments">List containing the arguments to be called on the specified method.</param>
        /// <param name="returnValue">Optional, allows to retrieve the value returned by the called method.</param>
        /// <returns>True if the method was executed succesfully, False otherwise.</returns>
        public bool Fire(
            string assemblyLocation,
            string className,
            string methodName,
            List<KeyValuePair<string, string>> listOfArguments,
            ref object returnValue)
        {

            bool isClassFound = false;
            bool isMethodInvoked = false;

            // Load assembly and check for errors
            bool characteristicsAreCorrect = true;

            try
            {
                // Check if full path was provided
                if (!File.Exists(assemblyLocation))
                {
                    // Try using the relative path
                    assemblyLocation = AppDomain.CurrentDomain.BaseDirectory + assemblyLocation;
                }
                // A relative name is joined to the service's base directory with no separator
                // added, so BaseDirectory has to end in a slash (it normally does).
                _assembly = Assembly.LoadFrom(assemblyLocation);
            }
            catch (FileNotFoundException exc)
            {
                log.Error(string.Format("Assembly could not be found at {0}.", assemblyLocation));
                log.Error(exc.ToString());

                // Any other loading failure, such as a bad image, is not caught here and
                // propagates to the scheduler.
                characteristicsAreCorrect = false;
            }
            catch (ArgumentException exc)
            {
                log.Error("No Assembly location was provided.");
                log.Error(exc.ToString());
                
                characteristicsAreCorrect = false;
            }

            // find class in assembly
            if (characteristicsAreCorrect && _assembly != null)
            {
                Type type = null;
                object instanceOfTask = null;

                // A static method needs only its type, looked up by full name without an instance.
                if (!_methodIsStatic)
                    type = this.GetClassInstance(className, out instanceOfTask);
                else
                    type = _assembly.GetType(className);

                // Fire method
                if (type != null && (instanceOfTask != null || _methodIsStatic))
                {
                    // For an instance method, set only when an instance was created; a class that
                    // exists but cannot be built still reports "could not be found" below.
                    isClassFound = true;
                    // Find method and check for errors
                    MethodInfo method;

                    Type[] argumentsType;
                    if (listOfArguments.Count > 0)
                    {
                        int index = 0;

                        // Initialize enough space for all the expected arguments
                        argumentsType = new Type[listOfArguments.Count];

                        // Append each provided type to the list
                        foreach (KeyValuePair<string, string> kvp in listOfArguments)
                        {
                            // An unresolved type leaves a null slot, so no method is looked up.
                            if (Type.GetType(kvp.Key) != null)
                                argumentsType[index++] = Type.GetType(kvp.Key);
                            else
                            {
                                characteristicsAreCorrect = false;
                                log.Error(string.Format("Argument '{0} - {1}' was not recognized.", kvp.Key, kvp.Value));
                            }
                        }
                        // The exact parameter types decide the overload; a method taking an int
                        // will not match an argument declared as System.Int64.
                        method = characteristicsAreCorrect ? type.GetMethod(methodName, argumentsType) : null;
                    }
                    else
                        method = type.GetMethod(methodName);

                    if (method != null && characteristicsAreCorrect)
                    {
                        // Check for arguments
                        object[] argumentsValues = new object[listOfArguments.Count];

                        // Loop throughout each argument and parse it
                        int index = 0;
                        foreach (KeyValuePair<string, string> kvp in listOfArguments)
                        {
                            // Key is the type name and Value the raw text; ArgumentParser takes
                            // them in the opposite order.
                            argumentsValues[index++] = ArgumentParser.Try(kvp.Value, kvp.Key);
                        }

                        try
                        {
                            // returnValue stays as the caller passed it if the invoke throws, and
                            // a void method sets it to null.
                            returnValue = method.Invoke(instanceOfTask, argumentsValues);
                            isMethodInvoked = true;

                            if (_loggingIsEnabled)
                            {
                                log.Info(string.Format("The method {0} was succesfully invoked.", methodName));

                                // The right-hand test compares references, so only a non-null
                                // result reaches the first branch in practice.
                                if (returnValue != null || returnValue == "")
                                {
                                    log.Info(string.Format("Returned object: {0}.", returnValue));
                                }
                                else
                                {
                                    log.Info("No returned object was received.");
                                }
                            }
                        }
                        catch (TargetParameterCountException exc)
                        {
                            log.Error("Parameters provided do not match method's signature.");
                            log.Error(exc.ToString());
                        }
                        catch (ArgumentException exc)
                        {
                            log.Error("One or more parameter could not be parsed succesfully.");
                            log.Error(exc.ToString());
                        }
                        catch (TargetException exc)
                        {
                            log.Error("Method could not be called succesfully. No instance was created for the instance method.");
                            log.Error(exc.ToString());
                        }
                        catch (TargetInvocationException exc)
                        {
                            log.Error("Target method could not be executed succesfully.");
                            log.Error(exc.ToString());
                        }
                    }
                    else
                    {
                        log.Error(string.Format("No matching method with name '{0}' could be found.", methodName));
                    }
                }
            }

            if (!isClassFound)
            {
                log.Error(string.Format("A class with the name '{0}' could not be found. Don't forget to specify the class's fullname (for example: System.IO.Directory).", className));
            }

            return isMethodInvoked;
        }

        /// <summary>
        /// Attempts to locate and create an instance of the given class name using an external assembly.
        /// </summary>
        /// <param name="className">Fully qualified class name including namespace, i.e.: System.IO.Directory.</param>
        /// <param name="taskInstance">Out parameter, the instance of the class if found.</param>
        /// <returns>The Type for the given type, null if not found.</returns>
        private Type GetClassInstance(string className, out object taskInstance)
        {
            // The out value stays null unless a parameterless constructor succeeds.
            taskInstance = null;

            Type instanceType = null;

            // Iterate through all classes within the assembly
            foreach (Type type in _assembly.GetTypes())
            {
                // We will obviously take into account classes alone without any other meningful characteristics
                // such as interfaces.
                // Iterate until we find the class matching the one provided in the configuration file.
                if (type.IsClass && type.FullName == className)
                {
                    if (_loggingIsEnabled)
                    {
                        log.Info(string.Format("Found class: {0}", type.Name));
                    }              

                    // Try to create instance
                    try
                    {
                        // Needs a public parameterless constructor; a missing one throws
                        // MissingMethodException, caught below like a failing constructor.
                        taskInstance = Activator.CreateInstance(type);

                        if (_loggingIsEnabled)
                        {
                            log.Info("Instance of class was succesfully created.");
                        }

                        // Assigned only after construction succeeds, so a failed constructor
                        // returns null and the caller treats the class as absent.
                        instanceType = type;
                    }
                    catch (TargetInvocationException exc)
                    {
                        log.Error(string.Format("Class '{0}' could no be loaded. Please review the inner exception.", type.Name));
                        log.Error(exc.ToString());
                    }
                    catch (MissingMethodException exc)
                    {
                        log.Error(string.Format("Class '{0}' could no be loaded. It has no public parameterless constructor.", type.Name));
                        log.Error(exc.ToString());
                    }

                    // We won't continue iterating any longer because we have found the class to
                    // be fired off.
                    break;
                }
            }

            return instanceType;
        }

        /// <summary>
        /// Process the supplied argument using the spcified format:
        ///     System.String | Hello World,
        ///     System.String | Hello World 2,
        ///     System.String | Hello World 3,
        /// </summary>
        /// <param name="argumentsFromConfiguration">String containing the arguments to be parsed.</param>
        /// <returns>A list with all the arguments parsed or an empty list.</returns>
        public List<KeyValuePair<string, string>> ProcessArguments(string argumentsFromConfiguration)
        {
            // An empty input string yields an empty list, since AddKeyValuePair rejects text
            // without a pipe.
            List<KeyValuePair<string, string>> listOfArguments = new List<KeyValuePair<string, string>>();

            // Parse arguments.
            if (argumentsFromConfiguration.Contains(","))
            {
                // We have multiple arguments.
                string[] argumentsSplit = argumentsFromConfiguration.Split(new char[] { ',' });

                foreach (string arg in argumentsSplit)
                {
                    // A trailing comma leaves an empty last piece, which is skipped without
                    // logging.
                    this.AddKeyValuePair(arg, ref listOfArguments);
                }
            }
            else
            {
                this.AddKeyValuePair(argumentsFromConfiguration, ref listOfArguments);
            }

            return listOfArguments;
        }

        /// <summary>
        /// Attempts to parse the given argument string separating the value and the type.
        /// If parsin & validation does not fail, available data is then added to the list.
        /// </summary>
        /// <param name="arg">String value containing the information for both value and type separated by a pipe.
        /// Example: System.String | Hello World
        /// </param>
        /// <param name="arguments">List where the keyvaluepair is to be added to upon succesful.
        /// processing.</param>
        private void AddKeyValuePair(
            string arg,
            ref List<KeyValuePair<string, string>> arguments)
        {
            // Zero doubles as "not found", so a pipe in the first position is also rejected.
            int pipePosition = 0;
            string argumentType = "";
            string argumentValue = "";

            int lastPosition = 0;
            foreach (char c in arg)
            {
                if (c == '|')
                {
                    // Only the first pipe splits type from value, so later pipes stay part of the
                    // value.
                    pipePosition = lastPosition;
                    break;
                }
                lastPosition++;
            }

            // For "System.Int32 | 5" the pipe sits at index 13; the type is "System.Int32" and the
            // value, after trimming, is "5".
            if (pipePosition > 0 && pipePosition < arg.Length)
            {
                // Validate that the given type is valid.
                argumentType = arg.Substring(0, pipePosition).Trim();

                // The pre-increment moves past the pipe before the length is computed, so the
                // length taken is the text after the pipe.
                argumentValue = arg.Substring(++pipePosition, arg.Length - pipePosition).Trim();

                // Type.GetType without an assembly name resolves only mscorlib and the calling
                // assembly's types.
                if (Type.GetType(argumentType) != null)
                {
                    arguments.Add(new KeyValuePair<string, string>(argumentType, argumentValue));
                }
                else
                {
                    log.Error(string.Format("Following type could not be loaded: {0}", argumentType));
                   }
            }
        }
    }
}
