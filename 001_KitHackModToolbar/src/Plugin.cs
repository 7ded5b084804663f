/*
 * Acts as the BepInEx entry point. Awake binds four settings in the "Toolbar" config section,
 * initializes ToolbarManager with the plugin's logger, then attaches FloatingToolbarUI to the
 * plugin's GameObject. The config entries and the manager therefore exist before the UI
 * component's Start or OnGUI reads them.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace KitHackModToolbar
{
    [BepInPlugin(ModGuid, ModName, ModVersion)]
    public class Plugin : BaseUnityPlugin
    {
        public const string ModGuid = "com.rentanix.kithack.toolbar";
        public const string ModName = "KitHack Mod Toolbar";
        public const string ModVersion = "0.3.0";

        /// <summary>
        /// These are static so FloatingToolbarUI can read and write them without a reference to the
        /// plugin.
        /// </summary>
        internal static ConfigEntry<float> cfgPosX;
        internal static ConfigEntry<float> cfgPosY;
        internal static ConfigEntry<bool> cfgExpanded;
        internal static ConfigEntry<bool> cfgHorizontal;

        private void Awake()
        {
            Logger.LogInfo("[KitHackModToolbar] Initializing...");

            cfgPosX = Config.Bind("Toolbar", "PositionX", 60f, "Saved toolbar X position");
            cfgPosY = Config.Bind("Toolbar", "PositionY", 60f, "Saved toolbar Y position");
            cfgExpanded = Config.Bind("Toolbar", "Expanded", true, "Toolbar expanded");
            cfgHorizontal = Config.Bind("Toolbar", "Horizontal", true, "Toolbar orientation");

            // Runs before AddComponent so that Instance is already set when the window first
            // draws.
            ToolbarManager.Initialize(Logger);

            gameObject.AddComponent<FloatingToolbarUI>();

            Logger.LogInfo("[KitHackModToolbar] Ready with Expand + Orientation + Docking.");
        }
    }
}
