/*
 * Runs the window for one hub connection: a tab control of chat tabs, and a list view that shows
 * open message tabs and online users in separate groups. The constructor creates a Connection and
 * subscribes to its events, so incoming main chat, private messages, joins and quits arrive
 * through EnterInMain, OnAddPM, OnAddUser and RemoveUser. Outgoing chat is framed for whichever
 * protocol the connection reports in SendMessage and SendPM, then handed to Connection.Send. Tabs
 * are looked up under "0_" plus an ID and user rows under "1_" plus an ID, and RemoveUser, getUser
 * and focusPM rely on that. Each context menu keeps a snapshot of its designer items so its plugin
 * entries can be rebuilt.
 */
namespace QUARATRO.GUI
{
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;

    using QUARATRO.Plugin;
    using QUARATRO.Containers;
    using QUARATRO.Settings;
    using QUARATRO.HubConnection;

	public class GUI_Hub: GUI_Form
	{
        #region variables
        /// <summary>
        /// Created in the constructor after the controls exist; every property below and every send
        /// goes through it.
        /// </summary>
        private Connection con;
		private HubFavorite fav;
		/// <summary>
		/// Null until the first EnterInMain call creates the main chat tab; from then on it is the
		/// tab that AddPM refuses to reuse and that cannot be closed from the list view.
		/// </summary>
		Message mainchat = null;
        /// <summary>
        /// Snapshots of the designer items of the three context menus, taken before any plugin
        /// items are added, so ReloadPlugins_MenuItems can restore each menu to its base state.
        /// </summary>
        ToolStripItem[] menu_button;
        ToolStripItem[] menu_userlist_message;
        ToolStripItem[] menu_userlist_user;
        #endregion
        #region designer variables
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ColumnHeader columnHeader_Nick;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        public System.Windows.Forms.ListView listView_userlist;
        private System.Windows.Forms.ColumnHeader columnHeader_Description;
        private System.Windows.Forms.ColumnHeader columnHeader_Tag;
        private System.Windows.Forms.ColumnHeader columnHeader_Connection;
        private System.Windows.Forms.ColumnHeader columnHeader_Share;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_button;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_userlist_message;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_userlist_user;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_close;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem UserList_Message_Close;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem openPMToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reconnectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem followToolStripMenuItem;
        #endregion
        #region properties
        /// <summary>
        /// Forwarders to the connection; they can only be read once the constructor has assigned
        /// con, which happens after InitializeComponent and setGUI.
        /// </summary>
        public int Protocol { get { return con.Protocol; } }
        public bool ADC { get { return con.ADC; } }
        public int RegMode { get { return con.RegMode; } }
        public string Address { get { return con.Address; } }
        public int Port { get { return con.Port; } }
        public string YourNick { get { return con.YourNick; } }
        public string YourDesc { get { return con.YourDesc; } }
        public string FollowRedirectURL { get { return con.FollowRedirectURL; } }
        public Message MainChat { get { return mainchat; } }
        public string GPA { get { return con.GPA; } }
        #endregion
        #region Constructor and Destructor
        public GUI_Hub(HubFavorite hub): this(hub, null) {}
        public GUI_Hub(HubFavorite hub, GUI_QUARATRO infmdc) : base(infmdc)
        {
            this.fav = hub;
            InitializeComponent();
            setGUI();
            listView_userlist.SmallImageList = Resources.UserImageList;
            // The connection is built after the controls because its event handlers write straight
            // into listView_userlist and tabControl1.
            con = new Connection(this, this.fav);
            con.event_AddMainMessage += new HubConnection.Connection.DelegateAddMainMessage(this.EnterInMain);
            con.event_AddPrivateMessage += new HubConnection.Connection.DelegateAddPrivateMessage(this.OnAddPM);
            con.event_AddUser += new HubConnection.Connection.DelegateAddUser(this.OnAddUser);
            con.event_AddUsers += new HubConnection.Connection.DelegateAddUsers(this.OnAddUsers);
            con.event_RemoveUser += new HubConnection.Connection.DelegateRemoveUser(this.RemoveUser);
            // Order matters: the snapshot must be taken after InitializeComponent fills the menus
            // and before plugin items are appended, or a reload would keep the plugin entries
            // twice.
            copyStandardMenus();
            loadPlugins_MenuItems();

        }


        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // The connection is dropped after the base Closing handling, whether or not a handler
            // set e.Cancel.
            disconnect();
        }


