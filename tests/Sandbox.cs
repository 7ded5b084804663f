using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in and the plug-ins keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example host started afresh: its scene, the three plug-ins loaded as the loader does, a config
/// folder of the test's own, and the console captured.
/// </summary>
public sealed class Sandbox : IDisposable
{
    public readonly string ConfigFolder;
    readonly StringWriter _console = new StringWriter();
    readonly TextWriter _stdout = Console.Out;

    public Sandbox(string configFolder = null, bool loadPlugins = true)
    {
        ConfigFolder = configFolder ?? NewFolder();
        Console.SetOut(_console);
        // A new process would start without these; the toolbar keeps its registry for the process.
        typeof(KitHackModToolbar.ToolbarManager).GetProperty("Instance").SetValue(null, null);
        OverControl.OverControlUI.Visible = false;
        Host.BuildScene();
        if (loadPlugins) Host.LoadPlugins(ConfigFolder);
    }

    static string NewFolder() => Path.Combine(Path.GetTempPath(), "kithack-tests", Guid.NewGuid().ToString("N"));

    /// <summary>Starts with a .cfg file already saved for that plug-in.</summary>
    public static Sandbox WithConfig(string guid, string text)
    {
        string folder = NewFolder();
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, guid + ".cfg"), text);
        return new Sandbox(folder);
    }

    public string Log => _console.ToString();

    /// <summary>Runs the commands and gives what they printed.</summary>
    public string Do(params string[] commands)
    {
        int start = _console.GetStringBuilder().Length;
        foreach (string command in commands) Host.Execute(command);
        return _console.ToString().Substring(start);
    }

    public string Config(string guid) => File.ReadAllText(Path.Combine(ConfigFolder, guid + ".cfg"));

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public static DrawnWindow Window(string title) => Engine.Screen.FirstOrDefault(w => w.Title == title);

    /// <summary>The number of the slider drawn after the label that starts so.</summary>
    public static int Slider(DrawnWindow window, string label)
    {
        var controls = window.Controls;
        return controls.Skip(controls.FindIndex(c => c.Kind == "label" && c.Text.StartsWith(label))).First(c => c.Kind == "slider").Number;
    }

    public static string[] Texts(DrawnWindow window) => window.Controls.Select(c => c.ToString()).ToArray();

    public void Dispose() => Console.SetOut(_stdout);
}
