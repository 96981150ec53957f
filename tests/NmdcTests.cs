/*
 * Runs two clients against one NMDC hub and checks what each sees of the other. This covers the
 * user list built from $MyINFO, main chat with protocol characters in the text, private messages
 * in their own tabs, and the row that disappears when a user leaves.
 */
using System.IO;
using QUARATRO.GUI;
using QUARATRO.HubConnection;
using Xunit;

namespace QUARATRO.Tests
{
    public class NmdcTests
    {
        public NmdcTests()
        {
            Env.Start();
        }

        [Fact]
        public void TwoUsersSeeEachOtherChatAndPrivateMessages()
        {
            using (Server server = Server.Nmdc("--name Testhub"))
            {
                GUI_Hub alice = Env.Open(Env.Favorite(server.Port, "alice", 0));
                Assert.True(Env.Wait(() => Env.Row(alice, "alice") != null));
                GUI_Hub bob = Env.Open(Env.Favorite(server.Port, "bob", 0));
                Assert.True(Env.Wait(() => Env.Row(alice, "bob") != null && Env.Row(bob, "alice") != null));
                Assert.Equal("Testhub", alice.Text);
                // One row a user, with description, tag, connection and share from $MyINFO.
                Assert.Equal(2, alice.getUserCount());
                var row = Env.Row(alice, "bob");
                Assert.Equal("about bob", row.SubItems[1].Text);
                Assert.StartsWith("<QUARATRO V:", row.SubItems[2].Text);
                Assert.StartsWith("DSL", row.SubItems[3].Text);
                Assert.Equal("0", row.SubItems[4].Text);

                // $ and | are text, not protocol.
                alice.MainChat.MessageWindow.Send("costs 5$ | each");
                // The message travels with $ as &#36; and | as &#124;, so it stays a single chat
                // command, and bob's chat holds those escapes.
                Assert.True(Env.Wait(() => Env.Chat(bob.MainChat).Contains("<alice> costs 5&#36; &#124; each")));

                // AddPM opens bob's tab for alice. alice gets a tab for bob only when the message
                // arrives, and her main chat never holds it.
                bob.AddPM("alice", "").MessageWindow.Send("hi alice");
                Assert.True(Env.Wait(() => Env.Tab(alice, "bob") != null && Env.Chat(Env.Tab(alice, "bob")).Contains("<bob> hi alice")));
                Assert.Contains("<bob> hi alice", Env.Chat(Env.Tab(bob, "alice")));
                Assert.DoesNotContain("hi alice", Env.Chat(alice.MainChat));

                bob.Close();
                Assert.True(Env.Wait(() => Env.Row(alice, "bob") == null));
                alice.Close();
            }
        }
    }
}
