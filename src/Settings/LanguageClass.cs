/*
 * Defines the built-in user-interface strings, each registered under a key and a category such as
 * FavoriteHubs or UpdateManager, and stores them in an XML file whose root element is Language.
 * Construction goes through the SettingsClass constructor, which calls the virtual Load()
 * override, so the defaults are filled in before this class's constructor body runs.
 * Load(configurationFile) passes those defaults to Setting.Load together with the file and
 * replaces the collection when a result comes back. get looks a string up by category and key, and
 * Save rewrites the file from the collection. Strings read before Load(configurationFile) is
 * called are the built-in defaults.
 */
using System;
using QUARATRO.Settings;
using QUARATRO.Util;
using System.ComponentModel;

namespace QUARATRO.Settings
{
	/// <summary>
	/// Contains the default variables so you can use them  without any delays...
	/// </summary>
	class LanguageClass : SettingsClass
	{
        /// <summary>
        /// The base constructor stores section and then calls Load(), so every default below is
        /// registered when this returns. The stored section is not used by Save or
        /// Load(configurationFile) here, which pass Language as the top node and null as the
        /// section.
        /// </summary>
        public LanguageClass(string section) : base(section) { }
		/// <summary>
		/// Scans the collection in order and returns the value of the first entry whose Name equals
		/// settingsKey and whose Category equals pluginName, both compared case-sensitively. For
		/// example, get("FavoriteHubs", "Hub Name") yields "Name" unless a loaded file replaced it.
		/// When nothing matches it returns null, not the text "null" that the base get(string)
		/// gives. Neither argument may be null, since Equals is called on them.
		/// </summary>
		public object get(string pluginName, string settingsKey) {
			for(int i = 0; i < setting.Size(); i++) {
				if (settingsKey.Equals(setting[i].Name) && pluginName.Equals(setting[i].Category))
					return setting[i].GetValue(null);
			}
			return null;
		}