        #endregion
        /// <summary>
        /// Save default menu items in an array.
        /// </summary>
        private void copyStandardMenus()
        {
            this.menu_button = new ToolStripItem[this.contextMenuStrip_button.Items.Count];
            // CopyTo stores references to the same ToolStripItem objects, so a later restore
            // re-adds the very items whose Click handlers InitializeComponent wired up.
            this.contextMenuStrip_button.Items.CopyTo(this.menu_button, 0);

            this.menu_userlist_message = new ToolStripItem[this.contextMenuStrip_userlist_message.Items.Count];
            this.contextMenuStrip_userlist_message.Items.CopyTo(this.menu_userlist_message, 0);

            this.menu_userlist_user = new ToolStripItem[this.contextMenuStrip_userlist_user.Items.Count];
            this.contextMenuStrip_userlist_user.Items.CopyTo(this.menu_userlist_user, 0);
        }
        /// <summary>
        /// Remove all current plugin shortcuts.
        /// </summary>
        public void ReloadPlugins_MenuItems()
        {
            // Each menu is emptied and refilled from its snapshot, then the plugin items are
            // appended after it, so plugin entries always follow the designer separator.
            this.contextMenuStrip_button.Items.Clear();
            this.contextMenuStrip_button.Items.AddRange(this.menu_button);
            this.contextMenuStrip_userlist_message.Items.Clear();
            this.contextMenuStrip_userlist_message.Items.AddRange(this.menu_userlist_message);
            this.contextMenuStrip_userlist_user.Items.Clear();
            this.contextMenuStrip_userlist_user.Items.AddRange(this.menu_userlist_user);
            this.loadPlugins_MenuItems();
        }
        private void loadPlugins_MenuItems()
        {
            // Appends whatever Plugins.AddMenuItems returns for each Setting.MENU value to the
            // matching menu.
            this.contextMenuStrip_button.Items.AddRange(Plugins.AddMenuItems(this.contextMenuStrip_button, Setting.MENU.HUB_BUTTON));
            this.contextMenuStrip_userlist_message.Items.AddRange(Plugins.AddMenuItems(this.contextMenuStrip_button, Setting.MENU.HUB_USERLIST_MESSAGE));
            this.contextMenuStrip_userlist_user.Items.AddRange(Plugins.AddMenuItems(this.contextMenuStrip_button, Setting.MENU.HUB_USERLIST_USER));
        }

        protected override void button_MouseUp(object sender, MouseEventArgs e)
        {
            base.button_MouseUp(sender, e);
            if (sender is ToolStripButton)
            {
                ToolStripButton but = (ToolStripButton)sender;
                // Comparing the enum name matches only when MouseButtons is exactly Right.
                if (e.Button.ToString() == "Right")
                {

                    this.ShowButtonContextMenu(Setting.MENU.HUB_BUTTON);

                }
            }

        }
        private void ShowButtonContextMenu(Setting.MENU menutype)
        {
            // The menu point is the cursor position minus the parent form's left and top; for
            // example a cursor at (500, 400) with the parent at (100, 50) gives (400, 350).
            // ParentForm must be set, or this throws.
            int x = Cursor.Position.X - this.ParentForm.Left;
            int y = Cursor.Position.Y - this.ParentForm.Top;
            switch (menutype)
            {
                case Setting.MENU.HUB_USERLIST_MESSAGE:
                    // A menu with no items is not shown at all.
                    if (this.contextMenuStrip_userlist_message.Items.Count > 0)
                    {
                        this.contextMenuStrip_userlist_message.Show(this.ParentForm, new Point(x, y), ToolStripDropDownDirection.AboveRight);
                    }
                    break;
                case Setting.MENU.HUB_USERLIST_USER:
                    if (this.contextMenuStrip_userlist_user.Items.Count > 0)
                    {
                        this.contextMenuStrip_userlist_user.Show(this.ParentForm, new Point(x, y), ToolStripDropDownDirection.AboveRight);
                    }
                    break;
                case Setting.MENU.HUB_BUTTON:
                    if (this.contextMenuStrip_button.Items.Count > 0)
                    {
                        // Follow is offered only while the connection reports a redirect URL; the
                        // designer starts it hidden.
                        this.followToolStripMenuItem.Visible = (this.FollowRedirectURL != null);
                        this.contextMenuStrip_button.Show(this.ParentForm, new Point(x, y), ToolStripDropDownDirection.AboveRight);
                    }
                    break;
            }
        }
        private void toolStripMenuItem_close_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Closes the message tab selected in the list view; it needs exactly one selected row.
        /// </summary>
        private void UserList_Message_Close_Click(object sender, EventArgs e)
        {
			if (listView_userlist.SelectedItems.Count != 1)
				return;

            ListViewItem item = this.listView_userlist.SelectedItems[0];

            if (item == null)
				return;
		
			// Reference comparison: the main chat row is never closed this way.
			if (item.Tag == null || item.Tag == mainchat)
				return;

            // Group 0 removes both the list row and the tab keyed "0_" plus the message ID.
            RemoveUser(((Message)item.Tag).ID, 0);
        }

