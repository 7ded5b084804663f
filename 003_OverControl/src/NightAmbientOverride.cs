/*
 * Each frame while enabled and an OverCloud instance exists, eases RenderSettings.ambientIntensity
 * toward a night or day level chosen from OverCloud's time of day; otherwise it leaves the setting
 * alone.
 */
using UnityEngine;
using OC;

namespace OverControl
{
    public class NightAmbientOverride : MonoBehaviour
    {
        public static NightAmbientOverride Instance;

        public bool enabled = true;
        public float nightStart = 19.5f;
        public float nightEnd = 5.5f;

        public float nightAmbient = 0.08f;
        public float dayAmbient = 1.0f;
        public float lerpSpeed = 1.5f;

        private float _current;

        void Awake ( )
        {
            Instance = this;
            _current = RenderSettings.ambientIntensity;
        }

        void Update ( )
        {
            if ( !enabled || OverCloud.instance == null )
                return;

            float t = ( float ) OverCloud.timeOfDay.time;

            float target = IsNight ( t ) ? nightAmbient : dayAmbient;

            _current = Mathf.Lerp (
                _current,
                target,
                Time.deltaTime * lerpSpeed );

            RenderSettings.ambientIntensity = _current;
        }

        /// <summary>
        /// When nightStart exceeds nightEnd, the window wraps past midnight: with 19.5 and 5.5, t =
        /// 22 and t = 3 are night and t = 12 is not.
        /// </summary>
        bool IsNight ( float t )
        {
            if ( nightStart > nightEnd )
                return t >= nightStart || t <= nightEnd;

            return t >= nightStart && t <= nightEnd;
        }
    }
}
