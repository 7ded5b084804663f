/*
 * Checks the floating toolbar's manager and window: button registration, the window appearing
 * after spawn, callbacks and their failures, paging, and dragging with a saved position and edge
 * snapping. The window is found by its fixed id. Its buttons are read from the drawn controls,
 * skipping one-character buttons, which are the page arrows. A drag writes the position to the
 * toolbar's config, and a new Sandbox on the same folder reads it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KitHackModToolbar;
using UnityEngine;
using Xunit;

public class ToolbarTests
{
    /// <summary>
    /// The id the toolbar window is drawn with, used both to find it and to drag it.
    /// </summary>
    const int ToolbarId = 1293871;

    static DrawnWindow Toolbar => Engine.Screen.FirstOrDefault(w => w.Id == ToolbarId);

    static string[] Buttons => Toolbar.Controls.Where(c => c.Kind == "button" && c.Text.Length > 1).Select(c => c.Text).ToArray();

    [Fact]
    public void RegisterButton_adds_a_button_per_call_refuses_empty_ids_and_gives_a_null_icon_white()
    {
        using var box = new Sandbox();
        box.Do("run 0.1");
        var manager = ToolbarManager.Instance;
        // Each accepted call adds a button, and a null icon becomes Texture2D.whiteTexture.
        manager.RegisterButton("OtherMod", "Main", null, () => { });
        // An empty mod id or a null button id is refused with a log line and adds nothing.
        manager.RegisterButton("", "Main", null, () => { });
        manager.RegisterButton("EmptyButton", null, null, () => { });

        Assert.Equal(new[] { "LivingOcean", "OverControl", "OtherMod" }, manager.Buttons.Select(b => b.ModId));
        Assert.Same(Texture2D.whiteTexture, manager.Buttons[2].Icon);
        // Splitting on the message counts its occurrences: once for each of the two refused calls.
        Assert.Equal(2, box.Log.Split("RegisterButton failed: modId or buttonId null.").Length - 1);
        box.Do("spawn", "run 0.1");
        // Buttons are drawn in registration order.
        Assert.Equal(manager.Buttons.Select(b => b.ModId), Buttons);
    }

    [Fact]
    public void Window_shows_once_the_local_player_is_ready_and_a_click_runs_the_callback()
    {
        using var box = new Sandbox();
        box.Do("run 1");
        // Before spawn there is no toolbar window, though Living Ocean's own window already shows.
        Assert.Null(Toolbar);
        Assert.NotNull(Sandbox.Window("Living Ocean"));

        box.Do("spawn", "run 0.1");
        Assert.Equal(new[] { "LivingOcean", "OverControl" }, Buttons);
        box.Do("click LivingOcean", "run 0.1");
        Assert.Null(Sandbox.Window("Living Ocean"));
        // The LivingOcean button hides that window and saves ShowUI = False.
        Assert.Contains("ShowUI = False", box.Config(LivingOcean.LivingOceanPlugin.PluginGuid));
    }

    [Fact]
    public void A_failing_callback_is_logged_and_the_buttons_after_it_still_draw()
    {
        using var box = new Sandbox();
        // The exception is caught and logged, and the buttons after it still draw.
        ToolbarManager.Instance.RegisterButton("Broken", "Main", null, () => throw new InvalidOperationException("boom"));
        ToolbarManager.Instance.RegisterButton("After", "Main", null, () => { });
        box.Do("spawn", "run 0.1", "click Broken");
        Assert.Contains("[KitHackToolbar] Button callback failed: System.InvalidOperationException: boom", box.Log);
        Assert.Contains("After", Buttons);
    }

    [Fact]
    public void Without_buttons_the_window_says_so()
    {
        using var box = new Sandbox(loadPlugins: false);
        // Only the toolbar plug-in is added, so its manager has no buttons.
        new GameObject("KitHack Mod Toolbar").AddComponent<Plugin>();
        box.Do("spawn", "run 0.1");
        Assert.Equal(new[] { "label No toolbar buttons." }, Sandbox.Texts(Toolbar));
    }

    [Fact]
    public void Pages_hold_ten_buttons_with_arrows_disabled_at_the_ends_and_the_page_comes_back_when_buttons_go()
    {
        using var box = new Sandbox();
        box.Do("run 0.1");
        // Two plug-in buttons plus 21 make 23, which is three pages at ten a page: 10, 10 and 3.
        for (int i = 0; i < 21; i++) ToolbarManager.Instance.RegisterButton("Mod" + i, "Main", null, () => { });
        box.Do("spawn", "run 0.1");
        Assert.Equal(10, Buttons.Length);
        Assert.Contains("button [◀] (disabled)", Sandbox.Texts(Toolbar));
        Assert.Contains("label  1 / 3 ", Sandbox.Texts(Toolbar));

        box.Do("click ▶", "click ▶", "run 0.1");
        // Page 3 holds buttons 21 to 23, which are Mod18 to Mod20, and the shorter page makes the
        // window 134 high.
        Assert.Equal(new[] { "Mod18", "Mod19", "Mod20" }, Buttons);
        Assert.Contains("label  3 / 3 ", Sandbox.Texts(Toolbar));
        Assert.Contains("button [▶] (disabled)", Sandbox.Texts(Toolbar));
        Assert.Equal(134f, Toolbar.Rect.height);
        // A disabled arrow offers nothing to click.
        Assert.Contains("nothing to click", box.Do("click ▶"));

        ((List<ToolbarManager.ToolbarButton>)ToolbarManager.Instance.Buttons).RemoveRange(10, 13);
        // Removing 13 of the 23 buttons while on page 3 leaves 10, one page, so the window moves
        // back to page 1 of 1.
        box.Do("run 0.1");
        Assert.Equal(10, Buttons.Length);
        Assert.Contains("label  1 / 1 ", Sandbox.Texts(Toolbar));
    }

    [Fact]
    public void Dragging_saves_the_position_and_the_next_start_opens_there()
    {
        string folder;
        using (var box = new Sandbox())
        {
            // Point 400, 300 is at least 50 px from every edge, so it does not snap and is saved
            // as is.
            box.Do("spawn", "run 0.1", $"drag {ToolbarId} 400 300", "run 0.1");
            string cfg = box.Config(Plugin.ModGuid);
            Assert.Contains("PositionX = 400", cfg);
            Assert.Contains("PositionY = 300", cfg);
            folder = box.ConfigFolder;
        }
        // A new Sandbox on the same folder opens the toolbar where it was dragged.
        using var again = new Sandbox(folder);
        again.Do("spawn", "run 0.1");
        Assert.Equal((400f, 300f), (Toolbar.Rect.x, Toolbar.Rect.y));
    }

    // The two-button window is 192 x 102 on a 1920 x 1080 screen.
    [Theory]
    [InlineData(30, 300, 0, 300)]      // left
    [InlineData(1700, 500, 1728, 500)] // right
    [InlineData(400, 20, 400, 0)]      // top
    [InlineData(400, 950, 400, 978)]   // bottom
    [InlineData(20, 20, 0, 20)]        // left and top tie: left wins
    [InlineData(400, 300, 400, 300)]   // 50 px or more from every edge: stays
    public void Docking_snaps_to_the_nearest_edge_within_50_px(float x, float y, float dockedX, float dockedY)
    {
        using var box = new Sandbox();
        // For x 1700, the 192 px window's right edge is at 1892, 28 px from 1920, so it snaps to
        // 1920 - 192 = 1728. For y 950, 950 + 102 = 1052 is 28 px from 1080, so it snaps to 978.
        box.Do("spawn", "run 0.1", $"drag {ToolbarId} {x} {y}", "run 0.1");
        Assert.Equal((dockedX, dockedY), (Toolbar.Rect.x, Toolbar.Rect.y));
    }
}
