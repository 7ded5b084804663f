/*
 * Drives the OverControl window through Sandbox commands and checks what it changes: OverCloud's
 * time of day, the active weather preset, the auto-weather log lines, and the ambient and
 * reflection intensities in RenderSettings. Each test builds a fresh Sandbox, opens the window
 * with Open, clicks controls and slides sliders found by their label, runs simulated time and
 * reads the drawn controls back through Texts. Texts and Slider look the window up again on every
 * call, so they always see the latest drawing. RainTests reaches these static helpers through a
 * static using.
 */
using System.Linq;
using OC;
using UnityEngine;
using Xunit;

public class OverControlTests
{
    /// <summary>
    /// Sandbox.Config reads this value plus .cfg, and WithConfig writes a file of that name before
    /// the plug-in starts.
    /// </summary>
    const string Guid = "com.kithack.overcontrol";

    internal static string[] Texts => Sandbox.Texts(Sandbox.Window("OverControl"));

    /// <summary>
    /// Gives the number of the first slider drawn after the label starting with this text, which is
    /// what the slide command takes.
    /// </summary>
    internal static int Slider(string label) => Sandbox.Slider(Sandbox.Window("OverControl"), label);

    /// <summary>
    /// The toolbar window shows only once the local player is ready, so the player is spawned and a
    /// frame run before the click; the second run lets the window draw.
    /// </summary>
    internal static string Open(Sandbox box) => box.Do("spawn", "run 0.1", "click OverControl", "run 0.1");

    [Fact]
    public void The_toolbar_button_opens_the_window_and_auto_time_pushes_its_speed_every_frame()
    {
        using var box = new Sandbox();
        Open(box);
        Assert.Contains("toggle [x] Auto Time Enabled", Texts);
        box.Do($"slide {Slider("Speed:")} 3600", "run 0.1");
        double before = OverCloud.timeOfDay.time;
        box.Do("run 2");
        // Two seconds at speed 3600 is 7200 s, so the clock moves by 2.0 hours.
        Assert.Equal(before + 2.0, OverCloud.timeOfDay.time, 2);
        (OverCloud.timeOfDay.enable, OverCloud.timeOfDay.play, OverCloud.timeOfDay.playSpeed) = (false, false, 1f);
        box.Do("run 0.1");
        Assert.Equal((true, true, 3600f), (OverCloud.timeOfDay.enable, OverCloud.timeOfDay.play, OverCloud.timeOfDay.playSpeed));
        Assert.Contains($"label Time: {OverCloud.timeOfDay.time:0.00} hours", Texts);
        Assert.Contains("button [Apply Time] (disabled)", Texts);
        // While auto time runs, the manual time controls are drawn disabled, so the slide command
        // reports that it finds no enabled slider.
        Assert.Contains("no enabled slider", box.Do($"slide {Slider("Time:")} 5"));

        box.Do("click OverControl");
        Assert.Null(Sandbox.Window("OverControl"));
    }

    [Fact]
    public void With_auto_time_off_the_time_slider_and_Apply_Time_set_the_hour()
    {
        using var box = new Sandbox();
        Open(box);
        // With auto time off, play stops and the Time slider sets the hour directly.
        box.Do("click Auto Time Enabled", $"slide {Slider("Time:")} 20");
        Assert.False(OverCloud.timeOfDay.play);
        Assert.Equal(20.0, OverCloud.timeOfDay.time, 3);
        OverCloud.timeOfDay.time = 3.0;
        // The hour was changed outside the window; Apply Time writes the slider's 20 again, and
        // with play off it holds through a second.
        box.Do("click Apply Time", "run 1");
        Assert.Equal(20.0, OverCloud.timeOfDay.time, 3);
    }

    [Fact]
    public void A_preset_cell_then_Apply_Weather_sets_the_active_preset()
    {
        using var box = new Sandbox();
        Open(box);
        box.Do("click Storm");
        // Clicking the cell only selects Storm; the active preset stays Clear until Apply Weather.
        Assert.Equal("Clear", OverCloud.instance.activePreset);
        Assert.Contains("cell [x] Storm", box.Do("click Apply Weather", "screen"));
        Assert.Equal("Storm", OverCloud.instance.activePreset);
        Assert.Contains("label Current: Storm", Texts);
    }

    [Fact]
    public void Auto_weather_picks_a_preset_each_interval_and_switching_it_restarts_the_countdown()
    {
        using var box = new Sandbox();
        Open(box);
        // After 25 s of a 30 s interval, auto weather is switched off and on; without a restart, a
        // pick would fall within the next 25 s.
        box.Do($"slide {Slider("Change Interval:")} 30", "run 25", "click Auto Weather (Random)", "click Auto Weather (Random)", "run 25");
        Assert.DoesNotContain("Auto Weather ->", box.Log);
        // Six more seconds brings the restarted countdown to 31 s, past 30, so exactly one pick is
        // logged, naming the preset now active.
        box.Do("run 6");
        string[] picks = box.Log.Split('\n').Where(l => l.StartsWith("[OverControl] Auto Weather -> ")).ToArray();
        Assert.Equal("[OverControl] Auto Weather -> " + OverCloud.instance.activePreset, Assert.Single(picks));
    }

    [Fact]
    public void Night_lowers_ambient_and_reflection_to_the_configured_moon_levels_and_day_brings_them_back()
    {
        using var box = Sandbox.WithConfig(Guid, "[Lighting.Night]\nMoonAmbient = 0.12\nMoonReflection = 0.2\nTransitionSpeed = 2\n");
        Open(box);
        // Hour 0 is night; after 10 s at transition speed 2, both intensities have reached the
        // saved moon levels.
        box.Do("click Auto Time Enabled", $"slide {Slider("Time:")} 0", "run 10");
        Assert.Equal((0.12, 0.2), (System.Math.Round(RenderSettings.ambientIntensity, 3), System.Math.Round(RenderSettings.reflectionIntensity, 3)));
        Assert.Contains("ambient 0.120, reflection 0.200", box.Do("state"));
        box.Do($"slide {Slider("Time:")} 12", "run 10");
        Assert.Equal((1.0, 1.0), (System.Math.Round(RenderSettings.ambientIntensity, 3), System.Math.Round(RenderSettings.reflectionIntensity, 3)));
    }

    [Fact]
    public void The_night_sliders_and_Night_Defaults_set_the_moon_levels()
    {
        using var box = new Sandbox();
        Open(box);
        box.Do("click Auto Time Enabled", $"slide {Slider("Time:")} 0", $"slide {Slider("Moon Ambient:")} 0.25", $"slide {Slider("Transition Speed:")} 2", "run 10");
        Assert.Equal(0.25, RenderSettings.ambientIntensity, 3);
        // Night Defaults sets moon ambient back to 0.08 and transition speed to 0.60, and the test
        // waits 15 s at that slower speed.
        box.Do("click Night Defaults", "run 15");
        Assert.Equal(0.08, RenderSettings.ambientIntensity, 3);
        Assert.Contains("label Transition Speed: 0.60", Texts);
    }
}
