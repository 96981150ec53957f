using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using Xunit;

namespace QUARATRO.Tests
{
    /// <summary>
    /// The program started as the user starts it, from a folder of its own. What happens in it is
    /// driven and written down by a plugin the test builds: a plugin is the program's own way to
    /// take part in its run.
    /// </summary>
    class ProgramRun
    {
        public readonly string Folder = Path.Combine(Env.Folder, "program" + Guid.NewGuid().ToString("N").Substring(0, 8));
        static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QUARATRO.exe");

        public ProgramRun()
        {
            Directory.CreateDirectory(Folder);
            File.Copy(Exe, Path.Combine(Folder, "QUARATRO.exe"));
        }

        /// <summary>
        /// Builds plugin source into a DLL against the program.
        /// </summary>
        public static void Build(string dll, string source)
        {
            CompilerParameters parameters = new CompilerParameters(new[] { Exe, "System.dll", "System.Core.dll", "System.Windows.Forms.dll", "System.Drawing.dll" }, dll);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, Using + source);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>().Select(e => e.ToString())));
        }

        const string Using = "using System; using System.IO; using System.Linq; using System.Reflection; using System.Windows.Forms; using QUARATRO.GUI; using QUARATRO.Plugin; using QUARATRO.Settings;\n";

        /// <summary>
        /// A plugin that runs the given steps one after the other on a timer and closes the main
        /// window after the last. A step returns false until it is done; Report writes a line to
        /// report.txt.
        /// </summary>
        public void Driver(string members, params string[] steps)
        {
            string cases = "";
            for (int i = 0; i < steps.Length; i++)
                cases += "case " + i + ": if (!(" + steps[i] + ")) return; step++; return;\n";
            Build(Path.Combine(Folder, "Driver.dll"), @"
public class Driver : PluginInheritClass091 {
    Timer timer = new Timer(); int step;
    public Driver() { name = ""Driver""; }
    public static void Report(string line) { File.AppendAllText(""report.txt"", line + ""\n""); }
    public override void Load(GUI_QUARATRO main) { base.Load(main); Report(""load Driver""); timer.Interval = 100; timer.Tick += Tick; timer.Start(); }
    public override void Save() { Report(""save Driver""); }
    public override void UnLoad() { Report(""unload Driver""); base.UnLoad(); }
    void Tick(object sender, EventArgs e) {
        try {
            switch (step) {
" + cases + @"
            default: timer.Stop(); quaratro.Close(); return;
            }
        } catch (Exception ex) { Report(""error "" + ex); timer.Stop(); quaratro.Close(); }
    }
    static Form Open(string type) { return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == type); }
    static T Find<T>(Control parent, Func<T, bool> match) where T : Control {
        foreach (Control c in parent.Controls) {
            if (c is T && match((T)c)) return (T)c;
            T inner = Find<T>(c, match); if (inner != null) return inner;
        }
        return null;
    }
" + members + "\n}");
            Enable("Driver");
        }

        /// <summary>
        /// Sets "Use this plugin" for a plugin in Plugins.xml, as Save To File writes it.
        /// </summary>
        public void Enable(string plugin)
        {
            string file = Path.Combine(Folder, "Plugins.xml");
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            if (File.Exists(file))
                doc.Load(file);
            else
                doc.LoadXml("<Plugins/>");
            if (doc.DocumentElement[plugin] != null)
                return;
            System.Xml.XmlElement entry = doc.CreateElement(plugin);
            entry.InnerXml = "<add key=\"Use this plugin\" value=\"True\" />";
            doc.DocumentElement.AppendChild(entry);
            doc.Save(file);
        }

        /// <summary>
        /// Starts the program in its folder and waits for it to end; returns what was reported.
        /// </summary>
        public string Run()
        {
            string report = Path.Combine(Folder, "report.txt");
            File.Delete(report);
            ProcessStartInfo info = new ProcessStartInfo("mono", "QUARATRO.exe");
            info.WorkingDirectory = Folder;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(info))
            {
                process.OutputDataReceived += delegate { };
                process.BeginOutputReadLine();
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    Assert.True(false, "the program did not end: " + (File.Exists(report) ? File.ReadAllText(report) : ""));
                }
            }
            string text = File.Exists(report) ? File.ReadAllText(report) : "";
            Assert.DoesNotContain("error ", text);
            return text;
        }
    }
}
