// Stand-in of the game's own classes that the plug-ins use (GameLogic, Player, the ocean scenery
// and its presets). Plain holders of what the plug-ins read; the host sets them.
using System;
using UnityEngine;

public static class GameLogic
{
    public static Player LocalPlayer;
    public static bool IsWorkshopScene;
}

/// <summary>Ready once it is the local player with an avatar and a view.</summary>
public class Player : MonoBehaviour
{
    public bool isLocalPlayer;
    public GameObject Avatar;
    public Action OnViewStart;
}

namespace BalsaCore.Scenery
{
    public class Scn_OceanWater : MonoBehaviour
    {
        public OceanWaterPresetSO Preset;
    }

    public class OceanWaterPresetSO : ScriptableObject
    {
        public WaveSettings waveSettings = new WaveSettings();
        public SurfaceFX surfaceFX = new SurfaceFX();
        public SubsurfaceFX subsurfaceFX = new SubsurfaceFX();
        public ShoreFX shoreFX = new ShoreFX();

        [Serializable]
        public class WaveSettings
        {
            public float amplitude = 1f;
        }

        [Serializable]
        public class SurfaceFX
        {
            public Color waterColor = new Color(0.05f, 0.25f, 0.4f);
            public float reflectBlend = 0.5f;
            public float reflectPower = 2f;
            public float specularPower = 80f;
        }

        [Serializable]
        public class SubsurfaceFX
        {
            public Color subsurfaceColor = new Color(0.1f, 0.5f, 0.45f);
        }

        [Serializable]
        public class ShoreFX
        {
            public float waterClarity = 0.6f;
            public Color foamColor = new Color(0.9f, 0.95f, 1f);
            public DeepFoam deepFoam = new DeepFoam();
        }

        [Serializable]
        public class DeepFoam
        {
            public bool enableDeepFoam;
            public float threshold = 0.7f;
        }
    }
}

namespace Crest
{
    /// <summary>The game's ocean renderer: its transform is the sea level, its material the water.</summary>
    public class OceanRenderer : MonoBehaviour
    {
        public Material OceanMaterial { get; set; }
    }
}
