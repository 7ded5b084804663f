/*
 * Builds a solid 32×32 pale-blue icon and registers a toolbar button that flips OverControlUI's
 * shared Visible flag; if ToolbarManager.Instance is null, no button is registered.
 */
using UnityEngine;
using KitHackModToolbar;

namespace OverControl
{
    public class OverControlToolbar : MonoBehaviour
    {
        private Texture2D _icon;

        void Awake()
        {
            _icon = new Texture2D(32, 32);
            Color32[] pixels = new Color32[32 * 32];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color32(200, 200, 255, 255);
            _icon.SetPixels32(pixels);
            _icon.Apply();

            ToolbarManager.Instance?.RegisterButton(
                "OverControl",
                "Main",
                _icon,
                ToggleUI
            );
        }

        void ToggleUI()
        {
            // OverControlUI.OnGUI checks this flag on each pass, so the window shows or hides on
            // the next one.
            OverControlUI.Visible = !OverControlUI.Visible;
            Debug.Log("[OverControl] UI " + (OverControlUI.Visible ? "Opened" : "Closed"));
        }
    }
}
