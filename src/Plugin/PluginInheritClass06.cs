/*
 * Base class for plugins written against base version 0.6: it holds the plugin's identity, records
 * whether it is running, and offers virtual hooks for protocol commands, toolbar items and menus
 * that do nothing until a subclass overrides them. Load sets the running flag and UnLoad clears
 * the flag and the owner reference.
 */
using System.ComponentModel;
using System.Windows.Forms;

using QUARATRO.HubConnection;
using QUARATRO.GUI;
using QUARATRO.Settings;

namespace QUARATRO.Plugin
{
    #region Plugin_Base06
    public class PluginInheritClass06
    {
        #region Properties and settings
        protected GUI_QUARATRO quaratro = null;
        protected string updateurl = "";
        protected string name = "BasePlugin";
        protected string version = "0.1";
        private string filename = "";

        private static string baseversion = "0.6";
        [Category("Base Information")]
        [ReadOnly(true)]
        [Browsable(false)]
        public string Name
        {
            get { return this.name; }
        }
        [Category("Base Information"), ReadOnly(true)]
        public string FileName
        {
            // Only the last path segment comes back, so a stored path such as plugins/Chat.dll
            // reads as Chat.dll.
            get
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(this.filename);
                return fi.Name;
            }
            set
            {
                this.filename = value;
            }
        }
        [Category("Base Information"), ReadOnly(true)]
        public string PluginVersion
        {
            get { return this.version; }
        }
        [Category("Base Information"), ReadOnly(true)]
        public string UpdateURL
        {
            get
            {
                return this.updateurl;
            }
            set
            {
                this.updateurl = value;
            }
        }
        [Category("Base Information"), ReadOnly(true)]
        public string BaseVersion { get { return baseversion; } }
        bool allowedToRun = false;
        [Category("Base Information"), ReadOnly(true)]
        public bool Running { get { return this.allowedToRun; } }
        #endregion
        #region Controle functions
        /// <summary>
        /// Nothing is deleted here. The method writes a MarkedForRemoval entry with the file name
        /// and plugin name to RemoveOLDPlugins.xml and returns true on every call. Because it is
        /// not virtual, a subclass cannot replace it.
        /// </summary>
        public bool remove()
        {
            // Mark for removal
            RestartSettingsAfterUpdate rsset = new RestartSettingsAfterUpdate("Plugins");
            rsset.add("MarkedForRemoval", this.FileName, this.Name, "");
            rsset.Save("RemoveOLDPlugins.xml");
            return true;
        }

        public virtual void Load(GUI_QUARATRO infmdc)
        {
            // A null owner keeps whatever owner was stored before, but the plugin is still marked
            // running.
            if (infmdc != null)
                this.quaratro = infmdc;
            this.allowedToRun = true;
        }
        public virtual void UnLoad()
        {
            this.allowedToRun = false;
            this.quaratro = null;
        }
        public virtual void Save() { }
        #endregion

        #region Protocol Transfers
        /// <summary>
        /// The base ignores every command and returns false.
        /// </summary>
        public virtual bool IngoingProtocol(string command, Connection con)
        {
            return false;
        }
        public virtual bool OutgoingProtocol(string command, Connection con)
        {
            return false;
        }
        #endregion
        #region Controls
        /// <summary>
        /// Neither hook returns an empty array when it is not overridden; each returns null, which
        /// callers must read as no items.
        /// </summary>
        public virtual System.Windows.Forms.ToolStripItem[] GetToolbarControls(QUARATRO.Settings.Setting.TOOLBARS toolbar)
        {
            return null;
        }
        public virtual System.Windows.Forms.ToolStripMenuItem[] GetMenu(QUARATRO.Settings.Setting.MENU menu)
        {
            return null;
        }
        #endregion
    }
    #endregion
}