        private void openPMToolStripMenuItem_Click(object sender, EventArgs e)
        {
			if (listView_userlist.SelectedItems.Count != 1)
				return;

            ListViewItem item = listView_userlist.SelectedItems[0];

            if (item == null || item.Tag == null)
				return;

            Message pm = null;

            // Only rows in the Online group hold a User in Tag, so any other row is ignored.
            if (item.Group != listView_userlist.Groups["ListViewGroup_Online"])
				return;

            User user = (User) item.Tag;
            // Empty text means an existing PM tab is reused unchanged and a new one starts blank.
            pm = this.AddPM(user.UserName, user.ID, "");

            tabControl1.SelectedTab = pm;
            // Selecting the tab's own list row keeps the list view highlight in step with the
            // shown tab.
            pm.ListItem.Selected = true;
        }
		
		public void updateHubCount(bool updateHere)
		{
			// With false, the request is passed to the MDI parent, which is expected to refresh
			// every hub; with no parent the NullReferenceException is swallowed.
			if (!updateHere)
			{
				try
				{
					((GUI_QUARATRO)MdiParent).updateHubCount();
				}
				catch (NullReferenceException){}
                return;
			}

            // With true, this hub re-sends its own info, using the INF builder for ADC and a
            // MyINFO line otherwise.
            if (con.ADC)
            {
                ADC_sendprotocol.INF(con, ADC_General.INFTypes.HUBCOUNT);

            }
            else
            {
                con.Send(NMDC_sendprotocol.MyINFO(con));
            }
        }

        public void SendPM(string message, string username)
        {
            bool isme = false;
            if (!con.ADC)
            {
                // In the other protocol "|" ends a command and "$" starts one, so both are sent as
                // character entities. For example, "a|b" becomes "a&#124;b".
                message = message.Replace("$", "&#36;");
                message = message.Replace("|", "&#124;");
                // Example: to "bob" from own nick "me", text "hi" becomes "$To: bob From: me $<me>
                // hi|".
                message = "$To: " + username + " From: " + con.user_name + " $<" + con.user_name + "> " + message + "|";
            }
            else
            {
                // The "/me " check ignores case; the prefix is stripped and the message flagged
                // with ME1 instead.
                if (message.ToLower().StartsWith("/me "))
                {
                    message = message.Substring(4);
                    isme = true;
                }
                message = ADC_General.FormatOutgoingMessage(message);
                // The result is "DMSG <own SID> <target> <text> PM<own SID>", plus " ME1" for /me,
                // ended by a newline, where <text> is what FormatOutgoingMessage returned.
                message = "DMSG " + con.SID +" "+ username + " " + message + " PM" + con.SID + (isme ? " ME1" : "") + "\n";
            }
	        con.Send(message);
        }

        /// <summary>
        /// Passes the string through untouched: no escaping and no terminator are added.
        /// </summary>
        public void sendRaw(string message)
        {
            con.Send(message);
        }

