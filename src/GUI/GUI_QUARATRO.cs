/*
 * Hosts the client's other windows as MDI children and ties their lifecycle to the frame's menus
 * and bars. The constructor builds the controls, sets their texts and shows the counts. OnLoad
 * fills the toolbar from the plugins, and OnShown starts the auto-connect hubs and the optional
 * update check. OnFormClosing shuts down hubs, settings and plugins in that order. The favourites
 * and settings windows are single instances kept in fields that their Destroy methods clear, and
 * the hub counts can be refreshed from any thread through updateHubCount.
 */
using System;
using System.Windows.Forms;
using QUARATRO.Containers;
using QUARATRO.Plugin;
using QUARATRO.Settings;

namespace QUARATRO.GUI
{
    /// <summary>
    /// The main window: an MDI container with the File and View menus, the plugins' toolbar, a
    /// window bar with one button per child window and a status bar with the hub counts.
    /// </summary>
    public class GUI_QUARATRO : Form
    {
        private MenuStrip menuStrip1;
        private ToolStripMenuItem menu_file;
        private ToolStripMenuItem menu_file_exit;
        private ToolStripMenuItem menu_view;
        private ToolStripMenuItem menu_view_toolbar;
        private ToolStripMenuItem menu_view_statusbar;
        private ToolStripMenuItem menu_view_favorites;
        private ToolStripMenuItem menu_view_settings;
        private ToolStrip toolbar;
        private ToolStrip windowbar;
        private StatusStrip statusbar;
        private ToolStripStatusLabel status_hubs;

        /// <summary>
        /// Null means the favourites window is not open. OpenHubFavorites reuses a non-null window,
        /// and only DestroyHubFavorites sets this back to null, so the next call builds a new
        /// window.
        /// </summary>
        private GUI_HubFavorites favorites = null;
        /// <summary>
        /// Same rule for the settings window, which DestroySettings clears.
        /// </summary>
        private GUI_Settings settings = null;

        public GUI_QUARATRO()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it sets texts on the menu items created
            // there.
            LoadLanguage();
            updateHubCount();
        }

