/*
 * Converts a configuration string into a typed value selected by an exact CLR type name, falling
 * back to the original string when the name is unmatched or parsing fails. MethodActivator.Fire
 * calls Try once per parsed argument pair, passing the pair's value and type name, and hands the
 * resulting objects to the reflected method.
 */
using System;

namespace DotNetServiceLib
{

    /// <summary>
    /// Type safe parser for context-defined argument values.
    /// </summary>
    public class ArgumentParser
    {

        /// <summary>
        /// Attempts to parse a string to its corresponding value.
        /// </summary>
        /// <param name="argument">String value to be assigned.</param>
        /// <param name="type">Type definition for value provided.</param>
        /// <returns>Object with value defined by type any string value.
        /// if type cannot be identified or doesn't match value, string value will be returned.</returns>
        public static object Try(string argument, string type)
        {
            // Defaulting to the raw string means a failed parse returns the input unchanged, e.g.
            // Try("abc", "System.Int32") yields the string "abc".
            object argumentValue = argument;
            if (type == "System.String")
            {
                return argument;
            }

            // Names are matched by exact, case-sensitive equality, so "Int16" or "system.int16"
            // reach no branch and yield the string.
            if (type == "System.Int16")
            {
                short value;
                // Out-of-range text fails rather than wrapping: "40000" exceeds Int16's 32767
                // maximum, so the string "40000" is returned.
                if (Int16.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }
            else if (type == "System.Int32")
            {
                int value;
                if (Int32.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }
            else if (type == "System.Int64")
            {
                long value;
                if (Int64.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }
            else if (type == "System.UInt16")
            {
                UInt16 value;
                if (UInt16.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }
            else if (type == "System.UInt32")
            {
                UInt32 value;
                if (UInt32.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }
            else if (type == "System.UInt64")
            {
                UInt64 value;
                if (UInt64.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }
            else if (type == "System.Boolean")
            {
                bool value;
                // Accepts "true" or "false" in any letter case, with surrounding white space; "1"
                // or "yes" stay strings.
                if (Boolean.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }
            else if (type == "System.DateTime")
            {
                DateTime value;
                // Parsing follows the current culture, so the same text may yield different dates,
                // or none, under different regional settings.
                if (DateTime.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }
            else if (type == "System.Byte")
            {
                byte value;
                if (Byte.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }
            else if (type == "System.Single")
            {
                Single value;
                if (Single.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }
            else if (type == "System.Double")
            {
                Double value;
                // Separators follow the current culture, so "1.5" may be read differently where a
                // comma is the decimal separator.
                if (Double.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }
            else if (type == "System.Char")
            {
                char value;
                // Succeeds only for exactly one character; "ab" or an empty string remains a
                // string.
                if (Char.TryParse(argument, out value))
                {
                    argumentValue = value;
                }
            }

            return argumentValue;
        }
    }
}
