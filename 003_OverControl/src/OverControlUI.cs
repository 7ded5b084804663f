/*
 * Draws a draggable IMGUI window, shown only while the static Visible flag is set, for OverCloud's
 * time of day and weather preset, NightLightingClamp's night statics and the fields of the
 * SimpleRainMaker instance. Sliders write straight into those fields, so changes act while
 * dragging. Update runs whether or not the window is visible: it pushes the auto-time settings
 * into OverCloud's clock every frame and, with auto weather on, applies a random preset after each
 * interval.
 */
using UnityEngine;
using OC;

namespace OverControl
{
    public class OverControlUI : MonoBehaviour
    {
        /// <summary>
        /// Shared with OverControlToolbar, whose button flips it; starts hidden.
        /// </summary>
        public static bool Visible = false;

        /// <summary>
        /// GUILayout.Window returns the moved rect and it is stored back here, so dragging persists
        /// between frames.
        /// </summary>
        private Rect _win = new Rect ( 200, 200, 380, 720 );
        private Vector2 _scroll = Vector2.zero;

        // Time controls
        private float _timeSlider = 12f;
        private bool _autoTime = true;
        /// <summary>
        /// Copied to OverCloud's playSpeed every frame; the slider limits it to 10–5000.
        /// </summary>
        private float _autoSpeed = 1000f;

        // Weather controls
        private readonly string[] _presets = { "Clear", "Broken", "Overcast", "Foggy", "Rain", "Storm" };
        /// <summary>
        /// Index into _presets; the selected name is assigned to activePreset as is.
        /// </summary>
        private int _presetIndex = 0;

        // Auto weather
        private bool _autoWeather = true;
        /// <summary>
        /// Seconds between random preset changes; the slider keeps it within 30–600.
        /// </summary>
        private float _weatherInterval = 180f;
        private float _weatherTimer = 0f;

        void Start ( )
        {
            // Syncs the slider and selection with OverCloud's current state; a preset name not in
            // _presets gives -1 from IndexOf and falls back to Clear.
            _timeSlider = ( float ) OverCloud.timeOfDay.time;

            string cur = OverCloud.instance.activePreset;
            _presetIndex = System.Array.IndexOf ( _presets, cur );
            if ( _presetIndex < 0 ) _presetIndex = 0;
        }

        void Update ( )
        {
            // Auto weather rotation
            if ( _autoWeather && OverCloud.instance != null )
            {
                // The timer only advances while auto weather is on, so with 180 a change comes
                // after 180 seconds of it.
                _weatherTimer += Time.deltaTime;

                if ( _weatherTimer >= _weatherInterval )
                {
                    // Reset to zero instead of subtracting the interval, so any overshoot past the
                    // interval is dropped.
                    _weatherTimer = 0f;
                    PickRandomPreset ( );
                }
            }

            // Keep time ticking + speed applied
            if ( OverCloud.instance != null )
            {
                // Written every frame, so other code changing these is overridden on the next
                // frame; with auto time off, play is false and the clock holds still.
                OverCloud.timeOfDay.enable = true;
                OverCloud.timeOfDay.play = _autoTime;
                OverCloud.timeOfDay.playSpeed = _autoSpeed;
            }
        }

        void OnGUI ( )
        {
            if ( !Visible )
                return;

            // GetInstanceID gives this window an ID distinct from other objects' windows.
            _win = GUILayout.Window (
                GetInstanceID ( ),
                _win,
                DrawWindow,
                "OverControl"
            );
        }

        private void DrawWindow ( int id )
        {
            // Everything below sits in one scroll view, so content taller than the window can be
            // scrolled.
            _scroll = GUILayout.BeginScrollView ( _scroll );

            // TIME CONTROLS
            DrawTimeUI ( );

            GUILayout.Space ( 20 );
            GUILayout.Box ( "", GUILayout.Height ( 1 ) );
            GUILayout.Space ( 10 );

            // WEATHER CONTROLS
            DrawWeatherUI ( );

            GUILayout.Space ( 20 );
            GUILayout.Box ( "", GUILayout.Height ( 1 ) );
            GUILayout.Space ( 10 );

            // RAIN CONTROLS
            DrawRainUI ( );

            GUILayout.EndScrollView ( );

            // Called last with no rect, which makes the whole window a drag area while the
            // controls above still take their own clicks.
            GUI.DragWindow ( );
        }

        // ─────────────────────────────────────────────────────────────────
        //  TIME
        // ─────────────────────────────────────────────────────────────────

