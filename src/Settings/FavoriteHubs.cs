using System;
using System.Collections;
using System.Xml;

namespace QUARATRO.Settings
{
	// The favorite hubs file is FavoriteHubs.xml in the application startup folder.
	class FavoriteHubs
	{
		private static ArrayList hubs = new ArrayList();
		/// <summary>
		/// The file sits next to the executable. It is rewritten in full on every add and remove.
		/// </summary>
		private static string filename = System.Windows.Forms.Application.StartupPath + @"\FavoriteHubs.xml";

		public delegate void DelegateAddHub(Containers.HubFavorite hub);
		public delegate void DelegateRemoveHub();

		/// <summary>
		/// Both events are reassigned in Load, so AddHub and RemoveHub throw NullReferenceException
		/// until Load has run.
		/// </summary>
		public static event DelegateAddHub event_AddFavoriteHub;
		public static event DelegateRemoveHub event_RemoveFavoriteHub;

		public FavoriteHubs() {}

		// Default method for adding favorite hub
		public static void AddHub(Containers.HubFavorite hub) {
			// The hub is added in memory and then written to disk before listeners hear of it.
			// Handlers can therefore rely on the file already containing the hub.
			hubs.Add(hub);
			Save(1);

			// Load goes through AddHub for every entry, so this event fires once per hub read from
			// the file, and the file is rewritten each time.
			event_AddFavoriteHub(hub);
		}
		
		// Default event which gets triggered when hub is added.
		public static void OnAddHub(Containers.HubFavorite hub) {
		}

		// Default event which gets triggered when hub is removed.
		public static void OnRemoveHub() {
		}

		// Default method for removing favorite hub
		public static void RemoveHub(int pos) {
			RemoveHub(pos, true);
		}
		// Another with another parameter, dont use!
		public static void RemoveHub(int pos, bool triggerEvent) {
			// An index out of range is ignored silently. No event fires and the file is not saved.
			if (pos < 0 || pos >= hubs.Count) {
				return;
			}
			
			hubs.RemoveAt(pos);
			
			// The event fires before Save, so handlers see the shrunken list while the file still
			// holds the old contents.
			if (triggerEvent) {
				event_RemoveFavoriteHub();
			}

			Save(1);
		}

		// Another removehub with name of hub as parameter
		public static void RemoveHub(string Name) {
			// Only the first case-insensitive match is removed. No remove event is raised for it.
			// A null Name throws.
			for (int i=0; i < hubs.Count; i++) {
				Containers.HubFavorite temp_hub = (Containers.HubFavorite)hubs[i];
				// Be case insensitive!
				if (temp_hub.Name.ToLower() == Name.ToLower()) {
					RemoveHub(i, false);
					return;
				}
			}
		}

		
		
		// Loads favorite hubs from filename. Will create an empty one if the file is missing.
		public static void Load(bool reloadIfExists) {
			// Plain assignment replaces every handler attached so far with the empty defaults.
			// Subscribers must attach again after each Load.
			event_AddFavoriteHub = new DelegateAddHub(FavoriteHubs.OnAddHub);
			event_RemoveFavoriteHub = new DelegateRemoveHub(FavoriteHubs.OnRemoveHub);
			
			// A second Load with reloadIfExists false is a no-op once any hub is loaded.
			if (!reloadIfExists && hubs.Count > 0)
				return;
			
			
			XmlDocument xmld = new XmlDocument();
			// With no resolver, external entities and DTDs referenced by the file are not fetched.
			xmld.XmlResolver = null;
			try{
				xmld.Load(filename);
			}
			catch (System.IO.FileNotFoundException) {
				// A missing file is replaced by an empty FavoriteHubs root and read back, so the
				// loop below sees zero hubs. Other load errors, such as malformed XML, propagate
				// to the caller.
				Save(0);
				xmld.Load(filename);
			}
			// A reload replaces the hubs in memory with the file's.
			hubs.Clear();

			int hubs_size = xmld.DocumentElement.ChildNodes.Count; // Get number of favorite hubs
			

			if (hubs_size < 1)
				return;

			for (int i=0; i < hubs_size; i++) {
				XmlNode currentRoot = xmld.DocumentElement.ChildNodes.Item(i);
				Containers.HubFavorite temp = new QUARATRO.Containers.HubFavorite();

				 for (int j=0; j<currentRoot.ChildNodes.Count; j++) { // For hub i
					 // Elements are matched by name, so their order in the file is irrelevant and
					 // unknown elements are skipped. Elements that are absent leave the
					 // HubFavorite defaults in place.
					 string tempName = currentRoot.ChildNodes.Item(j).LocalName;
					 string tempValue = currentRoot.ChildNodes.Item(j).InnerText;
					 switch (tempName) {
						 case "Name":
							 temp.Name = tempValue;
							 break;
						 case "Address":
							 temp.Address = tempValue;
							 break;
						 case "Port":
							 try {
								temp.Port = Int32.Parse(tempValue);
							 }
							 catch (Exception) {
                                // An unparsable Port falls back to 411.
                                temp.Port = 411;
							 }
							 break;
						 case "Description":
							 temp.Description = tempValue;
							 break;
						 case "NickName":
							 temp.NickName = tempValue;
							 break;
						 case "Password":
							 temp.Password = tempValue;
							 break;
						 case "UserDescription":
							 temp.UserDescription = tempValue;
							 break;
						 case "Protocol":
							 try {
								temp.Protocol = Int32.Parse(tempValue);
							 }
							 catch (Exception) {
								 // An unparsable Protocol becomes -1.
								 temp.Protocol = (int)HubConnection.Protocol_Code.UNKNOWN;
							 }
							 break;
						 case "AutoConnect":
							 try {
								 temp.AutoConnect = Boolean.Parse(tempValue);
							 }
							 catch (Exception) {
								 // Boolean.Parse accepts "True"/"False" in any case, which matches
								 // what Save writes via ToString. Anything else becomes false.
								 temp.AutoConnect = false;
							 }
							 break;
					 }

					
				 }
				 AddHub(temp);
			}
			
		}

