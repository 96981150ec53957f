/*
 * Covers NMDC session handling beyond login: following a redirect, keeping the hub counters,
 * status bar and tag in step as hubs connect, reconnect and close, and filling in an unknown
 * protocol on a favorite. Settings and counters are static and shared, so changes are undone in
 * finally blocks or checked against values read during the test.
 */
using System.IO;
using System.Windows.Forms;
using QUARATRO.Containers;
using QUARATRO.GUI;
using QUARATRO.Settings;
using Xunit;

namespace QUARATRO.Tests
{
    public class NmdcSessionTests
    {
        public NmdcSessionTests()
        {
            Env.Start();
        }

        [Fact]
        public void RedirectsAreFollowedByCommandMenuOrAtOnce()
        {
            // moved answers every login with a redirect to target, whose name "Target" becomes the
            // window title once the client arrives there.
            using (Server target = Server.Nmdc("--name Target"))
            using (Server moved = Server.Nmdc("--redirect 127.0.0.1:" + target.Port))
            {
                GUI_Hub hub = Env.Open(Env.Favorite(moved.Port, "dora", 0));
                Assert.True(Env.Wait(() => Env.Chat(hub.MainChat).Contains("*** Type /follow to connect to 127.0.0.1:" + target.Port)));
                hub.MainChat.MessageWindow.Send("/follow");
                Assert.True(Env.Wait(() => hub.Text == "Target" && Env.Row(hub, "dora") != null));
                hub.Close();

                hub = Env.Open(Env.Favorite(moved.Port, "dora", 0));
                Assert.True(Env.Wait(() => Env.Chat(hub.MainChat).Contains("*** Type /follow")));
                Menus.Click(hub, "contextMenuStrip_button", "Follow");
                Assert.True(Env.Wait(() => hub.Text == "Target" && Env.Row(hub, "dora") != null));
                hub.Close();

                // Setting is shared by all tests, so the finally block sets the value back even
                // when an assertion fails.
                Setting.set(Setting.SETTINGS.ADVANCED, "Auto Follow Redirects", "True");
                try
                {
                    hub = Env.Open(Env.Favorite(moved.Port, "dora", 0));
                    Assert.True(Env.Wait(() => hub.Text == "Target" && Env.Row(hub, "dora") != null));
                    Assert.DoesNotContain("/follow", Env.Chat(hub.MainChat));
                    hub.Close();
                }
                finally
                {
                    Setting.set(Setting.SETTINGS.ADVANCED, "Auto Follow Redirects", "False");
                }
            }
        }

        /// <summary>
        /// Renders the three counters like the H field of the tag. For example, normal 1, regged 0
        /// and op 1 give ",H:1/0/1,". The commas make Contains match the whole field, so
        /// ",H:1/0/1," is not found inside ",H:1/0/10,".
        /// </summary>
        static string Counts()
        {
            return ",H:" + Setting.HUBCOUNT_NORMAL + "/" + Setting.HUBCOUNT_REGGED + "/" + Setting.HUBCOUNT_OP + ",";
        }

        static bool StatusShowsCounts(GUI_QUARATRO main)
        {
            // Only the strip whose parent is the main form itself, not one inside a hub window.
            StatusStrip bar = Env.Find<StatusStrip>(main, strip => strip.Parent == main);
            // Turns "Hubs: 1/0/1" into ",H:1/0/1," for an exact comparison with Counts.
            return ("," + bar.Items[0].Text.Replace("Hubs: ", "H:") + ",") == Counts();
        }

        [Fact]
        public void HubCountsReconnectAndClose()
        {
            string users = Path.Combine(Env.Folder, "nmdc-ops.txt");
            File.WriteAllText(users, "erin erinpass op\n");
            using (Server one = Server.Nmdc())
            using (Server two = Server.Nmdc("--users " + users))
            {
                GUI_QUARATRO main = new GUI_QUARATRO();
                main.Show();
                GUI_Hub first = Env.Open(Env.Favorite(one.Port, "erin", 0), main);
                Assert.True(Env.Wait(() => Env.Row(first, "erin") != null));
                Assert.True(Env.Wait(() => StatusShowsCounts(main)), Counts());
                // The counters are static, so later checks compare with these values rather than
                // with fixed numbers.
                int normal = Setting.HUBCOUNT_NORMAL;
                int op = Setting.HUBCOUNT_OP;

                // Becoming an operator on the second hub makes the first resend its $MyINFO.
                GUI_Hub second = Env.Open(Env.Favorite(two.Port, "erin", 0, "erinpass"), main);
                Assert.True(Env.Wait(() => Env.Row(second, "erin") != null && second.RegMode == 2));
                Assert.Equal(op + 1, Setting.HUBCOUNT_OP);
                Assert.True(Env.Wait(() => Env.Row(first, "erin").SubItems[2].Text.Contains(Counts())), Counts());

                Menus.Click(second, "contextMenuStrip_button", "Reconnect");
                Assert.True(Env.Wait(() => Env.Chat(second.MainChat).Contains("*** Reconnecting")));
                Assert.True(Env.Wait(() => Env.Row(second, "erin") != null && second.RegMode == 2));
                // A reconnect neither counts the hub twice nor drops it: both counters are as
                // before.
                Assert.Equal(normal, Setting.HUBCOUNT_NORMAL);
                Assert.Equal(op + 1, Setting.HUBCOUNT_OP);

                Menus.Click(second, "contextMenuStrip_button", "Close");
                Assert.True(Env.Wait(() => main.MdiChildren.Length == 1));
                // Closing takes the hub off the op count, and the first hub then resends its tag
                // with the lower number.
                Assert.Equal(op, Setting.HUBCOUNT_OP);
                Assert.True(StatusShowsCounts(main), Counts());
                Assert.True(Env.Wait(() => Env.Row(first, "erin").SubItems[2].Text.Contains(Counts())), Counts());
                main.Close();
                // Closing the main form closes first as well, taking it off the normal count.
                Assert.Equal(normal - 1, Setting.HUBCOUNT_NORMAL);
            }
        }

        [Fact]
        public void UnknownProtocolIsFoundAndKept()
        {
            using (Server server = Server.Nmdc())
            {
                // -1 leaves the protocol open, and the hub is added to the favorites so the value
                // found on connecting gets saved.
                HubFavorite fav = Env.Favorite(server.Port, "finn", -1);
                FavoriteHubs.AddHub(fav);
                try
                {
                    GUI_Hub hub = Env.Open(fav);
                    Assert.True(Env.Wait(() => Env.Row(hub, "finn") != null));
                    // After the NMDC login the favorite object holds 0, and the file shows it was
                    // written to disk too.
                    Assert.Equal(0, fav.Protocol);
                    Assert.Contains("<Protocol>0</Protocol>", File.ReadAllText(Path.Combine(Env.Folder, "FavoriteHubs.xml")));
                    hub.Close();
                }
                finally
                {
                    // Removal by name keeps this hub out of the favorites file for later tests.
                    FavoriteHubs.RemoveHub(fav.Name);
                }
            }
        }
    }
}
