using System;
using System.Windows.Forms;
using QUARATRO.GUI;
using QUARATRO.Plugin;
using QUARATRO.Settings;

namespace QUARATRO
{
    static class Program
    {
        /// <summary>
        /// Loads the settings and the favourite hubs, opens the main window and loads the plugins
        /// into it. Run from the program's folder: the settings files are opened by bare name.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Setting.Load("Settings.xml");
            FavoriteHubs.Load(false);
            GUI_QUARATRO main = new GUI_QUARATRO();
            Plugins.loadPlugins(main);
            Application.Run(main);
        }
    }
}