		/// <summary>
		/// Because rewrite is true, Setting.Save skips the backup and the merge into the existing
		/// document and writes the whole file anew. It writes a Language root, then a category
		/// element that opens whenever the category changes between consecutive entries, each entry
		/// becoming an add element with key, value and description attributes. Anything the file
		/// held that is not in the collection is dropped.
		/// </summary>
		public override void Save(string configuartionFile) {
			PropertyDescriptorCollection props = setting.GetProperties();
			QUARATRO.Util.Setting.Save(configuartionFile, "Language", null, props, true);
		}
		/// <summary>
		/// Each call passes the key, the default text, a note on where the text appears, the
		/// category and the type. The category becomes an XML element name on save, so it must be a
		/// valid element name without spaces. The key is written as an attribute value, so it may
		/// contain spaces or symbols such as -&gt;. Calls for one category are kept together
		/// because Setting.Save opens a new element each time the category changes between
		/// consecutive entries.
		/// </summary>
		public override void Load() {
			// General
			setting.AddProperty("Description", "Description", "Column name,Text", "General", typeof(string));
			setting.AddProperty("Save", "Save", "Button text", "General", typeof(string));
			setting.AddProperty("Cancel", "Cancel", "Button text", "General", typeof(string));

			// Favorite Hubs
			setting.AddProperty("Favorite Hubs", "Favorite Hubs", "Window Text", "FavoriteHubs", typeof(string));
			setting.AddProperty("Add Favorite Hub", "Add", "Button text, add a hub in favorites", "FavoriteHubs", typeof(string));
			setting.AddProperty("Favorite Hub Properties", "Properties", "Button text, show favorite hub properties", "FavoriteHubs", typeof(string));
			setting.AddProperty("Hub Name", "Name", "Column name", "FavoriteHubs", typeof(string));
			setting.AddProperty("Hub Address", "Address", "Column name", "FavoriteHubs", typeof(string));
			setting.AddProperty("Remove Favorite Hub", "Remove", "Button text, remove a hub in favorites", "FavoriteHubs", typeof(string));
			setting.AddProperty("User Name", "Username", "Column name", "FavoriteHubs", typeof(string));
			setting.AddProperty("User Description", "User Description", "Column name", "FavoriteHubs", typeof(string));
			setting.AddProperty("ImportHubFavorites", "Import Favorites", "Button text", "FavoriteHubs", typeof(string));

			// Favorite Hub Properties
			setting.AddProperty("Hub Properties", "Hub Properties", "Window Text", "FavoriteHubProperties", typeof(string));
			setting.AddProperty("Hub", "Hub", "Group Text, Hub", "FavoriteHubProperties", typeof(string));
			setting.AddProperty("Identification", "Identification", "Group Text, User", "FavoriteHubProperties", typeof(string));
			setting.AddProperty("Hub Adress:Port", "Adress:Port", "Text", "FavoriteHubProperties", typeof(string));
			setting.AddProperty("User Password", "Password", "Text", "FavoriteHubProperties", typeof(string));
			setting.AddProperty("Auto Connect", "Auto Connect", "Text", "FavoriteHubProperties", typeof(string));
			setting.AddProperty("Protocol", "Protocol", "Text", "FavoriteHubProperties", typeof(string));
			// Key and default text need not match. Lookups use the key Unknown, while the default
			// text is a full sentence.
			setting.AddProperty("Unknown", "Only needs changing if you cant login", "Dropdown Menuitem", "FavoriteHubProperties", typeof(string));
			setting.AddProperty("NMDC", "NMDC", "Dropdown Menuitem", "FavoriteHubProperties", typeof(string));
			setting.AddProperty("ADC", "ADC", "Dropdown Menuitem", "FavoriteHubProperties", typeof(string));

			// Favorite Importer	
			setting.AddProperty("FavoriteType", "Choose what type the Favorite file are in below.", "Text", "FavoritesImporter", typeof(string));

			// Quick Connect
			setting.AddProperty("Quick Connect", "Quick Connect", "Window Text", "QuickConnect", typeof(string));
			setting.AddProperty("Connect", "Connect", "Text", "QuickConnect", typeof(string));

			// Settings
			setting.AddProperty("Settings", "Settings", "Window Text", "Settings", typeof(string));
			setting.AddProperty("Close", "Close", "Button Text", "Settings", typeof(string));
			setting.AddProperty("General", "General", "Menu Text", "Settings", typeof(string));
			setting.AddProperty("Language", "Language", "Menu Text", "Settings", typeof(string));
			setting.AddProperty("Plugins", "Plugins", "Menu Text", "Settings", typeof(string));
			setting.AddProperty("Update", "Update", "Menu Text", "Settings", typeof(string));
			setting.AddProperty("Appearance", "Appearance", "Menu Text", "Settings", typeof(string));
			setting.AddProperty("Advanced", "Advanced", "Menu Text", "Settings", typeof(string));
			setting.AddProperty("Right Click ->Collapse All", "Collapse All", "Menu Text", "Settings", typeof(string));
			setting.AddProperty("Right Click ->Expand All", "Expand All", "Menu Text", "Settings", typeof(string));
			setting.AddProperty("Right Click ->Sort", "Sort", "Menu Text", "Settings", typeof(string));
			setting.AddProperty("Sort ->No Sort", "No Sort", "ContextMenu Text", "Settings", typeof(string));
			setting.AddProperty("Sort ->Alphabetical", "Alphabetical", "ContextMenu Text", "Settings", typeof(string));
			setting.AddProperty("Sort ->Categorized", "Categorized", "ContextMenu Text", "Settings", typeof(string));
			setting.AddProperty("Sort ->Categorized Alphabetical", "Categorized Alphabetical", "ContextMenu Text", "Settings", typeof(string));
		
			// Hub Window
			setting.AddProperty("MainChatName", "- MainChat -", "MainChat Name, in userlist for every hub.", "HubWindow", typeof(string));

			// Main Window
			setting.AddProperty("File Menu", "&File", "Menu Text, on top of QUARATRO Windows", "MainWindow", typeof(string));
			setting.AddProperty("File Menu -> Exit", "Exit", "Menu Text, on top of QUARATRO Windows", "MainWindow", typeof(string));
			setting.AddProperty("View Menu", "&View", "Menu Text, on top of QUARATRO Windows", "MainWindow", typeof(string));
			setting.AddProperty("View Menu -> ToolBar", "Toolbar", "Menu Text, on top of QUARATRO Windows", "MainWindow", typeof(string));
			setting.AddProperty("View Menu -> Statusbar", "Status Bar", "Menu Text, on top of QUARATRO Windows", "MainWindow", typeof(string));
			setting.AddProperty("View Menu -> Favorites", "Favorites", "Menu Text, on top of QUARATRO Windows", "MainWindow", typeof(string));
			setting.AddProperty("View Menu -> Settings", "Settings", "Menu Text, on top of QUARATRO Windows", "MainWindow", typeof(string));
			
			// Status messages
			setting.AddProperty("FaildToConnectTo", "*** Failed to connect to server at ", "Status Text, showed in MainChat for hub", "StatusMessages", typeof(string));
			// Several status and update texts are fragments whose default values begin or end with
			// spaces, tabs or line breaks. That whitespace is part of the stored value.
			setting.AddProperty("WithReason", " with the following reason: ", "Status Text, showed in MainChat for hub", "StatusMessages", typeof(string));
			setting.AddProperty("ConnectingTo", "*** Connecting to: ", "Status Text, showed in MainChat for hub", "StatusMessages", typeof(string));
			setting.AddProperty("DisconnectedFrom", "*** Disconnecting from: ", "Status Text, showed in MainChat for hub", "StatusMessages", typeof(string));
			
			// Update Manager
			setting.AddProperty("Restart client", "You need to restart client:\tYes", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Version", "Version:\t\t\t", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Files", "Files:", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Message", "Message:\r\n\t\t\t", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("All files downloaded", "\tAll files was downloaded correctly\r\n", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Not all was downloaded", "\tOne or more files wasnt downloaded correctly. See above for more info.\r\n", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Error during install, plugin", "\tError during install. Didnt find plugin '", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("With update URL", "' with update URL '", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("in loaded plugins", "' in loaded plugins.\r\n", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Unloading old items", "\tUnloading old item\r\n", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Items was unloaded", "\tItem was Unloaded\r\n", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Update file is corrupt, missing", "\tUpdate file is corrupt. Missing <MainFile> tag\r\n", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Update file doesnt exist", "\tUpdate file is pointing to a file that doesnt exist. File: ", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Loading new item", "\tLoading new item\r\n", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("New item loaded", "\tNew item loaded\r\n", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("You need to restart", "You need to restart ", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Do you want to restart now", " for update to take effect.\r\nDo you want to restart now?", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Information", "Information", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Of", " of ", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("downloaded", " has been downloaded\r\n", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Start downloading of", "\tStarting downloading of: ", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Downloading of", "\tDownloading of ", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Is done", " is done.\r\n", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Error when downloading", "\tError when downloading ", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Downloading update file", "Downloading update file: ", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Update file downloaded", "Update file has been downloaded", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Error when downloading update file", "Error when downloading update file : ", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Parsing file", "Parsing update file for info", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Your version doesnt exist", "Your version doesnt exist in update file. Is your version very old?", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("latest version", "There are no updates available. You have latest version.", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Ready for update", "Ready for update", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Error while parsing", "Error while parsing update file. Message: ", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Start downloading files", "Start downloading files", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Files downloaded", "Files downloaded.", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Error downloading files", "Error downloading files", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Ready for install", "Ready for install", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Installing Update", "Installing Update", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Error during Install", "Error during Install", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Ready for use", "Ready for use", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("No objects", "No objects to update", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Need restart because 1 or more", "Client has to be restarted because of one or more items", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Update Manager", "Update Manager", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Please Wait", "Please Wait ...", "Text", "UpdateManager", typeof(string));
			setting.AddProperty("Wait while loading", "Please Wait while loading list", "Text", "UpdateManager", typeof(string));
		}
		/// <summary>
		/// A null section name makes Setting.Load read the add elements of every child of the
		/// Language root rather than stopping after one group, each entry taking its parent
		/// element's name as category. Values equal to true or false in any letter case get type
		/// bool, all others string.
		/// </summary>
		public override void Load(string configurationFile) {
			PropertyGridObject newprops = QUARATRO.Util.Setting.Load(configurationFile, null, "Language", setting.GetProperties());
			// A null result means either the file was malformed, for example with a root other
			// than Language, and a message box was shown, or the file was missing and a new one
			// was written from the defaults. In both cases the current collection stays in use.
			if (newprops != null)
				setting = newprops;
		}
	}
}
