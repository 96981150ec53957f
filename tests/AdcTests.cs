/*
 * Drives real hub windows against a local ADC hub created for each test and checks, by polling,
 * what reaches the user lists, the chat text and the protocol lines sent. Each test opens clients
 * through Env, waits on conditions with Env.Wait and closes every window before its Server is
 * disposed. Env.NewAdcIdentity is called before each further client is opened. Any shared static
 * setting a test changes is put back before the test ends.
 */
using System.IO;
using System.Text.RegularExpressions;
using QUARATRO.Containers;
using QUARATRO.GUI;
using QUARATRO.HubConnection;
using QUARATRO.Settings;
using Xunit;

namespace QUARATRO.Tests
{
    public class AdcTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so Env.Start runs before each one.
        /// </summary>
        public AdcTests()
        {
            Env.Start();
        }

        /// <summary>
        /// Finds a user by matching the nick against the User kept in each row's Tag. It returns
        /// null while the user is not listed, and the waits poll on that.
        /// </summary>
        static User UserNamed(GUI_Hub hub, string nick)
        {
            foreach (System.Windows.Forms.ListViewItem item in hub.listView_userlist.Items)
            {
                User user = item.Tag as User;
                if (user != null && user.UserName == nick)
                    return user;
            }
            return null;
        }

        [Fact]
        public void TwoUsersSeeEachOtherChatAndPrivateMessages()
        {
            using (Server server = Server.Adc())
            {
                GUI_Hub carol = Env.Open(Env.Favorite(server.Port, "carol", 1));
                Assert.True(Env.Wait(() => UserNamed(carol, "carol") != null), Env.Chat(carol.MainChat));
                Assert.Equal("Local ADC test hub", carol.Text);
                Assert.Contains("*** Hub Supports: ", Env.Chat(carol.MainChat));
                Env.NewAdcIdentity();
                GUI_Hub dave = Env.Open(Env.Favorite(server.Port, "dave", 1));
                Assert.True(Env.Wait(() => UserNamed(carol, "dave") != null && UserNamed(dave, "carol") != null));
                User carolSeen = UserNamed(dave, "carol");
                System.Windows.Forms.ListViewItem row = Env.Row(dave, carolSeen.ID);
                Assert.Equal("about carol", row.SubItems[1].Text);
                Assert.StartsWith("<QUARATRO 20060528,H:", row.SubItems[2].Text);

                // A partial INF (only the hub counts) keeps the nick and description.
                Setting.HUBCOUNT_NORMAL += 5;
                // The raised value is read back for the check. If it was 1, it is now 6, and
                // dave's row must then contain ",H:6/".
                int normal = Setting.HUBCOUNT_NORMAL;
                carol.updateHubCount(true);
                // Only the value at the time of the update call matters, so the count is restored
                // straight away and other tests see the old value.
                Setting.HUBCOUNT_NORMAL -= 5;
                // Waiting on the row's tag proves that the partial INF reached dave. The two
                // asserts after it prove that the fields the INF left out were kept.
                Assert.True(Env.Wait(() => row.SubItems[2].Text.Contains(",H:" + normal + "/")));
                Assert.Equal("carol", row.Text);
                Assert.Equal("about carol", row.SubItems[1].Text);

                carol.MainChat.MessageWindow.Send("hello all");
                Assert.True(Env.Wait(() => Env.Chat(dave.MainChat).Contains("<carol> hello all")));
                // A backslash the sender escaped stays one: "\\s" is no space.
                carol.MainChat.MessageWindow.Send("see C:\\share\\new");
                Assert.True(Env.Wait(() => Env.Chat(dave.MainChat).Contains("<carol> see C:\\share\\new")), Env.Chat(dave.MainChat));
                carol.MainChat.MessageWindow.Send("/me waves");
                Assert.True(Env.Wait(() => Env.Chat(dave.MainChat).Contains("*carol waves")));

                // dave opens the private tab using carol's ID. On carol's side the tab is keyed by
                // dave's ID, which comes from her own user list.
                dave.AddPM("carol", carolSeen.ID, "").MessageWindow.Send("psst carol");
                string daveId = UserNamed(carol, "dave").ID;
                Assert.True(Env.Wait(() => Env.Tab(carol, daveId) != null && Env.Chat(Env.Tab(carol, daveId)).Contains("<dave> psst carol")));
                // The private text must not also appear in the main chat.
                Assert.DoesNotContain("psst", Env.Chat(carol.MainChat));

                dave.Close();
                // Closing the window ends dave's session, so carol's list must drop him.
                Assert.True(Env.Wait(() => UserNamed(carol, "dave") == null));

                // A nick in use is refused, and that session ends.
                Env.NewAdcIdentity();
                GUI_Hub taken = Env.Open(Env.Favorite(server.Port, "carol", 1));
                Assert.True(Env.Wait(() => Env.Chat(taken.MainChat).Contains("*** Disconnecting")), Env.Chat(taken.MainChat));
                // The predicate is never true, so Wait simply pauses for 500 ms. This gives any
                // reconnect time to show up before the count below.
                Env.Wait(() => false, 500);
                // Exactly one connect line proves the client did not try again after the refusal.
                Assert.Single(Regex.Matches(Env.Chat(taken.MainChat), "Connecting to"));
                taken.Close();
                carol.Close();
            }
        }
    
