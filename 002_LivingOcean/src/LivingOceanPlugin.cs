/*
 * BepInEx entry point that binds the tide, UI and manual-override settings to config entries, then
 * builds one GameObject kept across scene loads to host the tide controller and the toolbar
 * button. Both components get a reference to this plugin and read every setting through its
 * entries, so the entries are bound before either component is added.
 */
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using OC;

namespace LivingOcean
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class LivingOceanPlugin : BaseUnityPlugin
    {
        public const string PluginGuid = "com.kithack.livingocean";
        public const string PluginName = "Living Ocean";
        public const string PluginVersion = "1.2.1";

        private LivingOceanController _controller;

        internal static LivingOceanPlugin Instance;

        internal ConfigEntry<bool> EnableTides;
        internal ConfigEntry<float> ConfigTideAmplitude;
        internal ConfigEntry<float> ConfigTidePeriod;
        internal ConfigEntry<float> ConfigTideMultiplier;

        internal ConfigEntry<bool> ShowUI;
        internal ConfigEntry<KeyCode> ToggleUIKey;

        internal ConfigEntry<bool> AllowManualOverride;
        internal ConfigEntry<float> ManualSeaState;
        internal ConfigEntry<float> ManualTideMultiplier;

        private void Awake()
        {
            Instance = this;

            EnableTides = Config.Bind("Tides", "EnableTides", true,
                "Enable animated ocean tides.");

            ConfigTideAmplitude = Config.Bind("LiveTuning", "TideAmplitudeMeters", 2f,
                "Base tide amplitude in meters.");

            ConfigTidePeriod = Config.Bind("LiveTuning", "TidePeriodMinutes", 360f,
                "Time for a full tide cycle in minutes.");

            ConfigTideMultiplier = Config.Bind("LiveTuning", "BaseTideMultiplier", 1f,
                "Baseline multiplier applied to tide strength.");

            ShowUI = Config.Bind("UI", "ShowUI", true,
                "Show the Living Ocean UI panel.");

            ToggleUIKey = Config.Bind("UI", "ToggleUIKey", KeyCode.F9,
                "Toggle the LivingOcean UI.");

            AllowManualOverride = Config.Bind("Manual", "AllowManualOverride", false,
                "Allow manual tide override.");

            ManualSeaState = Config.Bind("Manual", "ManualSeaState", 0.5f,
                "Manual sea state intensity.");

            ManualTideMultiplier = Config.Bind("Manual", "ManualTideMultiplier", 1f,
                "Manual tide multiplier.");

            Logger.LogInfo("[Living Ocean] Initializing…");

            // A separate object marked persistent, so the controller outlives scene changes; its
            // OnEnable marks it again.
            GameObject go = new GameObject("LivingOceanController");
            DontDestroyOnLoad(go);

            _controller = go.AddComponent<LivingOceanController>();
            // The controller's OnEnable only starts the ocean search, which does not read Plugin,
            // and its Update returns before reading Plugin until an ocean is found.
            _controller.Plugin = this;

            // Setup toolbar button
            go.AddComponent<LivingOceanToolbar>().Plugin = this;
        }

        private void OnDestroy()
        {
            // Destroying the shared GameObject also removes the toolbar component hosted on it.
            if (_controller != null)
                Destroy(_controller.gameObject);
        }
    }
}
