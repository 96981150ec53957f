/*
 * Exercises the favourite hubs window and the import window through their real controls. It checks
 * the list rows, the FavoriteHubs store and the FavoriteHubs.xml file the store writes. Dialogs
 * are answered by handlers queued with Env.OnDialog before the click that opens them. The
 * constructor and Dispose both empty FavoriteHubs, so each test starts and ends with no
 * favourites, whatever an earlier test left behind.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARATRO.Containers;
using QUARATRO.GUI;
using QUARATRO.Settings;
using Xunit;

namespace QUARATRO.Tests
{
    public class FavoritesTests : System.IDisposable
    {
        public FavoritesTests()
        {
            Env.Start();
            Dispose();
        }

        public void Dispose()
        {
            while (FavoriteHubs.Size() > 0)
                FavoriteHubs.RemoveHub(0, false);
        }

        static string[] Rows(GUI_HubFavorites window)
        {
            return Env.Find<ListView>(window).Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text + "|" + i.SubItems[2].Text).ToArray();
        }

        static void Select(GUI_HubFavorites window, params string[] names)
        {
            // Sets Selected on every row, so rows that are not named are deselected and any
            // earlier selection is replaced.
            foreach (ListViewItem item in Env.Find<ListView>(window).Items)
                item.Selected = names.Contains(item.Text);
        }

        /// <summary>
        /// Fills the properties dialog: the hub's text boxes in order name, address, description,
        /// then the user's nick, password, description.
        /// </summary>
        static void Fill(string[] texts, int protocol, bool save)
        {
            // The handler returns false for every other form, so it keeps waiting for the
            // properties dialog. It must be queued before the Add or Properties click that shows
            // that dialog.
            Env.OnDialog(form =>
            {
                if (!(form is GUI_HubFavoriteProperties))
                    return false;
                TextBox[] boxes = form.Controls.OfType<GroupBox>().SelectMany(g => g.Controls.OfType<TextBox>()).ToArray();
                // A null entry leaves that box as the dialog filled it, so Properties can change
                // one field and keep the rest.
                for (int i = 0; i < texts.Length; i++)
                    if (texts[i] != null)
                        boxes[i].Text = texts[i];
                // The combo index is protocol + 1, so -1 selects index 0, 0 selects 1 and 1
                // selects 2.
                form.Controls.OfType<GroupBox>().SelectMany(g => g.Controls.OfType<ComboBox>()).First().SelectedIndex = protocol + 1;
                Env.Click(form, save ? "Save" : "Cancel");
                return true;
            });
        }

        [Fact]
        public void AddChangeRemoveAndConnect()
        {
            using (Server server = Server.Nmdc())
            {
                GUI_QUARATRO main = new GUI_QUARATRO();
                main.Show();
                main.OpenHubFavorites();
                GUI_HubFavorites window = main.MdiChildren.OfType<GUI_HubFavorites>().Single();

                Fill(new[] { "Alpha", "127.0.0.1:" + server.Port, "first", "mona", "pw", "me" }, 0, true);
                Env.Click(window, "Add");
                Fill(new[] { "Beta", "beta.example", "second", "mona" }, 1, true);
                Env.Click(window, "Add");
                Fill(new[] { "Gamma", "gamma.example:x", "third", "mona" }, -1, true);
                Env.Click(window, "Add");
                Assert.Equal(new[] { "Alpha|first|127.0.0.1", "Beta|second|beta.example", "Gamma|third|gamma.example" }, Rows(window));
                // getHub finds "Alpha" when asked for "alpha", so lookup by name ignores case.
                HubFavorite alpha = FavoriteHubs.getHub("alpha");
                Assert.Equal(server.Port, alpha.Port);
                Assert.Equal("pw", alpha.Password);
                Assert.Equal(0, alpha.Protocol);
                // An address with no port, or with a port that is not a number, gets port 411.
                Assert.Equal(411, FavoriteHubs.getHub("beta").Port);
                Assert.Equal(411, FavoriteHubs.getHub("gamma").Port);

                // Properties changes the favourite in place; Cancel changes nothing.
                Select(window, "Beta");
                Fill(new[] { null, null, "changed" }, 1, true);
                Env.Click(window, "Properties");
                Select(window, "Beta");
                // This is the Cancel case, so the description "not this" must not be stored.
                Fill(new[] { null, null, "not this" }, 1, false);
                Env.Click(window, "Properties");
                Assert.Equal("Beta|changed|beta.example", Rows(window)[1]);
                Assert.Contains("<Description>changed</Description>", File.ReadAllText(Path.Combine(Env.Folder, "FavoriteHubs.xml")));

                Select(window, "Gamma");
                Env.Click(window, "Remove");
                Select(window, "Alpha", "Beta");
                Env.Click(window, "Connect");
                // Connect opens one hub window per selected favourite. Only Alpha points at the
                // test hub, so the wait looks for mona's row in any hub window.
                Assert.True(Env.Wait(() => main.MdiChildren.OfType<GUI_Hub>().Any(h => Env.Row(h, "mona") != null)));
                Env.Click(window, "Remove");
                Assert.Empty(Rows(window));
                // Removing the last favourites rewrites the file with no Hub entries.
                Assert.DoesNotContain("<Hub>", File.ReadAllText(Path.Combine(Env.Folder, "FavoriteHubs.xml")));

                // A closed window no longer follows the favourites.
                ListView closed = Env.Find<ListView>(window);
                window.Close();
                FavoriteHubs.AddHub(Env.Favorite(server.Port, "mona", 0));
                // Once its window is closed, the list view gets no row for the newly added
                // favourite.
                Assert.Empty(closed.Items);
                main.Close();
            }
        }

        [Fact]
        public void AutoConnectFavouritesOpenAtStart()
        {
            using (Server server = Server.Nmdc())
            {
                HubFavorite fav = Env.Favorite(server.Port, "nora", 0);
                fav.AutoConnect = true;
                FavoriteHubs.AddHub(fav);
                FavoriteHubs.AddHub(Env.Favorite(server.Port + 1, "otto", 0));
                Assert.Contains("<AutoConnect>True</AutoConnect>", File.ReadAllText(Path.Combine(Env.Folder, "FavoriteHubs.xml")));

                GUI_QUARATRO main = new GUI_QUARATRO();
                main.Show();
                Assert.True(Env.Wait(() => main.MdiChildren.OfType<GUI_Hub>().Any(h => Env.Row(h, "nora") != null)));
                // A single MDI child proves that otto, which has no AutoConnect, stayed closed.
                Assert.Single(main.MdiChildren);
                main.Close();
            }
        }

        [Fact]
        public void ImportsDCPlusPlusFavourites()
        {
            string good = Path.Combine(Env.Folder, "Favorites.xml");
            File.WriteAllText(good, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Favorites><Hubs>"
                + "<Hub Name=\"Old NMDC\" Connect=\"1\" Description=\"d1\" Nick=\"pat\" Password=\"p1\" Server=\"dchub://nmdc.example:4111\" UserDescription=\"u1\"/>"
                + "<Hub Name=\"New ADC\" Connect=\"0\" Description=\"d2\" Nick=\"pat\" Password=\"\" Server=\"adc://adc.example\" UserDescription=\"u2\"/>"
                + "</Hubs></Favorites>");
            string bad = Path.Combine(Env.Folder, "NotFavorites.xml");
            // This file lacks the Favorites root, so the import must report the problem instead of
            // adding anything.
            File.WriteAllText(bad, "<Hubs><Hub Name=\"x\"/></Hubs>");

            GUI_HubFavoritesImport import = new GUI_HubFavoritesImport();
            import.Show();
            Env.Find<TextBox>(import).Text = bad;
            string said = null;
            Env.OnDialog(form =>
            {
                // The handler skips the import window itself and any form not titled Import
                // Favorites. It keeps the control texts of the report in said and then closes that
                // form.
                if (form == import || form.Text != "Import Favorites")
                    return false;
                said = string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text));
                form.Close();
                return true;
            });
            Env.Click(import, "Import Favorites");
            Assert.NotNull(said);
            Assert.Equal(0, FavoriteHubs.Size());

            Env.Find<TextBox>(import).Text = good;
            Env.Click(import, "Import Favorites");
            Assert.Equal(2, FavoriteHubs.Size());
            HubFavorite nmdc = FavoriteHubs.getHub("Old NMDC");
            Assert.Equal(new object[] { "nmdc.example", 4111, 0, true, "pat", "p1", "d1", "u1" }, new object[] { nmdc.Address, nmdc.Port, nmdc.Protocol, nmdc.AutoConnect, nmdc.NickName, nmdc.Password, nmdc.Description, nmdc.UserDescription });
            HubFavorite adc = FavoriteHubs.getHub("New ADC");
            Assert.Equal(new object[] { "adc.example", 411, 1, false }, new object[] { adc.Address, adc.Port, adc.Protocol, adc.AutoConnect });
        }
    }
}
