/*
 * Draws a draggable IMGUI window that lists the buttons held by ToolbarManager.Instance, ten per
 * page, and only once the local player is ready. Start seeds the window position from Plugin's
 * config entries. OnGUI builds the shared button style once and passes drawing to DrawWindowSafe,
 * which wraps DrawWindow so an exception is logged instead of breaking the GUI pass. DrawWindow
 * sizes the window from the visible row count, draws the rows and the page bar, makes the window
 * draggable, writes its position back to the config, and snaps it to a nearby screen edge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KitHackModToolbar
{
    public class FloatingToolbarUI : MonoBehaviour
    {
        /// <summary>
        /// Position persists through the config. Width and height are recomputed on every draw, so
        /// the 220x200 size set in Start only lasts while there are no buttons.
        /// </summary>
        private Rect windowRect;
        /// <summary>
        /// Zero-based page index. DrawWindow clamps it on every draw, so removing buttons cannot
        /// leave it past the last page.
        /// </summary>
        private int currentPage = 0;

        private const float Padding = 6f;
        private const float ButtonHeight = 28f;
        private const float ButtonSpacing = 4f;
        private const float PageBarHeight = 26f;
        private const float DockThreshold = 50f;
        private const int ButtonsPerPage = 10;

        private GUIStyle modButtonStyle;

        private void Start()
        {
            // The fallbacks only apply if the config entries are still null. Plugin binds both
            // with a default of 60 before adding this component.
            float x = Plugin.cfgPosX?.Value ?? 60f;
            float y = Plugin.cfgPosY?.Value ?? 120f;

            windowRect = new Rect(x, y, 220f, 200f);
        }

        private bool IsPlayerReady()
        {
            Player p = GameLogic.LocalPlayer;
            return p != null
                && p.isLocalPlayer
                && p.Avatar != null
                && p.OnViewStart != null;
        }

        private void OnGUI()
        {
            if (!IsPlayerReady())
                return;

            // Built lazily here because GUI.skin can only be read during OnGUI.
            if (modButtonStyle == null)
            {
                modButtonStyle = new GUIStyle(GUI.skin.button)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 13,
                    fixedHeight = ButtonHeight,
                    padding = new RectOffset(10, 10, 6, 6)
                };
            }

            // GUI.Window returns the rect after any drag, so assigning it back keeps windowRect
            // current.
            windowRect = GUI.Window(
                1293871,
                windowRect,
                DrawWindowSafe,
                string.Empty
            );
        }

        private void DrawWindowSafe(int id)
        {
            try
            {
                DrawWindow(id);
            }
            catch (Exception e)
            {
                Debug.LogError($"[KitHackToolbar] UI exception: {e}");
            }
        }

        private void DrawWindow(int id)
        {
            if (ToolbarManager.Instance == null ||
                ToolbarManager.Instance.Buttons == null)
                return;

            // Copies the list so nulls can be filtered out without touching the manager's list.
            // The row count then stays fixed for this frame even if a click callback registers
            // another button.
            List<ToolbarManager.ToolbarButton> buttons =
                new List<ToolbarManager.ToolbarButton>(ToolbarManager.Instance.Buttons);

            buttons.RemoveAll(b => b == null);

            // With no buttons the window is still draggable and saved, but it keeps its previous
            // size and is not docked.
            if (buttons.Count == 0)
            {
                GUI.Label(new Rect(10, 25, 200, 20), "No toolbar buttons.");
                GUI.DragWindow();
                SavePosition();
                return;
            }

            // Example: with 23 buttons, CeilToInt(2.3) gives 3 pages. On page index 2, start is
            // 20, end is 23 and visibleCount is 3.
            int totalPages = Mathf.CeilToInt(buttons.Count / (float)ButtonsPerPage);
            currentPage = Mathf.Clamp(currentPage, 0, Mathf.Max(0, totalPages - 1));

            int start = currentPage * ButtonsPerPage;
            int end = Mathf.Min(start + ButtonsPerPage, buttons.Count);
            int visibleCount = end - start;

            // Example: 3 rows give 3 * 32 = 96, and 6 + 96 + 26 + 6 = 134 px of height.
            float contentHeight = visibleCount * (ButtonHeight + ButtonSpacing);
            windowRect.height = Padding + contentHeight + PageBarHeight + Padding;

            float buttonWidth = 180f;
            windowRect.width = buttonWidth + Padding * 2f;

            // Centres the 180 px buttons: (192 - 180) / 2 = 6.
            float offsetX = (windowRect.width - buttonWidth) * 0.5f;
            float startY = Padding;
            int row = 0;

            for (int i = start; i < end; i++)
            {
                ToolbarManager.ToolbarButton btn = buttons[i];
                string label = string.IsNullOrEmpty(btn.ModId) ? "Unknown Mod" : btn.ModId;

                Rect rect = new Rect(offsetX, startY + row * (ButtonHeight + ButtonSpacing), buttonWidth, ButtonHeight);

                // Draws a faint translucent box behind each button. The colour is reset to white
                // so later controls are not tinted.
                GUI.color = new Color(1f, 1f, 1f, 0.12f);
                GUI.Box(rect, GUIContent.none);
                GUI.color = Color.white;

                if (GUI.Button(rect, label, modButtonStyle))
                {
                    // The callback is wrapped so that one failing handler does not stop the
                    // remaining rows and the page bar from drawing.
                    try
                    {
                        btn.OnClick?.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"[KitHackToolbar] Button callback failed: {e}");
                    }
                }

                row++;
            }

            DrawPageBar(totalPages);

            // DragWindow is called after the controls so the buttons get mouse events first. The
            // position saved here is taken before ApplyDocking moves the rect.
            GUI.DragWindow();
            SavePosition();
            ApplyDocking();
        }

        private void DrawPageBar(int totalPages)
        {
            // Window-local coordinates that place the bar in the bottom PageBarHeight of the
            // window.
            Rect barRect = new Rect(0f, windowRect.height - PageBarHeight, windowRect.width, PageBarHeight);

            GUILayout.BeginArea(barRect);
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            // Disables the arrow when it has no page to move to. GUI.enabled is reset afterwards
            // so later controls stay interactive.
            GUI.enabled = currentPage > 0;
            if (GUILayout.Button("◀", GUILayout.Width(24f)))
                currentPage--;
            GUI.enabled = true;

            GUILayout.Label($" {currentPage + 1} / {Mathf.Max(1, totalPages)} ");

            GUI.enabled = currentPage < totalPages - 1;
            if (GUILayout.Button("▶", GUILayout.Width(24f)))
                currentPage++;
            GUI.enabled = true;

            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }

        private void SavePosition()
        {
            // The null checks let the window run even if the config entries were never bound.
            if (Plugin.cfgPosX != null)
                Plugin.cfgPosX.Value = windowRect.x;
            if (Plugin.cfgPosY != null)
                Plugin.cfgPosY.Value = windowRect.y;
        }

        private void ApplyDocking()
        {
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;

            float distLeft = windowRect.x;
            // A distance is negative when the window extends past that edge, which also falls
            // under the threshold.
            float distRight = screenWidth - (windowRect.x + windowRect.width);
            float distTop = windowRect.y;
            float distBottom = screenHeight - (windowRect.y + windowRect.height);

            float minDist = Mathf.Min(distLeft, distRight, distTop, distBottom);

            if (minDist < DockThreshold)
            {
                // Ties go to left, then right, then top, then bottom, and only one axis is snapped
                // per call. Example: at x=30, y=300 on a 1920x1080 screen, distLeft (30) is the
                // minimum, so x becomes 0.
                if (minDist == distLeft)
                    windowRect.x = 0f;
                else if (minDist == distRight)
                    windowRect.x = screenWidth - windowRect.width;
                else if (minDist == distTop)
                    windowRect.y = 0f;
                else
                    windowRect.y = screenHeight - windowRect.height;
            }
        }
    }
}
