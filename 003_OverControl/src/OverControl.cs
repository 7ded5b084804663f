using UnityEngine;
using BepInEx.Configuration;
using OC;

namespace OverControl
{
    [BepInEx.BepInPlugin ( "com.kithack.overcontrol", "OverControl", "0.5.3" )]
    public class OverControlPlugin : BepInEx.BaseUnityPlugin
    {
        /// <summary>
        /// Exposed statically so other components can bind entries to the plugin's config file. The
        /// value is null until Awake runs.
        /// </summary>
        public static ConfigFile ConfigFile { get; private set; }

        private bool _ready = false;

        void Awake ( )
        {
            // Store config reference for static access
            ConfigFile = Config;

            Logger.LogInfo ( "[OverControl] Loaded — waiting for game systems..." );

            // Create the bootstrap watcher that waits for all dependencies
            gameObject.AddComponent<OverControlBootstrap> ( );
        }
    }

    // ─────────────────────────────────────────────────────────────────
    //  CHECKPOINT: Wait for all game systems to be ready
    // ─────────────────────────────────────────────────────────────────

    internal class OverControlBootstrap : MonoBehaviour
    {
        bool _initialized = false;
        float _nextCheck = 0f;

        void Update ( )
        {
            if ( _initialized ) return;

            // Check every 0.25s
            if ( Time.time < _nextCheck ) return;
            // Polling only every 0.25 s keeps the per-frame cost low while waiting.
            _nextCheck = Time.time + 0.25f;

            // ── Check 1: Camera exists ──
            if ( !Camera.main ) return;

            // ── Check 2: OverCloud is initialized ──
            if ( OverCloud.instance == null ) return;

            // ── Check 3: KitHack Toolbar is ready ──
            if ( KitHackModToolbar.ToolbarManager.Instance == null ) return;

            // ── All systems ready — initialize our components ──
            Initialize ( );
        }

        void Initialize ( )
        {
            // The flag is set first so that Update never runs Initialize a second time.
            _initialized = true;

            Debug.Log ( "[OverControl] All dependencies ready — initializing." );

            // Create UI and controller objects now that everything's loaded
            var ui = new GameObject ( "OverControlUI" );
            // DontDestroyOnLoad lets these objects survive scene changes. Without it, the window
            // and the controllers would vanish on the next load.
            DontDestroyOnLoad ( ui );
            ui.AddComponent<OverControlUI> ( );

            var toolbar = new GameObject ( "OverControlToolbar" );
            DontDestroyOnLoad ( toolbar );
            toolbar.AddComponent<OverControlToolbar> ( );

            var rain = new GameObject ( "SimpleRainMaker" );
            DontDestroyOnLoad ( rain );
            rain.AddComponent<SimpleRainMaker> ( );

            var nightAmbient = new GameObject ( "NightAmbientOverride" );
            DontDestroyOnLoad ( nightAmbient );
            nightAmbient.AddComponent<NightLightingClamp> ( );

            Debug.Log ( "[OverControl] Startup complete." );
        }
    }
}
