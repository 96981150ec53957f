/*
 * Collects the items to check and then drives them through two background phases, each ending on
 * the UI thread in Done. LoadItems lists the client first, then each running plugin with an update
 * address, and starts fetching their update files. Done then prunes failed items and enables the
 * update button if any item has files. The update button starts the second phase on the checked
 * items that have files. After that phase, Done reports any needed restart and makes the main
 * window reload its plugins. Each item is a ListViewItem subclass that carries its own status,
 * file count and message.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using QUARATRO.GUI;
using QUARATRO.Plugin;
using QUARATRO.Settings;

namespace QUARATRO.Update
{
    /// <summary>
    /// Window listing the client and every running plugin with an update address. It fetches
    /// their update files on opening, and its update button downloads and installs the files of
    /// the checked items.
    /// </summary>
    public class UpdateManager : Form
    {
        public enum STATUS_UPDATEFILE
        {
            FILE_DOWNLOADING,
            FILE_DOWNLOADED,
            FILE_ERROR
        }

        /// <summary>
        /// Done reads only the two update-file error states and ITEM_NEEDRESTART from this list.
        /// </summary>
        public enum STATUS_UPDATEITEM
        {
            UPDATEFILE_DOWNLOADING,
            UPDATEFILE_DOWNLOADED,
            UPDATEFILE_ERRORDOWNLOADING,
            UPDATEFILE_PARSING,
            UPDATEFILE_NOVERSION,
            ITEM_UPTODATE,
            UPDATEFILE_DONE,
            UPDATEFILE_ERRORPARSING,
            ITEM_DOWNLOADINGFILES,
            ITEM_DOWNLOADEDFILES,
            ITEM_ERRORDOWNLOADINGFILES,
            ITEM_READYFORINSTALL,
            ITEM_INSTALLING,
            ITEM_ERRORINSTALLING,
            ITEM_INSTALLED,
            ITEM_NEEDRESTART
        }

        /// <summary>
        /// The main window, whose plugins are reloaded after an install; Done skips the reload when
        /// this is null.
        /// </summary>
        private GUI_QUARATRO quaratro;
        private ListView listView_items;
        private RichTextBox richTextBox_progress;
        private TextBox textBox_message;
        private Label label_status;
        private Button button_update;

        public UpdateManager(GUI_QUARATRO quaratro)
        {
            this.quaratro = quaratro;
            this.listView_items = new ListView();
            this.richTextBox_progress = new RichTextBox();
            this.textBox_message = new TextBox();
            this.label_status = new Label();
            this.button_update = new Button();

            this.listView_items.CheckBoxes = true;
            this.listView_items.FullRowSelect = true;
            this.listView_items.MultiSelect = false;
            this.listView_items.HideSelection = false;
            this.listView_items.View = View.Details;
            this.listView_items.Columns.Add(Language.get("Hub Name"), 180);
            this.listView_items.Columns.Add("Status", 280);
            this.listView_items.Columns.Add(Language.get("Files"), 60);
            this.listView_items.SetBounds(8, 8, 536, 140);
            this.listView_items.SelectedIndexChanged += new EventHandler(this.listView_items_SelectedIndexChanged);
            // Shows the Message of the selected item.
            this.textBox_message.Multiline = true;
            this.textBox_message.ReadOnly = true;
            this.textBox_message.SetBounds(8, 154, 536, 80);
            // Handed to every item as ProgressText in LoadItems.
            this.richTextBox_progress.ReadOnly = true;
            this.richTextBox_progress.SetBounds(8, 240, 536, 140);
            this.label_status.SetBounds(8, 390, 400, 20);
            this.button_update.Text = Language.get("Update");
            // Nothing to update until the list has loaded.
            this.button_update.Enabled = false;
            this.button_update.SetBounds(444, 386, 100, 23);
            this.button_update.Click += new EventHandler(this.button_update_Click);

            this.Text = Language.get("Update Manager");
            this.ClientSize = new Size(552, 418);
            this.Controls.AddRange(new Control[] { this.listView_items, this.textBox_message, this.richTextBox_progress, this.label_status, this.button_update });
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Loading starts when the window is first shown, so the list fills in while the window
            // is open.
            LoadItems();
        }

        /// <summary>
        /// Lists the client and the running plugins with an update address, then fetches their
        /// update files away from the UI thread.
        /// </summary>
        private void LoadItems()
        {
            this.label_status.Text = Language.get("Please Wait") + " " + Language.get("Wait while loading");
            ArrayList items = new ArrayList();
            // The client is always the first item, whatever plugins are running.
            items.Add(new UpdateItem(Setting.CLIENTNAME, Setting.UPDATEURL, Setting.VERSIONSTRING, false));
            for (int i = 0; i < Plugins.Size(); i++)
            {
                PluginInheritClass091 p = Plugins.get(i);
                // Plugins that are stopped or have no update address are not listed.
                if (p != null && p.Running && !string.IsNullOrEmpty(p.UpdateURL))
                    items.Add(new UpdateItem(p.Name, p.UpdateURL, p.PluginVersion));
            }
            foreach (UpdateItem item in items)
            {
                item.ProgressText = this.richTextBox_progress;
                this.listView_items.Items.Add(item);
            }
            Run(items, false);
        }

        private void Run(ArrayList items, bool install)
        {
            // One thread handles all items in list order, one at a time. The install flag chooses
            // between fetching update files and downloading the items' files.
            Thread worker = new Thread(delegate ()
            {
                foreach (UpdateItem item in items)
                {
                    if (install)
                        item.DownloadFiles();
                    else
                        item.DownloadUpdateFile();
                }
                // Done is queued to the UI thread because it changes controls; it is skipped once
                // the window has been disposed.
                if (!this.IsDisposed)
                    this.BeginInvoke(new Action<bool>(Done), install);
            });
            // As a background thread it does not keep the process running if the client exits
            // mid-download.
            worker.IsBackground = true;
            worker.Start();
        }

        /// <summary>
        /// After the update files: drops the failed items when REMOVEERRORUPDATES is set and says
        /// when nothing has files. After installing: says when the client must restart and shows
        /// the plugins' new items.
        /// </summary>
        private void Done(bool install)
        {
            bool files = false;
            bool restart = false;
            // Walks backwards so that removing item i does not shift the indexes still to be
            // visited; with three items, removing index 2 leaves 0 and 1 where they were.
            for (int i = this.listView_items.Items.Count - 1; i >= 0; i--)
            {
                UpdateItem item = (UpdateItem)this.listView_items.Items[i];
                // Failed items are dropped only after the first phase and only when
                // REMOVEERRORUPDATES is set. Failed items that are kept still count towards files
                // if they report any.
                if (!install && Setting.REMOVEERRORUPDATES && (item.STATUS == STATUS_UPDATEITEM.UPDATEFILE_ERRORDOWNLOADING || item.STATUS == STATUS_UPDATEITEM.UPDATEFILE_ERRORPARSING))
                    item.Remove();
                else if (item.FileCount > 0)
                    files = true;
                if (item.STATUS == STATUS_UPDATEITEM.ITEM_NEEDRESTART)
                    restart = true;
            }
            // A needed restart takes priority over the other messages. Otherwise the label is
            // blank when files exist and shows the no-objects text when none do.
            this.label_status.Text = restart ? Language.get("Need restart because 1 or more") : (files ? "" : Language.get("No objects"));
            // After an install this turns the button back on only if some item still reports
            // files.
            this.button_update.Enabled = files;
            if (install && quaratro != null)
                quaratro.ReLoadPlugins();
        }

        private void listView_items_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With MultiSelect off, at most one row is selected; when the selection clears, the
            // previous message stays.
            if (this.listView_items.SelectedItems.Count == 1)
                this.textBox_message.Text = ((UpdateItem)this.listView_items.SelectedItems[0]).Message;
        }

        /// <summary>
        /// Downloads and installs the files of every checked item that has files.
        /// </summary>
        private void button_update_Click(object sender, EventArgs e)
        {
            ArrayList items = new ArrayList();
            foreach (UpdateItem item in this.listView_items.CheckedItems)
            {
                // Checked items without files are left out, and if none remain the click does
                // nothing.
                if (item.FileCount > 0)
                    items.Add(item);
            }
            if (items.Count == 0)
                return;
            // Stays disabled until Done decides again from the file counts.
            this.button_update.Enabled = false;
            this.label_status.Text = Language.get("Please Wait");
            Run(items, true);
        }
    }
}
