/*
 * Checks what each of the three plug-ins sets up when Sandbox loads them: the toolbar's and Living
 * Ocean's config entries and scene objects, and OverControl's start. OverControl waits for a main
 * camera before it creates its window, toolbar button, rain and night lighting. Each test reads
 * the .cfg files written to the sandbox's own folder and finds the created components in the
 * scene.
 */
using BepInEx;
using KitHackModToolbar;
using LivingOcean;
using OverControl;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void Toolbar_start_binds_its_config_and_sets_up_manager_and_window()
    {
        using var box = new Sandbox();
        string cfg = box.Config("com.rentanix.kithack.toolbar");
        Assert.Contains("[Toolbar]", cfg);
        foreach (string key in new[] { "PositionX = 60", "PositionY = 60", "Expanded = True", "Horizontal = True" })
            Assert.Contains(key, cfg);
        // Sandbox clears this instance before loading, so a non-null value shows the toolbar's
        // start created it.
        Assert.NotNull(ToolbarManager.Instance);
        Assert.NotNull(Sandbox.Find<FloatingToolbarUI>());
        Assert.Contains("[KitHackModToolbar] Ready", box.Log);
    }

    [Fact]
    public void Living_ocean_start_binds_its_config_and_creates_controller_and_toolbar_button()
    {
        using var box = new Sandbox();
        string cfg = box.Config("com.kithack.livingocean");
        foreach (string key in new[] { "EnableTides = True", "TideAmplitudeMeters = 2", "TidePeriodMinutes = 360", "BaseTideMultiplier = 1",
                                       "ShowUI = True", "ToggleUIKey = F9", "AllowManualOverride = False", "ManualSeaState = 0.5", "ManualTideMultiplier = 1" })
            Assert.Contains(key, cfg);
        var controller = Sandbox.Find<LivingOceanController>();
        Assert.Equal("LivingOceanController", controller.gameObject.name);
        Assert.NotNull(controller.GetComponent<LivingOceanToolbar>());
        // Living Ocean registers its button on the shared manager as mod LivingOcean, button Main.
        Assert.Contains(ToolbarManager.Instance.Buttons, b => b.ModId == "LivingOcean" && b.ButtonId == "Main");
    }

    [Fact]
    public void OverControl_bootstrap_waits_for_camera_then_creates_window_button_rain_and_night_lighting()
    {
        // The camera is destroyed before the plug-ins load, so OverControl starts without a main
        // camera.
        using var box = new Sandbox(loadPlugins: false);
        Object.Destroy(Camera.main.gameObject);
        box.Do("run 0.1");
        Host.LoadPlugins(box.ConfigFolder);
        box.Do("run 1");
        Assert.Null(Sandbox.Find<OverControlUI>());
        // A second without a camera creates no window, though the config is already bound.
        Assert.NotNull(OverControlPlugin.ConfigFile);

        new GameObject("Main Camera").AddComponent<Camera>();
        // Within 0.3 s of a new main camera appearing, the rest is created.
        box.Do("run 0.3");
        Assert.NotNull(Sandbox.Find<OverControlUI>());
        Assert.NotNull(Sandbox.Find<OverControlToolbar>());
        Assert.NotNull(Sandbox.Find<SimpleRainMaker>());
        Assert.NotNull(Sandbox.Find<NightLightingClamp>());
        // Night lighting uses NightLightingClamp; NightAmbientOverride is not created.
        Assert.Null(Sandbox.Find<NightAmbientOverride>());
        Assert.Contains(ToolbarManager.Instance.Buttons, b => b.ModId == "OverControl");
        Assert.Contains("[Lighting.Night]", box.Config("com.kithack.overcontrol"));
    }
}
