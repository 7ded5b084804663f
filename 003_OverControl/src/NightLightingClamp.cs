/*
 * Reads OverCloud's private sun-angle field by reflection and each frame eases ambient and
 * reflection intensity toward moonlit levels as the sun drops. Awake caches the field and binds
 * three config entries, copying their values once into public static settings that the UI sliders
 * later change directly. If the field cannot be found, or no OverCloud instance exists, Update
 * returns early and leaves the render settings as they are.
 */
using UnityEngine;
using System.Reflection;
using BepInEx.Configuration;
using OC;

namespace OverControl
{
    /// <summary>
    /// Lowers ambient lighting and reflections at night, based on
    /// OverCloud's sun angle (SunDot).
    /// </summary>
    public class NightLightingClamp : MonoBehaviour
    {
        static FieldInfo _sunDotField;

        // Settable at runtime via NightLightingClamp.MoonAmbient = x;
        public static float MoonAmbient       = 0.08f;
        public static float MoonReflection     = 0.05f;
        /// <summary>
        /// Multiplies Time.deltaTime in each lerp, so 0.6 at 60 fps closes 1% of the remaining gap
        /// per frame.
        /// </summary>
        public static float LerpSpeed          = 0.6f;

        // Config entries — persisted to BepInEx config file
        static ConfigEntry<float> _cfgMoonAmbient;
        static ConfigEntry<float> _cfgMoonReflection;
        static ConfigEntry<float> _cfgLerpSpeed;

        void Awake ( )
        {
            // Cache SunDot field
            _sunDotField = typeof ( OverCloud ).GetField ( "m_SunDot",
                BindingFlags.Instance | BindingFlags.NonPublic );

            if ( _sunDotField == null )
                Debug.LogWarning ( "[NightLightingClamp] m_SunDot not found — lighting clamp disabled" );

            // Initialize BepInEx config
            var cfg = OverControlPlugin.ConfigFile;
            // ConfigFile is set in the plugin's Awake; when it is null, the static defaults above
            // stay in force.
            if ( cfg != null )
            {
                // Bind returns the entry with any value already saved under this section and key,
                // or else the given default.
                _cfgMoonAmbient = cfg.Bind ( "Lighting.Night", "MoonAmbient", 0.08f,
                    new ConfigDescription (
                        "How bright moonlit nights are (0 = pitch black, 1 = daylight)",
                        new AcceptableValueRange<float> ( 0f, 0.3f ) ) );
                _cfgMoonReflection = cfg.Bind ( "Lighting.Night", "MoonReflection", 0.05f,
                    new ConfigDescription (
                        "How much the sky reflects on water at night",
                        new AcceptableValueRange<float> ( 0f, 0.3f ) ) );
                _cfgLerpSpeed = cfg.Bind ( "Lighting.Night", "TransitionSpeed", 0.6f,
                    new ConfigDescription (
                        "How fast lighting transitions between day and night",
                        new AcceptableValueRange<float> ( 0.1f, 2.0f ) ) );

                MoonAmbient     = _cfgMoonAmbient.Value;
                MoonReflection  = _cfgMoonReflection.Value;
                LerpSpeed       = _cfgLerpSpeed.Value;

                Debug.Log ( $"[NightLightingClamp] Loaded config: Ambient={MoonAmbient:F2} Reflection={MoonReflection:F2}" );
            }
            else
            {
                Debug.LogWarning ( "[NightLightingClamp] ConfigFile not available — using defaults" );
            }
        }

        /// <summary>
        /// Binds the same three keys as Awake with other descriptions and copies their values into
        /// the statics; does nothing when there is no config file.
        /// </summary>
        void InitializeConfig ( )
        {
            var cfg = OverControlPlugin.ConfigFile;
            if ( cfg == null ) return;

            _cfgMoonAmbient    = cfg.Bind ( "Lighting.Night", "MoonAmbient", 0.08f,
                new ConfigDescription (
                    "How bright moonlit nights are (lower = darker)",
                    new AcceptableValueRange<float> ( 0f, 0.3f ) ) );
            _cfgMoonReflection = cfg.Bind ( "Lighting.Night", "MoonReflection", 0.05f,
                new ConfigDescription (
                    "Night reflection intensity (water glow control)",
                    new AcceptableValueRange<float> ( 0f, 0.3f ) ) );
            _cfgLerpSpeed      = cfg.Bind ( "Lighting.Night", "TransitionSpeed", 0.6f,
                new ConfigDescription (
                    "How fast day/night clamping transitions",
                    new AcceptableValueRange<float> ( 0.1f, 2.0f ) ) );

            MoonAmbient     = _cfgMoonAmbient.Value;
            MoonReflection  = _cfgMoonReflection.Value;
            LerpSpeed       = _cfgLerpSpeed.Value;
        }

        /// <summary>
        /// Falls back to 1, full sun, so both lerp targets would resolve to 1.0 with no dimming.
        /// </summary>
        float GetSunDot ( )
        {
            if ( OverCloud.instance == null || _sunDotField == null )
                return 1f;
            // The cast unboxes the boxed field value, so it holds only while m_SunDot is a float.
            return ( float ) _sunDotField.GetValue ( OverCloud.instance );
        }

        void Update ( )
        {
            if ( OverCloud.instance == null || _sunDotField == null )
                return;

            // sunDot is scaled by 1.2 and clamped: 0.25 gives 0.3, so the ambient target is 0.08 +
            // 0.92 × 0.3 ≈ 0.36; a sunDot of about 0.834 or more gives full 1.0, and zero or
            // negative gives the moon values.
            float sunDot = GetSunDot ( );

            // Sun contribution: 0 = night, 1 = day
            float moonContribution = Mathf.Clamp01 ( sunDot * 1.2f );

            // During day: clamp values stay HIGH (no reduction)
            // At night: clamp values drop DOWN to set moonlit levels
            float targetAmbient = Mathf.Lerp ( MoonAmbient, 1.0f, moonContribution );
            float targetReflection = Mathf.Lerp ( MoonReflection, 1.0f, moonContribution );

            // Smooth transition
            RenderSettings.ambientIntensity = Mathf.Lerp (
                RenderSettings.ambientIntensity,
                targetAmbient,
                Time.deltaTime * LerpSpeed );

            // Both lerps start from the current RenderSettings value, so whatever other code set
            // this frame is pulled toward the target rather than replaced.
            RenderSettings.reflectionIntensity = Mathf.Lerp (
                RenderSettings.reflectionIntensity,
                targetReflection,
                Time.deltaTime * LerpSpeed );
        }
    }
}
