/*
 * Checks NMDC login against a hub that reads registered nicks from a users file. It covers four
 * cases: a saved password, a password typed after a prompt, a wrong password and a nick already in
 * use. The first session stays open throughout, so its user list shows the later logins and it
 * keeps "reg" taken for the last case.
 */
using System.IO;
using QUARATRO.GUI;
using Xunit;

namespace QUARATRO.Tests
{
    public class NmdcLoginTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so Env.Start runs before each one.
        /// </summary>
        public NmdcLoginTests()
        {
            Env.Start();
        }

        [Fact]
        public void RegisteredNicksLogInWithTheirPassword()
        {
            string users = Path.Combine(Env.Folder, "nmdc-users.txt");
            // Each line holds a nick and a password, and "op" marks an operator.
            File.WriteAllText(users, "reg secret\nop1 oppass op\nreg2 other\n");
            using (Server server = Server.Nmdc("--users " + users))
            {
                GUI_Hub saved = Env.Open(Env.Favorite(server.Port, "reg", 0, "secret"));
                Assert.True(Env.Wait(() => Env.Row(saved, "reg") != null));

                // No password saved: the message box asks for it.
                GUI_Hub typed = Env.Open(Env.Favorite(server.Port, "op1", 0));
                Assert.True(Env.Wait(() => typed.MainChat != null && Env.SendBox(typed.MainChat).Text == "/pass "));
                typed.MainChat.MessageWindow.Send("/pass oppass");
                Assert.True(Env.Wait(() => Env.Row(typed, "op1") != null && typed.RegMode == 2), Env.Chat(typed.MainChat) + typed.RegMode);
                Assert.Contains("*** You are now logged in", Env.Chat(typed.MainChat));
                // op1 carries the op flag, so the first session shows it with the operator icon.
                Assert.True(Env.Wait(() => Env.Row(saved, "op1") != null && Env.Row(saved, "op1").ImageIndex == Resources.OPPos), (Env.Row(saved, "op1") == null ? "none" : "" + Env.Row(saved, "op1").ImageIndex) + Env.Chat(saved.MainChat));

                GUI_Hub wrong = Env.Open(Env.Favorite(server.Port, "reg2", 0, "guess"));
                Assert.True(Env.Wait(() => Env.Chat(wrong.MainChat).Contains("$BadPass")), "badpass " + Env.Chat(wrong.MainChat));
                // The session ends: no new attempt with the same password.
                Assert.True(Env.Wait(() => Env.Chat(wrong.MainChat).Contains("*** Disconnecting")));
                Env.Wait(() => false, 500);
                // Exactly one BadPass in the chat shows the client did not try the refused
                // password again after the pause above, and a RegMode of -1 is what the failed
                // login leaves.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(Env.Chat(wrong.MainChat), "BadPass"));
                Assert.Equal(-1, wrong.RegMode);
                wrong.Close();

                // A nick in use is refused, and that session ends too.
                GUI_Hub taken = Env.Open(Env.Favorite(server.Port, "reg", 0, "secret"));
                // reg is still logged in through saved, so even the right password gets this login
                // refused.
                Assert.True(Env.Wait(() => Env.Chat(taken.MainChat).Contains("*** Disconnecting")), Env.Chat(taken.MainChat));
                Env.Wait(() => false, 500);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(Env.Chat(taken.MainChat), "ValidateDenide"));
                taken.Close();
                typed.Close();
                saved.Close();
            }
        }
    }
}
