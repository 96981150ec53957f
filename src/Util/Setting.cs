using System;
using QUARATRO.Settings;
using System.Xml;
using System.Windows.Forms;
using System.ComponentModel;

namespace QUARATRO.Util
{
    class Setting
    {
		/// <summary>
		/// Returns false only when the document has no root element. The caller then rewrites the
		/// whole file instead.
		/// </summary>
		private static bool RepopulateXmlSection(string xmltopnode, string sectionName, XmlDocument xmlDoc, PropertyDescriptorCollection props) {
			XmlNode myXmlNode = null;

			if(xmlDoc.DocumentElement == null)
				return false;

			XmlNodeList settingsNodes = xmlDoc.SelectNodes(xmltopnode + "/" + sectionName + "/add");

			// When the section has no entries yet, a section element is created under the root,
			// and new entries go into it below.
			if(settingsNodes.Count == 0)
				myXmlNode = xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateElement(sectionName));

			for(int i = 0; i < props.Count; i++) {
				bool doReplace = false;
				PropertyGridObject.DynamicProperty tempprop = (PropertyGridObject.DynamicProperty)props[i];

				if(tempprop != null) {
					for(int j = 0; j < settingsNodes.Count; j++) {
						// A setting is matched by its category against the section element name
						// and by its name against the key. Every matching entry is updated.
						if (tempprop.Category.Equals(settingsNodes[j].ParentNode.Name)
							&& tempprop.Name.Equals(settingsNodes[j].Attributes["key"].Value)) {
							settingsNodes[j].Attributes["value"].Value = tempprop.GetValue(null).ToString();
							doReplace = true;
						}

					}
					if (!doReplace) {
						if (settingsNodes.Count == 0)
							settingsNodes = myXmlNode.ChildNodes;
						else
							myXmlNode = settingsNodes.Item(settingsNodes.Count -1).ParentNode;

						XmlNode newNode = xmlDoc.CreateNode(XmlNodeType.Element, "add", "");
						
						// Create key attribute
						XmlAttribute keyAttrib = xmlDoc.CreateAttribute("key");
						// A new entry's key comes from DisplayName, while matching above uses
						// Name.
						keyAttrib.Value = tempprop.DisplayName;
						newNode.Attributes.Append(keyAttrib);

						// Create Value Attribute
						XmlAttribute valueAttrib = xmlDoc.CreateAttribute("value");
						valueAttrib.Value = tempprop.GetValue(null).ToString();
						newNode.Attributes.Append(valueAttrib);

						// Create Description Attribute
						XmlAttribute descriptionAttrib = xmlDoc.CreateAttribute("description");
						descriptionAttrib.Value = tempprop.Description;
						newNode.Attributes.Append(descriptionAttrib);

						// Add to xmlNode
						myXmlNode.AppendChild(newNode);
					}
				}
			}

			return true;
		}

		// Save
		public static void Save(string configurationFile, string sectionName, PropertyDescriptorCollection props) {
			// The default top-level element is "Settings".
			Save(configurationFile, "Settings", sectionName, props);
		}

		public static void Save(string configurationFile, string xmltopnode, string sectionName, PropertyDescriptorCollection props) {
			// The default is to merge into the existing file rather than rewrite it.
			Save(configurationFile, xmltopnode, sectionName, props, false);
		}


		public static void Save(string configurationFile, string xmltopnode, string sectionName, PropertyDescriptorCollection props, bool rewrite) {
            try {
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				if (!rewrite) {
					//Save a backup file, this is needed to make sure that xml parser isnt choking on something
					try {
                        xmldoc.Load(configurationFile);
						xmldoc.Save(configurationFile + "_bak");
					}
					catch (System.IO.FileNotFoundException) {
						// Just do nothing, files should stop being trashed now.
					}

                    // Merging keeps sections belonging to other classes in the same file. Only
                    // this section's entries change.
                    if (RepopulateXmlSection(xmltopnode, sectionName, xmldoc, props))
						xmldoc.Save(configurationFile);
					else
                        rewrite = true;
				}
				// The rewrite discards everything in the file and writes only props, grouped under
				// the top node.
				if (rewrite) {
                    XmlTextWriter xmlt = new XmlTextWriter(configurationFile, System.Text.Encoding.GetEncoding("windows-1252"));

					// Closed also when a write fails, so the file is not left open.
					try {
						xmlt.Formatting = Formatting.Indented;
						xmlt.WriteStartDocument();
						xmlt.WriteStartElement(xmltopnode);

						string oldCategory = "";

						for (int i = 0; i < props.Count; i++) {
							//Current node (setting)
							PropertyGridObject.DynamicProperty node = (PropertyGridObject.DynamicProperty)props[i];

							// A category element is opened each time the category changes. Props must
							// be ordered by category, or the same category appears as several sibling
							// elements.
							if (!oldCategory.Equals(node.Category)) {
								// An empty-string category never opens an element, so its entries are
								// written directly under the top node.
								if (oldCategory.Length > 0 && !oldCategory.Equals(node.Category))
									xmlt.WriteEndElement();
							
								xmlt.WriteStartElement(node.Category);
	                            oldCategory = node.Category;
							}

							xmlt.WriteStartElement("add");

							// Key
							xmlt.WriteStartAttribute("key");
							xmlt.WriteValue(node.Name);
							xmlt.WriteEndAttribute();
						
							// Value
							xmlt.WriteStartAttribute("value");
							xmlt.WriteValue(node.GetValue(null).ToString());
							xmlt.WriteEndAttribute();

							// Description
							xmlt.WriteStartAttribute("description");
							xmlt.WriteValue(node.Description);
							xmlt.WriteEndAttribute();
				
							xmlt.WriteEndElement();
						}
						// Closes the last open category, if any was opened.
						if (oldCategory.Length != 0)
							xmlt.WriteEndElement();

						xmlt.WriteEndElement();
						xmlt.WriteEndDocument();
				
						xmlt.Flush();
					}
					finally {
						xmlt.Close();
					}

					// The freshly written file is re-parsed, so malformed output throws here.
					xmldoc.Load(configurationFile);
				}
			}
			catch(Exception e) {
				throw e;
			}
		}
		
