using System;
using System.Windows.Forms;
using QUARATRO.Settings;

namespace QUARATRO.GUI
{
    /// <summary>
    /// One chat tab of a hub window: the main chat or the private messages with one user. Tab and
    /// list entry share the key "0_" + ID.
    /// </summary>
    public class Message : TabPage
    {
        private GUI_Hub hub;
        private string id;
        private GUI_HubMessageWindow messagewindow;
        private ListViewItem listitem;
        private bool unread = false;

        public Message(GUI_Hub hub, string displayname, string id, string str)
        {
            this.hub = hub;
            this.id = id;
            this.Name = "0_" + id;
            this.Text = displayname;
            messagewindow = new GUI_HubMessageWindow(hub, this);
            messagewindow.Dock = DockStyle.Fill;
            this.Controls.Add(messagewindow);

            listitem = new ListViewItem(displayname, Resources.MessagePos);
            listitem.Name = this.Name;
            listitem.Tag = this;
            listitem.Group = hub.listView_userlist.Groups["ListViewGroup_Messages"];
            hub.listView_userlist.Items.Add(listitem);

            if (str.Length > 0)
            {
                AddText(str);
                updateView();
            }
        }

        public string ID { get { return id; } }
        public bool isMainChat { get { return messagewindow.isMainChat; } }
        public GUI_HubMessageWindow MessageWindow { get { return messagewindow; } }
        public ListViewItem ListItem { get { return listitem; } }

        /// <summary>
        /// Appends a line with the time in the Appearance "TimeStamp" format; the tab is unread
        /// until it is looked at.
        /// </summary>
        public void AddText(string str)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<string>(AddText), str);
                return;
            }
            string format = Setting.get(Setting.SETTINGS.APPEARANCE, "TimeStamp");
            string time;
            try
            {
                time = DateTime.Now.ToString(format);
            }
            catch (FormatException)
            {
                time = DateTime.Now.ToString("t");
            }
            messagewindow.AddText("[" + time + "] " + str);
            if (!isShown())
                unread = true;
        }

        /// <summary>
        /// Shows the unread state on the list entry and the hub's window-bar button.
        /// </summary>
        public void updateView()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(updateView));
                return;
            }
            if (isShown())
                unread = false;
            listitem.ImageIndex = unread ? Resources.MessagePos + (isMainChat ? 1 : 2) : Resources.MessagePos;
            hub.updateHubIcon(isMainChat);
        }

        /// <summary>
        /// Puts text into the message box, so the user types only the rest.
        /// </summary>
        public void setSendText(string text)
        {
            messagewindow.setSendText(text);
        }

        private bool isShown()
        {
            return hub.getSelectedMessage() == this && hub.hasFocus();
        }
    }
}
