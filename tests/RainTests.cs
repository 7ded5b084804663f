/*
 * Checks the rain that OverControl creates: a ParticleSystem whose emission rate follows the
 * active OverCloud preset's precipitation, and an AudioSource whose volume follows it. It also
 * checks the rain's config sections and the controls that change it. Most tests open the window,
 * apply a preset through Weather, run simulated seconds, then read the particle system and audio
 * source found in the scene. Others set OverCloud.instance.activePreset directly, add colliders or
 * cameras, or press the F8, F9, F11 and RightShift keys. Open, Texts and Slider come from
 * OverControlTests through the static using.
 */
using System.Linq;
using OC;
using OverControl;
using UnityEngine;
using Xunit;
using static OverControlTests;

public class RainTests
{
    const string Guid = "com.kithack.overcontrol";

    /// <summary>
    /// The particle system is looked up afresh on each use, so after Recreate Rain this returns the
    /// rebuilt one.
    /// </summary>
    static ParticleSystem Rain => Sandbox.Find<ParticleSystem>();

    static AudioSource Audio => Sandbox.Find<AudioSource>();

    /// <summary>
    /// Finds a drawn area, not a titled window, by the text of its first control.
    /// </summary>
    static DrawnWindow Area(string title) => Engine.Screen.FirstOrDefault(w => w.IsArea && w.Controls[0].Text.Contains(title));

    /// <summary>
    /// Selects the preset's cell, applies it, and runs a tenth of a second so the change takes
    /// effect.
    /// </summary>
    static void Weather(Sandbox box, string preset) => box.Do($"click {preset}", "click Apply Weather", "run 0.1");

    [Fact]
    public void Rain_loads_its_bundle_and_follows_preset_precipitation_times_the_probe_with_the_sound()
    {
        using var box = new Sandbox();
        Open(box);
        Assert.Contains("[SimpleRainMaker] Bundle assets: assets/kithackrain/raintexture.png, assets/kithackrain/rainmaterial.mat, assets/kithackrain/rain_loop.wav", box.Log);
        string cfg = box.Config(Guid);
        foreach (string section in new[] { "[Rain]", "[Rain.Appearance]", "[Rain.Audio]", "[Rain.Effects]" }) Assert.Contains(section, cfg);
        var material = Rain.GetComponent<ParticleSystemRenderer>().material;
        Assert.Equal(("RainMaterial", "RainTexture", 0.25f), (material.name, material.mainTexture.name, material.color.a));
        // The emitter sits 35 m above the main camera.
        Assert.Equal(Camera.main.transform.position + Vector3.up * 35f, Rain.transform.position);
        // The loop is already playing under Clear, at volume 0.
        Assert.Equal(("rain_loop", true, 0f), (Audio.clip.name, Audio.isPlaying, Audio.volume));

        Weather(box, "Rain");
        box.Do("run 10");
        Assert.True(Rain.isPlaying);
        // Rain's precipitation is 0.6, so the rate is 8000 × 0.6 × 0.6 = 2880 and the volume 0.5 ×
        // 0.6 × 0.6 = 0.18.
        Assert.Equal(8000 * 0.6 * 0.6, Rain.emission.rateOverTime.constant, 0);
        Assert.Equal(0.5 * 0.6 * 0.6, Audio.volume, 2);

        Weather(box, "Clear");
        Assert.False(Rain.isPlaying);
        // Clear stops the system at once, but the rate eases down from 2880, so it is still at
        // least 2000 just after, and near 0 after 10 s.
        Assert.InRange(Rain.emission.rateOverTime.constant, 2000f, 2880f);
        box.Do("run 10");
        Assert.InRange(Rain.emission.rateOverTime.constant, 0f, 1f);
    }

