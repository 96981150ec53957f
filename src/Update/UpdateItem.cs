/*
 * Represents one updatable component (the client or a plugin) as a checked row in a list view and
 * drives its update from start to finish. DownloadUpdateFile fetches an XML manifest from the
 * item's URL, and parseXML finds the entry for the installed version, collecting target files and
 * settings into the item's fields. DownloadFiles must run after that: it fetches each collected
 * file into the executable's folder, then swaps in a loaded plugin or records a pending client
 * replacement and offers a restart. Row columns and an optional rich text box show progress as it
 * goes.
 */
using System;
using QUARATRO.Plugin;
using QUARATRO.Settings;
using QUARATRO.Util;
using Setting = QUARATRO.Settings.Setting;

namespace QUARATRO.Update
{
	internal class UpdateItem:System.Windows.Forms.ListViewItem
	{
		/// <summary>
		/// UpdateFile entries in manifest order; DownloadFiles and Message both walk this list, so
		/// its order sets the download order.
		/// </summary>
		private System.Collections.ArrayList files = new System.Collections.ArrayList();
		private string updateURL = "";
		/// <summary>
		/// Installed version as given to the constructor; ConvertVersion turns it into the manifest
		/// element name to look up.
		/// </summary>
		private string version = "0";
		/// <summary>
		/// These three are filled from simple manifest elements and stay empty when the manifest
		/// omits them.
		/// </summary>
		private string xmlmessage = "";
		private string xmlversion = "";
		private string mainfile = "";
		/// <summary>
		/// Changed only through changeStatus, so it always matches the text last shown in the
		/// progress column.
		/// </summary>
		private UpdateManager.STATUS_UPDATEITEM status;
		private bool needsreboot = false;
		private bool isplugin = false;

		public string Message
		{
			get
			{
				// Builds a multi-line summary in fixed order: restart notice, new version,
				// indented file names, then the manifest message; sections whose data is empty are
				// skipped, so an unparsed item yields an empty string.
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				if(needsreboot)
					sb.AppendLine(QUARATRO.Settings.Language.get("Restart client"));
				if(xmlversion.Length !=0)
					sb.AppendLine(QUARATRO.Settings.Language.get("Version")+xmlversion);
				if(files.Count>0)
				{
					sb.AppendLine(QUARATRO.Settings.Language.get("Files"));
					for(int i=0;i<files.Count;i++)
					{
						UpdateFile uf = (UpdateFile)files[i];
						if(uf!=null)
							sb.AppendLine("\t\t\t"+uf.Name);
					}
				}
				if(xmlmessage.Length!=0)
					sb.AppendLine(QUARATRO.Settings.Language.get("Message") +xmlmessage);
				return sb.ToString();
			}
		}
		/// <summary>
		/// Items built without the flag are treated as plugins.
		/// </summary>
		public UpdateItem(string name, string updateurl,string version):this(name, updateurl,version,true)
		{
		}