        private void DrawTimeUI ( )
        {
            GUILayout.Label ( "<b>Time of Day</b>" );

            _autoTime = GUILayout.Toggle ( _autoTime, " Auto Time Enabled" );

            GUILayout.Label ( $"Speed: {_autoSpeed:0}" );
            _autoSpeed = GUILayout.HorizontalSlider ( _autoSpeed, 10f, 5000f );

            // Greys out the time slider and Apply Time button while auto time runs; restored at
            // the end so the other sections stay usable.
            GUI.enabled = !_autoTime;

            // live readout when auto‑time
            float displayed =
                ( _autoTime && OverCloud.instance != null )
                    ? ( float ) OverCloud.timeOfDay.time
                    : _timeSlider;

            // During auto time the label shows OverCloud's live clock; otherwise it shows the
            // slider value.
            GUILayout.Label ( $"Time: {displayed:0.00} hours" );

            float newVal = GUILayout.HorizontalSlider ( _timeSlider, 0f, 24f );
            // OnGUI runs several times per frame, so time is applied only when the slider actually
            // moved by more than 0.0001 hours.
            if ( Mathf.Abs ( newVal - _timeSlider ) > 0.0001f )
            {
                _timeSlider = newVal;
                if ( !_autoTime )
                    ApplyTime ( _timeSlider );
            }

            if ( GUILayout.Button ( "Apply Time" ) )
                ApplyTime ( _timeSlider );

            GUI.enabled = true;
        }

        // ─────────────────────────────────────────────────────────────────
        //  WEATHER
        // ─────────────────────────────────────────────────────────────────

        private void DrawWeatherUI ( )
        {
            GUILayout.Label ( "<b>Weather</b>" );

            GUILayout.Label ( "Active Preset:" );
            // Three columns give two rows for the six presets; picking one only changes the
            // selection until Apply Weather is pressed.
            _presetIndex = GUILayout.SelectionGrid ( _presetIndex, _presets, 3 );

            if ( GUILayout.Button ( "Apply Weather" ) )
                ApplyPreset ( _presets [ _presetIndex ] );

            GUILayout.Space ( 10 );

            bool autoW = GUILayout.Toggle ( _autoWeather, " Auto Weather (Random)" );
            // Toggling either way restarts the timer, so a full interval passes before the next
            // random change.
            if ( autoW != _autoWeather )
            {
                _autoWeather = autoW;
                _weatherTimer = 0f;
            }

            GUILayout.Label ( $"Change Interval: {_weatherInterval:0}s" );
            _weatherInterval = GUILayout.HorizontalSlider ( _weatherInterval, 30f, 600f );

            // Shows OverCloud's own preset, which can differ from the grid selection until it is
            // applied.
            GUILayout.Label ( "Current: " + ( OverCloud.instance?.activePreset ?? "None" ) );

            DrawLightingUI ( );

            GUILayout.Space ( 20 );
            GUILayout.Box ( "", GUILayout.Height ( 1 ) );
            GUILayout.Space ( 10 );
        }

        // ─────────────────────────────────────────────────────────────────
        //  RAIN
        // ─────────────────────────────────────────────────────────────────

