using System;
using QUARATRO.Settings;
using System.ComponentModel;
using QUARATRO.Util;

namespace QUARATRO.Settings
{
	class SettingsClass
	{
		// A collection of data designed to be used with a Property Grid. [PropertyGridObject]
		protected PropertyGridObject setting = new PropertyGridObject();
		protected string sectionName = "";

		public SettingsClass(string section) {
			SectionName = section;
			// This is a virtual call from the constructor. A subclass override runs before the
			// subclass constructor body, so it may use only fields set by initializers.
			Load();
		}
		// Returns the size of the collection containing settings.		
		public int Size() {
			return setting.Size();
		}

		// Returns a string[] containing the data of the specified element.
		public string[] get(int key) {
			PropertyGridObject.DynamicProperty temp = setting[key];
			// The element is returned as a pair: name first, then value as text.
			string[] result = { temp.Name, temp.GetValue(null).ToString() };
			return result;
		}

		// Returns a string containing after searching the collection for the specified key.
		public string get(string key) {
			try {
				PropertyGridObject.DynamicProperty temp = setting[key];
				return temp.GetValue(null).ToString();
			}
			catch (NullReferenceException) {
				// A missing key yields the literal text "null", not a null reference.
				return "null";
			}
		}

		// Adds new settings to the current collection
		public void add(string cat, string key, object value, string description) {
			add(cat, key, value, description, false);
		}
		public void add(string cat, string key, object value, string description, bool isReadOnly) {
			// The property type is taken from the runtime type of value, so value must not be
			// null.
			setting.AddProperty(key, value, description, cat, value.GetType(), isReadOnly, false);
		}

		// Sets a setting in our collection to a new value
		public void set(string key, string value) {
			try {
				PropertyGridObject.DynamicProperty temp = setting[key];
				// Setting a missing key is ignored silently.
				temp.SetValue(null, value);
			}
			catch (NullReferenceException) {
			}
		}

		// Returns the PropertyGrid containing the target data
		public object PropertyGrid {
			get {
				return setting;
			}
		}
		
		// Sets the current sectionName, for example Plugins, UI etc.
		protected string SectionName {
			set {
				sectionName = value;
			}
		}

		// Saves the settings to the specified configurationFile
		public virtual void Save(string configurationFile) {
			PropertyDescriptorCollection props = setting.GetProperties();
			QUARATRO.Util.Setting.Save(configurationFile, sectionName, props);
		}
		// Loads default settings
		public virtual void Load() {
		}
		// Loads the settings from the specified configurationFile
		public virtual void Load(string configurationFile) {
			// The current properties are passed so defaults absent from the file are kept. On any
			// load failure, null comes back and the defaults stay.
			PropertyGridObject newprops = QUARATRO.Util.Setting.Load(configurationFile, sectionName, setting.GetProperties());
			if (newprops != null)
				setting = newprops;
		}
	}
}