		public UpdateItem(string name,string updateurl,string version,bool plugin)
		{
			if(name == null)
				throw new System.Exception("Param string:name == null");
			if(updateurl == null)
				throw new System.Exception("Param string:updateurl == null");
			if(version == null)
				throw new System.Exception("Param string:version == null");
			// Name is the ListViewItem key; the row text may later gain the new version in
			// brackets while Name keeps the plain value.
			this.Name = name;
			this.updateURL = updateurl;
			this.version = version;
			isplugin = plugin;
			changeNameColumn(Name);
			// These two sub-items create columns 1 (status) and 2 (file count), which changeStatus
			// and changeFileColumn index directly; both calls must stay before any status change.
			this.SubItems.Add("");
			this.SubItems.Add("");
			// New rows start selected for update; parseXML clears this when the item is already
			// current.
			this.Checked = true;
		}
		/// <summary>
		/// Strips dots, commas and spaces so the version can be an XML element name, e.g. "1.2.3"
		/// becomes "123" and is then looked up as "Update/Version123".
		/// </summary>
		private string ConvertVersion()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(this.version);
			sb.Replace(".","");
			sb.Replace(",","");
			sb.Replace(" ","");
			return sb.ToString();
		}
		public void DownloadUpdateFile()
		{
			string error = "";
			#region download file
			changeStatus(UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_DOWNLOADING,this.updateURL); //downloading
			try
			{
				// The User-Agent is set only for HTTP requests; other schemes go through the plain
				// WebRequest.
				System.Net.WebRequest request = System.Net.WebRequest.Create(updateURL);
				if(request is System.Net.HttpWebRequest)
				{
					((System.Net.HttpWebRequest)request).UserAgent = Setting.CLIENTNAME+" "+Setting.VERSIONSTRING;
				}
				System.Net.WebResponse response=request.GetResponse();
				string res;
				try
				{
					System.IO.Stream data = response.GetResponseStream();
					System.IO.StreamReader sr = new System.IO.StreamReader(data, System.Text.Encoding.UTF8);
					res= sr.ReadToEnd();
					changeStatus(UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_DOWNLOADED,"");
				}
				finally
				{
					// The response is closed in this finally block before parsing, so the
					// connection is released even when reading fails.
					response.Close();
				}
				// XML and XPath errors are handled inside parseXML; the catches below cover only
				// request and read failures, and any other exception type reaches the caller.
				parseXML(res);

				#region error handling
			}
			catch(ArgumentNullException e)
			{
				error = e.Message;
			}
			catch(System.ArgumentException e)
			{
				error = e.Message;
			}
			catch(System.Security.SecurityException e)
			{
				error = e.Message;
			}
			catch(System.NotSupportedException e)
			{
				error = e.Message;
			}
			catch(System.NotImplementedException e)
			{
				error = e.Message;
			}
			catch(System.IO.IOException e)
			{
				error = e.Message;
			}
			catch(System.OutOfMemoryException e)
			{
				error = e.Message;
			}
			catch(System.Net.WebException e)
			{
				error = e.Message;
			}
			#endregion
			// The error status is set only when a handled exception left a message; on success the
			// status parseXML set is kept.
			if(error.Length !=0)
			{
				changeStatus(UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_ERRORDOWNLOADING,error);
			}
			#endregion
		}
		private void parseXML(string content)
		{
			// Manifest layout: Update, then one element per version, whose children are either
			// simple settings or groups of add elements.
			string nodePath="Update/Version"+ConvertVersion();
			System.Xml.XmlDocument xmlDom = new System.Xml.XmlDocument();
			try
			{
				//change status
				changeStatus(UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_PARSING,"");
				//load XML
				xmlDom.LoadXml(content);
				//find Version
				System.Xml.XmlNode xmlNode= xmlDom.SelectSingleNode(nodePath);
				if(xmlNode == null)
				{
					//if version doesnt exist change status
					changeStatus(UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_NOVERSION,"");
					return;
				}
				//find Add/ Items elements
				System.Xml.XmlNodeList childs= xmlNode.ChildNodes;
				// An empty version element means nothing newer exists: the row is unchecked and
				// shaded green so it is left out of the update.
				if(childs.Count == 0)
				{
					//nothing to update, item is up to date
					changeStatus(UpdateManager.STATUS_UPDATEITEM.ITEM_UPTODATE,"");
					this.Checked = false;
					this.BackColor = System.Drawing.Color.LightGreen;
					return;
				}

				for(int i=0;i<childs.Count;i++)
				{
					// For a child named "plugin.dll" this selects
					// "Update/Version123/plugin.dll/add"; children with no add elements are
					// handled as simple settings below.
					System.Xml.XmlNodeList elements= xmlDom.SelectNodes(nodePath+"/"+childs[i].Name+"/add");
					if(elements== null)
						return;
					if(elements.Count == 0)
					{
						//select item (simple settings)
						switch(childs[i].Name)
						{
							// Unknown element names are ignored; a repeated name overwrites the
							// earlier value.
							case "Version":
								this.xmlversion = childs[i].InnerText;
								this.changeNameColumn(this.Name+" ("+this.xmlversion+")");
								break;
							case "Message":
								this.xmlmessage = childs[i].InnerText;
								break;
							case "NeedRestart":
								this.NeedReboot = true;
								break;
							case "MainFile":
								this.mainfile = childs[i].InnerText;
								break;
						}
						continue;
					}
					//select item (special settings)
					string newName = "";
					for(int j=0;j<elements.Count;j++)
					{
						System.Xml.XmlAttribute key = elements[j].Attributes["key"];
						System.Xml.XmlAttribute val	= elements[j].Attributes["value"];
						System.Xml.XmlAttribute desc= elements[j].Attributes["description"];
						// Entries without both key and value are skipped.
						if(!(key == null || val == null))
						{
							if(desc == null)
								desc = key;
							switch(key.Value)
							{
								case "Date":
									break;
								case "NewFileName":
									newName = val.Value;
									break;
								case "FileURL":
									// The file URL is the value with the element name appended,
									// e.g. value "base/" under "plugin.dll" gives
									// "base/plugin.dll".
									UpdateFile uf= new UpdateFile(val.Value+childs[i].Name);
									uf.NewName = newName;
									this.files.Add(uf);
									//change files column
									this.changeFileColumn(this.files.Count.ToString());
									break;
							}
						}
					}
				}
				//update graphical change status
				changeStatus(UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_DONE,"");
				// UPDATEFILE_DONE is reached only when every child was processed without an XML or
				// XPath exception.
				xmlDom = null;
			}
			catch(System.Xml.XPath.XPathException e)
			{
				this.changeStatus(UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_ERRORPARSING,e.Message);
				return;
			}
			catch(System.Xml.XmlException e)
			{
				this.changeStatus(UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_ERRORPARSING,e.Message);
				return;
			}
		}
		public void DownloadFiles()
		{
			changeStatus(UpdateManager.STATUS_UPDATEITEM.ITEM_DOWNLOADINGFILES,"");
			AppendText(Name+" ("+xmlversion+")\r\n");
			// Every file is attempted even after one fails; done is true only if all succeeded,
			// and only then does installation run.
			bool done = true;
			bool mainfilecorrect = false;
			for(int i=0;i<files.Count;i++)
			{
				UpdateFile file = (UpdateFile)files[i];
				if(!this.DownloadFile(file))
					done=false;

				// mainfilecorrect is true when any listed file has the MainFile name; it is
				// checked only in the plugin install path.
				if(file.Name.Equals(this.mainfile))
					mainfilecorrect = true;
			}
			if(done)
			{
				this.AppendText(Language.get("All files downloaded"));
				this.changeStatus(UpdateManager.STATUS_UPDATEITEM.ITEM_DOWNLOADEDFILES,"");
				this.changeStatus(UpdateManager.STATUS_UPDATEITEM.ITEM_READYFORINSTALL,"");
			}
			else
			{
				this.AppendText(Language.get("Not all was downloaded"));
				this.changeStatus(UpdateManager.STATUS_UPDATEITEM.ITEM_ERRORDOWNLOADINGFILES,"");
			}
			if(done)
			{
				this.changeStatus(UpdateManager.STATUS_UPDATEITEM.ITEM_INSTALLING,"");
				#region update items if not requires reboot
				if(isPlugin)
				{
					//Install updates
					PluginInheritClass091 pluginup = Plugins.getPluginByUpdateURL(this.updateURL);
					// The loaded plugin is found through the same update URL this item was created
					// with.
					if(pluginup == null)
					{
						this.AppendText(Language.get("Error during install, plugin")+this.Name+Language.get("With update URL")+this.updateURL+Language.get("in loaded plugins"));
						this.changeStatus(UpdateManager.STATUS_UPDATEITEM.ITEM_ERRORINSTALLING,"");
						return;
					}
					bool match = false;
					//compare if new updatefile is the same as current plugin file
					for(int i=0;i<this.files.Count;i++)
					{
						UpdateFile file = (UpdateFile)files[i];
						if(file.Name.Equals(pluginup.FileName))
						{
							match = true;
							break;
						}
					}
					// If no new file has the plugin's current file name, the old plugin file is
					// removed, since nothing will overwrite it.
					if(!match)
					{
						//remove same file as update (oldfile)
						pluginup.remove();
					}
					// Returning here skips unloading and the installed status, so the old plugin
					// stays active until restart.
					if(this.NeedReboot)
					{
						//leave so item still is on restart (as not updated)
						this.changeStatus(UpdateManager.STATUS_UPDATEITEM.ITEM_NEEDRESTART,"");
						return;
					}
					//not reboot plugin
					this.AppendText(Language.get("Unloading old items"));
					// The old plugin is unloaded and dropped from the plugin list before the new
					// main file is loaded, so both are never registered together.
					pluginup.UnLoad();
					Plugins.remove(pluginup);
					this.AppendText(Language.get("Items was unloaded"));
					//dll missing
					if(!mainfilecorrect)
					{
						this.changeStatus(UpdateManager.STATUS_UPDATEITEM.ITEM_ERRORINSTALLING,"");
						if(mainfile.Length >0)
							this.AppendText(Language.get("Update file doesnt exist")+mainfile+"\r\n");
						else
							this.AppendText(Language.get("Update file is corrupt, missing"));
						return;
					}

					this.AppendText(Language.get("Loading new item"));
					Plugins.LoadPlugin(mainfile);
					this.AppendText(Language.get("New item loaded"));
				}
				#endregion
				#region update client if requires reboot
				// Client updates that need a restart are not applied now; Updates.xml records the
				// current executable name, the main file and each file's rename so the next start
				// can complete them.
				if(!this.isPlugin && this.NeedReboot)
				{
					RestartSettingsAfterUpdate restartup = new RestartSettingsAfterUpdate("Information");
					System.IO.FileInfo fi = new System.IO.FileInfo(System.Windows.Forms.Application.ExecutablePath);
					restartup.add(Name,"OldProgram",fi.Name,"");
					restartup.add(Name,"MainFile",this.mainfile,"");
					for(int i=0;i<files.Count;i++)
					{
						UpdateFile file = (UpdateFile)files[i];
						restartup.add(Name,file.Name,file.NewName,"");
					}
					restartup.Save("Updates.xml");
					// Choosing No keeps the client running, and the item is still marked installed
					// below.
					if(System.Windows.Forms.MessageBox.Show(Language.get("You need to restart")+Setting.CLIENTNAME+Language.get("Do you want to restart now"),Language.get("Information"),System.Windows.Forms.MessageBoxButtons.YesNo,System.Windows.Forms.MessageBoxIcon.Information)==System.Windows.Forms.DialogResult.Yes)
					{
						// With no MainFile the client just exits without starting anything.
						if(mainfile.Length > 0)
						{
							System.Diagnostics.Process proc = new System.Diagnostics.Process();
							proc.StartInfo.ErrorDialog =true;
							proc.StartInfo.FileName = mainfile;
							proc.Start();
						}
						System.Windows.Forms.Application.Exit();
					}
				}
				#endregion
				this.changeStatus(UpdateManager.STATUS_UPDATEITEM.ITEM_INSTALLED,"");
			}
		}
		private byte[] ReadFully(System.IO.Stream stream, int initialLength)
		{
			// If we've been passed an unhelpful initial length, just
			// use 32K.
			if(initialLength < 1)
			{
				// Sizes below one fall back to a 32 KiB first buffer; DownloadFile always passes
				// 0.
				initialLength = 32768;
			}

			byte[] buffer	= new byte[initialLength];
			int read		= 0;
			int chunk;
			// Each pass fills what remains of the buffer, and progress is appended after every
			// chunk read.
			while((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
			{
				read +=chunk;
				try
				{
					AppendText("\t\t"+QUARATRO.Util.Convert.formatBytes(read)+Language.get("Of")+QUARATRO.Util.Convert.formatBytes(stream.Length)+Language.get("downloaded"));
				}
				catch(System.NotSupportedException)
				{
					// Streams that cannot report their length throw NotSupportedException on
					// Length, so progress is shown without a total.
					AppendText("\t\t"+QUARATRO.Util.Convert.formatBytes(read)+Language.get("downloaded"));
				}
				// If we've reached the end of our buffer, check to see if there's
				// any more information
				if(read == buffer.Length)
				{
					// A full buffer cannot tell end of stream from more data, so one extra byte is
					// read to decide.
					int nextByte = stream.ReadByte();

					// End of the stream - we've successfully ready it all
					if(nextByte == -1)
					{
						totalbytesDownloaded+=read;
						return buffer;
					}

					// Nope. Resize the buffer, put in the byte we've just
					// read, and continue
					byte[] newBuffer = new byte[buffer.Length*2];
					System.Array.Copy(buffer, newBuffer, buffer.Length);
					newBuffer[read]=(byte)nextByte;
					buffer = newBuffer;
					read++;
				}
			}
			// Buffer is now too big. Shrink it.
			byte[] ret = new byte[read];
			System.Array.Copy(buffer, ret, read);
			return ret;
		}
		private bool DownloadFile(UpdateFile file)
		{
			AppendText(Language.get("Start downloading of")+file.Name+"\r\n");
			string error = "";
			file.STATUS = UpdateManager.STATUS_UPDATEFILE.FILE_DOWNLOADING;
			try
			{
				System.Net.WebRequest request = System.Net.WebRequest.Create(file.URL);
				if(request is System.Net.HttpWebRequest)
				{
					((System.Net.HttpWebRequest)request).UserAgent = Setting.CLIENTNAME+" "+Setting.VERSIONSTRING;
				}
				System.Net.WebResponse response=request.GetResponse();
				System.IO.Stream data = response.GetResponseStream();
				System.IO.Stream savefile;
				// Files are written next to the running executable; the trailing separator makes
				// the prefix test below match whole folder names only.
				string path = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath)+"\\";
				string basePath = System.IO.Path.GetFullPath(path);
				string targetPath = System.IO.Path.GetFullPath(path+file.Name);
				// The resolved target must lie inside that folder and name something in it: with
				// base "C:\App\", a name "..\x.dll" resolves to "C:\x.dll" and is rejected, and an
				// empty name resolves to the base itself and fails the length test.
				if(!targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || targetPath.Length == basePath.Length)
				{
					response.Close();
					throw new System.ArgumentException("File name points outside the application folder: "+file.Name);
				}
				byte[] content;
				try
				{
					content = this.ReadFully(data,0);
					// A connection that drops can end the stream before the length the server
					// gave. The file in place is only replaced once all of the new one has arrived.
					if(response.ContentLength >= 0 && content.Length != response.ContentLength)
						throw new System.IO.IOException("Download ended after "+content.Length+" of "+response.ContentLength+" bytes");
				}
				finally
				{
					response.Close();
				}
				// The target file is created only after the whole body is in memory, so a failed
				// download leaves the old file untouched.
				savefile = System.IO.File.Create(targetPath);
				System.IO.BinaryWriter bw = new System.IO.BinaryWriter(savefile);
				try
				{
					bw.Write(content);
					AppendText(Language.get("Downloading of")+file.Name+Language.get("Is done"));
					file.STATUS = UpdateManager.STATUS_UPDATEFILE.FILE_DOWNLOADED;
					bw.Flush();
				}
				finally
				{
					// Also when the write fails, so no open handle keeps the file locked.
					bw.Close();
					savefile.Close();
				}

				#region error handling
			}
			catch(ArgumentNullException e)
			{
				error = e.Message;
			}
			catch(System.ArgumentException e)
			{
				error = e.Message;
			}
			catch(System.Security.SecurityException e)
			{
				error = e.Message;
			}
			catch(System.NotSupportedException e)
			{
				error = e.Message;
			}
			catch(System.NotImplementedException e)
			{
				error = e.Message;
			}
			catch(System.OutOfMemoryException e)
			{
				error = e.Message;
			}
			catch(System.Net.WebException e)
			{
				error = e.Message;
			}
			catch(System.UnauthorizedAccessException e)
			{
				error = e.Message;

			}
			catch(System.IO.DirectoryNotFoundException e)
			{
				error = e.Message;

			}
			catch(System.IO.PathTooLongException e)
			{
				error = e.Message;

			}
			catch(System.IO.IOException e)
			{
				error = e.Message;

			}
			#endregion
			// Any handled failure marks the file FILE_ERROR and logs it; the caller uses the
			// return value to decide whether installation may go ahead.
			if(error.Length !=0)
			{
				file.STATUS = UpdateManager.STATUS_UPDATEFILE.FILE_ERROR;
				AppendText(Language.get("Error when downloading")+file.Name+"\r\n\t\t"+error+"\r\n");
				return false;
			}
			return true;
		}
		#region Change-Events
		//Sets the Name column
		private void changeNameColumn(string message)
		{
			this.Text = message;
		}

		private void changeFileColumn(string message)
		{
			if(message == null)
				return;
			// Column 2 holds the count of files found while parsing.
			this.SubItems[2].Text = message;
		}

		//Sets the Progress column
		private void changeStatus(UpdateManager.STATUS_UPDATEITEM status,string message)
		{
			// A null message leaves both the column and the stored status unchanged.
			if(message == null)
				return;
			string realmessage = "";
			// Statuses without a case here show only the extra message.
			switch(status)
			{
				case UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_DOWNLOADING:
					realmessage += Language.get("Downloading update file");
					break;
				case UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_DOWNLOADED:
					realmessage += Language.get("Update file downloaded");
					break;
				case UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_ERRORDOWNLOADING:
					realmessage += Language.get("Error when downloading update file");
					break;
				case UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_PARSING:
					realmessage += Language.get("Parsing file");
					break;
				case UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_NOVERSION:
					realmessage += Language.get("Your version doesnt exist");
					break;
				case UpdateManager.STATUS_UPDATEITEM.ITEM_UPTODATE:
					realmessage += Language.get("latest version");
					break;
				case UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_DONE:
					realmessage += Language.get("Ready for update");
					break;
				case UpdateManager.STATUS_UPDATEITEM.UPDATEFILE_ERRORPARSING:
					realmessage += Language.get("Error while parsing");
					break;

				case UpdateManager.STATUS_UPDATEITEM.ITEM_DOWNLOADINGFILES:
					realmessage += Language.get("Start downloading files");
					break;
				case UpdateManager.STATUS_UPDATEITEM.ITEM_DOWNLOADEDFILES:
					realmessage += Language.get("Files downloaded");
					break;
				case UpdateManager.STATUS_UPDATEITEM.ITEM_ERRORDOWNLOADINGFILES:
					realmessage += Language.get("Error downloading files");
					break;

				case UpdateManager.STATUS_UPDATEITEM.ITEM_READYFORINSTALL:
					realmessage += Language.get("Ready for install");
					break;

				case UpdateManager.STATUS_UPDATEITEM.ITEM_INSTALLING:
					realmessage += Language.get("Installing Update");
					break;
				case UpdateManager.STATUS_UPDATEITEM.ITEM_ERRORINSTALLING:
					realmessage += Language.get("Error during Install");
					break;
				case UpdateManager.STATUS_UPDATEITEM.ITEM_INSTALLED:
					realmessage += Language.get("Ready for use");
					break;
			}
			this.status = status;
			realmessage += message;
			// Column 1 shows the translated status followed by any detail, such as the URL being
			// downloaded or an exception message.
			this.SubItems[1].Text = realmessage;

		}
		#endregion

		#region richtext append
		/// <summary>
		/// Optional log target; while unset, AppendText drops all progress text.
		/// </summary>
		System.Windows.Forms.RichTextBox txt;
		public System.Windows.Forms.RichTextBox ProgressText
		{
			set
			{
				txt = value;
			}
		}

		/// <summary>
		/// Increased only in ReadFully when a read ends exactly at a full buffer.
		/// </summary>
		long totalbytesDownloaded;
		private void AppendText(string message)
		{
			if(txt == null)
				return;
			try
			{
				// The items work away from the window's thread, and only that thread may write
				// the text box.
				if(txt.InvokeRequired)
					txt.Invoke(new System.Action<string>(txt.AppendText), message);
				else
					txt.AppendText(message);
			}
			catch(System.ObjectDisposedException)
			{
				// A disposed or invalid text box aborts the calling worker thread, ending the
				// update run there.
				System.Threading.Thread.CurrentThread.Abort();
			}
			catch(System.InvalidOperationException)
			{
				System.Threading.Thread.CurrentThread.Abort();
			}
		}
		#endregion

		#region properties
		public UpdateManager.STATUS_UPDATEITEM STATUS
		{
			get{return this.status;}
		}
		/// <summary>
		/// Counts files from the parsed manifest, whether or not they have been downloaded.
		/// </summary>
		public int FileCount
		{
			get{return this.files.Count;}
		}
		public bool NeedReboot
		{
			get{return this.needsreboot;}
			set{this.needsreboot = value;}
		}
		public bool isPlugin
		{
			get{return this.isplugin;}
		}
		#endregion
	}
}
