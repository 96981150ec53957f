using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace QUARATRO.Tests
{
    public class UpdateTests
    {
        public UpdateTests()
        {
            Env.Start();
        }

        /// <summary>
        /// Source of a plugin class with the given name and version whose update file is at
        /// updateUrl. Its Load and UnLoad append "load Name version" or "unload Name version" to
        /// report.txt.
        /// </summary>
        static string Plugin(string name, string version, string updateUrl)
        {
            return "public class " + name + " : PluginInheritClass091 {"
                + " public " + name + "() { name = \"" + name + "\"; version = \"" + version + "\"; updateurl = \"" + updateUrl + "\"; }"
                + " public override void Load(GUI_QUARATRO m) { base.Load(m); File.AppendAllText(\"report.txt\", \"load " + name + " " + version + "\\n\"); }"
                + " public override void UnLoad() { File.AppendAllText(\"report.txt\", \"unload " + name + " " + version + "\\n\"); base.UnLoad(); } }\n";
        }

        [Fact]
        public void PluginsAreUpdatedFromTheirUpdateFiles()
        {
            ProgramRun program = new ProgramRun();
            string web = Path.Combine(program.Folder, "web");
            Directory.CreateDirectory(Path.Combine(web, "files"));
            string url = "file://" + web + "/";
            // Offers 2.0 in a Version10 section, with Updatable2.dll as its main file fetched from
            // files/. This is the update whose install the test follows.
            File.WriteAllText(Path.Combine(web, "updatable.xml"), "<Update><Version10><Version>2.0</Version><Message>Faster</Message>"
                + "<MainFile>Updatable2.dll</MainFile><Updatable2.dll><add key=\"NewFileName\" value=\"\" /><add key=\"FileURL\" value=\"" + url + "files/\" /></Updatable2.dll></Version10></Update>");
            // NeedRestart is what leads to the restart message in the manager's label.
            File.WriteAllText(Path.Combine(web, "restarting.xml"), "<Update><Version10><Version>1.1</Version><NeedRestart>yes</NeedRestart>"
                + "<MainFile>Restarting2.dll</MainFile><Restarting2.dll><add key=\"FileURL\" value=\"" + url + "files/\" /></Restarting2.dll></Version10></Update>");
            File.WriteAllText(Path.Combine(web, "files", "Restarting2.dll"), "new version");
            // Only a Version09 section, so the manager finds no entry for this plugin's version.
            File.WriteAllText(Path.Combine(web, "stale.xml"), "<Update><Version09><Version>1.0</Version></Version09></Update>");
            File.WriteAllText(Path.Combine(web, "broken.txt"), "this is not XML");
            ProgramRun.Build(Path.Combine(program.Folder, "Updatable1.dll"), Plugin("Updatable", "1.0", url + "updatable.xml"));
            ProgramRun.Build(Path.Combine(web, "files", "Updatable2.dll"), Plugin("Updatable", "2.0", url + "updatable.xml"));
            // One DLL holds two plugins here, and Stale and Broken each get their own row.
            ProgramRun.Build(Path.Combine(program.Folder, "Others.dll"), Plugin("Stale", "1.0", url + "stale.xml") + Plugin("Broken", "1.0", url + "broken.txt"));
            ProgramRun.Build(Path.Combine(program.Folder, "Restarting1.dll"), Plugin("Restarting", "1.0", url + "restarting.xml"));
            // A server whose connection drops after 10 of the 100000 bytes it announced, for a file
            // of the name the plugin has now.
            TcpListener http = new TcpListener(IPAddress.Loopback, 0);
            http.Start();
            // Serves a single request. It reads up to the blank line that ends the headers,
            // promises 100000 bytes, sends 10, and closes the connection when the using block
            // ends.
            new Thread(delegate ()
            {
                using (TcpClient client = http.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    string request = "";
                    while (!request.Contains("\r\n\r\n"))
                        request += (char)stream.ReadByte();
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 100000\r\n\r\n0123456789");
                    stream.Write(reply, 0, reply.Length);
                }
            }) { IsBackground = true }.Start();
            File.WriteAllText(Path.Combine(web, "truncated.xml"), "<Update><Version10><Version>2.0</Version><MainFile>Truncated1.dll</MainFile><Truncated1.dll><add key=\"FileURL\" value=\"http://127.0.0.1:" + ((IPEndPoint)http.LocalEndpoint).Port + "/\" /></Truncated1.dll></Version10></Update>");
            ProgramRun.Build(Path.Combine(program.Folder, "Truncated1.dll"), Plugin("Truncated", "1.0", url + "truncated.xml"));
            // The DLL's bytes before the run, kept to prove the failed download leaves the file
            // untouched.
            byte[] truncated = File.ReadAllBytes(Path.Combine(program.Folder, "Truncated1.dll"));
            foreach (string plugin in new[] { "Updatable", "Stale", "Broken", "Restarting", "Truncated" })
                program.Enable(plugin);
            // Listed returns false until the manager is open with Update enabled. It then logs
            // every row, selects Updatable, logs its details and clicks Update. Installed waits
            // for Update to be enabled again, then logs the rows and the label.
            program.Driver(@"
    ListView List() { return Find<ListView>(Open(""UpdateManager""), l => true); }
    ListViewItem Item(string name) { return List().Items.Cast<ListViewItem>().First(i => i.Text.StartsWith(name)); }
    void Items(string when) { foreach (ListViewItem i in List().Items) Report(when + ""|"" + i.Text + ""|"" + i.SubItems[1].Text + ""|"" + i.SubItems[2].Text); }
    bool Listed() {
        Form manager = Open(""UpdateManager"");
        if (manager == null || !Find<Button>(manager, b => b.Text == ""Update"").Enabled) return false;
        Items(""listed"");
        Item(""Updatable"").Selected = true;
        Report(""message|"" + Find<TextBox>(manager, t => t.Multiline).Text.Replace(""\n"", "" ""));
        Find<Button>(manager, b => b.Text == ""Update"").PerformClick();
        return true;
    }
    bool Installed() {
        if (!Find<Button>(Open(""UpdateManager""), b => b.Text == ""Update"").Enabled) return false;
        Items(""installed"");
        Report(""label|"" + Find<Label>(Open(""UpdateManager""), l => true).Text);
        return true;
    }", "Listed()", "Installed()");

            string report = program.Run();
            // The client's own row shows a download error for its update file.
            Assert.Contains("listed|QUARATRO|Error when downloading update file : ", report);
            Assert.Contains("listed|Updatable (2.0)|Ready for update|1", report);
            Assert.Contains("listed|Stale|Your version doesnt exist in update file. Is your version very old?|", report);
            Assert.Contains("listed|Broken|Error while parsing update file. Message: ", report);
            // The details text with newlines turned into spaces: version, file list and message.
            Assert.Contains("message|Version:\t\t\t2.0 Files: \t\t\tUpdatable2.dll Message:", report);
            Assert.Contains("installed|Updatable (2.0)|Ready for use|1", report);
            Assert.Contains("installed|Truncated (2.0)|Error downloading files|1", report);
            Assert.Equal(truncated, File.ReadAllBytes(Path.Combine(program.Folder, "Truncated1.dll")));
            Assert.Contains("label|Client has to be restarted because of one or more items", report);
            // The update swaps the running plugin in the same run: 1.0 is unloaded and 2.0 loaded.
            Assert.Contains("unload Updatable 1.0\n", report);
            Assert.Contains("load Updatable 2.0\n", report);
            Assert.True(File.Exists(Path.Combine(program.Folder, "Updatable2.dll")));
            Assert.Contains("Updatable1.dll", File.ReadAllText(Path.Combine(program.Folder, "RemoveOLDPlugins.xml")));
            Assert.Contains("Restarting1.dll", File.ReadAllText(Path.Combine(program.Folder, "RemoveOLDPlugins.xml")));

            // At the next start the old DLL is deleted instead of loaded.
            program.Driver("");
            // An empty driver only starts the client, so the report holds just the start-up loads.
            report = program.Run();
            Assert.False(File.Exists(Path.Combine(program.Folder, "Updatable1.dll")));
            Assert.False(File.Exists(Path.Combine(program.Folder, "RemoveOLDPlugins.xml")));
            Assert.Contains("load Updatable 2.0\n", report);
            // Once the names of plugins still at 1.0 are removed, no 1.0 is left, so neither
            // Updatable 1.0 nor Restarting 1.0 was loaded.
            Assert.DoesNotContain("1.0", report.Replace("Stale 1.0", "").Replace("Broken 1.0", "").Replace("Truncated 1.0", ""));
        }
    }
}
