/*
 * Builds a solid-color 32×32 icon and registers a toolbar button that toggles the plugin's ShowUI
 * setting.
 */
using UnityEngine;
using KitHackModToolbar;

namespace LivingOcean
{
    public class LivingOceanToolbar : MonoBehaviour
    {
        private Texture2D _icon;
        public LivingOceanPlugin Plugin;

        private void Awake()
        {
            _icon = new Texture2D(32, 32);
            // The float components are cast straight to bytes, giving an opaque 20,130,255 fill
            // across all 1024 pixels.
            var col = new Color(20, 130, 255);
            var pixels = new Color32[1024];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color32((byte)col.r, (byte)col.g, (byte)col.b, 255);
            _icon.SetPixels32(pixels);
            _icon.Apply();

            ToolbarManager.Instance?.RegisterButton(
                "LivingOcean",
                "Main",
                _icon,
                () => Plugin.ShowUI.Value = !Plugin.ShowUI.Value
            );
        }
    }
}
