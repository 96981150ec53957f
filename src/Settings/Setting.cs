/*
 * Holds the client's settings as six static section objects plus a few fixed values, and sends
 * every keyed read, write, property-grid request and added setting to the section picked by the
 * SETTINGS enum. Load and Save give the same path to the general, update, appearance and advanced
 * sections, while the plugin and language sections use their own fixed file names. Section values
 * that no case handles, including the two marker values, make get return null and make set and add
 * do nothing. Hub counts are kept as three counters that callers set and HUBCOUNT sums.
 */
using Microsoft.VisualBasic.FileIO;
using System.Security.Cryptography;

namespace QUARATRO.Settings
{
    public class Setting
    {       
        #region Variables

        public static bool AUTOCHECKFORUPDATES = true;
        public static bool REMOVEERRORUPDATES = false;


        /// <summary>
        /// Per-kind hub counters, starting at 0 and changed only through the HUBCOUNT_* setters.
        /// </summary>
        private static int hubs_normal = 0;
        private static int hubs_regged = 0;
        private static int hubs_op = 0;

        private static string updateurl = "http://updates.example/quaratro/update.xml";
        private static string clientname = "QUARATRO";
        /// <summary>
        /// Must carry the same digits as version: the string form is for display, and the double
        /// allows numeric comparison.
        /// </summary>
        private static string versionstring = "20060528";
        private static double version = 20060528;  //YYYYMMDD  (2002010203)...big enough?

        #endregion

        #region Settings
        /// <summary>
        /// Each section is created during static initialisation with its section name and is never
        /// reassigned in this class.
        /// </summary>
        private static General general = new General("General");
        private static LanguageClass language = new LanguageClass("Language");
        private static Update update = new Update("Update");
        private static Plugin plugin = new Plugin("Plugins");
        private static Appearance appearance = new Appearance("Appearance");
        private static Advanced advanced = new Advanced("Advanced");
        #endregion

        #region Property Area

        //simple for now
        public static string CID
        {
            // Reads the key "ADC Client ID" from the advanced section, or returns "" when that
            // section is null.
            get
            {
                if (Setting.advanced != null)
                    return Setting.advanced.get("ADC Client ID");

                return "";                
            }
        }

        public static string PID
        {
            // Same pattern as CID, with the key "ADC Private ID".
            get
            {
                if (Setting.advanced != null)
                    return Setting.advanced.get("ADC Private ID");

                return "";
            }
        }


        public static int HUBCOUNT
        {
            get
            {
                // Sum of the three counters; for example, hubs_normal 2, hubs_regged 1 and hubs_op
                // 1 give 4.
                return hubs_normal + hubs_regged + hubs_op;
            }
        }

        public static int HUBCOUNT_NORMAL
        {
            get { return hubs_normal; }
            set { hubs_normal = value; }
        }

        public static int HUBCOUNT_REGGED
        {
            get { return hubs_regged; }
            set { hubs_regged = value; }
        }

        public static int HUBCOUNT_OP
        {
            get { return hubs_op; }
            set { hubs_op = value; }
        }
        public static string UPDATEURL
        {
            get { return Setting.updateurl; }            
        }

        public static string CLIENTNAME
        {
            get { return clientname; }                 
        }

        public static string VERSIONSTRING
        {
            get { return versionstring; }
        }

        public static double VERSION
        {
            get { return version; }           
        }
        #endregion


        /// <summary>
        /// Util.TTH.CreateNewCID runs last, after the advanced section that CID and PID read has
        /// been loaded.
        /// </summary>
        public static void Load(string path)
        {
            //well...it doesnt need to be loaded in a certain order ajjajaj
            Setting.general.Load(path);
            
            Setting.plugin.Load("Plugins.xml");
            Setting.update.Load(path);
            Setting.language.Load("Language.xml");
            Setting.appearance.Load(path);
            Setting.advanced.Load(path);

            //Create first ID if it's null
            Util.TTH.CreateNewCID();
        }

        /// <summary>
        /// Mirrors Load with the same path and file names, so what Save writes is what the next
        /// Load reads.
        /// </summary>
        public static void Save(string path)
        {
            Setting.general.Save(path);
            Setting.plugin.Save("Plugins.xml");
            Setting.update.Save(path);
            Setting.language.Save("Language.xml");
            Setting.appearance.Save(path);
            Setting.advanced.Save(path);
        }

        /// <summary>
        /// Retrieve the Settings-classe
        /// </summary>
        public static object getPropertyGrid(SETTINGS setting)
        {

            // SHOWINSETTINGS_FIRST and SHOWINSETTINGS_LAST match no case and return null, as does
            // any integer cast to the enum outside its range.
            switch (setting)
            {
                case SETTINGS.GENERAL:
                    return Setting.general.PropertyGrid;

                case SETTINGS.LANGUAGE:
                    return Setting.language.PropertyGrid;

                case SETTINGS.UPDATE:
                    return Setting.update.PropertyGrid;

                case SETTINGS.PLUGIN:
                    return Setting.plugin.PropertyGrid;

                case SETTINGS.APPEARANCE:
                    return Setting.appearance.PropertyGrid;

                case SETTINGS.ADVANCED:
                    return Setting.advanced.PropertyGrid;

                
            }

