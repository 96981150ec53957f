/*
 * Opens two NMDC clients in one main window and checks the message tabs in the hub window. It
 * covers how an unread private message is marked on its list entry and on the window button, and
 * what single and double clicks in the user list do. Clicks are simulated by invoking the private
 * mouse handlers through reflection.
 */
using System.Reflection;
using System.Windows.Forms;
using QUARATRO.GUI;
using Xunit;

namespace QUARATRO.Tests
{
    public class HubWindowTests
    {
        public HubWindowTests()
        {
            Env.Start();
        }

        /// <summary>
        /// Selects the item first, as a real click would. A count of two invokes the double-click
        /// handler, and any other count invokes the click handler.
        /// </summary>
        static void Mouse(GUI_Hub hub, ListViewItem item, MouseButtons button, int clicks)
        {
            item.Selected = true;
            string handler = clicks == 2 ? "listView_userlist_MouseDoubleClick" : "listView_userlist_MouseClick";
            typeof(GUI_Hub).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(hub, new object[] { hub.listView_userlist, new MouseEventArgs(button, clicks, 0, 0, 0) });
        }

        [Fact]
        public void TabsOpenCloseAndShowUnreadMessages()
        {
            using (Server server = Server.Nmdc())
            {
                GUI_QUARATRO main = new GUI_QUARATRO();
                main.Show();
                GUI_Hub kate = Env.Open(Env.Favorite(server.Port, "kate", 0), main);
                GUI_Hub liam = Env.Open(Env.Favorite(server.Port, "liam", 0), main);
                Assert.True(Env.Wait(() => Env.Row(kate, "liam") != null && Env.Row(liam, "kate") != null));
                Assert.Equal("Users: 2", Env.Find<StatusStrip>(kate).Items[0].Text);
                liam.setFocus();
                // Focus must be on liam's window so that the message to kate arrives unseen.
                Assert.True(Env.Wait(() => liam.hasFocus() && !kate.hasFocus()));

                // A message to a window that is not looked at marks its entry and its button.
                liam.AddPM("kate", "").MessageWindow.Send("ping");
                Assert.True(Env.Wait(() => Env.Tab(kate, "liam") != null));
                QUARATRO.GUI.Message pm = Env.Tab(kate, "liam");
                // Unread is shown by an image index 2 above MessagePos on the entry and by the 2
                // bit in the window button's image index.
                Assert.Equal(Resources.MessagePos + 2, pm.ListItem.ImageIndex);
                Assert.Equal(2, kate.button.ImageIndex & 2);

                // Bringing the window forward and clicking the entry shows the tab and clears both.
                kate.setFocus();
                Assert.True(Env.Wait(() => kate.hasFocus()));
                Mouse(kate, pm.ListItem, MouseButtons.Left, 1);
                Assert.Same(pm, kate.getSelectedMessage());
                Assert.Equal(Resources.MessagePos, pm.ListItem.ImageIndex);
                // After the click, the button's image index is 0 again.
                Assert.Equal(0, kate.button.ImageIndex);

                // Double clicks: on the entry it closes the tab, on the main chat nothing, on a user it opens one.
                Mouse(kate, pm.ListItem, MouseButtons.Left, 2);
                Assert.Null(Env.Tab(kate, "liam"));
                Assert.False(kate.listView_userlist.Items.ContainsKey("0_liam"));
                Mouse(kate, kate.MainChat.ListItem, MouseButtons.Left, 2);
                // The main chat tab, keyed " mainchat", survives a double click on its entry.
                Assert.NotNull(Env.Tab(kate, " mainchat"));
                Mouse(kate, Env.Row(kate, "liam"), MouseButtons.Left, 2);
                Assert.Same(Env.Tab(kate, "liam"), kate.getSelectedMessage());
                Assert.Equal("- MainChat -", kate.MainChat.ListItem.Text);
                main.Close();
            }
        }
    }
}
