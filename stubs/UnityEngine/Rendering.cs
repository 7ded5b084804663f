// Stand-in of the Unity engine (UnityEngine): materials, textures, particles, audio, asset bundles
// and ray casts. Nothing is drawn or played: each keeps the settings and state given to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, where Unity gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        /// <summary>The colours and floats set on the material, by property name.</summary>
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Shader shader;
        public Texture mainTexture;
        public int renderQueue = 2000;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name ?? "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            values = new Dictionary<string, object>(source.values);
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        /// <summary>
        /// _MainTex and _Color always count as present, and other names only once set; in Unity the
        /// answer comes from the shader.
        /// </summary>
        public bool HasProperty(string name) => name == "_MainTex" || name == "_Color" || values.ContainsKey(name);
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetColor(string name, Color value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public Color GetColor(string name) => values.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
    }

    public enum TextureFormat { RGBA32 = 4 }

    public enum TextureWrapMode { Repeat, Clamp }

    public enum FilterMode { Point, Bilinear }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        public Color[] pixels;

        public Texture2D(int width, int height) => pixels = new Color[width * height];

        /// <summary>
        /// format and mipChain are ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public static Texture2D whiteTexture { get; } = WhiteTexture();

        static Texture2D WhiteTexture()
        {
            var white = new Texture2D(4, 4) { name = "UnityWhite" };
            white.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
            return white;
        }

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();

        public void SetPixels32(Color32[] colors) =>
            pixels = colors.Select(c => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f)).ToArray();

        /// <summary>
        /// Does nothing, and the pixels stay in the array, where Unity uploads them to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop, playOnAwake = true;
        public float spatialBlend, volume = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true once set, since no clip ever ends here; in Unity it turns false
        /// when a clip that does not loop finishes.
        /// </summary>
        public void Play() => isPlaying = clip != null;
    }

    public sealed class AssetBundle : Object
    {
        readonly List<(string path, Object asset)> _assets = new List<(string, Object)>();

        // The placeholder bundle is a text file naming its assets, one a line; each gives a blank
        // asset of the kind its extension names (.png texture, .wav audio clip, .mat material).
        public static AssetBundle LoadFromFile(string path)
        {
            // A missing file throws here, where Unity returns null.
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                string assetName = Path.GetFileNameWithoutExtension(line);
                string extension = Path.GetExtension(line).ToLowerInvariant();
                Object asset = extension == ".png" ? new Texture2D(1, 1) { name = assetName }
                    : extension == ".wav" ? new AudioClip { name = assetName }
                    : extension == ".mat" ? new Material(Shader.Find("Standard")) { name = assetName }
                    : null;
                if (asset != null) bundle._assets.Add((line, asset));
            }
            return bundle;
        }

        public string[] GetAllAssetNames() => _assets.Select(a => a.path.ToLowerInvariant()).ToArray();

        public T LoadAsset<T>(string name) where T : Object =>
            _assets.Where(a => string.Equals(a.path, name, StringComparison.OrdinalIgnoreCase)
                            || string.Equals(a.asset.name, name, StringComparison.OrdinalIgnoreCase))
                   .Select(a => a.asset).OfType<T>().FirstOrDefault();

        public T[] LoadAllAssets<T>() where T : Object => _assets.Select(a => a.asset).OfType<T>().ToArray();

        /// <summary>
        /// The argument is ignored, whereas in Unity true also destroys the assets already loaded
        /// from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => _assets.Clear();
    }

    public sealed class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        // Nearest hit of the ray on the axis-aligned boxes of the scene's box colliders (slab test).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // layerMask is ignored, box rotation and scale are not applied, and a box holding the
            // origin is hit at distance 0. Unity filters by layer, uses the collider's real
            // orientation and skips colliders the ray starts inside.
            hitInfo = default;
            float nearest = float.PositiveInfinity;
            foreach (var box in Engine.Components().OfType<BoxCollider>())
            {
                Vector3 c = box.transform.position + box.center, h = box.size * 0.5f;
                float enter = 0f, exit = maxDistance;
                bool miss = false;
                foreach (var (o, d, lo, hi) in new[] { (origin.x, direction.x, c.x - h.x, c.x + h.x), (origin.y, direction.y, c.y - h.y, c.y + h.y), (origin.z, direction.z, c.z - h.z, c.z + h.z) })
                {
                    if (d == 0f) { miss |= o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (!miss && enter <= exit && enter < nearest) nearest = enter;
            }
            if (float.IsPositiveInfinity(nearest)) return false;
            hitInfo = new RaycastHit { distance = nearest };
            return true;
        }
    }

    public enum ParticleSystemSimulationSpace { Local, World }

    public enum ParticleSystemShapeType { Box, ConeVolume }

    public enum ParticleSystemRenderMode { Billboard, Stretch }

    public enum ParticleSystemRenderSpace { View }

    public enum ParticleSystemCollisionType { Planes, World }

    public enum ParticleSystemCollisionMode { Collision3D }

    public enum ParticleSystemCollisionQuality { High, Medium, Low }

    public sealed class ParticleSystemRenderer : Component
    {
        public ParticleSystemRenderMode renderMode;
        public ParticleSystemRenderSpace alignment;
        public Rendering.ShadowCastingMode shadowCastingMode;
        public bool receiveShadows;
        public float sortingFudge, lengthScale;
        public Material material;
    }

    // Modules are plain settings objects held by the system, so a module copy writes through.
    public sealed class ParticleSystem : Component
    {
        public MainModule main { get; } = new MainModule();
        public ShapeModule shape { get; } = new ShapeModule();
        public EmissionModule emission { get; } = new EmissionModule();
        public VelocityOverLifetimeModule velocityOverLifetime { get; } = new VelocityOverLifetimeModule();
        public SizeOverLifetimeModule sizeOverLifetime { get; } = new SizeOverLifetimeModule();
        public ColorOverLifetimeModule colorOverLifetime { get; } = new ColorOverLifetimeModule();
        public CollisionModule collision { get; } = new CollisionModule();

        public bool isPlaying { get; private set; }

        /// <summary>Particles alive while playing: the emission rate over the longest lifetime, up to the cap.</summary>
        public int particleCount => isPlaying ? Math.Min(main.maxParticles, (int)(emission.rateOverTime.constantMax * main.startLifetime.constantMax)) : 0;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// withChildren is ignored.
        /// </summary>
        public void Stop(bool withChildren) => isPlaying = false;

        public struct MinMaxCurve
        {
            public float constantMin, constantMax, curveMultiplier;
            public AnimationCurve curve;
            public float constant => constantMax;
            public MinMaxCurve(float constant) : this(constant, constant) { }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; curveMultiplier = 0f; curve = null; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this(multiplier) { curveMultiplier = multiplier; this.curve = curve; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Gradient gradient;
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }
        }

        public sealed class MainModule
        {
            public bool loop = true, playOnAwake = true, startSize3D, startRotation3D;
            public ParticleSystemSimulationSpace simulationSpace;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startSizeX = 1f, startSizeY = 1f;
            public MinMaxCurve startRotationX, startRotationY, startRotationZ, gravityModifier;
            public int maxParticles = 1000;
        }

        public sealed class ShapeModule
        {
            public bool enabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.ConeVolume;
            public float angle = 25f, radius = 1f, length = 5f;
            public Vector3 rotation, scale = new Vector3(1f, 1f, 1f);
        }

        public sealed class EmissionModule
        {
            public bool enabled = true;
            public MinMaxCurve rateOverTime = 10f;
        }

        public sealed class VelocityOverLifetimeModule
        {
            public bool enabled;
            public ParticleSystemSimulationSpace space;
            public MinMaxCurve y;
        }

        public sealed class SizeOverLifetimeModule
        {
            public bool enabled, separateAxes;
            public MinMaxCurve x, y;
        }

        public sealed class ColorOverLifetimeModule
        {
            public bool enabled;
            public MinMaxGradient color;
        }

        public sealed class CollisionModule
        {
            public bool enabled, enableDynamicColliders = true;
            public bool multiplyColliderForceByCollisionAngle, multiplyColliderForceByParticleSpeed, multiplyColliderForceByParticleSize;
            public ParticleSystemCollisionType type;
            public ParticleSystemCollisionMode mode;
            public ParticleSystemCollisionQuality quality;
            public float dampen, bounce, lifetimeLoss, voxelSize, colliderForce;
            public int maxCollisionShapes;
            public LayerMask collidesWith = -1;
        }
    }
}