        public void SendMessage(string message)
        {
            bool isme = false;
            if (!con.ADC)
            {
                // Same escaping as SendPM; for example own nick "me" and "a|b" give "<me>
                // a&#124;b|".
                message = message.Replace("$", "&#36;");
                message = message.Replace("|", "&#124;");
                message = "<" + con.user_name + "> " + message + "|";
            }
            else
            {
                if (message.ToLower().StartsWith("/me "))
                {
                    message = message.Substring(4);
                    isme = true;
                }
                message = ADC_General.FormatOutgoingMessage(message);
                // Broadcast form: "BMSG <own SID> <text>", with " ME1" for /me and a trailing
                // newline.
                message = "BMSG " + con.SID + " " + message + (isme ? " ME1" : "") + "\n";
            }
            con.Send(message);
        }

        public void connect()
		{
			// The notice is written only when Connect returns true.
			if (con.Connect())	// connecting
				EnterInMain("*** Connected");
		}
        public void disconnect()
		{
			con.Disconnect();
			// Unlike the other status notices, this one carries a trailing CRLF.
			EnterInMain("*** Disconnected\r\n");
	    }
        public void Reconnect()
        {
            // The notice is written before reconnecting, so it precedes any output the new
            // connection produces.
            EnterInMain("*** Reconnecting");
            con.Reconnect();
        }
        public void FollowRedirect()
        {
            con.FollowRedirect();
        }



        #region UserList_functions

        /// <summary>
        /// The first call creates the main chat through AddPM with the ID " mainchat" (leading
        /// space, so key "0_ mainchat") and the message as its first text; later calls append. Both
        /// paths end in updateView.
        /// </summary>
        public void EnterInMain(string message)
		{
            if (mainchat == null)	// maintext doesn't exist -> adding it
            {
                Message newmainchat = AddPM(Language.get("MainChatName"), " mainchat", message);
				// Marking the tab as main chat makes AddPM skip it, blocks closing it by
				// double-click, and lets updateHubIcon count it as public chat.
				newmainchat.MessageWindow.isMainChat = true;
				mainchat = newmainchat;
			}
			else
			{
				mainchat.AddText(message);
			}
			mainchat.updateView();
		}

        /// <summary>
        /// Expects the full tab key including the "0_" prefix, as UserListMouseEvent passes it, and
        /// returns quietly when no such tab exists.
        /// </summary>
        public void focusPM(String id)
        {
            Message message = (Message)tabControl1.TabPages[id];
            if (message == null)
                return;

            tabControl1.SelectedTab = message;
            message.updateView();
        }

        public void OnAddPM(string displayname, string id, string str)
        {
            AddPM(displayname, id, str);
        }
        /// <summary>
        /// Uses the display name as the ID as well, so the tab key becomes "0_" plus the name.
        /// </summary>
        public Message AddPM(string displayname, string str)
        {
            return AddPM(displayname, displayname, str);
        }
        public Message AddPM(string displayname, string id, string str)
        {
            // Tabs are looked up under "0_" plus the ID, the same key RemoveUser uses with group
            // 0.
            Message message = (Message)tabControl1.TabPages["0_" + id];

            // An existing private tab gets the text appended and is refreshed. A match that is the
            // main chat is not reused, and a new Message is created instead.
            if (message != null && !message.isMainChat)
            {
                message.AddText(str);
                message.updateView();
                return message;
            }


            // AddPM is the only place in this class that adds tab pages, so every tab is a
            // Message.
            message = new Message(this, displayname, id, str);
            tabControl1.TabPages.Add(message);

            return message;
        }