        private void InitializeComponent()
        {
            this.menuStrip1 = new MenuStrip();
            this.menu_file = new ToolStripMenuItem();
            this.menu_file_exit = new ToolStripMenuItem();
            this.menu_view = new ToolStripMenuItem();
            this.menu_view_toolbar = new ToolStripMenuItem();
            this.menu_view_statusbar = new ToolStripMenuItem();
            this.menu_view_favorites = new ToolStripMenuItem();
            this.menu_view_settings = new ToolStripMenuItem();
            this.toolbar = new ToolStrip();
            this.windowbar = new ToolStrip();
            this.statusbar = new StatusStrip();
            this.status_hubs = new ToolStripStatusLabel();

            this.menu_file.DropDownItems.Add(this.menu_file_exit);
            this.menu_file_exit.Click += new EventHandler(this.menu_file_exit_Click);
            this.menu_view.DropDownItems.AddRange(new ToolStripItem[] {
                this.menu_view_toolbar, this.menu_view_statusbar, new ToolStripSeparator(),
                this.menu_view_favorites, this.menu_view_settings });
            this.menu_view_toolbar.Checked = true;
            this.menu_view_toolbar.CheckOnClick = true;
            this.menu_view_toolbar.CheckedChanged += new EventHandler(this.menu_view_toolbar_CheckedChanged);
            this.menu_view_statusbar.Checked = true;
            this.menu_view_statusbar.CheckOnClick = true;
            this.menu_view_statusbar.CheckedChanged += new EventHandler(this.menu_view_statusbar_CheckedChanged);
            this.menu_view_favorites.Click += new EventHandler(this.menu_view_favorites_Click);
            this.menu_view_settings.Click += new EventHandler(this.menu_view_settings_Click);
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.menu_file, this.menu_view });

            this.windowbar.Dock = DockStyle.Bottom;
            this.windowbar.ImageList = Resources.WindowImageList;
            this.windowbar.GripStyle = ToolStripGripStyle.Hidden;
            this.statusbar.Items.Add(this.status_hubs);

            this.ClientSize = new System.Drawing.Size(800, 560);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            // Docking starts from the last control added, so the menu ends up on top and the
            // status bar at the very bottom.
            this.Controls.Add(this.toolbar);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.windowbar);
            this.Controls.Add(this.statusbar);
            this.Text = Setting.CLIENTNAME;
        }

        private void LoadLanguage()
        {
            this.menu_file.Text = Language.get("File Menu");
            this.menu_file_exit.Text = Language.get("File Menu -> Exit");
            this.menu_view.Text = Language.get("View Menu");
            this.menu_view_toolbar.Text = Language.get("View Menu -> ToolBar");
            this.menu_view_statusbar.Text = Language.get("View Menu -> Statusbar");
            this.menu_view_favorites.Text = Language.get("View Menu -> Favorites");
            this.menu_view_settings.Text = Language.get("View Menu -> Settings");
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The toolbar is filled here when the form loads; ReLoadPlugins calls LoadToolbar
            // again later.
            LoadToolbar();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Runs once the window is on screen; the update window is shown with this form as its
            // owner.
            FavoriteHubs.AutoStartHubs(this);
            if (Setting.AUTOCHECKFORUPDATES)
                new QUARATRO.Update.UpdateManager(this).Show(this);
        }

        /// <summary>
        /// Closes the hubs, saves the settings and lets every running plugin save and unload.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Only hub windows are closed explicitly here, before the settings are saved.
            foreach (Form child in this.MdiChildren)
            {
                if (child is GUI_Hub)
                    child.Close();
            }
            Setting.Save("Settings.xml");
            // Only running plugins are saved and unloaded, each one saved before it unloads; null
            // entries are skipped.
            for (int i = 0; i < Plugins.Size(); i++)
            {
                PluginInheritClass091 p = Plugins.get(i);
                if (p != null && p.Running)
                {
                    p.Save();
                    p.UnLoad();
                }
            }
        }

        /// <summary>
        /// A window that becomes active clears its unread marks.
        /// </summary>
        protected override void OnMdiChildActivate(EventArgs e)
        {
            base.OnMdiChildActivate(e);
            // The as cast skips children that are not GUI_Form, and the null check also covers the
            // case of no active child.
            GUI_Form child = this.ActiveMdiChild as GUI_Form;
            if (child != null)
                child.setFocus();
        }

        public void AddWindowButton(ToolStripButton button)
        {
            this.windowbar.Items.Add(button);
        }

        public void OpenHub(HubFavorite fav)
        {
            // Each call creates a new hub window and starts connecting it straight away.
            GUI_Hub hub = new GUI_Hub(fav, this);
            hub.Show();
            hub.connect();
        }

        public void OpenHubFavorites()
        {
            if (favorites == null)
            {
                favorites = new GUI_HubFavorites(this);
                favorites.setGUI();
                favorites.Show();
            }
            favorites.setFocus();
        }

        public void OpenSettings()
        {
            if (settings == null)
            {
                settings = new GUI_Settings(this);
                settings.Show();
            }
            settings.setFocus();
        }

        public void DestroyHubFavorites()
        {
            favorites = null;
        }

        public void DestroySettings()
        {
            settings = null;
        }

        /// <summary>
        /// Every logged-in hub (its user list filled) resends its info with the new hub counts, and
        /// the status bar shows them. A hub still connecting, detecting or logging in sends its
        /// full info with the counts of that moment.
        /// </summary>
        public void updateHubCount()
        {
            // When called from another thread, the work is queued to the UI thread with
            // BeginInvoke, and this call returns before that work runs.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(updateHubCount));
                return;
            }
            foreach (Form child in this.MdiChildren)
            {
                GUI_Hub hub = child as GUI_Hub;
                // A user count above zero is taken to mean logged in; hubs with no users are
                // skipped here.
                if (hub != null && hub.getUserCount() > 0)
                    hub.updateHubCount(true);
            }
            this.updateHubLabel();
        }

        /// <summary>
        /// Shows the hub counts in the status bar, and only that: no hub resends its info.
        /// </summary>
        public void updateHubLabel()
        {
            // With counts 3, 1 and 0 this reads "Hubs: 3/1/0". It sets the label directly, so
            // unlike updateHubCount it has to run on the UI thread.
            this.status_hubs.Text = "Hubs: " + Setting.HUBCOUNT_NORMAL + "/" + Setting.HUBCOUNT_REGGED + "/" + Setting.HUBCOUNT_OP;
        }

        /// <summary>
        /// Rebuilds the plugins' toolbar controls and every hub's plugin menu items.
        /// </summary>
        public void ReLoadPlugins()
        {
            LoadToolbar();
            foreach (Form child in this.MdiChildren)
            {
                GUI_Hub hub = child as GUI_Hub;
                if (hub != null)
                    hub.ReloadPlugins_MenuItems();
            }
        }

        private void LoadToolbar()
        {
            // Clearing first keeps repeated calls from stacking duplicate controls.
            this.toolbar.Items.Clear();
            this.toolbar.Items.AddRange(Plugins.AddToolbarControls(this.toolbar, Setting.TOOLBARS.MAINWINDOW_TOOLBAR));
        }

        private void menu_file_exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void menu_view_toolbar_CheckedChanged(object sender, EventArgs e)
        {
            // CheckOnClick flips Checked on every click, which raises this handler, so the bar
            // follows the check mark.
            this.toolbar.Visible = this.menu_view_toolbar.Checked;
        }

        private void menu_view_statusbar_CheckedChanged(object sender, EventArgs e)
        {
            this.statusbar.Visible = this.menu_view_statusbar.Checked;
        }

        private void menu_view_favorites_Click(object sender, EventArgs e)
        {
            OpenHubFavorites();
        }

        private void menu_view_settings_Click(object sender, EventArgs e)
        {
            OpenSettings();
        }
    }
}
