// Stand-in of the weather system that the game bundles (OC.OverCloud, OC.OverCloudProbe): a plain
// clock and weather preset list, not the sky renderer.
using System;
using UnityEngine;

namespace OC
{
    public class OverCloud : MonoBehaviour
    {
        [Serializable]
        public class WeatherPreset
        {
            public string name;
            public float precipitation;
        }

        [Serializable]
        public class TimeOfDay
        {
            public bool enable = true;
            public bool play = true;
            public float playSpeed = 1f;
            /// <summary>Hour of the day, 0 to 24.</summary>
            public double time = 12.0;
        }

        public static OverCloud instance { get; private set; }
        public static TimeOfDay timeOfDay { get; private set; }
        public static WeatherPreset current { get; private set; }
        public static WeatherPreset target { get; private set; }

        public string activePreset = "Clear";

        WeatherPreset[] m_Presets =
        {
            new WeatherPreset { name = "Clear" },
            new WeatherPreset { name = "Broken" },
            new WeatherPreset { name = "Overcast" },
            new WeatherPreset { name = "Foggy" },
            new WeatherPreset { name = "Rain", precipitation = 0.6f },
            new WeatherPreset { name = "Storm", precipitation = 1f },
        };

        float m_SunDot;

        void Awake()
        {
            instance = this;
            timeOfDay = new TimeOfDay();
            current = new WeatherPreset { name = activePreset };
            target = new WeatherPreset { name = activePreset };
        }

        // The clock runs playSpeed seconds a second; the sun is overhead (1) at noon and under the
        // feet (-1) at midnight; current and target take the values of the preset activePreset names.
        void Update()
        {
            if (timeOfDay.enable && timeOfDay.play)
                timeOfDay.time = (timeOfDay.time + Time.deltaTime * timeOfDay.playSpeed / 3600.0) % 24.0;
            m_SunDot = -(float)Math.Cos(timeOfDay.time / 24.0 * 2.0 * Math.PI);
            WeatherPreset preset = Array.Find(m_Presets, p => p.name == activePreset);
            if (preset == null) return;
            target.name = current.name = preset.name;
            target.precipitation = current.precipitation = preset.precipitation;
        }
    }

    /// <summary>The weather at the camera: its rain follows the current precipitation.</summary>
    public class OverCloudProbe : MonoBehaviour
    {
        public float rain;

        void Update() => rain = OverCloud.current?.precipitation ?? 0f;
    }
}