        public void OnAddUsers(ArrayList users)
        {
        }
        public void OnAddUser(User usr)
        {
            // A user whose "1_" plus ID key is already listed is ignored, so repeated join events
            // add one row.
            if (listView_userlist.Items.ContainsKey("1_" + usr.ID))
			    return;

            ListViewItem item = new ListViewItem();

            item.Name = "1_" + usr.ID;
            item.Text = usr.UserName;
            item.Tag = usr;
            item.ImageIndex = Resources.UserPos;
            // Putting the row in the Online group is what getUserCount, EmptyUserlist and the
            // click handlers use to tell users from message tabs.
            item.Group = listView_userlist.Groups["ListViewGroup_Online"];
            usr.getListViewItem(item);
            usr.updateView();

            try
            {
                listView_userlist.Items.Add(item);
                this.updateStatusInfo();
            }
            catch (InvalidOperationException){}
        }
        /// <summary>
        /// The argument is matched against the "1_" plus ID key built in OnAddUser, so callers pass
        /// the user's ID.
        /// </summary>
        public void RemoveUser(string username)
        {
            this.RemoveUser(username, 1);
        }
        /// <summary>
        /// Removes the row keyed by the group number, an underscore and the ID; for example ("xyz",
        /// 0) removes "0_xyz" from both the list and the tabs, while group 1 removes only the row
        /// and refreshes the user count.
        /// </summary>
        public void RemoveUser(string username, int group)
        {
			listView_userlist.Items.RemoveByKey(group.ToString() + "_" + username);
            if (group == 0) // remove pm at same time and status
            {
                tabControl1.TabPages.RemoveByKey(group.ToString() + "_" + username);
            }
            else
            {
                this.updateStatusInfo();
            }
        }











        /// <summary>
        /// Returns the User stored in the Online row with this ID, or null when none matches.
        /// </summary>
        public User getUser(string id)
        {
            try
            {
                int index = listView_userlist.Items.IndexOfKey("1_" + id);
                if (index != -1)
                {
                    return (User)listView_userlist.Items[index].Tag;
                }
            }
            catch (NullReferenceException) {}
            catch (Exception e)
            {
                // Any other exception is written to the main chat as three lines, message, source
                // and stack trace, each prefixed with the own nick.
                this.EnterInMain("<" + con.user_name + "> " + e.Message);
                this.EnterInMain("<" + con.user_name + "> " + e.Source);
                this.EnterInMain("<" + con.user_name + "> " + e.StackTrace);
            }
            return null;
        }
        /// <summary>
        /// Removes only Online rows; message tab rows and their tabs remain.
        /// </summary>
        public void EmptyUserlist()
        {
            for (int i = 0; i < listView_userlist.Items.Count; i++)
			{
                ListViewItem item = listView_userlist.Items[i];
				// Groups are compared by name.
				if (item.Group.Name.Equals(listView_userlist.Groups["ListViewGroup_Online"].Name))
				{
					item.Remove();
					// Removal shifts later rows down one index; for example after removing index 2
					// the old index 3 is at 2 and must be checked next.
					i--;	// because the list changed
				}
			}

		}
		#endregion



		// visual functions
		public void updateStatusInfo()
		{
			// The count covers only the Online group, and the MDI parent, if there is one,
			// refreshes its hub label too.
			toolStripStatusLabel1.Text = "Users: " + this.getUserCount();
			GUI_QUARATRO main = MdiParent as GUI_QUARATRO;
			if (main != null)
				main.updateHubLabel();
		}
        /// <summary>
        /// Builds the hub button image from two flags, public chat adding 1 and private chat adding
        /// 2. If this window is not active, the kind of message just received sets its flag. Any
        /// message row whose image is MessagePos+1 or MessagePos+2 also sets the flag for its kind.
        /// For example, an unread main chat plus an unread PM give image 3, and no unread rows on
        /// the active window give 0.
        /// </summary>
        public void updateHubIcon(bool mainchat)
		{
			bool icon_public = false;
			bool icon_pm = false;
			if (!this.hasFocus()) // if not selected
			{
				if (mainchat)
					icon_public = true;
				else
					icon_pm = true;
			}

			ListView.ListViewItemCollection group_message = this.listView_userlist.Groups["ListViewGroup_Messages"].Items;
            if (group_message == null) return;
			
            for (int i = 0; i < group_message.Count; i++)
            {
                ListViewItem item = group_message[i];
                if (item.Tag != null && ((Message)item.Tag).isMainChat)
                {
                    if (item.ImageIndex == (Resources.MessagePos + 1) || item.ImageIndex == (Resources.MessagePos + 2)) // got messages
                    {
                        icon_public = true;
                    }
                }
                else
                {
                    if (item.ImageIndex == (Resources.MessagePos + 1) || item.ImageIndex == (Resources.MessagePos + 2)) // got messages
                    {
                        icon_pm = true;
                    }
                }

                // Once both flags are set, the rest of the rows cannot change the result.
                if (icon_public && icon_pm)
                {
                    break;
                }
            }


			// The button can be null, in which case nothing is drawn.
			if (this.button == null) return;
		
			int imageIndex = 0;
            if (icon_public) imageIndex += 1;
            if (icon_pm) imageIndex += 2;
            this.button.ImageIndex = imageIndex;
		}
        public int getUserCount()
        {
			return listView_userlist.Groups["ListViewGroup_Online"].Items.Count;
		}

