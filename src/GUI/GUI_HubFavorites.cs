/*
 * Shows the stored favourite hubs in a details list and lets the user add, edit, remove, import
 * and connect to them. The list is never edited in place: every change goes to the static
 * FavoriteHubs store, and ListFavHubs rebuilds the rows from it, either directly or through the
 * store's add and remove events. A row is tied back to its favourite only by its name and address
 * text, through IsRowOf, so Properties, Remove and Connect each rescan the store for every
 * selected row. InitializeComponent must build the form before the list or its texts are filled,
 * and the form detaches its event handlers when it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARATRO.Settings;
using QUARATRO.GUI;

namespace QUARATRO.GUI
{
    public class GUI_HubFavorites : GUI_Form
    {
        /// <summary>
        /// Owns the context menu, which is created with this container, so disposing the container
        /// in Dispose also releases the menu.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button_remove;
        private System.Windows.Forms.Button button_add;
        private System.Windows.Forms.Button button_properties;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader_Descrption;
        private System.Windows.Forms.ColumnHeader columnHeader_Address;
        private System.Windows.Forms.ColumnHeader columnHeader_Username;
        private System.Windows.Forms.ColumnHeader columnHeader_UserDescription;
        private System.Windows.Forms.ColumnHeader columnHeader_Name;
        private System.Windows.Forms.Button button_import;
        private System.Windows.Forms.Button button_connect;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem propertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;



        /// <summary>
        /// Releases the designer container before the base form disposes; on a finaliser call
        /// (disposing false) the managed components are left alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with layout suspended. The Fill-docked list is added before the
        /// bottom-docked button panel, so the panel takes its 31-pixel strip first and the list
        /// gets the remaining 316 of the 347-pixel client height. The texts set here are
        /// placeholders that LoadLanguage replaces, except on Connect and the context menu items,
        /// which keep them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button_connect = new System.Windows.Forms.Button();
            this.button_import = new System.Windows.Forms.Button();
            this.button_properties = new System.Windows.Forms.Button();
            this.button_remove = new System.Windows.Forms.Button();
            this.button_add = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader_Name = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Descrption = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Address = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Username = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_UserDescription = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button_connect);
            this.panel1.Controls.Add(this.button_import);
            this.panel1.Controls.Add(this.button_properties);
            this.panel1.Controls.Add(this.button_remove);
            this.panel1.Controls.Add(this.button_add);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 316);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(539, 31);
            this.panel1.TabIndex = 1;
            // 
            // button_connect
            // 
            this.button_connect.Location = new System.Drawing.Point(255, 8);
            this.button_connect.Name = "button_connect";
            this.button_connect.Size = new System.Drawing.Size(75, 20);
            this.button_connect.TabIndex = 4;
            this.button_connect.Text = "Connect";
            this.button_connect.UseVisualStyleBackColor = true;
            this.button_connect.Click += new System.EventHandler(this.button_connect_Click);
            // 
            // button_import
            // 
            this.button_import.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_import.Location = new System.Drawing.Point(433, 8);
            this.button_import.Name = "button_import";
            this.button_import.Size = new System.Drawing.Size(94, 20);
            this.button_import.TabIndex = 3;
            this.button_import.Text = "Import Favorites";
            this.button_import.UseVisualStyleBackColor = true;
            this.button_import.Click += new System.EventHandler(this.button_import_Click);
            // 
            // button_properties
            // 
            this.button_properties.Location = new System.Drawing.Point(174, 8);
            this.button_properties.Name = "button_properties";
            this.button_properties.Size = new System.Drawing.Size(75, 20);
            this.button_properties.TabIndex = 2;
            this.button_properties.Text = "Properties";
            this.button_properties.UseVisualStyleBackColor = true;
            this.button_properties.Click += new System.EventHandler(this.button_properties_Click);
            // 
            // button_remove
            // 
            this.button_remove.Location = new System.Drawing.Point(93, 8);
            this.button_remove.Name = "button_remove";
            this.button_remove.Size = new System.Drawing.Size(75, 20);
            this.button_remove.TabIndex = 1;
            this.button_remove.Text = "Remove";
            this.button_remove.UseVisualStyleBackColor = true;
            this.button_remove.Click += new System.EventHandler(this.button_remove_Click);
            // 
            // button_add
            // 
            this.button_add.Location = new System.Drawing.Point(12, 8);
            this.button_add.Name = "button_add";
            this.button_add.Size = new System.Drawing.Size(75, 20);
            this.button_add.TabIndex = 0;
            this.button_add.Text = "Add";
            this.button_add.UseVisualStyleBackColor = true;
            this.button_add.Click += new System.EventHandler(this.button_add_Click);
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_Name,
            this.columnHeader_Descrption,
            this.columnHeader_Address,
            this.columnHeader_Username,
            this.columnHeader_UserDescription});
            this.listView1.ContextMenuStrip = this.contextMenuStrip1;
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.LabelWrap = false;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(539, 316);
            this.listView1.TabIndex = 2;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseDoubleClick);
            // 
            // columnHeader_Name
            // 
            this.columnHeader_Name.Text = "Name";
            // 
            // columnHeader_Descrption
            // 
            this.columnHeader_Descrption.Text = "Description";
            this.columnHeader_Descrption.Width = 143;
            // 
            // columnHeader_Address
            // 
            this.columnHeader_Address.Text = "Address";
            this.columnHeader_Address.Width = 131;
            // 
            // columnHeader_Username
            // 
            this.columnHeader_Username.Text = "Username";
            this.columnHeader_Username.Width = 163;
            // 
            // columnHeader_UserDescription
            // 
            this.columnHeader_UserDescription.Text = "User Description";
            this.columnHeader_UserDescription.Width = 98;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.propertiesToolStripMenuItem,
            this.toolStripSeparator1,
            this.removeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(135, 76);
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.connectToolStripMenuItem.Text = "Connect";
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.propertiesToolStripMenuItem.Text = "Properties";
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(131, 6);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // GUI_HubFavorites
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(539, 347);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.panel1);
            this.Name = "GUI_HubFavorites";
            this.Text = "Hub Favorites";
            this.panel1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }



        /// <summary>
        /// The calls must run in this order: InitializeComponent creates listView1 and the column
        /// headers that ListFavHubs and LoadLanguage write to, and they would still be null before
        /// it.
        /// </summary>
        public GUI_HubFavorites(GUI_QUARATRO quaratro)
            : base(quaratro)
        {
            this.ImagePos = 3;
            InitializeComponent();
            ListFavHubs();
            LoadLanguage();

            //keep the listview up to date when favorite hubs are added or removed
            QUARATRO.Settings.FavoriteHubs.event_AddFavoriteHub += new Settings.FavoriteHubs.DelegateAddHub(FavoriteHubs_event_AddFavoriteHub);
            // These handlers sit on static events, so OnClosing detaches them again.
            QUARATRO.Settings.FavoriteHubs.event_RemoveFavoriteHub += new Settings.FavoriteHubs.DelegateRemoveHub(FavoriteHubs_event_RemoveFavoriteHub);
        }

       
        /// <summary>
        /// Rebuilds the whole list rather than deleting one row, since this event carries no hub to
        /// look for.
        /// </summary>
        private void FavoriteHubs_event_RemoveFavoriteHub()
        {
            ListFavHubs();
        }

        /// <summary>
        /// The added hub itself is not used; a full rebuild keeps the row order the same as the
        /// store's index order.
        /// </summary>
        private void FavoriteHubs_event_AddFavoriteHub(QUARATRO.Containers.HubFavorite hub)
        {
            ListFavHubs();
        }

        /// <summary>
        /// Tells the main form this window is going away, then detaches both static handlers;
        /// removing with a new delegate works because delegates to the same method on the same
        /// instance compare equal.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            quaratro.DestroyHubFavorites();
            QUARATRO.Settings.FavoriteHubs.event_AddFavoriteHub -= new Settings.FavoriteHubs.DelegateAddHub(FavoriteHubs_event_AddFavoriteHub);
            QUARATRO.Settings.FavoriteHubs.event_RemoveFavoriteHub -= new Settings.FavoriteHubs.DelegateRemoveHub(FavoriteHubs_event_RemoveFavoriteHub);
        }
        



        /// <summary>
        /// Replaces the designer texts with entries looked up through Language.get; button_connect
        /// and the context menu items are not set here, so they keep their designer texts.
        /// </summary>
        public void LoadLanguage()
        {
            this.Text = QUARATRO.Settings.Language.get("Favorite Hubs");
            this.columnHeader_Address.Text = QUARATRO.Settings.Language.get("Hub Address");
            this.columnHeader_Name.Text = QUARATRO.Settings.Language.get("Hub Name");
            this.columnHeader_Descrption.Text = QUARATRO.Settings.Language.get("Description");
            this.columnHeader_Username.Text = QUARATRO.Settings.Language.get("User Name");
            this.columnHeader_UserDescription.Text = QUARATRO.Settings.Language.get("User Description");

            this.button_add.Text = QUARATRO.Settings.Language.get("Add Favorite Hub");
            this.button_remove.Text = QUARATRO.Settings.Language.get("Remove Favorite Hub");
            this.button_properties.Text = QUARATRO.Settings.Language.get("Favorite Hub Properties");
            this.button_import.Text = QUARATRO.Settings.Language.get("ImportHubFavorites");
            
            
            

        }

        /// <summary>
        /// Clears the list and refills it from store index 0 to Size()-1, so right after a rebuild
        /// row i shows getHub(i), and an empty store leaves an empty list. Each row holds Name as
        /// its text and then subitems 1 to 4: Description, Address, NickName and UserDescription.
        /// IsRowOf depends on Address being subitem 2. Clearing also drops any selection.
        /// </summary>
        public void ListFavHubs()
        {
            this.listView1.Items.Clear();
            int num = QUARATRO.Settings.FavoriteHubs.Size();


            for (int i = 0; i < num; i++)
            {

                QUARATRO.Containers.HubFavorite tmphub =
                    QUARATRO.Settings.FavoriteHubs.getHub(i);

                ListViewItem item = new ListViewItem();
                // Stores the favourite's AutoConnect flag on the row.
                item.Checked = tmphub.AutoConnect;

                item.Text = tmphub.Name;
                item.SubItems.Add(tmphub.Description);
                item.SubItems.Add(tmphub.Address);
                item.SubItems.Add(tmphub.NickName);
                item.SubItems.Add(tmphub.UserDescription);

                this.listView1.Items.Add(item);                         
            }
            this.listView1.Refresh();
        }

        /// <summary>
        /// Whether a list row shows this favourite, matched by name and address.
        /// </summary>
        private static bool IsRowOf(ListViewItem lvi, QUARATRO.Containers.HubFavorite fh)
        {
            // Subitem 0 is the row text, so index 2 is Address. Example: a row with text "Main"
            // and address "addr1" matches only a favourite with Name "Main" and Address "addr1".
            // The comparison is ordinal and case-sensitive, so two favourites with the same name
            // and address can't be told apart.
            return lvi.Text.Equals(fh.Name) && lvi.SubItems[2].Text.Equals(fh.Address);
        }

        private void button_properties_Click(object sender, EventArgs e)
        {
            PropertiesSelectedHubs();
        }

        /// <summary>
        /// For each selected row, every stored favourite that IsRowOf matches opens in its own
        /// modal properties dialog. Size() is read again on each pass of the inner loop.
        /// </summary>
        private void PropertiesSelectedHubs()
        {
            // A copy, since the rebuild after each dialog clears the list's selection.
            ListViewItem[] selHubs = new ListViewItem[this.listView1.SelectedItems.Count];
            this.listView1.SelectedItems.CopyTo(selHubs, 0);
            for (int i = 0; i < selHubs.Length; i++)
            {
                ListViewItem lvi = selHubs[i];

                
                for (int j = 0; j < QUARATRO.Settings.FavoriteHubs.Size(); j++)
                {
                    //store the favorite hub temporarily for editing
                    QUARATRO.Containers.HubFavorite fh =
                        QUARATRO.Settings.FavoriteHubs.getHub(j);

                    if (IsRowOf(lvi, fh))
                    {

                        GUI_HubFavoriteProperties gui_hfp = new GUI_HubFavoriteProperties(fh);
                        DialogResult dr = gui_hfp.ShowDialog();
                        // Saving and the rebuild run only on OK; on any other result the dialog is
                        // still disposed.
                        if (dr.Equals(DialogResult.OK))
                        {

                            QUARATRO.Settings.FavoriteHubs.Save(1);
                            ListFavHubs();
                        }

                        // ShowDialog does not dispose a modal form when it closes, so the form is
                        // disposed here after each dialog.
                        gui_hfp.Dispose();
                    }
                }
            }
        }

        private void button_add_Click(object sender, EventArgs e)
        {
            // Passes null instead of an existing favourite, and reads the new one back from favhub
            // after OK. The list is not rebuilt here; the add-event subscription made in the
            // constructor handles that.
            GUI_HubFavoriteProperties gui_hfp = new GUI_HubFavoriteProperties(null);
            DialogResult dr = gui_hfp.ShowDialog();
            if (dr.Equals(DialogResult.OK))
            {
                
                QUARATRO.Settings.FavoriteHubs.AddHub(gui_hfp.favhub);

            }

            gui_hfp.Dispose();
        }

        private void button_remove_Click(object sender, EventArgs e)
        {
            RemoveSelectedHubs();
        }

        /// <summary>
        /// Works on the live selection, which stays as it is until the rebuild at the end clears
        /// it.
        /// </summary>
        private void RemoveSelectedHubs()
        {
            ListView.SelectedListViewItemCollection selHubs = this.listView1.SelectedItems;

            for (int i = 0; i < selHubs.Count; i++)
            {

                ListViewItem lvi = selHubs[i];
                // The row's favourite is matched by name and address, as Properties and Connect do.
                // Removing raises no remove event, so the selection stays as it is until the list
                // is rebuilt below.
                for (int j = 0; j < QUARATRO.Settings.FavoriteHubs.Size(); j++)
                {
                    QUARATRO.Containers.HubFavorite fh = QUARATRO.Settings.FavoriteHubs.getHub(j);
                    if (IsRowOf(lvi, fh))
                    {
                        // The break stops after the first match, so each selected row removes one
                        // stored favourite even if another has the same name and address.
                        QUARATRO.Settings.FavoriteHubs.RemoveHub(j, false);
                        break;
                    }
                }
            }

            // A single rebuild after all removals brings row and store indices back into line.
            ListFavHubs();
                
        }

        /// <summary>
        /// Opens the import window non-modally; this method neither waits for it nor disposes it.
        /// </summary>
        private void button_import_Click(object sender, EventArgs e)
        {
            GUI_HubFavoritesImport gui_hfi = new GUI_HubFavoritesImport();
            gui_hfi.Show();
        }

        /// <summary>
        /// A double-click connects every selected row, not only the row under the pointer; with
        /// ListView's default MultiSelect of true, that can be several hubs.
        /// </summary>
        private void listView1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ConnectSelectedHubs();
        }

        /// <summary>
        /// Each selected row is checked against all stored favourites, and quaratro.OpenHub is
        /// called for every match, so two favourites with the same name and address both open.
        /// </summary>
        private void ConnectSelectedHubs()
        {
            for (int i = 0; i < this.listView1.SelectedItems.Count; i++)
            {
                ListViewItem lvi = this.listView1.SelectedItems[i];


                for (int j = 0; j < QUARATRO.Settings.FavoriteHubs.Size(); j++)
                {
                    QUARATRO.Containers.HubFavorite fh =
                        QUARATRO.Settings.FavoriteHubs.getHub(j);

                    if (IsRowOf(lvi, fh))
                    {

                        quaratro.OpenHub(fh);

                    }
                }
            }
        }

        /// <summary>
        /// The button, the double-click and the context menu item all go through
        /// ConnectSelectedHubs, so connecting works the same way from each.
        /// </summary>
        private void button_connect_Click(object sender, EventArgs e)
        {
            ConnectSelectedHubs();

        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {

            PropertiesSelectedHubs();
            
        }

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ConnectSelectedHubs();
        }

        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RemoveSelectedHubs();
        }

    }
}
