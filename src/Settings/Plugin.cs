/*
 * Keeps plugin settings in a PropertyGridObject, where each entry is identified by its Name
 * together with a plugin Category. get looks up one value by that pair. Save and Load write and
 * read the fixed "Plugins" section of a configuration file rather than a section chosen at
 * construction. Load replaces the held object only when reading produces a new one.
 */
using System;

namespace QUARATRO.Settings {
    /// <summary>
    /// Settingsclass for a plugin
    /// </summary>
    class Plugin : SettingsClass {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="section">Name of Section in the settingsfile</param>
        public Plugin(string section) : base(section) { }
        /// <summary>
        /// Gets current plugin setting from pluginName
        /// </summary>
        /// <param name="pluginName">Plugin name</param>
        /// <param name="settingsKey">Name of the entry</param>
        /// <returns>Value from setting</returns>
        public object get(string pluginName, string settingsKey) {
            // The scan is linear and returns the value of the first entry whose Name and Category
            // both match. It returns null when nothing matches.
            for (int i = 0; i < setting.Size(); i++) {
                if (settingsKey.Equals(setting[i].Name) && pluginName.Equals(setting[i].Category)) {
                    return setting[i].GetValue(null);
                }
            }
            return null;
        }

        /// <summary>
        /// Saves the setting varibles based on the PropertyGridObject into a configurationfile
        /// </summary>
        /// <param name="configuartionFile">Saves a plugin setting section into a configuration file</param>
        public override void Save(string configuartionFile) {
            // All properties of the current object are written under "Plugins", and true is passed
            // as the final argument.
            System.ComponentModel.PropertyDescriptorCollection properties = setting.GetProperties();
            Util.Setting.Save(configuartionFile, "Plugins", null, properties, true);
        }

        /// <summary>
        /// Loads setting based on a configurationfile with a specific section
        /// </summary>
        /// <param name="configurationFile">Configurationfile to be loaded from</param>
        public override void Load(string configurationFile) {
            PropertyGridObject newobj = Util.Setting.Load(configurationFile, null, "Plugins", setting.GetProperties());
            // When Util.Setting.Load returns null, the existing settings object is kept unchanged.
            if (newobj != null) {
                setting = newobj;
            }
        }
    }
}
