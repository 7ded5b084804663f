using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using BalsaCore.Scenery;
using Crest;
using LivingOcean;
using OC;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class LivingOceanTests
{
    const string TenMinuteTides = "[LiveTuning]\nTidePeriodMinutes = 10\n";

    static Transform Ocean => Sandbox.Find<OceanRenderer>().transform;

    static Material OceanMaterial => Sandbox.Find<OceanRenderer>().OceanMaterial;

    [Fact]
    public void Controller_waits_for_an_ocean_renderer_then_drives_its_material_from_the_scene_preset()
    {
        using var box = new Sandbox(loadPlugins: false);
        var water = Ocean.gameObject;
        // Destroy only takes effect at the end of a frame, so run 0.1 removes the renderer before
        // the plug-ins load and have to wait for one.
        Object.Destroy(water.GetComponent<OceanRenderer>());
        Sandbox.Find<Scn_OceanWater>().Preset.surfaceFX.reflectBlend = 0.42f;
        box.Do("run 0.1");
        Host.LoadPlugins(box.ConfigFolder);
        box.Do("run 1", "key F9");
        Assert.Null(Sandbox.Find<OceanPresetDriver>());
        Assert.NotNull(Sandbox.Window("Living Ocean"));

        var material = new Material(Shader.Find("Crest/Ocean"));
        water.AddComponent<OceanRenderer>().OceanMaterial = material;
        box.Do("run 0.2");
        Assert.NotNull(Sandbox.Find<OceanPresetDriver>());
        // 0.42 is the reflect blend put on the scene preset before the plug-ins loaded.
        Assert.Equal(0.42f, material.GetFloat("_LO_ReflectBlend"));
        Assert.Equal(80f, material.GetFloat("_LO_SpecularPower"));
    }

    [Fact]
    public void A_mod_assembly_with_a_missing_dependency_does_not_stop_the_search_for_the_ocean()
    {
        // The mod comes in as a startup hook, so it is loaded before the example's own assemblies.
        var core = typeof(object).Assembly;
        // MissingDependency is built in memory and never saved, so BrokenMod's Mod type derives
        // from a type in an assembly the host cannot load. The empty StartupHook.Initialize is the
        // method DOTNET_STARTUP_HOOKS calls.
        var missing = new PersistedAssemblyBuilder(new AssemblyName("MissingDependency"), core).DefineDynamicModule("MissingDependency").DefineType("Base", TypeAttributes.Public);
        missing.CreateType();
        var mod = new PersistedAssemblyBuilder(new AssemblyName("BrokenMod"), core);
        var module = mod.DefineDynamicModule("BrokenMod");
        module.DefineType("Mod", TypeAttributes.Public, missing).CreateType();
        var hook = module.DefineType("StartupHook", TypeAttributes.Public);
        hook.DefineMethod("Initialize", MethodAttributes.Public | MethodAttributes.Static).GetILGenerator().Emit(OpCodes.Ret);
        hook.CreateType();
        string modPath = Path.Combine(Path.GetTempPath(), "kithack-tests", Guid.NewGuid().ToString("N") + ".dll");
        Directory.CreateDirectory(Path.GetDirectoryName(modPath));
        using (var file = File.Create(modPath)) mod.Save(file);

        var start = new ProcessStartInfo("dotnet") { ArgumentList = { Path.Combine(AppContext.BaseDirectory, "example.dll") }, RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["DOTNET_STARTUP_HOOKS"] = modPath;
        using var host = Process.Start(start);
        host.StandardInput.Write("run 1\nstate\n");
        host.StandardInput.Close();
        string output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        // A reflect blend of 0.500 in the printed state shows the ocean was still found and driven
        // despite the broken assembly.
        Assert.Contains("_LO_ReflectBlend 0.500", output);
    }

    [Fact]
    public void After_a_scene_change_destroys_the_ocean_the_controller_finds_and_drives_the_next_one()
    {
        using var box = Sandbox.WithConfig(LivingOceanPlugin.PluginGuid, TenMinuteTides);
        box.Do("run 1");
        Object.Destroy(Ocean.gameObject);
        box.Do("run 1");
        var water = new GameObject("Ocean");
        var material = new Material(Shader.Find("Crest/Ocean"));
        water.AddComponent<OceanRenderer>().OceanMaterial = material;
        water.AddComponent<Scn_OceanWater>().Preset = ScriptableObject.CreateInstance<OceanWaterPresetSO>();
        water.GetComponent<Scn_OceanWater>().Preset.surfaceFX.reflectBlend = 0.42f;
        // The new ocean starts at height 0, so about a quarter of the 600 s period later it sits
        // at the 2 m peak.
        box.Do("run 150");
        Assert.Equal(0.42f, material.GetFloat("_LO_ReflectBlend"));
        Assert.Equal(2.0, water.transform.position.y, 1);
    }

    [Fact]
    public void Without_a_scene_preset_the_driver_uses_a_default_one()
    {
        using var box = new Sandbox(loadPlugins: false);
        Object.Destroy(Sandbox.Find<Scn_OceanWater>());
        box.Do("run 0.1");
        Host.LoadPlugins(box.ConfigFolder);
        box.Do("run 0.2");
        Assert.Equal(new OceanWaterPresetSO().surfaceFX.reflectBlend, OceanMaterial.GetFloat("_LO_ReflectBlend"));
    }

    [Fact]
    public void Tides_move_the_ocean_by_amplitude_times_sine_of_the_period_and_keep_other_moves()
    {
        using var box = new Sandbox();
        box.Do("run 1", "slide 2 10");
        // After slider 2 sets a 10 minute period, the ocean is moved 5 m by hand. At 150 s the
        // tide adds its 2 m peak, giving 7; at 300 s, half a period, the sine is 0 and only the 5
        // m move is left.
        Ocean.localPosition += new Vector3(0f, 5f, 0f);
        box.Do("run 149");
        Assert.Equal(7.0, Ocean.position.y, 1);
        box.Do("run 150");
        Assert.Equal(5.0, Ocean.position.y, 1);
    }

    [Theory]
    [InlineData("Rain", "", 2.6)]
    [InlineData("Storm", "", 3.6)]
    [InlineData("Storm", "[Manual]\nAllowManualOverride = true\nManualTideMultiplier = 0.5\n", 1.0)]
    [InlineData("Clear", "[Tides]\nEnableTides = false\n", 0.0)]
    public void Tide_peak_follows_the_weather_multiplier_the_manual_override_and_the_switch(string preset, string cfg, double peak)
    {
        // The 0.5 manual multiplier brings the Storm peak from 3.6 down to 1.0, and with tides off
        // the ocean stays at 0 under a clear sky.
        using var box = Sandbox.WithConfig(LivingOceanPlugin.PluginGuid, cfg + TenMinuteTides);
        OverCloud.instance.activePreset = preset;
        box.Do("run 150");
        Assert.Equal(peak, Ocean.position.y, 1);
    }

    [Fact]
    public void Tide_state_and_countdown_go_round_a_whole_cycle()
    {
        using var box = Sandbox.WithConfig(LivingOceanPlugin.PluginGuid, TenMinuteTides);
        var seen = new List<string>();
        // At 70 s the next High Tide is at 150 s, 80 s (01:20) away. Each later 150 s step is a
        // quarter period, so the next state moves on by one and the countdown stays at 01:20.
        foreach (int seconds in new[] { 70, 150, 150, 150, 150 })
        {
            box.Do($"run {seconds}");
            // Skip(1).Take(2) keeps the window's second and third texts, the Next and In labels.
            seen.Add(string.Join(" | ", Sandbox.Texts(Sandbox.Window("Living Ocean")).Skip(1).Take(2)));
        }
        Assert.Equal(new[] { "High Tide", "Falling Tide", "Low Tide", "Rising Tide", "High Tide" }.Select(s => $"label Next: {s} | label In:   01:20"), seen);
    }

    [Fact]
    public void A_weather_change_blends_into_the_material_and_leaves_the_scene_preset_alone()
    {
        using var box = new Sandbox();
        box.Do("run 2");
        OverCloud.instance.activePreset = "Rain";
        // The reflect blend moves from the scene's 0.5 towards Rain's 0.6: about halfway after
        // 0.75 s and all the way after 1.55 s.
        box.Do("run 0.75");
        Assert.InRange(OceanMaterial.GetFloat("_LO_ReflectBlend"), 0.54f, 0.56f);
        box.Do("run 0.8");
        Assert.Equal(0.6f, OceanMaterial.GetFloat("_LO_ReflectBlend"), 4);
        var scene = Sandbox.Find<Scn_OceanWater>().Preset;
        // The blend is written to the material only, so the scene preset keeps amplitude 1 and
        // reflect blend 0.5.
        Assert.Equal((1f, 0.5f), (scene.waveSettings.amplitude, scene.surfaceFX.reflectBlend));
    }

    [Theory]
    [InlineData("Overcast", 0.5, 80)]
    [InlineData("Storm", 0.8, 96)]
    [InlineData("Drizzle", 0.5, 80)] // not a known weather: the scene preset
    public void Weather_presets_scale_reflect_blend_and_specular_power(string preset, float reflectBlend, float specularPower)
    {
        using var box = new Sandbox();
        box.Do("run 2");
        OverCloud.instance.activePreset = preset;
        box.Do("run 2");
        Assert.Equal((reflectBlend, specularPower), (OceanMaterial.GetFloat("_LO_ReflectBlend"), OceanMaterial.GetFloat("_LO_SpecularPower")));
    }

    [Fact]
    public void F9_and_the_toolbar_button_toggle_the_window_whose_sliders_save_and_drive_the_tide()
    {
        using var box = new Sandbox();
        box.Do("run 0.5");
        var texts = Sandbox.Texts(Sandbox.Window("Living Ocean"));
        Assert.Contains("label Next: High Tide", texts);
        // At default settings, after 0.5 s the next high tide is just under 90 minutes away.
        Assert.Contains("label In:   89:59", texts);
        box.Do("key F9");
        Assert.Null(Sandbox.Window("Living Ocean"));
        box.Do("spawn", "click LivingOcean");
        Assert.NotNull(Sandbox.Window("Living Ocean"));

        // Sliders 1 to 3 set amplitude 3 m, period 10 minutes and base multiplier 2, and each is
        // saved to the config at once.
        box.Do("slide 1 3", "slide 2 10", "slide 3 2");
        string cfg = box.Config(LivingOceanPlugin.PluginGuid);
        Assert.Contains("TideAmplitudeMeters = 3", cfg);
        Assert.Contains("TidePeriodMinutes = 10", cfg);
        Assert.Contains("BaseTideMultiplier = 2", cfg);
        // About a quarter of the 600 s period later, the ocean stands at 3 m × 2 = 6 m.
        box.Do("run 149.2");
        Assert.Equal(6.0, Ocean.position.y, 1);
    }
}
