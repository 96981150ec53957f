/*
 * Finds plugin assemblies in the application's startup folder, turns their plugin classes into
 * instances in one static list, and passes host events on to them. loadPlugins must run first: it
 * stores the main window that later Load calls receive, hooks the chat command event, deletes DLLs
 * named in the removal file and hands every other DLL to LoadPlugin. Each plugin's on/off choice
 * is kept in the PLUGIN settings under its name with spaces removed, and Save compares those
 * values with each plugin's Running state. The protocol hooks stop at the first running plugin
 * that claims a command, while menus, toolbars and chat commands go to every running plugin.
 * PluginInheritClass08 is a base class whose Load and UnLoad switch Running, and whose remove
 * writes its file name into the removal list that the next startup reads.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using QUARATRO.Settings;
using Message = QUARATRO.GUI.Message;
using QUARATRO.GUI;
using System.Security;
using QUARATRO.HubConnection;

namespace QUARATRO.Plugin
{
	/// <summary>
	/// Plugin class does not inherit anything but it is a Plugin
	/// </summary>
	/// 
	internal class Plugins
	{
		private static string pluginDir = Application.StartupPath;//Using same map as all settings files
		/// <summary>
		/// Holds plugin instances in load order: the order the DLL files are listed, then type
		/// order within each DLL. Every index accessor and dispatch loop walks it in this order.
		/// </summary>
		private static ArrayList loadedPlugins = new ArrayList();
		/// <summary>
		/// Main window handed to every plugin Load; it stays null until loadPlugins gets a non-null
		/// window, and while it is null Save skips the reload.
		/// </summary>
		private static GUI_QUARATRO quaratro = null;

		public static void loadPlugins(GUI_QUARATRO infmdc)
		{
			// A null argument keeps any window stored earlier instead of clearing it.
			if (infmdc != null) { quaratro = infmdc; }
			// From here on, commands typed in hub message windows reach the plugins through
			// eventMessage_ProcessCommand.
			GUI_HubMessageWindow.event_ProcessCommand += new DelegateProcessCommand(eventMessage_ProcessCommand);
			try
			{
				// If the folder cannot be listed, the catches below end the scan with no plugins
				// loaded and no message shown.
				string[] dllFileNames = Directory.GetFiles(pluginDir, "*.dll");
				bool keepRemovalList = false;
				for (int i = 0; i < dllFileNames.Length; i++)
				{
					FileInfo plugin = new FileInfo(dllFileNames[i]);
					//try to delete any old version of the plugin if any
					if (isMarkedForRemoval(plugin.Name))
					{
						// A failed delete sets keepRemovalList, so the list survives and the
						// delete is tried again at the next start; the marked DLL is not loaded in
						// the meantime.
						try { File.Delete(dllFileNames[i]); }
						catch (Exception ee) { keepRemovalList = true; MessageBox.Show("Error Loading plugin. Message: " + ee.Message); }
					}
					else
					{
						LoadPlugin(dllFileNames[i]);
					}

				}
				// The removal list is deleted only after every file has been checked, because
				// isMarkedForRemoval reads it for each DLL; deleting it earlier would let later
				// marked files load. A file that could not be deleted keeps it for the next start.
				if (!keepRemovalList && File.Exists(pluginDir + "\\RemoveOLDPlugins.xml"))
				{
					try { File.Delete(pluginDir + "\\RemoveOLDPlugins.xml"); }
					catch (Exception ee) { MessageBox.Show("Error Loading plugin. Message: " + ee.Message); }
				}
			}
			catch (UnauthorizedAccessException) { }
			catch (ArgumentNullException) { }
			catch (ArgumentException) { }
			catch (PathTooLongException) { }
			catch (DirectoryNotFoundException) { }
			catch (IOException) { }

		}
		/// <summary>
		/// Reloads the removal file on each call and reports whether the given short file name is a
		/// key in its MarkedForRemoval section; with no file, nothing counts as marked.
		/// PluginInheritClass08.remove writes the key from FileName, which is also a short name, so
		/// the names match without paths.
		/// </summary>
		private static bool isMarkedForRemoval(string filename)
		{
			if (File.Exists(pluginDir + "\\RemoveOLDPlugins.xml"))
			{
				RestartSettingsAfterUpdate r = new RestartSettingsAfterUpdate("Plugins");
				r.Load("RemoveOLDPlugins.xml");
				string str = (string)r.get("MarkedForRemoval", filename);
				if (str != null)
				{
					return true;
				}
				r = null;
			}
			return false;
		}
		public static void LoadPlugin(string filename)
		{
			try
			{
				// A DLL that cannot be read or loaded ends up in one of the catches below; some of
				// them show a dialog and the others are silent.
				Assembly DLL = Assembly.LoadFrom(filename);
				Type[] DLLTypes = DLL.GetTypes();  // list of the classes in the DLL 
				foreach (Type type in DLLTypes)  //loop for DetectedClasses 
				{
					// Only a type whose direct base is PluginInheritClass091 becomes a plugin,
					// because just BaseType is compared; a class that derives through a middle
					// class is skipped.
					if (type.BaseType != null && type.BaseType.Equals(typeof(PluginInheritClass091)))
					{
						PluginInheritClass091 p = (PluginInheritClass091)DLL.CreateInstance(type.ToString());
						if (!loadedPlugins.Contains(p))
						{
							p.FileName = filename;
							loadedPlugins.Add(p);
							//load the plugin here :)							
							bool doload = false;
							// The settings key is the plugin name with spaces removed, e.g. "Auto
							// Away" becomes "AutoAway"; Save and get(string) find plugins by the
							// same form.
							string plugin = p.Name.Replace(" ", "");
							try
							{
								// A missing or non-boolean stored value throws here and is
								// swallowed, leaving doload false, so a newly found plugin starts
								// switched off.
								doload = bool.Parse(Setting.get(Setting.SETTINGS.PLUGIN, plugin, "Use this plugin").ToString());
							}
							catch (Exception) { }
							// The value is written back, so a plugin seen for the first time gets
							// an entry holding false that Save can read later.
							Setting.add(Setting.SETTINGS.PLUGIN, plugin, "Use this plugin", doload, "");
							if (doload)
							{
								p.Load(quaratro);
							}
						}
					}
				}
			}
			catch (TypeLoadException)
			{
				MessageBox.Show("Tried to load:\r\n" + filename + "\r\nBut it wasnt of right type. Allowed type are 'QUARATROPlugins.PluginDLL'", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (FileNotFoundException) { }
			catch (FileLoadException) { }
			catch (SecurityException e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (ArgumentNullException) { }
			catch (ArgumentException) { }
			catch (ReflectionTypeLoadException e)
			{
				// Every loader error message is listed under the file name in a single dialog.
				Exception[] ex = e.LoaderExceptions;
				string s = "Filename: " + filename + "\r\n";
				for (int i = 0; i < ex.Length; i++)
				{
					s += ex[i].Message + "\r\n";
				}
				MessageBox.Show(s, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (BadImageFormatException) { }
		}

		/// <summary>
		/// Takes the plugin out of the list only, without UnLoad; every later index shifts down by
		/// one.
		/// </summary>
		public static void removeAt(int i)
		{
			loadedPlugins.RemoveAt(i);
		}
		public static void remove(object obj)
		{
			loadedPlugins.Remove(obj);
		}
		/// <summary>
		/// Applies the on/off values edited in the plugin property grid. Each property's Category
		/// is matched against the space-free plugin name, and its value is compared with the
		/// plugin's Running state. A plugin switched on is loaded with the stored window and one
		/// switched off is unloaded. If any state changed, the main window rebuilds its plugin
		/// items through ReLoadPlugins.
		/// </summary>
		public static void Save()
		{
			PropertyGridObject plugins = (PropertyGridObject)Setting.getPropertyGrid(Setting.SETTINGS.PLUGIN);
			bool reloadPlugins = false;
			for (int i = 0; i < plugins.Size(); i++)
			{
				PropertyGridObject.DynamicProperty prop = plugins[i];
				if (prop != null)
				{
					PluginInheritClass091 p = get(prop.Category);
					if (p != null)
					{

						// GetValue(null) is cast straight to bool, so each property in this grid
						// must hold a boolean.
						bool running = (bool)prop.GetValue(null);
						if (!running.Equals(p.Running))
						{
							if (running)
							{
								p.Load(quaratro);
								reloadPlugins = true;
							}
							else
							{
								p.UnLoad();
								reloadPlugins = true;
							}
						}
					}
				}
			}
			if (reloadPlugins)
			{
				if (quaratro == null) { return; }
				else quaratro.ReLoadPlugins();
			}
		}
		/// <summary>
		/// Positions out of range are ignored; the plugin is loaded with the stored window whatever
		/// its setting says.
		/// </summary>
		public static void runLoad(int pos)
		{
			if (loadedPlugins.Count <= pos || pos < 0) { return; }
			PluginInheritClass091 p = (PluginInheritClass091)loadedPlugins[pos];
			p.Load(quaratro);
		}

		/// <summary>
		/// Offers an incoming hub command to the running plugins in list order and returns true at
		/// the first one that reports it handled, so later plugins never see it. False means no
		/// running plugin claimed it.
		/// </summary>
		public static bool runIngoingProtocolforHubAll(string command, Connection con)
		{
			for (int i = 0; i < loadedPlugins.Count; i++)
			{
				PluginInheritClass091 p = (PluginInheritClass091)loadedPlugins[i];
				if (p != null && p.Running)
				{
					if (p.IngoingProtocol_Hub(command, con)) return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Same first-claim-wins order as the hub version, for commands arriving on a user
		/// transfer.
		/// </summary>
		public static bool runIngoingProtocolforUserAll(string command, FileTransfers.Transfer con)
		{
			for (int i = 0; i < loadedPlugins.Count; i++)
			{
				PluginInheritClass091 p = (PluginInheritClass091)loadedPlugins[i];
				if (p != null && p.Running)
				{
					if (p.IngoingProtocol_User(command, con)) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Outgoing hub commands follow the same first-claim-wins order.
		/// </summary>
		public static bool runOutgoingProtocolforHubAll(string command, Connection con)
		{
			for (int i = 0; i < loadedPlugins.Count; i++)
			{
				PluginInheritClass091 p = (PluginInheritClass091)loadedPlugins[i];
				if (p != null && p.Running)
				{
					if (p.OutgoingProtocol_Hub(command, con)) return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Outgoing transfer commands follow the same first-claim-wins order.
		/// </summary>
		public static bool runOutgoingProtocolforUserAll(string command, FileTransfers.Transfer con)
		{
			for (int i = 0; i < loadedPlugins.Count; i++)
			{
				PluginInheritClass091 p = (PluginInheritClass091)loadedPlugins[i];
				if (p != null && p.Running)
				{
					if (p.OutgoingProtocol_User(command, con)) return true;
				}
			}
			return false;
		}

		public static PluginInheritClass091 get(int pos)
		{
			// Returns null for positions outside 0 to Count-1 instead of throwing.
			if (loadedPlugins.Count <= pos || pos < 0) { return null; }
			return (PluginInheritClass091)loadedPlugins[pos];
		}
		/// <summary>
		/// Compares the space-stripped plugin name exactly and case-sensitively, so callers must
		/// pass the settings form of the name; the first match wins and null means none.
		/// </summary>
		public static PluginInheritClass091 get(string name)
		{
			for (int i = 0; i < loadedPlugins.Count; i++)
			{
				PluginInheritClass091 p = (PluginInheritClass091)loadedPlugins[i];
				if (p != null)
				{
					string nameTmp = p.Name.Replace(" ", "");
					if (nameTmp.Equals(name))
					{
						return p;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Exact, case-sensitive comparison; the first plugin with this update URL wins and null
		/// means none.
		/// </summary>
		public static PluginInheritClass091 getPluginByUpdateURL(string URL)
		{
			for (int i = 0; i < loadedPlugins.Count; i++)
			{
				PluginInheritClass091 p = (PluginInheritClass091)loadedPlugins[i];
				if (p != null)
				{					
					if (p.UpdateURL.Equals(URL))
					{
						return p;
					}
				}
			}
			return null;
		}

		public static int Size()
		{
			return loadedPlugins.Count;
		}

		/// <summary>
		/// Gathers items for the given toolbar type from running plugins only; a plugin that
		/// returns null adds nothing.
		/// </summary>
		public static ToolStripItemCollection AddToolbarControls(ToolStrip toolbar, Setting.TOOLBARS toolbartype)
		{
			ToolStripItemCollection items = new ToolStripItemCollection(toolbar, new ToolStripItem[0]);
			for (int i = 0; i < Size(); i++)
			{
				PluginInheritClass091 p = get(i);
				if (p != null && p.Running)
				{
					ToolStripItem[] controls = p.GetToolbarControls(toolbartype);
					if (controls != null)
					{
						items.AddRange(controls);
					}
				}
			}
			return items;
		}
		/// <summary>
		/// Same rules as AddToolbarControls, for context menu items.
		/// </summary>
		public static ToolStripItemCollection AddMenuItems(ContextMenuStrip menu, Setting.MENU menutype)
		{
			ToolStripItemCollection items = new ToolStripItemCollection(menu, new ToolStripItem[0]);
			for (int i = 0; i < Size(); i++)
			{
				PluginInheritClass091 p = get(i);
				if (p != null && p.Running)
				{
					ToolStripMenuItem[] menuItems = p.GetMenu(menutype);
					if (menuItems != null)
					{
						items.AddRange(menuItems);
					}
				}
			}
			return items;
		}

		/// <summary>
		/// Unlike the protocol hooks, every running plugin receives every command, and no plugin
		/// can stop the others from seeing it.
		/// </summary>
		private static void eventMessage_ProcessCommand(bool isMainChat, string command, string param, Message message)
		{
			for (int i = 0; i < Size(); i++)
			{
				PluginInheritClass091 p = get(i);
				if (p != null && p.Running)
				{
					p.ProcessMessageCommand(isMainChat, command, param, message);
				}
			}
		}



	}



	/// <summary>
	/// Base class for plugins to inherit from.
	/// This inheritance allows all plugins to communicate
	/// with the client.
	/// 
	/// When a Plugin has been loaded. It's Load function will run.
	/// </summary>
	public class PluginInheritClass08
	{
		/// <summary>
		/// Browsable(false) hides the name from the property grid; subclasses set the name field,
		/// which defaults to "BasePlugin".
		/// </summary>
		[ReadOnly(true), Browsable(false), Category("Base Information")]
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Shared by all instances and shown read-only through BaseVersion.
		/// </summary>
		static string baseversion = "0.8";
		protected string updateurl = "";

		protected GUI_QUARATRO quaratro;
		/// <summary>
		/// Backing flag for Running; it is false until Load runs.
		/// </summary>
		bool allowedToRun = false;

		[Category("Base Information"), ReadOnly(true)]
		public string FileName
		{
			// Returns only the file name part of the stored path, e.g. a path ending in
			// \Plugins\Chat.dll gives Chat.dll, which is the form the removal list uses as its
			// key.
			get
			{
				FileInfo f = new FileInfo(filename);
				return f.Name;
			}
			set
			{
				// Stores the value as given; LoadPlugin passes the full path it loaded from.
				filename = value;
			}
		}
		[Category("Base Information"), ReadOnly(true)]
		public string PluginVersion
		{
			get { return version; }
		}
		[Category("Base Information"), ReadOnly(true)]
		public string UpdateURL
		{
			get { return updateurl; }
			set { updateurl = value; }
		}
		[ReadOnly(true), Category("Base Information")]
		public string BaseVersion
		{
			get { return baseversion; }
		}
		[ReadOnly(true), Category("Base Information")]
		public bool Running
		{
			get { return allowedToRun; }
		}

		protected string name = "BasePlugin";
		protected string version = "0.1";

		string filename = "";
		/// <summary>
		/// Marks the DLL for deletion at the next start by writing its short file name as a
		/// MarkedForRemoval key, with the plugin name as value, to RemoveOLDPlugins.xml. The
		/// assembly stays loaded and Running is unchanged until then. Always returns true.
		/// </summary>
		public virtual bool remove()
		{

			RestartSettingsAfterUpdate r = new RestartSettingsAfterUpdate("Plugins");
			r.add("MarkedForRemoval", FileName, Name, "");
			r.Save("RemoveOLDPlugins.xml");
			return true;
		}
		public virtual void Load(GUI_QUARATRO infmdc)
		{
			// A null window keeps the one stored by an earlier Load.
			if (infmdc != null) { quaratro = infmdc; }
			allowedToRun = true;
		}
		public virtual void UnLoad()
		{
			allowedToRun = false;
			// The window reference is cleared, so a plugin must not use quaratro after UnLoad.
			quaratro = null;
		}
		public virtual void Save() { }
		/// <summary>
		/// The default protocol hooks return false, meaning the command was not handled.
		/// </summary>
		public virtual bool IngoingProtocol(string command, Connection con) { return false; }



		public virtual bool OutgoingProtocol(string command, Connection con) { return false; }

		/// <summary>
		/// The null defaults add nothing to toolbars or menus.
		/// </summary>
		public virtual ToolStripItem[] GetToolbarControls(Setting.TOOLBARS toolbar) { return null; }
		public virtual ToolStripMenuItem[] GetMenu(Setting.MENU menu) { return null; }

		/// <summary>
		/// By default, chat commands are ignored.
		/// </summary>
		public virtual void ProcessMessageCommand(bool isMainChat, string command, string param, GUI_HubMessageWindow window) { }
	}

}