            return null;
        }


        

        #region get & set

        /// <summary>
        /// Language.get arrives here with LANGUAGE, so translated text comes from the language
        /// section's get; sections with no case return null.
        /// </summary>
        public static string get(SETTINGS section, string setting)
        {

            switch (section)
            {
                case SETTINGS.GENERAL:
                    return Setting.general.get(setting);

                case SETTINGS.LANGUAGE:
                    return Setting.language.get(setting);

                case SETTINGS.UPDATE:
                    return Setting.update.get(setting);

                case SETTINGS.PLUGIN:
                    return Setting.plugin.get(setting);

                case SETTINGS.APPEARANCE:
                    return Setting.appearance.get(setting);

                case SETTINGS.ADVANCED:
                    return Setting.advanced.get(setting);
                
            }

            return null;
        }

        /// <summary>
        /// Only the language and plugin sections are looked up by category as well as key; every
        /// other section returns null.
        /// </summary>
        public static object get(SETTINGS section, string category, string setting)
        {
            switch (section)
            {
                case SETTINGS.LANGUAGE:
                    return Setting.language.get(category, setting);

                case SETTINGS.PLUGIN:
                    return Setting.plugin.get(category, setting);
                    
                default:
                    return null;
            }            
        }

        /// <summary>
        /// Values for sections without a case are dropped silently, so a write to a marker value
        /// has no effect.
        /// </summary>
        public static void set(SETTINGS section, string setting, string value)
        {
            switch (section)
            {
                case SETTINGS.GENERAL:
                    Setting.general.set(setting, value);
                    break;

                case SETTINGS.LANGUAGE:
                    Setting.language.set(setting, value);
                    break;

                case SETTINGS.UPDATE:
                    Setting.update.set(setting, value);
                    break;

                case SETTINGS.PLUGIN:
                    Setting.plugin.set(setting, value);
                    break;

                case SETTINGS.APPEARANCE:
                    Setting.appearance.set(setting, value);
                    break;

                case SETTINGS.ADVANCED:
                    Setting.advanced.set(setting, value);
                    break;
                
            }
        }

        /// <summary>
        /// This might break other inheritings of this plugin....just letting you know, and you might need to do some testing
        /// before you rely on this method of adding settings as it might break in unexpected ways until all bugs are fixed.
        /// Please test and report!
        /// </summary>
        /// <param name="section">The category that the setting should be added to</param>
        /// <param name="cat">sub-category...such as aguardolistitem, higlightlistitem and so on in plugin</param>
        /// <param name="key">The name of the new setting</param>
        /// <param name="value">The value of the new setting</param>
        /// <param name="description">The description of the setting that should be added (will show in tooltip)</param>
        public static void add(SETTINGS section, string cat, string key, object value
            ,string description)
        {
            // Shorthand that passes isReadOnly as false.
            add(section, cat, key, value, description, false);
        }

        /// <summary>
        /// Only the update, language and plugin sections accept new settings; for general,
        /// appearance, advanced and the markers, the call does nothing.
        /// </summary>
        public static void add(SETTINGS section, string cat, string key, object value, string description, bool isReadOnly)
        {
            switch (section)
            {
                case SETTINGS.UPDATE:
                    Setting.update.add(cat, key, value, description);
                    break;

                case SETTINGS.LANGUAGE:
                    Setting.language.add(cat, key, value, description);
                    break;

                case SETTINGS.PLUGIN:
                    Setting.plugin.add(cat, key, value, description);
                    break;

            }
        }

        #endregion

        /// <summary>
        /// Order matters: the markers are 0 and 7, so a loop from SHOWINSETTINGS_FIRST + 1 to
        /// SHOWINSETTINGS_LAST - 1 visits the six real sections, GENERAL = 1 through PLUGIN = 6. A
        /// new section must go between the markers.
        /// </summary>
        public enum SETTINGS
        {
            SHOWINSETTINGS_FIRST, //used as first index in propertiesForm tabarray

            GENERAL,

            APPEARANCE,

            ADVANCED,

            LANGUAGE,

            UPDATE,
            PLUGIN,

            SHOWINSETTINGS_LAST //used as last index in tabpages
        }


        /// <summary>
        /// Passed to a plugin's GetToolbarControls to say which toolbar it is asked to fill;
        /// MAINWINDOW_TOOLBAR is the only value.
        /// </summary>
        public enum TOOLBARS
        {
            MAINWINDOW_TOOLBAR
        }

        /// <summary>
        /// Passed to a plugin's GetMenu to name the menu being built.
        /// </summary>
        public enum MENU
        {
            HUB_USERLIST_USER,
            HUB_USERLIST_MESSAGE,
            HUB_BUTTON
        }

    }
}