        private void DrawRainUI ( )
        {
            GUILayout.Label ( "<b>Rain Settings</b>" );

            // Without an instance, only this note is drawn and none of the rain controls.
            if ( SimpleRainMaker.Instance == null )
            {
                GUILayout.Label ( "Rain system not initialized" );
                return;
            }

            var rain = SimpleRainMaker.Instance;

            // ── Status info ──
            if ( OverCloud.instance != null && OverCloud.current != null )
            {
                float precip = OverCloud.current.precipitation;
                string preset = OverCloud.instance.activePreset ?? "Unknown";

                GUILayout.BeginHorizontal ( );
                GUILayout.Label ( $"OverCloud Precipitation: {precip:F2}" );
                GUILayout.EndHorizontal ( );

                GUILayout.Label ( $"Preset: {preset}" );

                // Exact comparison: only a precipitation of exactly zero shows the warning.
                if ( precip == 0f )
                {
                    GUILayout.Label ( "<color=yellow>No precipitation in current weather</color>" );
                }

                GUILayout.Space ( 5 );
            }

            // ── Enable/Disable ──
            rain.enabled = GUILayout.Toggle ( rain.enabled, " Rain Enabled" );

            GUILayout.Space ( 5 );
            GUILayout.Label ( "Density & Speed:" );

            // ── Emission Rate (density) ──
            GUILayout.Label ( $"Emission Rate: {rain.rainEmissionRate:F0}" );
            // The slider range is 1000–15000; the new value is assigned on every pass while
            // dragging.
            rain.rainEmissionRate = GUILayout.HorizontalSlider (
                rain.rainEmissionRate,
                1000f,
                15000f
            );

            // ── Speed ──
            GUILayout.Label ( $"Speed: {rain.rainSpeedMin:F0} - {rain.rainSpeedMax:F0}" );
            // The minimum and maximum speeds have separate sliders, 5–30 and 5–35.
            rain.rainSpeedMin = GUILayout.HorizontalSlider (
                rain.rainSpeedMin,
                5f,
                30f
            );
            rain.rainSpeedMax = GUILayout.HorizontalSlider (
                rain.rainSpeedMax,
                5f,
                35f
            );

            GUILayout.Space ( 5 );
            GUILayout.Label ( "Visual:" );

            // ── Alpha (Transparency) ──
            GUILayout.Label ( $"Transparency: {rain.rainAlpha:F2}" );
            rain.rainAlpha = GUILayout.HorizontalSlider (
                rain.rainAlpha,
                0f,
                1f
            );

            // ── Drop Size ──
            GUILayout.Label ( $"Drop Size: {rain.rainDropSize:F3}" );
            rain.rainDropSize = GUILayout.HorizontalSlider (
                rain.rainDropSize,
                0.005f,
                0.05f
            );

            // ── Gravity ──
            GUILayout.Label ( $"Gravity: {rain.rainGravity:F2}" );
            rain.rainGravity = GUILayout.HorizontalSlider (
                rain.rainGravity,
                0.5f,
                3f
            );

            // ── Area Size ──
            GUILayout.Label ( $"Area Size: {rain.rainAreaSize:F0}m" );
            rain.rainAreaSize = GUILayout.HorizontalSlider (
                rain.rainAreaSize,
                10f,
                60f
            );

            GUILayout.Space ( 5 );
            GUILayout.Label ( "Effects:" );

            // ── Collision ──
            rain.enableParticleCollision = GUILayout.Toggle (
                rain.enableParticleCollision,
                " Collision (stops at roofs)"
            );

            GUILayout.Space ( 5 );
            GUILayout.Label ( "Audio:" );

            // ── Audio Volume ──
            GUILayout.Label ( $"Rain Sound Volume: {rain.rainAudioVolume:F2}" );
            rain.rainAudioVolume = GUILayout.HorizontalSlider (
                rain.rainAudioVolume,
                0f,
                1f
            );

            GUILayout.Space ( 5 );

            // ── Recreation button for critical changes ──
            if ( GUILayout.Button ( "Recreate Rain" ) )
            {
                Debug.Log ( "[OverControl] Recreating rain with new settings..." );
                // Calls RecreateRain on the instance; the slider edits above only assign fields.
                rain.RecreateRain ( );
            }

            if ( GUILayout.Button ( "Reset to Defaults" ) )
            {
                // Resets every rain setting shown above except the Rain Enabled toggle.
                rain.rainEmissionRate = 8000f;
                rain.rainDropSize = 0.015f;
                rain.rainAlpha = 0.25f;
                rain.rainAudioVolume = 0.5f;
                rain.rainSpeedMin = 15f;
                rain.rainSpeedMax = 22f;
                rain.rainGravity = 1.8f;
                rain.rainAreaSize = 40f;
                rain.enableParticleCollision = true;
                Debug.Log ( "[OverControl] Rain settings reset to defaults" );
            }
        }

        void DrawLightingUI ( )
        {
            GUILayout.Label ( "<b>Night Lighting</b>" );

            // These statics are what NightLightingClamp.Update reads each frame; the slider ranges
            // match its config ranges, and the new values are assigned only to the statics.
            GUILayout.Label ( $"Moon Ambient: {NightLightingClamp.MoonAmbient:F2}" );
            NightLightingClamp.MoonAmbient = GUILayout.HorizontalSlider (
                NightLightingClamp.MoonAmbient, 0f, 0.3f );

            GUILayout.Label ( $"Moon Reflection: {NightLightingClamp.MoonReflection:F2}" );
            NightLightingClamp.MoonReflection = GUILayout.HorizontalSlider (
                NightLightingClamp.MoonReflection, 0f, 0.3f );

            GUILayout.Label ( $"Transition Speed: {NightLightingClamp.LerpSpeed:F2}" );
            NightLightingClamp.LerpSpeed = GUILayout.HorizontalSlider (
                NightLightingClamp.LerpSpeed, 0.1f, 2.0f );

            if ( GUILayout.Button ( "Night Defaults" ) )
            {
                // Same values as the statics' initializers and the config defaults.
                NightLightingClamp.MoonAmbient    = 0.08f;
                NightLightingClamp.MoonReflection  = 0.05f;
                NightLightingClamp.LerpSpeed       = 0.6f;
            }
        }

        // ─────────────────────────────────────────────────────────────────
        //  APPLY
        // ─────────────────────────────────────────────────────────────────

        private void ApplyTime ( float t )
        {
            if ( OverCloud.instance == null )
                return;

            // The clock is enabled before the time is set; Update keeps it enabled each frame as
            // well.
            OverCloud.timeOfDay.enable = true;
            OverCloud.timeOfDay.time = t;

            Debug.Log ( $"[OverControl] Time applied: {t:0.00}" );
        }

        private void ApplyPreset ( string p )
        {
            if ( OverCloud.instance == null )
                return;

            // The string is assigned as is; callers pass names only from _presets.
            OverCloud.instance.activePreset = p;

            Debug.Log ( "[OverControl] Weather applied: " + p );
        }

        private void PickRandomPreset ( )
        {
            // Range with ints excludes the upper bound, so 0–5 covers all six presets, and the
            // current one may be picked again.
            int idx = UnityEngine.Random.Range ( 0, _presets.Length );
            _presetIndex = idx;
            ApplyPreset ( _presets [ idx ] );

            Debug.Log ( "[OverControl] Auto Weather -> " + _presets [ idx ] );
        }
    }
}