        [Fact]
        public void RegisteredUsersLogInWithTheirPassword()
        {
            using (Server server = Server.Adc())
            {
                GUI_Hub saved = Env.Open(Env.Favorite(server.Port, "bob", 1, "secret"));
                Assert.True(Env.Wait(() => UserNamed(saved, "bob") != null), Env.Chat(saved.MainChat));
                // Logging in with the stored password gives RegMode 1. The failed login further
                // down leaves -1.
                Assert.Equal(1, saved.RegMode);

                Env.NewAdcIdentity();
                GUI_Hub typed = Env.Open(Env.Favorite(server.Port, "boss", 1));
                // With no stored password, the client puts "/pass " in the send box and waits.
                // MainChat is checked for null first because the window may not have built it yet.
                Assert.True(Env.Wait(() => typed.MainChat != null && Env.SendBox(typed.MainChat).Text == "/pass "));
                typed.MainChat.MessageWindow.Send("/pass bosspass");
                Assert.True(Env.Wait(() => UserNamed(typed, "boss") != null), Env.Chat(typed.MainChat));

                // An operator's kick: uhub closes the user's connection and tells the others.
                string bobId = UserNamed(typed, "bob").ID;
                typed.MainChat.MessageWindow.Send("!kick bob");
                // The test waits both for the kick confirmation in the operator's chat and for
                // bob's row to leave the operator's list.
                Assert.True(Env.Wait(() => Env.Chat(typed.MainChat).Contains("Kicking user \"bob\"") && Env.Row(typed, bobId) == null), Env.Chat(typed.MainChat));
                Assert.True(Env.Wait(() => Env.Chat(saved.MainChat).Contains("*** Disconnecting")));
                saved.Close();

                Env.NewAdcIdentity();
                GUI_Hub wrong = Env.Open(Env.Favorite(server.Port, "bob", 1, "guess"));
                Assert.True(Env.Wait(() => Env.Chat(wrong.MainChat).Contains("*** Error Message from hub: Password is wrong")), Env.Chat(wrong.MainChat));
                // The session ends: no new attempt with the same password.
                Env.Wait(() => false, 500);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(Env.Chat(wrong.MainChat), "Connecting to"));
                Assert.Equal(-1, wrong.RegMode);
                wrong.Close();
                typed.Close();
            }

