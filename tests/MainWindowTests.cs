/*
 * Runs the program through ProgramRun with a driver plugin whose source is built here, then checks
 * the lines it reported and the Settings.xml it left behind. The driver's Open step reports the
 * menus, status bar, toolbar and MDI children, and it toggles the bars. The Reopen step closes and
 * reopens the settings window. The report must also show the driver being saved and then unloaded.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace QUARATRO.Tests
{
    public class MainWindowTests
    {
        public MainWindowTests()
        {
            Env.Start();
        }

        /// <summary>
        /// What the driver plugins use to reach the main window's menus, bars and children.
        /// </summary>
        public const string Members = @"
    public override ToolStripItem[] GetToolbarControls(Setting.TOOLBARS toolbar) { return new ToolStripItem[] { new ToolStripButton(""DriverButton"") }; }
    ToolStripMenuItem Menu(string top, string entry) {
        ToolStripMenuItem menu = (ToolStripMenuItem)quaratro.MainMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == top);
        return (ToolStripMenuItem)menu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == entry);
    }
    ToolStrip Bar(DockStyle dock) { return quaratro.Controls.OfType<ToolStrip>().First(t => t.GetType() == typeof(ToolStrip) && t.Dock == dock); }
    string Items(ToolStrip bar) { return string.Join("","", bar.Items.Cast<ToolStripItem>().Select(i => i.Text + (bar.Dock == DockStyle.Bottom ? "":"" + i.ImageIndex : """"))); }
    string Children() { return string.Join("","", quaratro.MdiChildren.Select(f => f.GetType().Name + "":"" + f.Text).OrderBy(s => s)); }
";

        [Fact]
        public void MainWindowOpensItsWindowsAndSavesOnClose()
        {
            ProgramRun program = new ProgramRun();
            // In Members, Bar matches the exact ToolStrip type so that the MenuStrip and
            // StatusStrip, which derive from it, are never picked. Items adds ":" and the image
            // index only for the bottom window bar, and Children sorts its entries so their order
            // is fixed.
            program.Driver(Members + @"
    bool Open() {
        Report(""menus|"" + string.Join(""|"", quaratro.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Select(m => m.Text + "":"" + string.Join("","", m.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text)))));
        Report(""status|"" + quaratro.Controls.OfType<StatusStrip>().First().Items[0].Text);
        Report(""toolbar|"" + Items(Bar(DockStyle.Top)));
        Menu(""&View"", ""Favorites"").PerformClick();
        Menu(""&View"", ""Settings"").PerformClick();
        Menu(""&View"", ""Favorites"").PerformClick();
        Report(""children|"" + Children());
        Report(""buttons|"" + Items(Bar(DockStyle.Bottom)));
        Menu(""&View"", ""Toolbar"").PerformClick();
        Menu(""&View"", ""Status Bar"").PerformClick();
        Report(""shown|"" + Bar(DockStyle.Top).Visible + "","" + quaratro.Controls.OfType<StatusStrip>().First().Visible);
        Menu(""&View"", ""Toolbar"").PerformClick();
        Report(""shown|"" + Bar(DockStyle.Top).Visible);
        return true;
    }
    bool Reopen() {
        quaratro.MdiChildren.First(f => f.GetType().Name == ""GUI_Settings"").Close();
        Report(""closed|"" + Children() + ""|"" + Items(Bar(DockStyle.Bottom)));
        Menu(""&View"", ""Settings"").PerformClick();
        Report(""reopened|"" + Children() + ""|"" + Items(Bar(DockStyle.Bottom)));
        return true;
    }", "Open()", "Reopen()");

            string report = program.Run();
            // The empty entry between Status Bar and Favorites is the text of a separator.
            Assert.Contains("menus|&File:Exit|&View:Toolbar,Status Bar,,Favorites,Settings\n", report);
            Assert.Contains("status|Hubs: 0/0/0\n", report);
            Assert.Contains("toolbar|DriverButton\n", report);
            // Favorites is clicked twice, but only one favourites window is listed, so the second
            // click opens no duplicate.
            Assert.Contains("children|GUI_HubFavorites:Favorite Hubs,GUI_Settings:Settings\n", report);
            Assert.Contains("buttons|Favorite Hubs:3,Settings:13\n", report);
            // One click each hides both bars, and a second click on Toolbar shows it again.
            Assert.Contains("shown|False,False\nshown|True\n", report);
            // Closing Settings also removes its button from the bottom bar, and reopening it
            // brings both back.
            Assert.Contains("closed|GUI_HubFavorites:Favorite Hubs|Favorite Hubs:3\n", report);
            Assert.Contains("reopened|GUI_HubFavorites:Favorite Hubs,GUI_Settings:Settings|Favorite Hubs:3,Settings:13\n", report);
            Assert.Contains("save Driver\nunload Driver\n", report);

            // Closing saved the ADC IDs made at the first start: the CID is the Tiger hash of the PID.
            XmlDocument settings = new XmlDocument();
            settings.Load(Path.Combine(program.Folder, "Settings.xml"));
            string pid = settings.SelectSingleNode("Settings/Advanced/add[@key='ADC Private ID']/@value").Value;
            string cid = settings.SelectSingleNode("Settings/Advanced/add[@key='ADC Client ID']/@value").Value;
            // 39 Base32 characters hold 24 bytes: 39 × 5 = 195 bits, of which 192 are kept.
            Assert.Equal(39, pid.Length);
            Assert.Equal(QUARATRO.Util.TTH.GetTHString(QUARATRO.Util.Base32.Decode(pid)), cid);
        }
    }
}
