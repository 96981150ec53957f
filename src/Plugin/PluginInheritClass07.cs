/*
 * Base class for plugins written against base version 0.7, with the same members as the 0.6 base.
 * It keeps name, file, version and update address as read-only grid properties, and a running flag
 * that Load sets and UnLoad clears. The protocol, toolbar and menu hooks are virtual and do
 * nothing until overridden.
 */
using System.ComponentModel;
using System.Windows.Forms;

using QUARATRO.HubConnection;
using QUARATRO.GUI;
using QUARATRO.Settings;

namespace QUARATRO.Plugin
{
    #region Plugin_Base07
    public class PluginInheritClass07
    {
        #region Properties and settings
        protected GUI_QUARATRO quaratro = null;
        protected string updateurl = "";
        protected string name = "BasePlugin";
        protected string version = "0.1";
        private string filename = "";

        private static string baseversion = "0.7";
        /// <summary>
        /// Browsable(false) keeps the name out of a PropertyGrid, while code can still read it.
        /// </summary>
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
            // FileInfo strips the directory, so a stored plugins/Chat.dll is shown as Chat.dll.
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
        public string BaseVersion { get {return baseversion; } }
        bool allowedToRun = false;
        [Category("Base Information"), ReadOnly(true)]
        public bool Running { get { return this.allowedToRun; } }
        #endregion
        #region Controle functions
        /// <summary>
        /// This method is virtual here, so a subclass may override it. The base version writes a
        /// MarkedForRemoval entry with file and plugin name to RemoveOLDPlugins.xml rather than
        /// deleting anything, and it always returns true.
        /// </summary>
        public virtual bool remove()
        {
            // Mark for removal
            RestartSettingsAfterUpdate rsset = new RestartSettingsAfterUpdate("Plugins");
            rsset.add("MarkedForRemoval", this.FileName, this.Name, "");
            rsset.Save("RemoveOLDPlugins.xml");
            return true;
        }

        public virtual void Load(GUI_QUARATRO infmdc)
        {
            // Passing null keeps the earlier owner, yet the running flag is still set.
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
        /// Every command is ignored and false is returned unless a subclass overrides this.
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
        /// Both control hooks yield null, not an empty array, when not overridden.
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
