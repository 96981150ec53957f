using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QUARATRO.Containers;
using QUARATRO.GUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUARATRO.Tests
{
    /// <summary>
    /// What the tests share: a program folder, the hub servers and a wait that keeps the window
    /// messages flowing, since the hub windows handle socket data on their own thread.
    /// </summary>
    static class Env
    {
        public static readonly string Repo = FindRepo();
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "quaratro-tests-" + Process.GetCurrentProcess().Id);
        static bool started;

        static string FindRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        /// <summary>
        /// The test host is not the program, so its own folder stands in for the program's: the
        /// settings files are opened in the current folder, and the favourites file and the plugin
        /// folder are pointed there.
        /// </summary>
        public static void Start()
        {
            if (started)
                return;
            started = true;
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            Static("QUARATRO.Settings.FavoriteHubs", "filename", Path.Combine(Folder, "FavoriteHubs.xml"));
            Static("QUARATRO.Plugin.Plugins", "pluginDir", Folder);
            QUARATRO.Settings.Setting.AUTOCHECKFORUPDATES = false;
            QUARATRO.Settings.Setting.Load("Settings.xml");
            QUARATRO.Settings.FavoriteHubs.Load(false);
        }

        public static void Static(string type, string field, object value)
        {
            typeof(GUI_Hub).Assembly.GetType(type).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        /// <summary>
        /// Waits up to ten seconds for the condition while window messages are handled.
        /// </summary>
        public static bool Wait(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                if (condition())
                    return true;
                Thread.Sleep(10);
            }
            return condition();
        }

        /// <summary>
        /// Does what the user does in the next modal window that the action accepts, once it is
        /// open.
        /// </summary>
        public static void OnDialog(Func<Form, bool> action)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (form.Visible && action(form))
                    {
                        timer.Stop();
                        timer.Dispose();
                        return;
                    }
                }
            };
            timer.Start();
        }

        public static void Click(Control parent, string text)
        {
            Button button = Find<Button>(parent, b => b.Text == text);
            if (button == null)
                throw new ArgumentException("no button " + text);
            button.PerformClick();
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static HubFavorite Favorite(int port, string nick, int protocol, string password = "")
        {
            HubFavorite fav = new HubFavorite();
            fav.Name = "hub " + port;
            fav.Address = "127.0.0.1";
            fav.Port = port;
            fav.NickName = nick;
            fav.Password = password;
            fav.UserDescription = "about " + nick;
            fav.Protocol = protocol;
            return fav;
        }

        static GUI_QUARATRO main;

        /// <summary>
        /// Opens a hub the way the program does, through a main window (one shared by the tests
        /// unless one is given), and returns the new hub window.
        /// </summary>
        public static GUI_Hub Open(HubFavorite fav, GUI_QUARATRO window = null)
        {
            if (window == null)
            {
                if (main == null)
                {
                    main = new GUI_QUARATRO();
                    main.Show();
                }
                window = main;
            }
            Form[] before = window.MdiChildren;
            window.OpenHub(fav);
            return (GUI_Hub)window.MdiChildren.First(f => !before.Contains(f));
        }

        /// <summary>
        /// A hub takes one CID once, so a second ADC user of this process needs IDs of its own.
        /// </summary>
        public static void NewAdcIdentity()
        {
            QUARATRO.Settings.Setting.set(QUARATRO.Settings.Setting.SETTINGS.ADVANCED, "ADC Private ID", "");
            QUARATRO.Util.TTH.CreateNewCID();
        }

        public static string Chat(QUARATRO.GUI.Message message)
        {
            return message.MessageWindow.Controls.OfType<RichTextBox>().First().Text;
        }

        public static TextBox SendBox(QUARATRO.GUI.Message message)
        {
            return message.MessageWindow.Controls.OfType<TextBox>().First();
        }

        public static QUARATRO.GUI.Message Tab(GUI_Hub hub, string id)
        {
            TabControl tabs = Find<TabControl>(hub);
            return (QUARATRO.GUI.Message)tabs.TabPages["0_" + id];
        }

        public static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T && (match == null || match((T)c)))
                    return (T)c;
                T inner = Find<T>(c, match);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        public static ListViewItem Row(GUI_Hub hub, string id)
        {
            int index = hub.listView_userlist.Items.IndexOfKey("1_" + id);
            return index == -1 ? null : hub.listView_userlist.Items[index];
        }
    }

    /// <summary>
    /// A hub server started for a test and stopped by its process id.
    /// </summary>
    class Server : IDisposable
    {
        Process process;
        public int Port;

        public static Server Nmdc(string arguments = "")
        {
            Server server = new Server();
            server.Port = Env.FreePort();
            server.Run("python3", "\"" + Path.Combine(Env.Repo, "stubs", "nmdc_hub.py") + "\" --port " + server.Port + " " + arguments);
            return server;
        }

        public static Server Adc(string arguments = "")
        {
            Server server = new Server();
            server.Port = Env.FreePort();
            string dir = Path.Combine(Env.Folder, "uhub" + server.Port);
            server.Run("sh", "\"" + Path.Combine(Env.Repo, "stubs", "uhub", "start.sh") + "\" \"" + dir + "\" " + server.Port + " " + arguments);
            return server;
        }

        void Run(string file, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            process = Process.Start(info);
            process.OutputDataReceived += delegate { };
            process.BeginOutputReadLine();
            Assert.True(Env.Wait(delegate
            {
                try
                {
                    using (TcpClient probe = new TcpClient("127.0.0.1", Port)) { return true; }
                }
                catch (SocketException) { return false; }
            }), "hub server did not start");
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }
    }
}

namespace QUARATRO.Tests
{
    static class Menus
    {
        /// <summary>
        /// Clicks the entry of one of a window's context menus, as the user does.
        /// </summary>
        public static void Click(Form window, string menu, string text)
        {
            System.Windows.Forms.ContextMenuStrip strip = (System.Windows.Forms.ContextMenuStrip)window.GetType().GetField(menu, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(window);
            foreach (System.Windows.Forms.ToolStripItem item in strip.Items)
            {
                if (item.Text == text)
                {
                    item.PerformClick();
                    return;
                }
            }
            throw new System.ArgumentException("no menu entry " + text);
        }
    }
}