        /// <summary>
        /// The topic becomes both the window caption and, when present, the button text.
        /// </summary>
        public void setTopic(string topic)
		{
			this.Text = topic;
            if (this.button != null)
            {
				this.button.Text = topic;
			}
		}

		/// <summary>
		/// Every tab is a Message, because only AddPM adds tabs, so the cast holds.
		/// </summary>
		public Message getSelectedMessage()
		{
            if (tabControl1.SelectedTab != null)
            {
				return (Message) tabControl1.SelectedTab;
			}
			return null;
		}

        public bool hasFocus()
        {
            try
            {
                // True only when this is the parent's active MDI child; a null ActiveMdiChild
                // throws inside the condition and is treated as false.
                if (this.MdiParent != null && this.MdiParent.ActiveMdiChild.Equals(this))
                {
                    return true;
                }
            }
            catch (NullReferenceException) { }
            return false;
        }
		#region Gui
        /// <summary>
        /// After the base focus handling, the shown tab's list row is reselected and its view
        /// refreshed, keeping the list view and tabs in step.
        /// </summary>
        public override void setFocus()
        {
            base.setFocus();
            Message message = this.getSelectedMessage();
            if (message == null)
                return;

            message.ListItem.Selected = true;
            message.updateView();
        }
        /// <summary>
        /// Both the click and the double-click events of the list view end up here, so double-click
        /// actions are picked by e.Clicks == 2 and act once. Message rows close on a left
        /// double-click (never the main chat) and open their menu on a right click; user rows open
        /// a PM on a left double-click and their menu on a right click.
        /// </summary>
        private void UserListMouseEvent(object sender, MouseEventArgs e)
        {
            if (sender is ListView)
            {
                ListView listview = (ListView)sender;
                if (listview.SelectedItems.Count == 1 && listview.SelectedItems[0] != null)
                {
                    ListViewItem item = listview.SelectedItems[0];

                    if (item.Tag == null) return;

                    Message message = null;
                    User usr = null;
                    if (item.Group == listview.Groups["ListViewGroup_Messages"])
                    {
                        message = (Message)item.Tag;
                    }
                    else if (item.Group == listview.Groups["ListViewGroup_Online"])
                    {
                        usr = (User)item.Tag;
                    }

                    

                    #region message tabs clicked
                    if (item.Group == listview.Groups["ListViewGroup_Messages"] && message != null)
                    {
                        if (e.Clicks == 2 && e.Button.ToString().Equals("Left"))	// double click / Close tab
                        {
                            if (message.isMainChat) return;
                            this.RemoveUser(message.ID, 0);
                        }
                        if (e.Button.ToString().Equals("Right"))
                        {
                            this.ShowButtonContextMenu(Setting.MENU.HUB_USERLIST_MESSAGE);
                        }
                    }
                    #endregion
                    #region user clicked
                    else if (item.Group == listview.Groups["ListViewGroup_Online"] && usr != null)
                    {
                        if (e.Clicks == 2 && e.Button.ToString().Equals("Left"))	// double click / create new pm
                        {
                            message = AddPM(usr.UserName, usr.ID, "");
                            tabControl1.SelectedTab = message;
                            message.ListItem.Selected = true;
                        }
                        if (e.Button.ToString().Equals("Right"))
                        {
                            this.ShowButtonContextMenu(Setting.MENU.HUB_USERLIST_USER);
                        }
                    }
                    #endregion

                    #region focus
                    // A left click then shows the message tab: for a message row directly, and for
                    // a user row only after a double-click has set message to the new or reused
                    // PM. After a close, focusPM finds no tab and returns.
                    if ((item.Group == listview.Groups["ListViewGroup_Online"] || item.Group == listview.Groups["ListViewGroup_Messages"]) && message != null)
                    {
                        if (e.Button.ToString().Equals("Left"))
                            this.focusPM("0_" + message.ID);
                    }
                    #endregion
                }
            }
        }


