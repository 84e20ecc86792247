/*
 * Calls MethodActivator.Fire on DotNetServiceAssembly.dll with a good call, then with a bad
 * argument type, class, constructor, method or argument count. Each bad call must return false and
 * leave its line in Log. Further tests trace how argument text is split into typed pairs, how
 * ArgumentParser.Try falls back to the raw text, and whether ProcessUtil finds a process that was
 * started for the test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DotNetServiceLib;
using Xunit;

namespace DotNetService.Tests
{
    /// <summary>
    /// MethodActivator, ArgumentParser and ProcessUtil called as a library's users call them.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// Full path of the test assembly that holds the classes being called.
        /// </summary>
        private static readonly string assembly = Context.Beside("DotNetServiceAssembly.dll");

        /// <summary>
        /// One argument as a pair: type name, then value text.
        /// </summary>
        private static List<KeyValuePair<string, string>> Arguments(string type, string value)
        {
            return new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(type, value) };
        }

        [Fact]
        public void FireReturnsWhetherTheMethodWasInvoked()
        {
            // The failing calls below are checked by the lines they log.
            MethodActivator activator = new MethodActivator { LoggingIsEnabled = true };
            object value = null;

            // The ref overload hands the invoked method's return back in value, here the char 'q'.
            Assert.True(activator.Fire(assembly, "DotNetServiceAssembly.InstanceMethod.ValueType", "WithCharParameter", Arguments("System.Char", "q"), ref value));
            Assert.Equal('q', value);
            // System.Nothing names no type, so the argument is rejected and logged.
            Assert.False(activator.Fire(assembly, "DotNetServiceAssembly.InstanceMethod.ValueType", "WithIntParameter", Arguments("System.Nothing", "1")));
            Assert.True(Log.Has("Argument 'System.Nothing - 1' was not recognized."));
            Assert.False(activator.Fire(assembly, "DotNetServiceAssembly.NoSuchClass", "WithIntParameter", Arguments("System.Int32", "1")));
            Assert.True(Log.Has("A class with the name 'DotNetServiceAssembly.NoSuchClass' could not be found."));
            // ApplicationContext's constructor takes a path, as ApplicationContextTests shows, so
            // Fire cannot create an instance of it.
            Assert.False(activator.Fire(Context.Beside("DotNetServiceLib.dll"), "DotNetServiceLib.ApplicationContext", "Load", Arguments("System.String", "x")));
            Assert.True(Log.Has("Class 'ApplicationContext' could no be loaded. It has no public parameterless constructor."));
            Assert.False(activator.Fire(assembly, "DotNetServiceAssembly.InstanceMethod.ValueType", "NoSuchMethod", Arguments("System.Int32", "1")));
            Assert.True(Log.Has("No matching method with name 'NoSuchMethod' could be found."));
            // An empty list against a method that takes one parameter does not match its
            // signature.
            Assert.False(activator.Fire(assembly, "DotNetServiceAssembly.InstanceMethod.ValueType", "WithIntParameter", new List<KeyValuePair<string, string>>()));
            Assert.True(Log.Has("Parameters provided do not match method's signature."));

            // With MethodIsStatic set, the call goes to a static method of a different class.
            activator.MethodIsStatic = true;
            Assert.True(activator.Fire(assembly, "DotNetServiceAssembly.StaticMethod.ReferenceType", "WithStringParameter", Arguments("System.String", "static"), ref value));
            Assert.Equal("static", value);
        }

        [Fact]
        public void ArgumentsAreSplitAtCommasAndTheirFirstPipe()
        {
            // Trace: "System.Int32 | 5" gives (System.Int32, 5), and "System.String | a|b" splits
            // only at its first pipe, giving the value "a|b". "Unknown.Type | 1" is dropped and
            // logged. "System.Byte 2" has no pipe, and the empty piece after the last comma adds
            // nothing, so neither appears in the result.
            List<KeyValuePair<string, string>> arguments = new MethodActivator().ProcessArguments("System.Int32 | 5, System.String | a|b, Unknown.Type | 1, System.Byte 2,");

            Assert.Equal(new[] { new KeyValuePair<string, string>("System.Int32", "5"), new KeyValuePair<string, string>("System.String", "a|b") }, arguments);
            Assert.True(Log.Has("Following type could not be loaded: Unknown.Type"));
        }

        [Fact]
        public void ArgumentParserConvertsKnownTypesAndElseKeepsTheText()
        {
            // "5" becomes the int 5. "five" does not parse, "Int32" lacks its namespace and "ab"
            // is two characters, not one Char, so each of these returns its text unchanged.
            Assert.Equal(5, ArgumentParser.Try("5", "System.Int32"));
            Assert.Equal("five", ArgumentParser.Try("five", "System.Int32"));
            Assert.Equal("5", ArgumentParser.Try("5", "Int32"));
            Assert.Equal("ab", ArgumentParser.Try("ab", "System.Char"));
        }

        [Fact]
        public void ProcessUtilSeesWhetherAProcessOfThatNameRuns()
        {
            // sleep runs for five seconds, long enough to be seen in the process list.
            Process sleep = Process.Start("sleep", "5");

            Assert.True(ProcessUtil.IsProcessOpen("sleep"));
            // A Guid name matches no running process.
            Assert.False(ProcessUtil.IsProcessOpen(Guid.NewGuid().ToString()));
            // Ends sleep before its five seconds are up.
            sleep.Kill();
        }
    }
}