		// Saves all favorite hubs at specified location. Save(0) saves an empty favorite hubs and Save(1) saves a file with content
		public static void Save(int saveType) {
			// The file is written in windows-1252, and the writer declares that encoding in the
			// XML header, so Load reads it back consistently.
			XmlTextWriter xmlt = new XmlTextWriter(filename, System.Text.Encoding.GetEncoding("windows-1252"));

			xmlt.Formatting = Formatting.Indented;
			xmlt.WriteStartDocument();
			
			// Only 0 writes the empty root. Any other value writes the full list.
			if (saveType == 0) {
				xmlt.WriteStartElement("FavoriteHubs");
				xmlt.WriteEndElement();
				xmlt.WriteEndDocument();

				xmlt.Flush();
				xmlt.Close();
			}
			else {
				xmlt.WriteStartElement("FavoriteHubs");
				for (int i = 0; i < hubs.Count; ++i) {
					Containers.HubFavorite temp = (Containers.HubFavorite)hubs[i];
					xmlt.WriteStartElement("Hub");

					xmlt.WriteElementString("Name", temp.Name);
					xmlt.WriteElementString("Address", temp.Address);
					xmlt.WriteElementString("Port", temp.Port.ToString());
					xmlt.WriteElementString("Description", temp.Description);
					xmlt.WriteElementString("NickName", temp.NickName);
					xmlt.WriteElementString("Password", temp.Password);
					xmlt.WriteElementString("UserDescription", temp.UserDescription);
					xmlt.WriteElementString("AutoConnect", temp.AutoConnect.ToString());
					xmlt.WriteElementString("Protocol", temp.Protocol.ToString());					
					xmlt.WriteEndElement();
				}
				xmlt.WriteEndElement();
				xmlt.WriteEndDocument();

				xmlt.Flush();
				xmlt.Close();		
			}
		}

		// Get a hub with a specified name
		public static Containers.HubFavorite getHub(string Name) {
			for (int i = 0; i < hubs.Count; i++) {
				Containers.HubFavorite hub = (Containers.HubFavorite)hubs[i];
				// The name match is case-insensitive and returns the first hub found, or null when
				// none matches.
				if (hub.Name.ToLower() == Name.ToLower())
					return hub;
			}
			return null;
		}

		// Get hub at position
		public static Containers.HubFavorite getHub(int pos) {
			// An index out of range throws ArgumentOutOfRangeException from ArrayList.
			return (Containers.HubFavorite)hubs[pos];
		}

		// Get size of arraylist that contain favorite hubs
		public static int Size() {
			return hubs.Count;
		}

		public static void AutoStartHubs(QUARATRO.GUI.GUI_QUARATRO quaratro) {
			for (int i = 0; i < hubs.Count; i++) {
				Containers.HubFavorite hub = (Containers.HubFavorite)hubs[i];
				// Hubs are opened in list order, which is the order they appear in the file.
				if (hub != null && hub.AutoConnect)
					quaratro.OpenHub(hub);
			}
		}
	}
}
