using System.Windows.Forms;
using QUARATRO.GUI;
using QUARATRO.FileTransfers;
using QUARATRO.HubConnection;
using QUARATRO.Settings;
using Message = QUARATRO.GUI.Message;

namespace QUARATRO.Plugin
{
    /// <summary>
    /// Base class for add-ons. Overrides of the hook methods return true to claim a protocol
    /// command so the client skips its own handling of it; the defaults here always return false.
    /// </summary>
    public class PluginInheritClass091
    {      
        #region Variables
        protected string updateurl = "";

        protected GUI_QUARATRO quaratro;
        protected string name = "BasePlugin";
        protected string version = "0.1";
        private string filename = "";
        private static string baseversion = "0.9";

        private bool allowedToRun;
        #endregion


        #region Property Area

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("Base Information")]
        public string Name
        {
            get { return name; }   
        }

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Base Information")]
        public string FileName
        {
            // Returns only the last path segment of the stored file name; with the default empty
            // name, FileInfo throws instead of returning an empty string.
            get { System.IO.FileInfo pluginfile = new System.IO.FileInfo(filename); return pluginfile.Name; }
            set { filename = value; }  
        }

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Base Information")]
        public string PluginVersion
        {
            get { return version; }       
        }
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Base Information")]
        public string UpdateURL
        {
            get { return updateurl; }
            set { updateurl = value; }            
        }

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Base Information")]
        public string BaseVersion
        {
            get { return baseversion; }
        }

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Base Information")]
        public bool Running
        {
            get { return allowedToRun; }
        }

        #endregion



        /// <summary>
        /// Records this add-on's file and name under "MarkedForRemoval" in RemoveOLDPlugins.xml and
        /// always returns true. An override that skips this base call leaves no removal record.
        /// </summary>
        public virtual bool remove()
        {
            //must be called using >> "base.remove()" <<  otherwise there will bee like big big problems
            Settings.RestartSettingsAfterUpdate rssau = new RestartSettingsAfterUpdate("Plugins");
            // Save rewrites the whole file, so the files already marked are read in first.
            rssau.Load("RemoveOLDPlugins.xml");
            rssau.add("MarkedForRemoval", this.FileName, this.Name, "");
            rssau.Save("RemoveOLDPlugins.xml");
            
            return true;
        }


        /// <summary>
        /// A null argument keeps any earlier form reference, but the add-on is still marked as
        /// running.
        /// </summary>
        public virtual void Load(GUI_QUARATRO infmdc)
        {
            //recall the base function if you dont want to do the checks!
            if (infmdc != null)
            {
                quaratro = infmdc;
            }
            // Running reads this flag, so an override that does not call the base Load reports the
            // add-on as not running.
            allowedToRun = true;
        }

        /// <summary>
        /// This is called when the mainform closes...close all hubconnection and savesettings here
        /// </summary>
        public virtual void UnLoad()
        {
            //recall the base function if you dont want to do this!
            allowedToRun = false;
            // After UnLoad the form reference is null, so hooks that run later must not use quaratro.
            quaratro = null;
        }

        /// <summary>
        /// Called when the client saves all files...actually called after save on the main form...and then it calls this anyway...;-)
        /// So why this function, you ask...well I suppose that some plugins (like HighLightRules) save stuff
        /// as plugins that get settings and save that wasn't attached to GUI_QUARATRO.
        /// And for my sake it's easier to have everything that plugin-inheritant-class needs in 1 function rather than 2.
        /// </summary>
        public virtual void Save()
        {
            
        }

        /// <summary>
        /// This is called when an incoming protocol command from a HUB is spotted.
        /// If overridden do this step first (call the base function) 
        ///     if function == true: the implemented class "takes care" of function.. and thus no need to let the program handle the function..
        /// </summary>
        /// <param name="command"> The command you're recieving from the hub</param>
        /// <param name="con"> The connection class...most likely to be used for: "sending your response"</param>
        public virtual bool IngoingProtocol_Hub(string command, QUARATRO.HubConnection.Connection con)
        {
            // The default leaves every hub command to the client.
            return false;
        }

        /// <summary>
        /// This is called when an outgoing protocol command is passed to the hub
        /// If overridden do this step first (call the base function) 
        ///     if function == true: the implemented class "takes care" of function.. and thus no need to let the program handle the function..
        /// </summary>
        /// <param name="command">The command that you're about to send to the hub</param>
        /// <param name="con">The connection class to the hub you're about to send your command to</param>
        public virtual bool OutgoingProtocol_Hub(string command, QUARATRO.HubConnection.Connection con)
        {
            return false;
        }

        /// <summary>
        /// Same contract as the hub hooks, for commands on a user transfer connection: return true
        /// to stop the client from handling the command.
        /// </summary>
        public virtual bool IngoingProtocol_User(string command, QUARATRO.FileTransfers.Transfer con)
        {
            return false;
        }

        public virtual bool OutgoingProtocol_User(string command, QUARATRO.FileTransfers.Transfer con)
        {
            return false;
        }

        /// <summary>
        /// A null result means the add-on adds nothing to that toolbar.
        /// </summary>
        public virtual ToolStripItem[] GetToolbarControls(Setting.TOOLBARS toolbar)
        {
            return null; //no need to implement
        }

        /// <summary>
        /// A null result means the add-on adds nothing to that menu.
        /// </summary>
        public virtual ToolStripMenuItem[] GetMenu(Setting.MENU menu)
        {
            return null; //no need to implement..see Setting.MENU for obvious options
        }

        public virtual void ProcessMessageCommand(bool isMainChat, string command, string param, Message message)
        {
            
        }




   }

}