        /// <summary>
        /// Clicks and double-clicks are routed into the same handler.
        /// </summary>
        private void listView_userlist_MouseDoubleClick(object sender, MouseEventArgs e)
		{
            UserListMouseEvent(sender, e);
		}

        private void listView_userlist_MouseClick(object sender, MouseEventArgs e)
		{
            UserListMouseEvent(sender, e);
		}
		#endregion

        private void reconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Reconnect();
        }

        private void followToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.FollowRedirect();
        }

        /// <summary>
        /// components owns the three context menus, since they were created with it, so they are
        /// disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// The group names set here ("ListViewGroup_Messages", "ListViewGroup_Online") are the keys
        /// the rest of the class looks groups up by. The tab strip is made tiny (ItemSize 2 by 1)
        /// and placed at negative offsets, so tabs are switched from code, through the list view,
        /// not by their headers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Messages", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Online", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup3 = new System.Windows.Forms.ListViewGroup("Fav Users Online", System.Windows.Forms.HorizontalAlignment.Left);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.listView_userlist = new System.Windows.Forms.ListView();
            this.columnHeader_Nick = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Description = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Tag = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Connection = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_Share = new System.Windows.Forms.ColumnHeader();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.contextMenuStrip_button = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.followToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_close = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenuStrip_userlist_message = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.UserList_Message_Close = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenuStrip_userlist_user = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openPMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.contextMenuStrip_button.SuspendLayout();
            this.contextMenuStrip_userlist_message.SuspendLayout();
            this.contextMenuStrip_userlist_user.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Panel1.Controls.Add(this.tabControl1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listView_userlist);
            this.splitContainer1.Size = new System.Drawing.Size(599, 351);
            this.splitContainer1.SplitterDistance = 512;
            this.splitContainer1.SplitterWidth = 2;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.TabStop = false;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabControl1.ItemSize = new System.Drawing.Size(2, 1);
            this.tabControl1.Location = new System.Drawing.Point(-7, -8);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(525, 356);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.TabStop = false;
            // 
            // listView_userlist
            // 
            this.listView_userlist.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listView_userlist.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_Nick,
            this.columnHeader_Description,
            this.columnHeader_Tag,
            this.columnHeader_Connection,
            this.columnHeader_Share});
            this.listView_userlist.FullRowSelect = true;
            listViewGroup1.Header = "Messages";
            listViewGroup1.Name = "ListViewGroup_Messages";
            listViewGroup2.Header = "Online";
            listViewGroup2.Name = "ListViewGroup_Online";
            listViewGroup3.Header = "Fav Users Online";
            listViewGroup3.Name = "ListViewGroup_Favorite";
            this.listView_userlist.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2,
            listViewGroup3});
            this.listView_userlist.HideSelection = false;
            this.listView_userlist.Location = new System.Drawing.Point(-1, 3);
            this.listView_userlist.MultiSelect = false;
            this.listView_userlist.Name = "listView_userlist";
            this.listView_userlist.Size = new System.Drawing.Size(83, 341);
            this.listView_userlist.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView_userlist.TabIndex = 0;
            this.listView_userlist.UseCompatibleStateImageBehavior = false;
            this.listView_userlist.View = System.Windows.Forms.View.Details;
            this.listView_userlist.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_userlist_MouseDoubleClick);
            this.listView_userlist.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView_userlist_MouseClick);
            // 
            // columnHeader_Nick
            // 
            this.columnHeader_Nick.Text = "Nick";
            this.columnHeader_Nick.Width = 109;
            // 
            // columnHeader_Description
            // 
            this.columnHeader_Description.Text = "Description";
            this.columnHeader_Description.Width = 120;
            // 
            // columnHeader_Tag
            // 
            this.columnHeader_Tag.Text = "Tag";
            this.columnHeader_Tag.Width = 160;
            // 
            // columnHeader_Connection
            // 
            this.columnHeader_Connection.Text = "Connection";
            // 
            // columnHeader_Share
            // 
            this.columnHeader_Share.Text = "Share";
            this.columnHeader_Share.Width = 120;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 346);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.statusStrip1.Size = new System.Drawing.Size(599, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // contextMenuStrip_button
            // 
            this.contextMenuStrip_button.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.followToolStripMenuItem,
            this.reconnectToolStripMenuItem,
            this.toolStripMenuItem_close,
            this.toolStripSeparator1});
            this.contextMenuStrip_button.Name = "contextMenuStrip_button";
            this.contextMenuStrip_button.ShowImageMargin = false;
            this.contextMenuStrip_button.Size = new System.Drawing.Size(112, 76);
            // 
            // followToolStripMenuItem
            // 
            this.followToolStripMenuItem.Name = "followToolStripMenuItem";
            this.followToolStripMenuItem.Size = new System.Drawing.Size(111, 22);
            this.followToolStripMenuItem.Text = "Follow";
            this.followToolStripMenuItem.Visible = false;
            this.followToolStripMenuItem.Click += new System.EventHandler(this.followToolStripMenuItem_Click);
            // 
            // reconnectToolStripMenuItem
            // 
            this.reconnectToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.reconnectToolStripMenuItem.Name = "reconnectToolStripMenuItem";
            this.reconnectToolStripMenuItem.Size = new System.Drawing.Size(111, 22);
            this.reconnectToolStripMenuItem.Text = "Reconnect";
            this.reconnectToolStripMenuItem.Click += new System.EventHandler(this.reconnectToolStripMenuItem_Click);
            // 
            // toolStripMenuItem_close
            // 
            this.toolStripMenuItem_close.Name = "toolStripMenuItem_close";
            this.toolStripMenuItem_close.Size = new System.Drawing.Size(111, 22);
            this.toolStripMenuItem_close.Text = "Close";
            this.toolStripMenuItem_close.Click += new System.EventHandler(this.toolStripMenuItem_close_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(108, 6);
            // 
            // contextMenuStrip_userlist_message
            // 
            this.contextMenuStrip_userlist_message.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.UserList_Message_Close,
            this.toolStripSeparator2});
            this.contextMenuStrip_userlist_message.Name = "contextMenuStrip_userlist_message";
            this.contextMenuStrip_userlist_message.Size = new System.Drawing.Size(112, 32);
            // 
            // UserList_Message_Close
            // 
            this.UserList_Message_Close.Name = "UserList_Message_Close";
            this.UserList_Message_Close.Size = new System.Drawing.Size(111, 22);
            this.UserList_Message_Close.Text = "Close";
            this.UserList_Message_Close.Click += new System.EventHandler(this.UserList_Message_Close_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(108, 6);
            // 
            // contextMenuStrip_userlist_user
            // 
            this.contextMenuStrip_userlist_user.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openPMToolStripMenuItem});
            this.contextMenuStrip_userlist_user.Name = "contextMenuStrip_userlist_user";
            this.contextMenuStrip_userlist_user.Size = new System.Drawing.Size(129, 26);
            // 
            // openPMToolStripMenuItem
            // 
            this.openPMToolStripMenuItem.Name = "openPMToolStripMenuItem";
            this.openPMToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.openPMToolStripMenuItem.Text = "Open PM";
            this.openPMToolStripMenuItem.Click += new System.EventHandler(this.openPMToolStripMenuItem_Click);
            // 
            // GUI_Hub
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(599, 368);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.splitContainer1);
            this.Name = "GUI_Hub";
            this.Text = "HubGUI2";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.contextMenuStrip_button.ResumeLayout(false);
            this.contextMenuStrip_userlist_message.ResumeLayout(false);
            this.contextMenuStrip_userlist_user.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
	}
}