    [Fact]
    public void The_workshop_stops_and_mutes_the_rain_at_once_and_Rain_Enabled_off_eases_it_and_its_sound_out()
    {
        using var box = new Sandbox();
        Open(box);
        Weather(box, "Storm");
        box.Do("run 5", "workshop on", "run 0.1");
        // In the workshop, rain and sound go off within a tenth of a second, with no easing.
        Assert.Equal((false, 0f), (Rain.isPlaying, Audio.volume));

        box.Do("workshop off", "run 5");
        Assert.True(Rain.isPlaying);
        box.Do("click Rain Enabled");
        Assert.Contains("Enabled = False", box.Config(Guid));
        // Switching Rain Enabled off is saved as Enabled = False, yet the volume is still 0.4 to
        // 0.5 right after, since the sound fades out over the next seconds.
        Assert.InRange(Audio.volume, 0.4f, 0.5f);
        box.Do("run 5");
        Assert.InRange(Rain.emission.rateOverTime.constant, 0f, 5f);
        Assert.InRange(Audio.volume, 0f, 0.005f);
    }

    [Fact]
    public void With_indoor_detection_a_roof_under_4_m_above_the_camera_stops_the_rain()
    {
        using var box = new Sandbox();
        // Setting the preset directly, without opening the window, is enough to start the rain.
        OverCloud.instance.activePreset = "Storm";
        var roof = new GameObject("Roof").AddComponent<BoxCollider>();
        roof.size = new Vector3(10f, 0.2f, 10f);
        roof.transform.position = new Vector3(0f, 3f, 0f);
        box.Do("run 2");
        Assert.True(Rain.isPlaying);
        // Indoor detection is off by default, so the roof let rain play until this flag is set.
        Sandbox.Find<SimpleRainMaker>().useIndoorDetection = true;
        box.Do("run 1");
        Assert.False(Rain.isPlaying);
        // At 8 m the roof is no longer under 4 m above the camera, so the rain plays again.
        roof.transform.position = new Vector3(0f, 8f, 0f);
        box.Do("run 1");
        Assert.True(Rain.isPlaying);
    }

    [Fact]
    public void OverCloudRainController_sets_its_emitter_up_again_under_a_camera_that_replaces_a_destroyed_one()
    {
        // No plug-ins are loaded, so only the controller added below makes rain.
        using var box = new Sandbox(loadPlugins: false);
        OverCloud.instance.activePreset = "Storm";
        new GameObject("Rain").AddComponent<OverCloudRainController>();
        box.Do("run 1");
        Object.Destroy(Camera.main.gameObject);
        box.Do("run 1");
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        box.Do("run 2");
        // Once a new camera replaces the destroyed one, the controller puts its emitter 14 m above
        // it and the rate climbs to 2000–2200 within 2 s.
        Assert.Equal(camera.transform.position + Vector3.up * 14f, Rain.transform.position);
        Assert.InRange(Rain.emission.rateOverTime.constant, 2000f, 2200f);
    }

    [Fact]
    public void A_preset_missing_from_OverClouds_list_falls_back_to_its_target_precipitation()
    {
        using var box = new Sandbox();
        OverCloud.instance.activePreset = "Storm";
        box.Do("run 1");
        // Drizzle is not in OverCloud's preset list, so OverCloud.target is used instead; its 1.00
        // gives the full 8000 rate.
        OverCloud.instance.activePreset = "Drizzle";
        box.Do("run 10");
        Assert.Contains("Could not find preset 'Drizzle', using OverCloud.target = 1.00", box.Log);
        Assert.Equal(8000f, Rain.emission.rateOverTime.constant, 0);
    }

