/*
 * Drives two full client runs with a plugin compiled from source, to check the settings window and
 * the plugin lifecycle. The Sample plugin appends a report line for each load, unload, chat line
 * it sees and chat command. The driver steps Change, Chat and Unload add their own lines, and the
 * test then searches the report for them. The second run checks that the saved values survived a
 * restart and that the removed plugin's DLL was deleted.
 */
using System.IO;
using Xunit;

namespace QUARATRO.Tests
{
    public class PluginTests
    {
        public PluginTests()
        {
            Env.Start();
        }

        /// <summary>
        /// Returning true from a protocol hook stops the command: an outgoing NOSEND line is never
        /// sent, so no in| line for it comes back, and an incoming SWALLOWME line is reported but
        /// never shown. Only commands starting with "&lt;", the chat lines, are reported.
        /// </summary>
        const string Sample = @"
public class Sample : PluginInheritClass091 {
    public Sample() { name = ""Sample""; version = ""1.0""; }
    static void Report(string line) { File.AppendAllText(""report.txt"", line + ""\n""); }
    public override void Load(GUI_QUARATRO main) { base.Load(main); Report(""load Sample""); }
    public override void UnLoad() { Report(""unload Sample""); base.UnLoad(); }
    public override ToolStripItem[] GetToolbarControls(Setting.TOOLBARS toolbar) { return new ToolStripItem[] { new ToolStripButton(""SampleButton"") }; }
    public override ToolStripMenuItem[] GetMenu(Setting.MENU menu) { return new ToolStripMenuItem[] { new ToolStripMenuItem(""Sample "" + menu) }; }
    public override bool IngoingProtocol_Hub(string command, QUARATRO.HubConnection.Connection con) {
        if (command.StartsWith(""<"")) Report(""in|"" + command);
        return command.Contains(""SWALLOWME"");
    }
    public override bool OutgoingProtocol_Hub(string command, QUARATRO.HubConnection.Connection con) {
        if (command.StartsWith(""<"")) Report(""out|"" + command);
        return command.Contains(""NOSEND"");
    }
    public override void ProcessMessageCommand(bool isMainChat, string command, string param, QUARATRO.GUI.Message message) {
        Report(""command|"" + isMainChat + ""|"" + command + ""|"" + param);
    }
}";

