/*
 * Reads a named value from the application's appSettings configuration section, and throws a
 * general Exception instead of returning null when the key is absent.
 */
using System;
using System.Configuration;

namespace DotNetServiceAssembly.LoadAppSettings {
    class AppSettingLoader {
        public static string TryToLoad(string settingName) {
            if (ConfigurationManager.AppSettings[settingName] != null) {
                return ConfigurationManager.AppSettings[settingName];
            }
            else {
                throw new Exception(string.Format("Setting with name {0} could not be loaded.", settingName));
            }
        }
    }
}