            // A hub that refuses the INF, here for a share below its minimum, says why, and that
            // session ends too.
            using (Server picky = Server.Adc("limit_min_share=1"))
            {
                Env.NewAdcIdentity();
                GUI_Hub refused = Env.Open(Env.Favorite(picky.Port, "kim", 1));
                // Both the general INF error and the hub's stated reason must appear in chat.
                Assert.True(Env.Wait(() => Env.Chat(refused.MainChat).Contains("*** Required INF field missing/bad") && Env.Chat(refused.MainChat).Contains("*** Error Message from hub: User is not sharing enough")), Env.Chat(refused.MainChat));
                Env.Wait(() => false, 500);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(Env.Chat(refused.MainChat), "Connecting to"));
                refused.Close();
            }
        }
    
        /// <summary>
        /// Reads the private con field by reflection and records every line later passed to its
        /// event_Send. Lines sent before this call are not captured, so it is called right after
        /// each window opens.
        /// </summary>
        static System.Collections.Generic.List<string> Sent(GUI_Hub hub)
        {
            System.Collections.Generic.List<string> sent = new System.Collections.Generic.List<string>();
            Connection con = (Connection)typeof(GUI_Hub).GetField("con", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(hub);
            con.event_Send += sent.Add;
            return sent;
        }

        [Fact]
        public void TwoHubsOpenedAtOnceLogInInProtocolOrder()
        {
            using (Server reg = Server.Adc())
            using (Server plain = Server.Adc())
            {
                // As the auto-connect favourites open: one after the other, before any data.
                GUI_Hub bob = Env.Open(Env.Favorite(reg.Port, "bob", -1, "secret"));
                // bob's favourite has protocol -1, so its client detects the protocol first, while
                // quara's protocol 1 skips detection.
                System.Collections.Generic.List<string> bobSent = Sent(bob);
                Env.NewAdcIdentity();
                GUI_Hub quara = Env.Open(Env.Favorite(plain.Port, "quara", 1));
                System.Collections.Generic.List<string> quaraSent = Sent(quara);
                Assert.True(Env.Wait(() => UserNamed(bob, "bob") != null && UserNamed(quara, "quara") != null), string.Join("", bobSent) + string.Join("", quaraSent));

                // The detection connection and one login, each beginning with HSUP and the full BINF.
                Assert.Equal(new[] { "HSUP ADBAS0\n", "HSUP ADBAS0\n" }, bobSent.GetRange(0, 2));
                Assert.Matches("^BINF \\S+ ID\\S+ PD", bobSent[2]);
                // bob shows two connect lines, one for the detection connection and one for the
                // login.
                Assert.Equal(2, Regex.Matches(Env.Chat(bob.MainChat), "Connecting to").Count);
                Assert.Equal("HSUP ADBAS0\n", quaraSent[0]);
                Assert.Matches("^BINF \\S+ ID\\S+ PD", quaraSent[1]);
                Assert.Single(Regex.Matches(Env.Chat(quara.MainChat), "Connecting to"));
                quara.Close();
                bob.Close();
            }
        }

        [Fact]
        public void FullHubRedirectsAreFollowed()
        {
            using (Server target = Server.Adc())
            using (Server full = Server.Adc("max_users=1 redirect_addr=127.0.0.1:" + target.Port))
            {
                GUI_Hub first = Env.Open(Env.Favorite(full.Port, "gina", 1));
                Assert.True(Env.Wait(() => UserNamed(first, "gina") != null));
                Env.NewAdcIdentity();
                GUI_Hub hub = Env.Open(Env.Favorite(full.Port, "hank", 1));
                Assert.True(Env.Wait(() => Env.Chat(hub.MainChat).Contains("*** Type /follow to connect to 127.0.0.1:" + target.Port)), Env.Chat(hub.MainChat));
                hub.MainChat.MessageWindow.Send("/follow");
                // Following the redirect is proved by the window's Port changing to the target
                // hub's port and hank being listed there.
                Assert.True(Env.Wait(() => UserNamed(hub, "hank") != null && hub.Port == target.Port), Env.Chat(hub.MainChat));
                hub.Close();

                // The setting is global, so the finally block sets it back to False even when an
                // assert fails.
                Setting.set(Setting.SETTINGS.ADVANCED, "Auto Follow Redirects", "True");
                try
                {
                    Env.NewAdcIdentity();
                    hub = Env.Open(Env.Favorite(full.Port, "ivan", 1));
                    // With auto-follow on, no /follow is sent, and ivan ends up on the target hub
                    // by himself.
                    Assert.True(Env.Wait(() => UserNamed(hub, "ivan") != null && hub.Port == target.Port), Env.Chat(hub.MainChat));
                    hub.Close();
                }
                finally
                {
                    Setting.set(Setting.SETTINGS.ADVANCED, "Auto Follow Redirects", "False");
                }
                first.Close();
            }
        }

        [Fact]
        public void UnknownProtocolIsFoundAndKept()
        {
            using (Server server = Server.Adc())
            {
                HubFavorite fav = Env.Favorite(server.Port, "jill", -1);
                // Registering the favourite lets the detected protocol be written to
                // FavoriteHubs.xml. The finally block removes it so later tests start without it.
                FavoriteHubs.AddHub(fav);
                try
                {
                    GUI_Hub hub = Env.Open(fav);
                    // The wait is longer here because detection needs an extra connection before
                    // the login.
                    Assert.True(Env.Wait(() => UserNamed(hub, "jill") != null, 5000), Env.Chat(hub.MainChat));
                    // The detected protocol, 1, replaces -1 both in the favourite object and in
                    // the saved file.
                    Assert.Equal(1, fav.Protocol);
                    Assert.Contains("<Protocol>1</Protocol>", File.ReadAllText(Path.Combine(Env.Folder, "FavoriteHubs.xml")));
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