        [Fact]
        public void SettingsWindowSavesAndPluginsLoadUnloadAndGo()
        {
            using (Server server = Server.Nmdc())
            {
                ProgramRun program = new ProgramRun();
                // The DLL is in the program folder from the start, but the report shows it off
                // until Change switches it on and saves.
                ProgramRun.Build(Path.Combine(program.Folder, "Sample.dll"), Sample);
                // Change opens a hub and the settings window, walks every page and sort order,
                // sets four values and saves. Chat waits for the own nick in the user list, then
                // sends four lines. Unload waits for the echo of the visible line, switches the
                // plugin off, saves and removes it. Menus reads three private context menus of the
                // hub by reflection, joining items with "+" within a menu and "," between menus.
                program.Driver(MainWindowTests.Members + @"
    Form settings; GUI_Hub hub; PluginInheritClass091 sample;
    TreeView Tree() { return Find<TreeView>(settings, t => true); }
    PropertyGrid Grid() { return Find<PropertyGrid>(settings, g => true); }
    PropertyGridObject.DynamicProperty Entry(string node, string category, string key) {
        PropertyGridObject grid = (PropertyGridObject)Tree().Nodes.Cast<TreeNode>().First(n => n.Text == node).Tag;
        return (PropertyGridObject.DynamicProperty)grid.doExist(category, key);
    }
    string Menus() {
        return string.Join("","", new[] { ""contextMenuStrip_button"", ""contextMenuStrip_userlist_message"", ""contextMenuStrip_userlist_user"" }.Select(field =>
            string.Join(""+"", ((ContextMenuStrip)typeof(GUI_Hub).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hub)).Items.Cast<ToolStripItem>().Where(i => i.Text.StartsWith(""Sample"")).Select(i => i.Text))));
    }
    void SaveToFile() {
        Find<Button>(settings, b => b.Text == ""Save"").PerformClick();
        Report(""plugins|"" + string.Join("","", Tree().Nodes.Cast<TreeNode>().Last().Nodes.Cast<TreeNode>().Select(n => n.Text)) + ""|toolbar "" + Items(Bar(DockStyle.Top)) + ""|menus "" + Menus());
    }
    bool Change() {
        QUARATRO.Containers.HubFavorite fav = new QUARATRO.Containers.HubFavorite();
        fav.Name = ""Plugin hub""; fav.Address = ""127.0.0.1""; fav.Port = " + server.Port + @"; fav.NickName = ""uma""; fav.Protocol = 0;
        quaratro.OpenHub(fav);
        hub = quaratro.MdiChildren.OfType<GUI_Hub>().First();
        Menu(""&View"", ""Settings"").PerformClick();
        settings = quaratro.MdiChildren.First(f => f.GetType().Name == ""GUI_Settings"");
        foreach (TreeNode node in Tree().Nodes) {
            Tree().SelectedNode = node;
            Report(""node|"" + node.Text + ""|"" + ((PropertyGridObject)Grid().SelectedObject).Size());
        }
        foreach (string sort in new[] { ""Alphabetical"", ""Categorized"", ""No Sort"" }) {
            Grid().ContextMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == ""Sort"").DropDownItems.Cast<ToolStripItem>().First(i => i.Text == sort).PerformClick();
            Report(""sort|"" + Grid().PropertySort);
        }
        Grid().ContextMenuStrip.Items[0].PerformClick();
        Grid().ContextMenuStrip.Items[1].PerformClick();
        Report(""sample|"" + Entry(""Plugins"", ""Sample"", ""Use this plugin"").GetValue(null));
        Entry(""Plugins"", ""Sample"", ""Use this plugin"").SetValue(null, true);
        Entry(""Appearance"", ""Appearance"", ""TimeStamp"").SetValue(null, ""'at' HH"");
        Entry(""Advanced"", ""Advanced"", ""Auto Follow Redirects"").SetValue(null, true);
        Entry(""Language"", ""HubWindow"", ""MainChatName"").SetValue(null, ""== Main =="");
        SaveToFile();
        Tree().SelectedNode = Tree().Nodes.Cast<TreeNode>().Last().Nodes.Cast<TreeNode>().First(n => n.Text == ""Sample"");
        sample = (PluginInheritClass091)Grid().SelectedObject;
        Report(""grid|"" + sample.Name + "" "" + sample.PluginVersion);
        return true;
    }
    bool Chat() {
        if (hub.listView_userlist.Items.IndexOfKey(""1_uma"") == -1) return false;
        hub.MainChat.MessageWindow.Send(""NOSEND this"");
        hub.MainChat.MessageWindow.Send(""SWALLOWME please"");
        hub.MainChat.MessageWindow.Send(""visible text"");
        hub.MainChat.MessageWindow.Send(""/word some param"");
        return true;
    }
    bool Unload() {
        string chat = Find<RichTextBox>(hub.MainChat, r => true).Text;
        if (!chat.Contains(""<uma> visible text"")) return false;
        Report(""chat|"" + chat.Contains(""NOSEND"") + "","" + chat.Contains(""SWALLOWME""));
        Entry(""Plugins"", ""Sample"", ""Use this plugin"").SetValue(null, false);
        SaveToFile();
        sample.remove();
        return true;
    }", "Change()", "Chat()", "Unload()");

                string report = program.Run();
                // How many entries each settings page holds, as its PropertyGridObject counts
                // them.
                foreach (string node in new[] { "General|2", "Appearance|1", "Advanced|3", "Language|96", "Update|0", "Plugins|2" })
                    Assert.Contains("node|" + node + "\n", report);
                // NoSort is the PropertySort enum name behind the "No Sort" menu item.
                Assert.Contains("sort|Alphabetical\nsort|Categorized\nsort|NoSort\n", report);
                Assert.Contains("sample|False\n", report);
                // Saving with the plugin on loads it before the plugins line is written. It also
                // adds its toolbar button and one item to each hub menu, named after the menu it
                // was asked for.
                Assert.Contains("load Sample\nplugins|Driver,Sample|toolbar DriverButton,SampleButton|menus Sample HUB_BUTTON,Sample HUB_USERLIST_MESSAGE,Sample HUB_USERLIST_USER\n", report);
                Assert.Contains("grid|Sample 1.0\n", report);
                // Outgoing commands still carry their trailing "|" and incoming ones do not, hence
                // the different line ends.
                Assert.Contains("out|<uma> NOSEND this|\n", report);
                Assert.DoesNotContain("in|<uma> NOSEND", report);
                Assert.Contains("in|<uma> SWALLOWME please\n", report);
                Assert.Contains("in|<uma> visible text\n", report);
                Assert.Contains("chat|False,False\n", report);
                // The slash is stripped from the command word, and the rest of the line is passed
                // as its parameter.
                Assert.Contains("command|True|word|some param\n", report);
                // Switching it off and saving unloads it and takes away its tree node, toolbar
                // button and menu items, leaving three empty menu lists.
                Assert.Contains("unload Sample\nplugins|Driver|toolbar DriverButton|menus ,,\n", report);
                // After remove, the DLL is listed for deletion at the next start.
                Assert.Contains("Sample.dll", File.ReadAllText(Path.Combine(program.Folder, "RemoveOLDPlugins.xml")));

                // After a restart: the DLL is gone and the saved values are in force.
                program.Driver(@"
    bool Values() {
        Report(""values|"" + Setting.get(Setting.SETTINGS.APPEARANCE, ""TimeStamp"") + ""|"" + Setting.get(Setting.SETTINGS.ADVANCED, ""Auto Follow Redirects"") + ""|"" + Language.get(""MainChatName""));
        return true;
    }", "Values()");
                // This run's driver has only Values, which reads what the first run saved.
                report = program.Run();
                Assert.False(File.Exists(Path.Combine(program.Folder, "Sample.dll")));
                Assert.Contains("values|'at' HH|True|== Main ==\n", report);
            }
        }
    }
}
