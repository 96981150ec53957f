using System.IO;
using System.Linq;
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
            using (Server target = Server.Nmdc("--name Target"))
            using (Server moved = Server.Nmdc("--redirect 127.0.0.1:" + target.Port))
            {
                GUI_Hub hub = Env.Open(Env.Favorite(moved.Port, "dora", 0));
                Assert.True(Env.Wait(() => Env.Chat(hub.MainChat).Contains("*** Type /follow to connect to 127.0.0.1:" + target.Port)));
                hub.MainChat.MessageWindow.Send("/follow");
                Assert.True(Env.Wait(() => hub.Text == " Target" && Env.Row(hub, "dora") != null));
                hub.Close();

                hub = Env.Open(Env.Favorite(moved.Port, "dora", 0));
                Assert.True(Env.Wait(() => Env.Chat(hub.MainChat).Contains("*** Type /follow")));
                Menus.Click(hub, "contextMenuStrip_button", "Follow");
                Assert.True(Env.Wait(() => hub.Text == " Target" && Env.Row(hub, "dora") != null));
                hub.Close();

                Setting.set(Setting.SETTINGS.ADVANCED, "Auto Follow Redirects", "True");
                try
                {
                    hub = Env.Open(Env.Favorite(moved.Port, "dora", 0));
                    Assert.True(Env.Wait(() => hub.Text == " Target" && Env.Row(hub, "dora") != null));
                    Assert.DoesNotContain("/follow", Env.Chat(hub.MainChat));
                    hub.Close();
                }
                finally
                {
                    Setting.set(Setting.SETTINGS.ADVANCED, "Auto Follow Redirects", "False");
                }
            }
        }

        [Fact]
        public void HubCountsReconnectAndClose()
        {
            using (Server one = Server.Nmdc())
            using (Server two = Server.Nmdc())
            {
                GUI_QUARATRO main = new GUI_QUARATRO();
                main.Show();
                main.OpenHub(Env.Favorite(one.Port, "erin", 0));
                GUI_Hub first = (GUI_Hub)main.MdiChildren[0];
                Assert.True(Env.Wait(() => Env.Row(first, "erin") != null));
                string before = Env.Row(first, "erin").SubItems[2].Text;

                main.OpenHub(Env.Favorite(two.Port, "erin", 0));
                GUI_Hub second = (GUI_Hub)main.MdiChildren.First(f => f != first);
                Assert.True(Env.Wait(() => Env.Row(second, "erin") != null));
                // The first hub resends its $MyINFO with one more normal hub.
                int normal = Setting.HUBCOUNT_NORMAL;
                Assert.True(Env.Wait(() => Env.Row(first, "erin").SubItems[2].Text.Contains(",H:" + normal + "/")), before);

                Menus.Click(second, "contextMenuStrip_button", "Reconnect");
                Assert.True(Env.Wait(() => Env.Chat(second.MainChat).Contains("*** Reconnecting")));
                Assert.True(Env.Wait(() => Env.Row(second, "erin") != null));
                Assert.Equal(normal, Setting.HUBCOUNT_NORMAL);

                Menus.Click(second, "contextMenuStrip_button", "Close");
                Assert.True(Env.Wait(() => main.MdiChildren.Length == 1));
                Assert.True(Env.Wait(() => Env.Row(first, "erin").SubItems[2].Text.Contains(",H:" + (normal - 1) + "/")));
                main.Close();
                Assert.Equal(normal - 2, Setting.HUBCOUNT_NORMAL);
            }
        }

        [Fact]
        public void UnknownProtocolIsFoundAndKept()
        {
            using (Server server = Server.Nmdc())
            {
                HubFavorite fav = Env.Favorite(server.Port, "finn", -1);
                FavoriteHubs.AddHub(fav);
                try
                {
                    GUI_Hub hub = Env.Open(fav);
                    Assert.True(Env.Wait(() => Env.Row(hub, "finn") != null));
                    Assert.Equal(0, fav.Protocol);
                    Assert.Contains("<Protocol>0</Protocol>", File.ReadAllText(Path.Combine(Env.Folder, "FavoriteHubs.xml")));
                    hub.Close();
                }
                finally
                {
                    FavoriteHubs.RemoveHub(fav.Name);
                }
            }
        }
    }
}