    [Fact]
    public void The_rain_section_shows_the_weather_writes_its_entries_and_rebuilds_and_resets_the_rain()
    {
        using var box = new Sandbox();
        Open(box);
        // Until a preset with precipitation is applied, the section shows this warning.
        Assert.Contains("label <color=yellow>No precipitation in current weather</color>", Texts);
        foreach (var (label, value) in new[] { ("Emission Rate:", 12000f), ("Speed: 15 -", 10f), ("Transparency:", 0.5f), ("Drop Size:", 0.03f),
                                               ("Gravity:", 2.5f), ("Area Size:", 50f), ("Rain Sound Volume:", 0.8f) })
            box.Do($"slide {Slider(label)} {value}");
        // Both speed sliders follow one label, which after the first slide reads Speed: 10 -; plus
        // one gives the number of the SpeedMax slider after it.
        box.Do($"slide {Slider("Speed: 10 -") + 1} 30", "click Collision (stops at roofs)");
        string cfg = box.Config(Guid);
        foreach (string entry in new[] { "EmissionRate = 12000", "SpeedMin = 10", "SpeedMax = 30", "Alpha = 0.5", "DropSize = 0.03",
                                         "Gravity = 2.5", "AreaSize = 50", "Volume = 0.8", "EnableCollision = False" })
            Assert.Contains(entry, cfg);

        var old = Rain;
        box.Do("click Recreate Rain");
        // Recreate Rain destroys the old particle system, so Unity's == reports the old reference
        // as null; the new one carries the saved values.
        Assert.True(old == null);
        Assert.Equal((10f, 30f, 2.5f), (Rain.main.startSpeed.constantMin, Rain.main.startSpeed.constantMax, Rain.main.gravityModifier.constant));
        // An Area Size of 50 becomes a shape radius of 25.
        Assert.Equal((25f, 100f, false), (Rain.shape.radius, Rain.shape.length, Rain.collision.enabled));

        Weather(box, "Rain");
        // Reset to Defaults writes the defaults back, and with Rain applied the section shows
        // precipitation 0.60 instead of the warning.
        Assert.Contains("label OverCloud Precipitation: 0.60", box.Do("click Reset to Defaults", "screen"));
        Assert.DoesNotContain("label <color=yellow>No precipitation in current weather</color>", Texts);
        foreach (string entry in new[] { "EmissionRate = 8000", "SpeedMin = 15", "SpeedMax = 22", "Gravity = 1.8", "AreaSize = 40", "EnableCollision = True" })
            Assert.Contains(entry, box.Config(Guid));
    }

    [Fact]
    public void F8_forces_full_rain_at_once()
    {
        using var box = new Sandbox();
        Open(box);
        Weather(box, "Rain");
        // F8 brings the rate near the full 8000 at once, although Rain alone would give 2880.
        box.Do("run 5", "key F8");
        Assert.Contains("[SimpleRainMaker] Forced rain on - Emission:8000 | Playing:True", box.Log);
        Assert.True(Rain.isPlaying);
        Assert.InRange(Rain.emission.rateOverTime.constant, 7500f, 8000f);
    }

    [Fact]
    public void F9_toggles_the_rain_tweaker_whose_Apply_Changes_rebuilds_and_Reset_to_Defaults_resets()
    {
        using var box = new Sandbox();
        // F9 shows the tweaker without the OverControl window open, and Apply Changes rebuilds the
        // rain with the gravity slid here.
        box.Do("run 0.5", "key F9");
        var tweaker = Area("Rain Tweaker");
        box.Do($"slide {Sandbox.Slider(tweaker, "Gravity:")} 2.2", $"slide {Sandbox.Slider(tweaker, "Height:")} 20", "click Apply Changes");
        Assert.Equal(2.2f, Rain.main.gravityModifier.constant);
        // The tweaker's Reset to Defaults writes the defaults, including Height = 35 in place of
        // the 20 slid above.
        box.Do("click Reset to Defaults");
        string cfg = box.Config(Guid);
        foreach (string entry in new[] { "EmissionRate = 8000", "SpeedMin = 15", "SpeedMax = 22", "Gravity = 1.8", "AreaSize = 40", "Height = 35" })
            Assert.Contains(entry, cfg);
        box.Do("key F9");
        Assert.Null(Area("Rain Tweaker"));
    }

    [Fact]
    public void RightShift_and_F11_held_show_the_debug_panel()
    {
        using var box = new Sandbox();
        // F11 alone draws nothing. The panel draws only on a frame where RightShift is held with
        // F11, and it is gone on the next frame without them.
        box.Do("run 0.5", "key F11");
        Assert.Null(Area("SimpleRainMaker Debug"));
        box.Do("key RightShift F11");
        Assert.Contains("label Weather: Clear", Sandbox.Texts(Area("SimpleRainMaker Debug")));
        box.Do("run 0.1");
        Assert.Null(Area("SimpleRainMaker Debug"));
    }
}