        public static PropertyGridObject Load(string configurationFile, string sectionName)
        {
			return Load(configurationFile, sectionName, "Settings");
        }

		public static PropertyGridObject Load(string configurationFile, string sectionName, PropertyDescriptorCollection propertydescoll)  {
			return Load(configurationFile, sectionName, "Settings", propertydescoll);
		}

		public static PropertyGridObject Load(string configurationFile, string sectionName, string xmltopnode) {
			return Load(configurationFile, sectionName, xmltopnode, null);
		}

        /// <summary>
        /// A non-null propertydescoll seeds the result, so defaults missing from the file survive
        /// and file values are added on top.
        /// </summary>
        public static PropertyGridObject Load(string configurationFile, string sectionName, string xmltopnode, PropertyDescriptorCollection propertydescoll)
        {
			// Create a new settings PropertyGridObject that we will use to save settings in
			PropertyGridObject mySetting;
			
			// If no collection was passed, create a new empty collection, otherwise use the one given, this is used
			// to add new items that dont exist in defaultsettings to already "Loaded" collections
			if (propertydescoll == null)
				mySetting = new PropertyGridObject();
			else
				mySetting = new PropertyGridObject(propertydescoll);

			// Catch some file errors
            try
            {
				// Initiate a new XML Document and try to load our supplied configFile
                XmlDocument myDoc = new XmlDocument();
                myDoc.XmlResolver = null;
                myDoc.Load(configurationFile);
				
				// Get the toplevel node and loop thru our settings groups (ui, plugins etc)
				XmlNode myDocRootNode = myDoc.SelectSingleNode(xmltopnode);
                XmlNodeList mySettingsGroup = myDocRootNode.ChildNodes;
                for (int i = 0; i < mySettingsGroup.Count; i++)
                {
					// If this are the settingssection we want, go on to slicing thru it
                    if (mySettingsGroup[i].Name == sectionName || sectionName == null)
                    {
						// Get the node, sectionName supplied already includes all nodes required to get to
						// correct xmlnode, example: plugins/IRCForm/ . This code however looks for all nodes
						// below our target node, specified by sectionName which is supplied from caller.

						// Get the InnerSection key, InnerSection code looks like this:
						/*<UI>
							<ircform>
								<add key="montage60_freq" value="100" />
								<add key="integration.sample_time" value="60" />
								<add key="montage60_integration.sample_time" value="60" />
							</ircform>
						  </UI>
						  where we want to get all "add" nodes, thats what the following does */
						XmlNodeList settingsNodes = myDoc.SelectNodes(xmltopnode + "/" + mySettingsGroup[i].Name + "/add");

						// Check if we have sub nodes, we should have, otherwise the setting is corrupted.
						if (settingsNodes.Count != 0 && settingsNodes != null)
						{
							// Loop thru all "add" nodes.
							for(int j=0; j < settingsNodes.Count; j++) {

								// Store attributes in local varibles and use them
								// to create the properties
								XmlAttribute myKey = settingsNodes[j].Attributes["key"],
									myValue = settingsNodes[j].Attributes["value"],
									myDescription = settingsNodes[j].Attributes["description"];

								// if mandatory attributes (key, value) isnt null, add setting
								if (myKey != null && myValue != null) {
									
									// If no description exists, create one.
									if (myDescription == null)
										myDescription = myKey;

									// Assume its always type "string", if value of the setting
									// is true or false, force it to be boolean
									Type myType =  typeof(string);

									// Check for boolean
									if (myValue.Value.ToLower() == "true" || myValue.Value.ToLower() == "false") {
										// "true"/"false" in any case makes the setting boolean. A
										// text setting whose value happens to be one of these
										// words also becomes boolean.
										myType = typeof(bool);
									}

                                    // Descriptions default to the key when the attribute is
                                    // missing.
                                    mySetting.AddProperty(myKey.Value, myValue.Value, myDescription.Value, mySettingsGroup[i].Name, myType, false, false);
								}
							}
						}
						// With a named section, only the first group of that name is read.
						if (sectionName != null)
							break;
                    }
                }
				myDoc = null;
				return mySetting;
            }
            catch (NullReferenceException)
            {
                // A missing top node surfaces as NullReferenceException. The user is told, and
                // null is returned.
                System.Windows.Forms.MessageBox.Show("Wrong format in Settings file, " + configurationFile, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			catch (System.IO.FileNotFoundException) {
				// When the file is missing, the current defaults are written out and null is
				// returned, so the caller keeps its defaults.
				Setting.Save(configurationFile, xmltopnode, sectionName, mySetting.GetProperties());
			}
			catch (XmlException) {
				System.Windows.Forms.MessageBox.Show("Wrong format in Settings file, " + configurationFile, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			catch(Exception e) {
				throw e;
			}
			// Every handled failure returns null. Callers must check for null before replacing
			// their settings.
			return null;
        }
    }
}
