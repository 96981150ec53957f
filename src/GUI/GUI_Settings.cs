/*
 * Shows the settings as a tree of categories beside a PropertyGrid that edits whatever object the
 * selected node holds in its Tag. LoadMenu builds the tree from the Setting.SETTINGS categories
 * and the running plugins. Selecting a node makes treeView1_AfterSelect put that Tag into the
 * grid. Saving writes settings and plugins, rebuilds the tree and reselects the matching node by
 * its text. The context menu only changes how the grid lays out its rows.
 */
using System;
using System.Windows.Forms;

using QUARATRO.Plugin;
using QUARATRO.HubConnection;
using QUARATRO.Settings;

namespace QUARATRO.GUI
{
    #region GUI_Settings
    public partial class GUI_Settings : GUI_Form
    {
        /// <summary>
        /// InitializeComponent has to run before LoadMenu, because LoadMenu fills treeView1 and
        /// relabels controls that exist only after it.
        /// </summary>
        public GUI_Settings(GUI_QUARATRO quaratro)
            : base(quaratro)
        {
            this.ImagePos = 13;
            InitializeComponent();
            this.LoadMenu();
            // The tab control moves up 28 and grows by 28, so its bottom stays at 312 (5 + 307
            // before, -23 + 335 after). The page, which starts 25 pixels into the control, now
            // starts 2 pixels below the form's top, which leaves the tab buttons mostly above the
            // client area.
            this.tabControl1.Top -= 28;
            this.tabControl1.Height += 28;
            setGUI();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // The owning GUI_QUARATRO is called back after the base closing logic, also when the
            // form is closed through button_close.
            quaratro.DestroySettings();
        }
        private void LoadLanguage()
        {
            // Each designer text is replaced by Language.get for a fixed key, so changing a key
            // changes which translation entry is read.
            this.Text = QUARATRO.Settings.Language.get("Settings");
            this.button_savetofile.Text = QUARATRO.Settings.Language.get("Save");
            this.button_close.Text = QUARATRO.Settings.Language.get("Close");
            this.collapseAllToolStripMenuItem.Text = QUARATRO.Settings.Language.get("Right Click ->Collapse All");
            this.expandAllToolStripMenuItem.Text = QUARATRO.Settings.Language.get("Right Click ->Expand All");
            this.sortToolStripMenuItem.Text = QUARATRO.Settings.Language.get("Right Click ->Sort");
            this.noSortToolStripMenuItem.Text = QUARATRO.Settings.Language.get("Sort ->No Sort");
            this.alphabeticalToolStripMenuItem.Text = QUARATRO.Settings.Language.get("Sort ->Alphabetical");
            this.categorizedToolStripMenuItem.Text = QUARATRO.Settings.Language.get("Sort ->Categorized");
            this.categorizedAlphabeticalToolStripMenuItem.Text = QUARATRO.Settings.Language.get("Sort ->Categorized Alphabetical");
        }
        private void LoadMenu()
        {
            // The old selection is kept only so its Text can be compared, since Clear discards
            // every node object and a new node with the same text takes its place.
            TreeNode selectedNode = null;
            if (this.treeView1.SelectedNode != null)
                selectedNode = this.treeView1.SelectedNode;
            this.treeView1.Nodes.Clear();
            // Load Read Information
            for (Setting.SETTINGS x = Setting.SETTINGS.GENERAL; x < Setting.SETTINGS.SHOWINSETTINGS_LAST; x++)
            {
                // Categories run from GENERAL up to but not including SHOWINSETTINGS_LAST, so enum
                // members from that marker on never get a node.
                TreeNode tn = new TreeNode();
                switch (x)
                {
                    case Setting.SETTINGS.GENERAL:
                        tn.Text = QUARATRO.Settings.Language.get("General");
                        break;
                    case Setting.SETTINGS.APPEARANCE:
                        tn.Text = QUARATRO.Settings.Language.get("Appearance");
                        break;
                    case Setting.SETTINGS.ADVANCED:
                        tn.Text = QUARATRO.Settings.Language.get("Advanced");
                        break;
                    case Setting.SETTINGS.LANGUAGE:
                        tn.Text = QUARATRO.Settings.Language.get("Language");
                        break;
                    case Setting.SETTINGS.UPDATE:
                        tn.Text = QUARATRO.Settings.Language.get("Update");
                        break;
                    case Setting.SETTINGS.PLUGIN: // Plugin is a submenu, handeled below in the function.
                        {
                            tn.Text = QUARATRO.Settings.Language.get("Plugins");
                            // Load Plugins
                            for (int i = 0; i < Plugins.Size(); i++)
                            {
                                // Only running plugins that are not null become child nodes, each
                                // tagged with the plugin object itself so the grid edits it
                                // directly.
                                PluginInheritClass091 pl = Plugins.get(i);
                                if (pl != null)
                                {
                                    if (pl.Running)
                                    {
                                        TreeNode tPl = new TreeNode(pl.Name);
                                        // Matching is by text alone, so when several nodes share
                                        // the old text, such as a plugin named like a category,
                                        // the one built last ends up selected.
                                        if (selectedNode != null)
                                        {
                                            if (selectedNode.Text == tPl.Text) // Reset the selected node
                                                selectedNode = tPl;
                                        }
                                        tPl.Tag = pl;
                                        tn.Nodes.Add(tPl);
                                    }
                                }
                            }
                        } break;
                }
                if (selectedNode != null)
                {
                    if (selectedNode.Text == tn.Text) // Reset the selected node
                        selectedNode = tn;
                }
                // The category node carries its category's grid object as well, the plugin
                // category included, so a header is never left blank.
                tn.Tag = Setting.getPropertyGrid(x);
                tn.Expand();
                this.treeView1.Nodes.Add(tn);
            }
            // On first load nothing is selected, and a selected node that the rebuilt tree no
            // longer holds (a plugin stopped on save) matched nothing, so the first category is
            // chosen. This needs at least one category node to exist.
            if (selectedNode == null || selectedNode.TreeView == null)
                this.treeView1.SelectedNode = this.treeView1.Nodes[0];
            else
                this.treeView1.SelectedNode = selectedNode;
            // Labels are applied after the rebuild, so the LoadMenu that runs on save also
            // re-applies the translations.
            LoadLanguage();
        }
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Only a PropertyGridObject or a PluginInheritClass091 reaches the grid; any other
            // tag, or none, only logs to the console and leaves the previous object shown.
            if (this.treeView1.SelectedNode != null)
            {
                object sg = this.treeView1.SelectedNode.Tag;
                if (sg is PropertyGridObject || sg is PluginInheritClass091)
                {
                    // The page is looked up by its designer name, so renaming it makes every
                    // selection return here without updating the grid.
                    System.Windows.Forms.TabPage tabpage = (System.Windows.Forms.TabPage)this.tabControl1.Controls["tabPage1"];
                    if (tabpage == null)
                        return;
                    this.propertyGrid_setting.SelectedObject = sg;
                    this.tabControl1.SelectedTab = tabpage;
                    return;
                }
                else
                {
                    if (sg == null)
                        Console.WriteLine("No object");
                    else
                        Console.WriteLine("Type:" + sg.ToString());
                }
            }
        }
        private void SavePages()
        {
            // Settings and plugin state are written before LoadMenu runs, so the rebuilt tree
            // lists only the plugins still running.
            Setting.Save("Settings.xml");
            Plugins.Save();
            LoadMenu();
        }
        private void button_cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        private void button_savetofile_Click(object sender, EventArgs e)
        {
            SavePages();
        }

        /// <summary>
        /// These entries change only how the grid displays the current object's rows; no value is
        /// edited or saved.
        /// </summary>
        private void collapseAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.propertyGrid_setting.CollapseAllGridItems();
        }

        private void expandAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.propertyGrid_setting.ExpandAllGridItems();
        }

        private void noSortToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.propertyGrid_setting.PropertySort = PropertySort.NoSort;
        }

        private void alphabeticalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.propertyGrid_setting.PropertySort = PropertySort.Alphabetical;
        }

        private void categorizedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.propertyGrid_setting.PropertySort = PropertySort.Categorized;
        }

        private void categorizedAlphabeticalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.propertyGrid_setting.PropertySort = PropertySort.CategorizedAlphabetical;
        }
    }
    #endregion
}
