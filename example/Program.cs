// The host's part, and no more: builds the scene the plug-ins expect, loads them as the loader does
// (a GameObject each, the toolbar first) and reads typed commands, one a line, running frames of 1/30 s.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BalsaCore.Scenery;
using BepInEx;
using Crest;
using OC;
using UnityEngine;
using static System.FormattableString;

// The scene objects are created first, so they already exist when LoadPlugins adds each plug-in's
// component.
Host.BuildScene();
Host.LoadPlugins(Path.Combine(AppContext.BaseDirectory, "BepInEx", "config"));
// Reads one command a line until the end of input, where ReadLine gives null; no frames run
// between commands, so game time passes only through commands that step the engine.
for (string line; (line = Console.ReadLine()) != null;)
    Host.Execute(line);

public static class Host
{
    public const float FrameTime = 1f / 30f;

    /// <summary>The plug-ins in the order the loader starts them.</summary>
    public static readonly Type[] Plugins =
    {
        typeof(KitHackModToolbar.Plugin), typeof(LivingOcean.LivingOceanPlugin), typeof(OverControl.OverControlPlugin)
    };

    /// <summary>Main camera, OverCloud, the ocean (renderer, material, scene preset) and a local player not ready yet.</summary>
    public static void BuildScene()
    {
        Engine.Reset();
        GameLogic.IsWorkshopScene = false;
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("OverCloud").AddComponent<OverCloud>();
        var ocean = new GameObject("Ocean");
        ocean.AddComponent<OceanRenderer>().OceanMaterial = new Material(Shader.Find("Crest/Ocean"));
        var preset = ScriptableObject.CreateInstance<OceanWaterPresetSO>();
        preset.name = "ScenePreset";
        ocean.AddComponent<Scn_OceanWater>().Preset = preset;
        // The local player starts with no Avatar and no OnViewStart; the spawn command supplies
        // both.
        GameLogic.LocalPlayer = new GameObject("Player").AddComponent<Player>();
        GameLogic.LocalPlayer.isLocalPlayer = true;
    }

    public static void LoadPlugins(string configFolder)
    {
        // Must be set before any plug-in is added, because BaseUnityPlugin's constructor builds
        // its config file path from it.
        Paths.ConfigPath = configFolder;
        // Each plug-in gets a new GameObject named after its BepInPlugin Name, in the array's
        // order, so the toolbar is added first.
        foreach (var type in Plugins)
            new GameObject(((BepInPlugin)Attribute.GetCustomAttribute(type, typeof(BepInPlugin))).Name).AddComponent(type);
    }

    public static void Run(float seconds)
    {
        // Rounds the seconds to whole frames: run 1 gives 1 / (1/30) = 30 frames, run 0.01 rounds
        // 0.3 to none, and zero or negative seconds run none.
        for (int frame = (int)Math.Round(seconds / FrameTime); frame > 0; frame--)
            Engine.Step(FrameTime);
    }

    public static void Execute(string line)
    {
        // A null separator array splits on any whitespace, and dropping empty entries keeps
        // repeated spaces from making empty words.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // rest is the text after the command word with its inner spacing kept, so click can name
        // labels that contain spaces.
        string rest = line.Trim().Substring(words[0].Length).Trim();
        // A word that fails invariant-culture parsing becomes NaN, so numeric is true only when
        // every argument parsed: slide 2 0.5 gives [2, 0.5], slide 2 x is rejected.
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        bool numeric = numbers.All(n => !float.IsNaN(n));
        // A case whose when-guard fails falls through to default, so a command with the wrong
        // count or kind of arguments prints unknown command.
        switch (words[0])
        {
            case "run" when numbers.Length == 1 && numeric:
                Run(numbers[0]);
                break;
            case "key" when words.Length > 1:
                // Key names match KeyCode names ignoring case; one unknown name rejects the whole
                // command before any key is pressed.
                var keys = words.Skip(1).Select(w => Enum.TryParse(w, true, out KeyCode key) ? key : KeyCode.None).ToArray();
                if (keys.Contains(KeyCode.None)) { Console.WriteLine("unknown key in: " + rest); break; }
                Engine.PressKeys(keys);
                Engine.Step(FrameTime);
                break;
            case "click" when rest.Length > 0:
                Engine.Click(rest);
                Engine.Step(FrameTime);
                // ClickFound is read only after the frame, since whether a control took the click
                // is settled once the GUI has been drawn.
                if (!Engine.ClickFound) Console.WriteLine("nothing to click: " + rest);
                break;
            case "slide" when numbers.Length == 2 && numeric:
                // The slider number is truncated to an int, so slide 2.7 0.5 targets slider 2;
                // sliders are numbered from 1 in drawing order.
                Engine.Slide((int)numbers[0], numbers[1]);
                Engine.Step(FrameTime);
                if (!Engine.SlideFound) Console.WriteLine($"no enabled slider {words[1]}");
                break;
            case "drag" when numbers.Length == 3 && numeric:
                Engine.Drag((int)numbers[0], numbers[1], numbers[2]);
                Engine.Step(FrameTime);
                if (!Engine.DragFound) Console.WriteLine($"no draggable window {words[1]}");
                break;
            case "spawn":
                // An avatar and an empty view callback are what the Player summary calls ready.
                GameLogic.LocalPlayer.Avatar = new GameObject("Avatar");
                GameLogic.LocalPlayer.OnViewStart = () => { };
                break;
            case "workshop" when rest == "on" || rest == "off":
                GameLogic.IsWorkshopScene = rest == "on";
                break;
            case "screen":
                foreach (var window in Engine.Screen)
                {
                    Console.WriteLine(window);
                    foreach (var control in window.Controls) Console.WriteLine("  " + control);
                }
                break;
            case "state":
                PrintState();
                break;
            default:
                Console.WriteLine("unknown command: " + line.Trim());
                break;
        }
    }

    static void PrintState()
    {
        // The ocean renderer comes from BuildScene; the rain emitter and audio source may be
        // absent, and then print none and 0.
        var ocean = UnityEngine.Object.FindObjectOfType<OceanRenderer>();
        var rain = UnityEngine.Object.FindObjectOfType<ParticleSystem>();
        var audio = UnityEngine.Object.FindObjectOfType<AudioSource>();
        Console.WriteLine(Invariant($"hour {OverCloud.timeOfDay.time:0.00}, preset {OverCloud.instance.activePreset}"));
        Console.WriteLine(Invariant($"ambient {RenderSettings.ambientIntensity:0.000}, reflection {RenderSettings.reflectionIntensity:0.000}"));
        Console.WriteLine(Invariant($"ocean height {ocean.transform.position.y:0.000}"));
        // Only material values whose names start with _LO_ are listed, indented under the ocean
        // height.
        foreach (var value in ocean.OceanMaterial.values.Where(v => v.Key.StartsWith("_LO_")))
            Console.WriteLine(Invariant($"  {value.Key} {value.Value:0.000}"));
        Console.WriteLine(rain == null ? "rain emitter none"
            : Invariant($"rain emitter playing {rain.isPlaying}, emission {rain.emission.rateOverTime.constant:0.0}, max particles {rain.main.maxParticles}"));
        Console.WriteLine(Invariant($"rain volume {audio?.volume ?? 0f:0.000}"));
    }
}
