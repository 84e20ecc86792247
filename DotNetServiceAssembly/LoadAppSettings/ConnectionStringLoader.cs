/*
 * Looks up a named entry in the configuration's connectionStrings section and returns its
 * connection string text, throwing a general Exception when no entry has that name.
 */
using System;
using System.Configuration;


namespace DotNetServiceAssembly.LoadAppSettings {
    class ConnectionStringLoader {
        public static string TryToLoad(string settingName) {
            if (ConfigurationManager.ConnectionStrings[settingName] != null) {
                return ConfigurationManager.ConnectionStrings[settingName].ConnectionString;
            }
            else {
                throw new Exception(string.Format("Connectionstring with name {0} could not be loaded.", settingName));
            }
        }
    }
}
