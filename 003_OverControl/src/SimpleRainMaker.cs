/*
 * Drives a rain particle effect that follows the main camera, with its strength taken from the
 * active OverCloud weather preset multiplied by the camera's probe rain value. Awake keeps a
 * single persistent instance, binds the BepInEx config entries that the properties read and write,
 * and loads an optional asset bundle holding a texture, a material and a sound. Start then
 * attaches the probe, builds the emitter and starts a silent looping audio source, so the main
 * camera must exist by then. Each Update picks a target intensity and eases the current intensity
 * toward it, and that value scales emission and volume. Workshop scenes force everything to zero.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace OverControl
{
    /// <summary>
    /// Simple, standalone rain system that follows the camera.
    /// No complex dependencies, just rain particles.
    /// </summary>
    public class SimpleRainMaker : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake to run; any later copy destroys its own GameObject, so this
        /// points at the one live rain maker.
        /// </summary>
        public static SimpleRainMaker Instance;

        /// <summary>
        /// Null until CreateRainParticleSystem succeeds; Update and the F8 path retry creation
        /// while it stays null.
        /// </summary>
        private ParticleSystem _rainParticles;
        /// <summary>
        /// Eased value between 0 and 1 that scales emission rate and audio volume each frame; it
        /// moves toward _targetIntensity at a rate set by lerpSpeed.
        /// </summary>
        private float _currentIntensity = 0f;
        private float _targetIntensity = 0f;

        private ParticleSystemRenderer _rainRenderer;
        /// <summary>
        /// Each asset field stays null when no bundle is found or the bundle lacks that asset, and
        /// the material builder then falls back to the next option.
        /// </summary>
        private AssetBundle _rainBundle;
        private Texture2D _rainTexture;
        private Material _rainMaterial;
        private AudioClip _rainSound;
        private AudioSource _rainAudioSource;
        /// <summary>
        /// Written with the preset name on each CalculateTargetIntensity call.
        /// </summary>
        private string _lastPresetName = "";

        /// <summary>
        /// Only the tweak panel reads and writes this, through a 1 to 10 slider and the reset
        /// button.
        /// </summary>
        public float rainStretchScale = 3.5f;
        /// <summary>
        /// Only the RGB channels of this colour reach the material; every place that builds the
        /// tint replaces the alpha with rainAlpha.
        /// </summary>
        public Color rainColor = new Color(0.9f, 0.95f, 1f, 0.25f);

        // Indoor detection settings
        public bool useIndoorDetection = false; // Disabled by default
        /// <summary>
        /// Limits only the upward ceiling ray; the four wall rays in CheckIndoors use a fixed 5 m.
        /// </summary>
        public float indoorRaycastDistance = 50f; // how far to check for indoors
        public LayerMask indoorLayers = ~0; // what layers count as indoors

        // Particle collision settings
        public LayerMask collisionLayers = ~0; // what layers rain can collide with
        /// <summary>
        /// Copied into the collision module only when the emitter is built, so a change needs a
        /// rebuild to take effect.
        /// </summary>
        public ParticleSystemCollisionQuality collisionQuality = ParticleSystemCollisionQuality.High;

        /// <summary>
        /// Refreshed by CheckIndoors at most once per IndoorCheckInterval of accumulated frame
        /// time, and forced false whenever useIndoorDetection is off.
        /// </summary>
        private bool _isIndoors = false;
        private float _indoorCheckTimer = 0f;
        private const float IndoorCheckInterval = 0.5f; // check indoors every 0.5s

        // Simple tweaker UI
        private bool _showTweakPanel = false;

        // Weather probe on the main camera
        private OC.OverCloudProbe _probe;

        // Config entries (will be loaded from BepInEx config)
        private static BepInEx.Configuration.ConfigEntry<bool> _configEnabled;
        /// <summary>
        /// These entries are static and stay null when no config file is available; the properties
        /// below then return their literal defaults.
        /// </summary>
        private static BepInEx.Configuration.ConfigEntry<int> _configMaxParticles;
        private static BepInEx.Configuration.ConfigEntry<float> _configEmissionRate;
        private static BepInEx.Configuration.ConfigEntry<float> _configDropSize;
        private static BepInEx.Configuration.ConfigEntry<float> _configSpeedMin;
        private static BepInEx.Configuration.ConfigEntry<float> _configSpeedMax;
        private static BepInEx.Configuration.ConfigEntry<float> _configGravity;
        private static BepInEx.Configuration.ConfigEntry<float> _configAreaSize;
        private static BepInEx.Configuration.ConfigEntry<float> _configHeight;
        private static BepInEx.Configuration.ConfigEntry<bool> _configEnableCollision;
        private static BepInEx.Configuration.ConfigEntry<float> _configLerpSpeed;
        private static BepInEx.Configuration.ConfigEntry<float> _configRainAlpha;
        private static BepInEx.Configuration.ConfigEntry<float> _configAudioVolume;

        // Properties that read from config
        public bool enabled
        {
            // Each property follows this pattern: reads fall back to the default when the entry
            // was never bound, and writes are dropped in that case, so slider changes persist only
            // when the config exists.
            get => _configEnabled?.Value ?? true;
            set { if (_configEnabled != null) _configEnabled.Value = value; }
        }
        /// <summary>
        /// Update and CalculateTargetIntensity both consult this, so workshop scenes get zero rain
        /// through either path.
        /// </summary>
        private bool IsWorkshop()
        {
            // Use the global GameLogic helper which encapsulates workshop detection
            return GameLogic.IsWorkshopScene;
        }
        public float lerpSpeed
        {
            // Used as a multiplier on Time.deltaTime for every Lerp here; at 60 fps with the
            // default 2, each frame closes about 3.3% of the remaining gap.
            get => _configLerpSpeed?.Value ?? 2f;
            set { if (_configLerpSpeed != null) _configLerpSpeed.Value = value; }
        }
        public int maxRainParticles
        {
            // Read only when the emitter is built, as are speed, gravity, area size and collision;
            // changing them needs a rebuild.
            get => _configMaxParticles?.Value ?? 20000;
            set { if (_configMaxParticles != null) _configMaxParticles.Value = value; }
        }
        public float rainEmissionRate
        {
            // Multiplied by _currentIntensity every frame in ApplyIntensity, so changes show on
            // the next frame without a rebuild.
            get => _configEmissionRate?.Value ?? 8000f;
            set { if (_configEmissionRate != null) _configEmissionRate.Value = value; }
        }
        public float rainDropSize
        {
            get => _configDropSize?.Value ?? 0.015f;
            set { if (_configDropSize != null) _configDropSize.Value = value; }
        }
        public float rainSpeedMin
        {
            get => _configSpeedMin?.Value ?? 15f;
            set { if (_configSpeedMin != null) _configSpeedMin.Value = value; }
        }
        public float rainSpeedMax
        {
            get => _configSpeedMax?.Value ?? 22f;
            set { if (_configSpeedMax != null) _configSpeedMax.Value = value; }
        }
        public float rainGravity
        {
            get => _configGravity?.Value ?? 1.8f;
            set { if (_configGravity != null) _configGravity.Value = value; }
        }
        public float rainAreaSize
        {
            get => _configAreaSize?.Value ?? 40f;
            set { if (_configAreaSize != null) _configAreaSize.Value = value; }
        }
        public float rainHeight
        {
            get => _configHeight?.Value ?? 35f;
            set { if (_configHeight != null) _configHeight.Value = value; }
        }
        public float rainAlpha
        {
            // Read every frame by UpdateRainAlpha, so the tint alpha follows edits immediately.
            get => _configRainAlpha?.Value ?? 0.25f;
            set { if (_configRainAlpha != null) _configRainAlpha.Value = value; }
        }
        public float rainAudioVolume
        {
            // Upper bound of the rain volume; the actual target is this times _currentIntensity.
            get => _configAudioVolume?.Value ?? 0.5f;
            set { if (_configAudioVolume != null) _configAudioVolume.Value = value; }
        }
        public bool enableParticleCollision
        {
            get => _configEnableCollision?.Value ?? true;
            set { if (_configEnableCollision != null) _configEnableCollision.Value = value; }
        }

        /// <summary>
        /// The config must be bound before Start, because CreateRainParticleSystem reads the
        /// properties, and the bundle must be loaded before Start, because the material and audio
        /// setup use its assets.
        /// </summary>
        private void Awake()
        {
            Debug.Log("[SimpleRainMaker] === INITIALIZING ===");

            // Uses Unity object truthiness, so an instance that was already destroyed counts as
            // absent and a new one can take over.
            if (Instance)
            {
                Debug.Log("[SimpleRainMaker] Instance already exists, destroying duplicate");
                Destroy(gameObject);
                return;
            }

            Instance = this;
            // Keeps the rain maker alive across scene loads; the emitter object is made persistent
            // separately.
            DontDestroyOnLoad(gameObject);

            // Initialize config first
            InitializeConfig();

            // Load the bundle in Awake to ensure it's ready for Start()
            LoadRainMakerAssets();

            Debug.Log("[SimpleRainMaker] Instance created");
        }

        /// <summary>
        /// Bind returns the stored value when the key already exists in the file and otherwise
        /// writes the given default, so saved user settings take priority over these literals.
        /// </summary>
        private void InitializeConfig()
        {
            var config = OverControlPlugin.ConfigFile;
            // Leaving the static entries null keeps every property on its hard-coded default for
            // the session.
            if (config == null)
            {
                Debug.LogWarning("[SimpleRainMaker] ConfigFile not available - settings won't be saved");
                return;
            }

            // Rain system settings
            _configEnabled = config.Bind("Rain", "Enabled", true,
                "Enable or disable rain system");
            _configLerpSpeed = config.Bind("Rain", "LerpSpeed", 2f,
                "Speed of rain intensity transitions");

            // Appearance settings
            _configMaxParticles = config.Bind("Rain.Appearance", "MaxParticles", 20000,
                "Maximum number of rain particles");
            _configEmissionRate = config.Bind("Rain.Appearance", "EmissionRate", 8000f,
                "Rain particle emission rate");
            _configDropSize = config.Bind("Rain.Appearance", "DropSize", 0.015f,
                "Size of rain drops");
            _configSpeedMin = config.Bind("Rain.Appearance", "SpeedMin", 15f,
                "Minimum fall speed");
            _configSpeedMax = config.Bind("Rain.Appearance", "SpeedMax", 22f,
                "Maximum fall speed");
            _configGravity = config.Bind("Rain.Appearance", "Gravity", 1.8f,
                "Gravity multiplier");
            _configAreaSize = config.Bind("Rain.Appearance", "AreaSize", 40f,
                "Coverage area radius in meters");
            _configHeight = config.Bind("Rain.Appearance", "Height", 35f,
                "Height above camera where rain spawns");
            // The acceptable range limits values set through the config to between 0 and 1.
            _configRainAlpha = config.Bind("Rain.Appearance", "Alpha", 0.25f,
                new BepInEx.Configuration.ConfigDescription("Rain transparency (0 = invisible, 1 = opaque)",
                    new BepInEx.Configuration.AcceptableValueRange<float>(0f, 1f)));
            _configAudioVolume = config.Bind("Rain.Audio", "Volume", 0.5f,
                new BepInEx.Configuration.ConfigDescription("Rain sound volume (0 = silent, 1 = full volume)",
                    new BepInEx.Configuration.AcceptableValueRange<float>(0f, 1f)));

            // Effects settings
            _configEnableCollision = config.Bind("Rain.Effects", "EnableCollision", true,
                "Enable particle collision with world geometry");

            Debug.Log("[SimpleRainMaker] Configuration initialized and bound to file");
        }

        /// <summary>
        /// Tries a fixed list of candidate paths beside the running assembly and loads the first
        /// file that exists as an asset bundle. Any miss or load failure leaves all asset fields
        /// null, which CreateRainParticleSystem and SetupAudio treat as "use fallbacks".
        /// </summary>
        private void LoadRainMakerAssets()
        {
            // Get the directory where OverControl.dll is located
            string dllPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string dllDir = Path.GetDirectoryName(dllPath);

            Debug.Log($"[SimpleRainMaker] DLL location: {dllDir}");

            // List all files in the directory for debugging
            if (Directory.Exists(dllDir))
            {
                var files = Directory.GetFiles(dllDir);
                Debug.Log($"[SimpleRainMaker] Files in directory: {string.Join(", ", files.Select(f => Path.GetFileName(f)))}");
            }
            
            // Order matters: the loop stops at the first existing path, so earlier entries win
            // when several files are present.
            string[] possiblePaths = new string[]
            {
                Path.Combine(dllDir, "kithackrain"),
                Path.Combine(dllDir, "kithackrain.bundle"),
                Path.Combine(dllDir, "kithackrain.assetbundle"),
                Path.Combine(dllDir, "rainmaker", "kithackrain"),
                Path.Combine(dllDir, "rainmaker", "kithackrain.bundle"),
                Path.Combine(dllDir, "rainmaker"),
                Path.Combine(dllDir, "rainmaker.bundle"),
                Path.Combine(dllDir, "OverControl", "kithackrain"),
                Path.Combine(dllDir, "OverControl", "rainmaker")
            };

            string bundlePath = null;
            foreach (var path in possiblePaths)
            {
                Debug.Log($"[SimpleRainMaker] Checking: {path}");
                if (File.Exists(path))
                {
                    bundlePath = path;
                    Debug.Log($"[SimpleRainMaker] Found bundle at: {path}");
                    break;
                }
            }

            if (bundlePath == null)
            {
                Debug.LogWarning("[SimpleRainMaker] No asset bundle found!");
                Debug.LogWarning($"[SimpleRainMaker] Expected location: {dllDir}\\kithackrain");
                Debug.LogWarning("[SimpleRainMaker] Make sure the asset bundle file is in the same folder as OverControl.dll");
                Debug.Log("[SimpleRainMaker] Will use procedural textures");
                return;
            }

            Debug.Log($"[SimpleRainMaker] Loading asset bundle from: {bundlePath}");
            // LoadFromFile returns null when the file is not a valid bundle; the else branch below
            // handles that case.
            _rainBundle = AssetBundle.LoadFromFile(bundlePath);

                if (_rainBundle != null)
                {
                // Looks up a single asset by exact name; a missing asset leaves the field null
                // without error.
                _rainTexture = _rainBundle.LoadAsset<Texture2D>("RainTexture");
                if (_rainTexture != null)
                {
                    Debug.Log("[SimpleRainMaker] Loaded RainTexture from bundle");
                }

                // Load rain sound
                var audioClips = _rainBundle.LoadAllAssets<AudioClip>();
                if (audioClips != null && audioClips.Length > 0)
                {
                    foreach (var audioClip in audioClips)
                    {
                        Debug.Log($"[SimpleRainMaker] Found audio clip: {audioClip.name}");
                        // The match is case-insensitive on the clip name, and the first clip
                        // containing "rain" wins. With clips "Thunder" and "HeavyRain" the second
                        // is used; with only "Wind", the fallback below picks "Wind".
                        if (audioClip.name.ToLower().Contains("rain"))
                        {
                            _rainSound = audioClip;
                            Debug.Log($"[SimpleRainMaker] Loaded rain sound: {audioClip.name}");
                            break;
                        }
                    }

                    if (_rainSound == null && audioClips.Length > 0)
                    {
                        _rainSound = audioClips[0];
                        Debug.Log($"[SimpleRainMaker] Using first audio clip: {_rainSound.name}");
                    }
                }

                // Try to load the Rain Maker material
                var assetNames = _rainBundle.GetAllAssetNames();
                Debug.Log($"[SimpleRainMaker] Bundle assets: {string.Join(", ", assetNames)}");

                // Look for material in the bundle
                foreach (var assetName in assetNames)
                {
                    // A name can match without being a Material; LoadAsset then returns null and
                    // the search moves on to the next name.
                    if (assetName.ToLower().Contains("rainmaterial") ||
                        assetName.ToLower().Contains("rain_material"))
                    {
                        _rainMaterial = _rainBundle.LoadAsset<Material>(assetName);
                        if (_rainMaterial != null)
                        {
                            Debug.Log($"[SimpleRainMaker] Loaded rain material: {assetName}");
                            break;
                        }
                    }
                }

                Debug.Log($"[SimpleRainMaker] Assets loaded - Texture:{_rainTexture != null} Material:{_rainMaterial != null} Sound:{_rainSound != null}");
            }
            else
            {
                Debug.LogWarning("[SimpleRainMaker] Failed to load asset bundle");
            }
        }

        /// <summary>
        /// The probe is attached before CalculateTargetIntensity can read it. With no main camera
        /// at this point, both the probe and the emitter are skipped; Update later retries only the
        /// emitter.
        /// </summary>
        private void Start()
        {
            Debug.Log("[SimpleRainMaker] Starting setup...");

            SetupProbe();
            CreateRainParticleSystem();
            SetupAudio();

            Debug.Log("[SimpleRainMaker] Setup complete!");
        }

        /// <summary>
        /// Runs once from Start and adds a single AudioSource. The clip plays constantly from the
        /// start, and loudness is controlled only through volume by UpdateAudio.
        /// </summary>
        private void SetupAudio()
        {
            // Using bundle audio clip

            if (_rainSound == null)
            {
                Debug.Log("[SimpleRainMaker] No rain sound available - skipping audio setup");
                return;
            }

            // Create audio source on the rain maker GameObject
            _rainAudioSource = gameObject.AddComponent<AudioSource>();
            _rainAudioSource.clip = _rainSound;
            _rainAudioSource.loop = true;
            _rainAudioSource.playOnAwake = false;
            _rainAudioSource.spatialBlend = 0f; // 2D sound (not 3D)
            _rainAudioSource.volume = 0f; // Start silent, will fade in during normal rain
            _rainAudioSource.Play();

            Debug.Log($"[SimpleRainMaker] Audio setup complete - using clip: {_rainSound.name}");
        }

        /// <summary>
        /// Reuses a probe already on the camera or adds one. With no camera, _probe stays null and
        /// CalculateTargetIntensity then treats probe rain as 1.
        /// </summary>
        private void SetupProbe()
        {
            var camera = Camera.main;
            if (!camera)
            {
                Debug.LogWarning("[SimpleRainMaker] Main camera not found");
                return;
            }

            _probe = camera.GetComponent<OC.OverCloudProbe>();
            if (!_probe)
            {
                _probe = camera.gameObject.AddComponent<OC.OverCloudProbe>();
                Debug.Log("[SimpleRainMaker] Created OverCloudProbe");
            }
        }

        /// <summary>
        /// Builds the emitter with all settings read from the current properties. It refuses to run
        /// while one exists, so callers rebuilding it must destroy the old object and null the
        /// field first, as RecreateRain and the Apply button do.
        /// </summary>
        private void CreateRainParticleSystem()
        {
            // Check if rain particles already exist
            if (_rainParticles != null)
            {
                Debug.Log("[SimpleRainMaker] Rain particles already exist, skipping creation");
                return;
            }

            var camera = Camera.main;
            if (!camera)
            {
                Debug.LogError("[SimpleRainMaker] Cannot create rain - no camera");
                return;
            }

            GameObject rainObj = new GameObject("SimpleRainMaker_Rain");
            // The emitter lives on its own persistent object, not under this component, so
            // OnDestroy and the rebuild paths destroy it explicitly.
            DontDestroyOnLoad(rainObj);

            // Only a starting point; FollowCamera moves the emitter above the camera every frame.
            rainObj.transform.position = new Vector3(0, rainHeight, 0);

            _rainParticles = rainObj.AddComponent<ParticleSystem>();
            _rainRenderer = _rainParticles.GetComponent<ParticleSystemRenderer>();

            // Configure particle system
            var main = _rainParticles.main;
            main.loop = true;
            main.playOnAwake = false;
            // In local space, live drops move along with the emitter, so rain stays arranged
            // around the camera as it travels.
            main.simulationSpace = ParticleSystemSimulationSpace.Local;
            // A drop at 22 m/s that lives 1.5 s covers 33 m from its start speed alone, close to
            // the default 35 m height, and gravity adds to that.
            main.startLifetime = new ParticleSystem.MinMaxCurve(1f, 1.5f);
            main.startSpeed = new ParticleSystem.MinMaxCurve(rainSpeedMin, rainSpeedMax);
            main.startSize3D = true;
            // Fixed ranges give narrow, tall quads: 3 to 5 cm wide and 0.5 to 0.8 m long before
            // the lifetime curve scales them.
            main.startSizeX = new ParticleSystem.MinMaxCurve(0.03f, 0.05f);
            main.startSizeY = new ParticleSystem.MinMaxCurve(0.5f, 0.8f);
            main.startRotation3D = true;
            main.startRotationX = 0f;
            main.startRotationY = 0f;
            main.startRotationZ = 0f;
            main.gravityModifier = rainGravity;
            main.maxParticles = maxRainParticles;

            // Velocity over lifetime - KEEP drops upright, no spinning!
            var velocityOverLifetime = _rainParticles.velocityOverLifetime;
            velocityOverLifetime.enabled = true;
            velocityOverLifetime.space = ParticleSystemSimulationSpace.Local;
            velocityOverLifetime.y = new ParticleSystem.MinMaxCurve(0f);

            // Size over lifetime - keep uniform, no scaling
            var sizeOverLifetime = _rainParticles.sizeOverLifetime;
            sizeOverLifetime.enabled = true;
            sizeOverLifetime.separateAxes = true;
            sizeOverLifetime.x = new ParticleSystem.MinMaxCurve(1f); // Uniform width
            var heightCurve = new AnimationCurve();
            heightCurve.AddKey(0f, 0.5f);    // Start shorter
            heightCurve.AddKey(0.5f, 1f);    // Mid length
            heightCurve.AddKey(1f, 1.2f);    // End longer (stretch as they fall)
            // With multiplier 1 and this curve, a 0.6 m drop is 0.3 m long at birth, 0.6 m at
            // mid-life and 0.72 m at death.
            sizeOverLifetime.y = new ParticleSystem.MinMaxCurve(1f, heightCurve);

            // Shape
            var shape = _rainParticles.shape;
            shape.enabled = true;
            // Rotating the cone 90 degrees about X points it along negative Y, so drops spawn in a
            // volume below the emitter and start out moving down. With the default area size of
            // 40, the base radius is 20 m and the length is 80 m.
            shape.shapeType = ParticleSystemShapeType.ConeVolume;
            shape.angle = 45f;
            shape.radius = rainAreaSize * 0.5f;
            shape.length = rainAreaSize * 2f; // Much larger spawn area
            shape.rotation = new Vector3(90f, 0f, 0f); // Point down

            // Emission
            var emission = _rainParticles.emission;
            emission.enabled = true;
            // Emission starts at zero so nothing falls until ApplyIntensity scales the configured
            // rate by intensity.
            emission.rateOverTime = 0f; // Will be controlled by intensity

            // Renderer - BILLBOARD mode keeps drops upright!
            _rainRenderer.renderMode = ParticleSystemRenderMode.Billboard;
            _rainRenderer.alignment = ParticleSystemRenderSpace.View; // Always face camera
            _rainRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            _rainRenderer.receiveShadows = false;
            _rainRenderer.sortingFudge = 0f;
            Debug.Log("[SimpleRainMaker] Using Billboard mode for rain particles");

            // Create material - try Rain Maker material first, then image-based, then procedural
            Material particleMat = null;
            Color rainVisibility = new Color(rainColor.r, rainColor.g, rainColor.b, rainAlpha);

            // Priority is the bundle material, then the bundle texture with a particle shader,
            // then a generated streak. The bundle material is copied so changes to the tint don't
            // alter the bundle's asset.
            if (_rainMaterial != null)
            {
                // PRIORITIZE Rain Maker material from bundle!
                Debug.Log("[SimpleRainMaker] Using Rain Maker material from asset bundle");
                particleMat = new Material(_rainMaterial);
                particleMat.color = rainVisibility; // Match the configured color and alpha

                // Apply Rain Maker texture if available
                if (_rainTexture != null && particleMat.HasProperty("_MainTex"))
                {
                    particleMat.mainTexture = _rainTexture;
                    Debug.Log("[SimpleRainMaker] Applied Rain Maker texture to material");
                }
            }
            else if (_rainTexture != null)
            {
                // Use Rain Maker texture with an alpha-blended particle shader
                Debug.Log("[SimpleRainMaker] Creating material with Rain Maker texture from bundle");
                // Shader.Find returns null for a name it cannot find, so each name is tried in
                // turn. If all three fail, particleMat stays null and the procedural block below
                // runs.
                Shader rainShader = Shader.Find("Particles/Alpha Blended");
                if (rainShader == null) rainShader = Shader.Find("Mobile/Particles/Alpha Blended");
                if (rainShader == null) rainShader = Shader.Find("Legacy Shaders/Particles/Alpha Blended");

                if (rainShader != null)
                {
                    particleMat = new Material(rainShader);
                    particleMat.mainTexture = _rainTexture;
                    particleMat.color = rainVisibility; // Semi-transparent
                    particleMat.renderQueue = 3000;
                    Debug.Log($"[SimpleRainMaker] Using Rain Maker texture with shader: {rainShader.name}");
                }
            }

            if (particleMat == null)
            {
                // Last resort: procedural streak texture with configured opacity
                Debug.Log("[SimpleRainMaker] Creating procedural streak material");
                Shader alphaShader = Shader.Find("Particles/Alpha Blended");
                if (alphaShader == null) alphaShader = Shader.Find("Mobile/Particles/Alpha Blended");
                if (alphaShader == null) alphaShader = Shader.Find("Legacy Shaders/Particles/Alpha Blended");
                if (alphaShader == null) alphaShader = Shader.Find("Particles/Additive");

                if (alphaShader != null)
                {
                    particleMat = new Material(alphaShader);

                    // Create STREAK texture (vertical line with fade)
                    var streakTex = new Texture2D(16, 128, TextureFormat.RGBA32, false);
                    var streakColors = new Color[16 * 128];
                    for (int y = 0; y < 128; y++)
                    {
                        for (int x = 0; x < 16; x++)
                        {
                            // Gaussian blur across width
                            float xPos = (x - 8.0f) / 8.0f;
                            float xAlpha = Mathf.Exp(-xPos * xPos * 3f);

                            // Strong fade at top and bottom for streak/trail effect
                            float yPos = y / 128f;
                            float yAlpha = 1f;
                            if (yPos < 0.15f)
                                yAlpha = Mathf.SmoothStep(0f, 1f, yPos / 0.15f);
                            if (yPos > 0.85f)
                                yAlpha = Mathf.SmoothStep(1f, 0f, (yPos - 0.85f) / 0.15f);

                            // Add slight variation for natural look
                            float noise = 1f - Mathf.PerlinNoise(x * 0.5f, y * 0.1f) * 0.1f;

                            float alpha = xAlpha * yAlpha * noise;
                            streakColors[y * 16 + x] = new Color(1f, 1f, 1f, alpha);
                        }
                    }
                    streakTex.SetPixels(streakColors);
                    streakTex.Apply();
                    // Clamping keeps sampling at the quad edges from wrapping onto the opposite
                    // end of the streak.
                    streakTex.wrapMode = TextureWrapMode.Clamp;
                    streakTex.filterMode = FilterMode.Bilinear;

                    particleMat.mainTexture = streakTex;
                    particleMat.color = rainVisibility; // Match the configured color and alpha
                    particleMat.renderQueue = 3000; // After world geometry
                    // Configure material for proper transparency
                    if (particleMat.HasProperty("_Mode"))
                    {
                        particleMat.SetFloat("_Mode", 3); // Transparent mode
                    }
                    if (particleMat.HasProperty("_SrcBlend"))
                    {
                        particleMat.SetFloat("_SrcBlend", 5); // SrcAlpha
                    }
                    if (particleMat.HasProperty("_DstBlend"))
                    {
                        particleMat.SetFloat("_DstBlend", 10); // OneMinusSrcAlpha
                    }
                    if (particleMat.HasProperty("_ZWrite"))
                    {
                        particleMat.SetFloat("_ZWrite", 0); // Don't write to depth buffer
                    }

                    Debug.Log($"[SimpleRainMaker] Created streak texture with shader: {alphaShader.name} | Alpha: {rainAlpha:F2}");
                }
                else
                {
                    Debug.LogError("[SimpleRainMaker] Could not find any suitable shader!");
                    // Reached only when none of the four particle shaders exist; the renderer then
                    // draws flat tinted quads.
                    particleMat = new Material(Shader.Find("Unlit/Color"));
                    particleMat.color = rainVisibility; // Match the configured color and alpha
                }
            }

            _rainRenderer.material = particleMat;

            // Color over lifetime (fade in/out) - preserves original alpha
            var colorOverLifetime = _rainParticles.colorOverLifetime;
            colorOverLifetime.enabled = true;
            // Alpha ramps from 0 to 1 over the first 10% of each drop's lifetime and back to 0
            // over the last 10%, so drops don't pop in or out.
            var gradient = new Gradient();
            gradient.SetKeys(
                new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                new GradientAlphaKey[] {
                    new GradientAlphaKey(0f, 0f),
                    new GradientAlphaKey(1f, 0.1f),
                    new GradientAlphaKey(1f, 0.9f),
                    new GradientAlphaKey(0f, 1f)
                }
            );
            colorOverLifetime.color = new ParticleSystem.MinMaxGradient(gradient);

            // Collision - particles collide with world geometry
            var collision = _rainParticles.collision;
            // The other collision settings are written even when collision is disabled, so turning
            // it on later needs only this flag and a rebuild.
            collision.enabled = enableParticleCollision;

            collision.type = ParticleSystemCollisionType.World; // Collide with world geometry
            collision.mode = ParticleSystemCollisionMode.Collision3D; // Full 3D collision
            collision.dampen = 0f; // No speed reduction on collision
            collision.bounce = 0f; // No bouncing - drops stick to surfaces
            // Full lifetime loss removes a drop on its first hit, so rain ends at any surface in
            // collidesWith instead of sliding or bouncing.
            collision.lifetimeLoss = 1f; // Kill particles on collision (all or nothing)
            collision.collidesWith = collisionLayers; // Configurable layers
            collision.enableDynamicColliders = false; // Use static colliders only (more performant)
            collision.maxCollisionShapes = 256; // Max number of collision shapes to process
            collision.quality = collisionQuality; // Collision detection quality
            collision.voxelSize = 0.5f; // Size of collision voxels
            collision.colliderForce = 0f; // No force applied when colliding
            collision.multiplyColliderForceByCollisionAngle = false;
            collision.multiplyColliderForceByParticleSpeed = false;
            collision.multiplyColliderForceByParticleSize = false;

            Debug.Log($"[SimpleRainMaker] Particle collision: {(enableParticleCollision ? "ENABLED" : "DISABLED")} - Quality:{collisionQuality}");
            Debug.Log($"[SimpleRainMaker] Rain particle system created at position: {rainObj.transform.position}");
        }

        /// <summary>
        /// The checks run in order, each able to end the frame early: workshop, the F8 override,
        /// disabled, missing emitter, then missing OverCloud. Only when all pass do the indoor
        /// check and the full per-frame update run.
        /// </summary>
        private void Update()
        {
            // In workshop we must not process any rain UI/logic
            if (IsWorkshop())
            {
                _targetIntensity = 0f;
                _currentIntensity = 0f;
                // Intensities drop straight to zero without easing. Stop(true) halts emission, and
                // drops already in flight finish their lifetime.
                if (_rainParticles != null) _rainParticles.Stop(true);
                if (_rainAudioSource != null) _rainAudioSource.volume = 0f;
                return;
            }
            // F8 - Force rain ON at max intensity for testing
            if (Input.GetKeyDown(KeyCode.F8))
            {
                Debug.Log("[SimpleRainMaker] === FORCE MAX RAIN TEST ===");
                // This writes the config entry, so it persists when bound. Indoor detection stays
                // off after the key press until the field is set again.
                enabled = true;
                useIndoorDetection = false; // Disable indoor check

                // Recreate particles if they're null
                if (_rainParticles == null)
                {
                    Debug.Log("[SimpleRainMaker] Particles were null, recreating...");
                    CreateRainParticleSystem();
                }

                // Setting both values skips the fade-in. Later in this same Update,
                // CalculateTargetIntensity replaces the target with the weather value, so the
                // current intensity then eases from 1 toward what the weather calls for.
                _targetIntensity = 1f;
                _currentIntensity = 1f;

                if (_rainParticles != null)
                {
                    var emission = _rainParticles.emission;
                    emission.rateOverTime = rainEmissionRate;
                    _rainParticles.Play();
                    Debug.Log($"[SimpleRainMaker] Forced rain on - Emission:{rainEmissionRate} | Playing:{_rainParticles.isPlaying}");
                }
                else
                {
                    Debug.LogError("[SimpleRainMaker] Cannot force rain - particles still null after recreation!");
                }
            }

            if (!enabled)
            {
                // Logging only on frames divisible by 120 limits this message to roughly every two
                // seconds at 60 fps.
                if (Time.frameCount % 120 == 0)
                    Debug.Log("[SimpleRainMaker] Disabled by user setting");
                // The disabled path still eases intensity and audio down rather than cutting them,
                // so turning rain off fades it out.
                _targetIntensity = 0f;
                ApplyIntensity();
                UpdateAudio();
                return;
            }

            if (_rainParticles == null)
            {
                // Rebuild attempts are throttled to the same 120-frame cadence as the log line.
                if (Time.frameCount % 120 == 0)
                {
                    Debug.LogError("[SimpleRainMaker] Rain particles is NULL! Attempting to recreate...");
                    CreateRainParticleSystem();
                }

                if (_rainParticles == null)
                {
                    _targetIntensity = 0f;
                    ApplyIntensity();
                    return;
                }
            }

            if (OC.OverCloud.instance == null)
            {
                if (Time.frameCount % 120 == 0)
                    Debug.LogWarning("[SimpleRainMaker] OverCloud.instance is NULL");
                _targetIntensity = 0f;
                ApplyIntensity();
                return;
            }

            // Indoor check
            if (useIndoorDetection)
            {
                // The first check happens only after 0.5 s has accumulated, so _isIndoors keeps
                // its previous value until then.
                _indoorCheckTimer += Time.deltaTime;
                if (_indoorCheckTimer >= IndoorCheckInterval)
                {
                    _indoorCheckTimer = 0f;
                    CheckIndoors();
                }
            }
            else
            {
                _isIndoors = false; // Disable indoor check
            }

            // Order matters: the new target feeds ApplyIntensity's easing, and UpdateAudio then
            // reads the intensity just updated.
            CalculateTargetIntensity();
            ApplyIntensity();
            FollowCamera();
            UpdateRainAlpha();
            UpdateAudio();
        }

        /// <summary>
        /// Volume eases toward rainAudioVolume times the already eased intensity, so it lags the
        /// visuals a little. With volume 0.5 and intensity 0.6, the target is 0.3.
        /// </summary>
        private void UpdateAudio()
        {
            if (_rainAudioSource == null)
                return;

            // Calculate target volume based on rain intensity
            float targetVolume = rainAudioVolume * _currentIntensity; // Use user setting

            // Smoothly lerp the audio volume to match rain intensity
            _rainAudioSource.volume = Mathf.Lerp(_rainAudioSource.volume, targetVolume, Time.deltaTime * lerpSpeed);
        }

        /// <summary>
        /// Indoors requires a hit on the upward ray, plus either a ceiling closer than 4 m or hits
        /// on at least three of the four 5 m wall rays. A ceiling at 3 m means indoors. A ceiling
        /// at 6 m with three walls means indoors. A ceiling at 6 m with two walls means outdoors.
        /// </summary>
        private void CheckIndoors()
        {
            var camera = Camera.main;
            if (!camera)
            {
                _isIndoors = false;
                return;
            }

            Vector3 origin = camera.transform.position;

            // Multiple raycast checks for better indoor detection
            int hitCount = 0;

            // 1. Check upward (ceiling)
            bool hitCeiling = Physics.Raycast(origin, Vector3.up, out RaycastHit ceilingHit, indoorRaycastDistance, indoorLayers);

            if (!hitCeiling)
            {
                _isIndoors = false; // no ceiling = definitely outdoors
                return;
            }

            // 2. Check walls in 4 horizontal directions
            if (Physics.Raycast(origin, Vector3.forward, out _, 5f, indoorLayers)) hitCount++;
            if (Physics.Raycast(origin, -Vector3.forward, out _, 5f, indoorLayers)) hitCount++;
            if (Physics.Raycast(origin, Vector3.right, out _, 5f, indoorLayers)) hitCount++;
            if (Physics.Raycast(origin, -Vector3.right, out _, 5f, indoorLayers)) hitCount++;

            // Consider indoors if:
            // - Ceiling is close (< 4m), OR
            // - At least 3 walls nearby
            if (ceilingHit.distance < 4f)
            {
                _isIndoors = true; // Very close ceiling = indoors
            }
            else if (hitCount >= 3)
            {
                _isIndoors = true; // Surrounded by walls = indoors
            }
            else
            {
                _isIndoors = false; // Not enough evidence of being indoors
            }

            if (_isIndoors && Time.frameCount % 120 == 0)
            {
                Debug.Log($"[SimpleRainMaker] Indoors - Ceiling:{ceilingHit.distance:F1}m | Walls:{hitCount}/4");
            }
        }

        /// <summary>
        /// The target is the preset's precipitation multiplied by the clamped probe rain, then
        /// zeroed indoors. A preset of 0.8 and a probe of 0.5 give 0.4, and a missing probe gives
        /// the preset value unchanged.
        /// </summary>
        private void CalculateTargetIntensity()
        {
            // Strongly disable rain in workshop scene(s)
            if (GameLogic.IsWorkshopScene)
            {
                // The log fires only when the target changes from a nonzero value, not on every
                // frame spent in the workshop.
                if (_targetIntensity != 0f)
                    Debug.Log("[SimpleRainMaker] Workshop scene detected — rain disabled");
                _targetIntensity = 0f;
                return;
            }

            if (OC.OverCloud.instance == null)
            {
                _targetIntensity = 0f;
                return;
            }

            // SIMPLE APPROACH: Get precipitation directly from weather presets
            string currentPresetName = OC.OverCloud.instance.activePreset ?? "Unknown";

            // Track the active preset
            _lastPresetName = currentPresetName;

            // Get precipitation from the active preset
            float weatherPrecipitation = GetPresetPrecipitation(currentPresetName);

            // Get biome weather probe (0-1)
            float probeRain = _probe != null ? Mathf.Clamp01(_probe.rain) : 1f;

            // Combine: preset precipitation × biome probe
            _targetIntensity = weatherPrecipitation * probeRain;

            // Disable rain indoors
            if (_isIndoors)
            {
                _targetIntensity = 0f;
            }
        }

        /// <summary>
        /// Reads OverCloud's private preset array through reflection and returns the precipitation
        /// of the entry whose public name field equals presetName. When the field, array or
        /// matching entry is missing, it returns OverCloud.target's precipitation, or 0 when that
        /// is null.
        /// </summary>
        private float GetPresetPrecipitation(string presetName)
        {
            if (OC.OverCloud.instance == null)
                return 0f;

            // Try to get the preset from OverCloud's internal presets array
            var presetsField = typeof(OC.OverCloud).GetField("m_Presets",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            if (presetsField == null)
            {
                // Fallback: return current target precipitation
                return OC.OverCloud.target?.precipitation ?? 0f;
            }

            var presets = presetsField.GetValue(OC.OverCloud.instance) as System.Array;
            if (presets == null || presets.Length == 0)
            {
                return OC.OverCloud.target?.precipitation ?? 0f;
            }

            // Search for preset by name
            for (int i = 0; i < presets.Length; i++)
            {
                var preset = presets.GetValue(i);
                // Null entries and entries with no name field are skipped. A matching entry with
                // no precipitation field lets the search continue, ending in the fallback.
                if (preset == null) continue;

                // Check if this is the preset we're looking for
                var nameField = preset.GetType().GetField("name");
                if (nameField == null) continue;

                string name = nameField.GetValue(preset) as string;
                if (name == presetName)
                {
                    // Found it! Get precipitation
                    var precipField = preset.GetType().GetField("precipitation");
                    if (precipField != null)
                    {
                        return (float)precipField.GetValue(preset);
                    }
                }
            }

            // Fallback
            float fallback = OC.OverCloud.target?.precipitation ?? 0f;
            Debug.LogWarning($"[SimpleRainMaker] Could not find preset '{presetName}', using OverCloud.target = {fallback:F2}");
            return fallback;
        }

        /// <summary>
        /// The Lerp factor is deltaTime times lerpSpeed. At 60 fps with speed 2, that is about
        /// 0.033, so going from 0 toward 1 takes roughly 68 frames, about 1.1 s, to get within 10%.
        /// Factors above 1 land on the target because Lerp clamps its parameter.
        /// </summary>
        private void ApplyIntensity()
        {
            if (_rainParticles == null)
                return;

            // Smoothly lerp to target intensity
            _currentIntensity = Mathf.Lerp(_currentIntensity, _targetIntensity, Time.deltaTime * lerpSpeed);

            var emission = _rainParticles.emission;
            emission.rateOverTime = rainEmissionRate * _currentIntensity;

            // Play/stop based on intensity
            if (_targetIntensity > 0.01f)
            {
                if (!_rainParticles.isPlaying)
                {
                    _rainParticles.Play();
                }
            }
            else
            {
                if (_rainParticles.isPlaying)
                {
                    _rainParticles.Stop();
                }
            }
        }

        /// <summary>
        /// Runs after ApplyIntensity each frame. Resetting the rotation keeps the cone's own
        /// downward rotation the only one in effect.
        /// </summary>
        private void FollowCamera()
        {
            var camera = Camera.main;
            if (!camera || _rainParticles == null)
                return;

            // Position rain above camera
            // The emitter sits rainHeight metres straight above the camera each frame.
            _rainParticles.transform.position = camera.transform.position + Vector3.up * rainHeight;

            // Rain always falls DOWN (no rotation)
            _rainParticles.transform.rotation = Quaternion.identity;
        }


        /// <summary>
        /// The emitter sits on its own persistent object, so it has to be destroyed here.
        /// Unload(false) releases the bundle but keeps assets already loaded from it.
        /// </summary>
        private void OnDestroy()
        {
            if (_rainParticles != null)
            {
                Destroy(_rainParticles.gameObject);
            }

            if (_rainBundle != null)
            {
                _rainBundle.Unload(false);
            }
        }

        /// <summary>
        /// Recreate rain particles with current material/texture settings
        /// </summary>
        public void RecreateRain()
        {
            Debug.Log("[SimpleRainMaker] Recreating rain particles...");

            // Destroy old particles completely
            if (_rainParticles != null)
            {
                DestroyRainMaterial();
                Destroy(_rainParticles.gameObject);
                _rainParticles = null;
                _rainRenderer = null;
            }

            // Create new particles with current settings
            CreateRainParticleSystem();

            Debug.Log("[SimpleRainMaker] Rain recreation complete!");
        }

        /// <summary>
        /// The material, and the streak texture when the bundle gave no rain texture or material,
        /// are made anew with each emitter, so a rebuild destroys the old ones with it.
        /// </summary>
        private void DestroyRainMaterial()
        {
            // Callers must ensure _rainRenderer is set. A texture that came from the bundle is
            // left alone; only the one generated for the streak fallback is destroyed here.
            if (_rainMaterial == null && _rainTexture == null && _rainRenderer.material.mainTexture != null)
                Destroy(_rainRenderer.material.mainTexture);
            Destroy(_rainRenderer.material);
        }

        /// <summary>
        /// Update just the alpha/transparency of rain material
        /// </summary>
        public void UpdateRainAlpha()
        {
            // Called every frame from Update, so colour and alpha edits from the tweak panel or
            // config show without a rebuild.
            if (_rainRenderer != null && _rainRenderer.material != null)
            {
                _rainRenderer.material.color = new Color(rainColor.r, rainColor.g, rainColor.b, rainAlpha);
            }
        }

        /// <summary>
        /// OnGUI can run several times in one frame, and GetKeyDown stays true for that whole
        /// frame. Limiting the F9 toggle to the Layout event flips the panel once per press.
        /// </summary>
        private void OnGUI()
        {
            if (!enabled)
                return;

            // F9 toggles tweak panel
            if (Input.GetKeyDown(KeyCode.F9) && Event.current.type == EventType.Layout)
            {
                _showTweakPanel = !_showTweakPanel;
                Debug.Log($"[SimpleRainMaker] Tweak panel: {_showTweakPanel}");
            }

            // Debug panel (left side)
            if (Input.GetKey(KeyCode.RightShift) && Input.GetKey(KeyCode.F11))
            {
                GUILayout.BeginArea(new Rect(10, 400, 350, 250));
                GUILayout.Box("=== SimpleRainMaker Debug ===");
                GUILayout.Label($"Enabled: {enabled}");
                GUILayout.Label($"Current Intensity: {_currentIntensity:F3}");
                GUILayout.Label($"Target Intensity: {_targetIntensity:F3}");
                GUILayout.Label($"Weather: {OC.OverCloud.instance?.activePreset ?? "None"}");
                GUILayout.Label($"Indoors: {_isIndoors}");
                GUILayout.Label($"Probe Rain: {(_probe != null ? _probe.rain.ToString("F3") : "N/A")}");
                if (_rainParticles != null)
                {
                    GUILayout.Label($"Rain Playing: {_rainParticles.isPlaying}");
                    GUILayout.Label($"Rain Particles: {_rainParticles.particleCount}");
                }
                GUILayout.Label("Press F9 for tweak panel");
                GUILayout.EndArea();
            }

            // TWEAK PANEL (right side, F9 to toggle)
            if (_showTweakPanel)
            {
                // The panel is anchored 410 px from the right edge, so it tracks the screen width.
                GUILayout.BeginArea(new Rect(Screen.width - 410, 50, 400, 600));
                GUILayout.Box("=== Rain Tweaker (F9 to close) ===");

                GUILayout.Label("APPEARANCE");
                GUILayout.Label($"Emission Rate: {rainEmissionRate:F0}");
                // Each slider writes back through its property on every GUI pass, so bound values
                // go straight to the config entries. Emission rate, colour and alpha apply at
                // once; the others need Apply Changes.
                rainEmissionRate = GUILayout.HorizontalSlider(rainEmissionRate, 1000f, 10000f);

                GUILayout.Label($"Drop Size: {rainDropSize:F3}");
                rainDropSize = GUILayout.HorizontalSlider(rainDropSize, 0.005f, 0.05f);

                GUILayout.Label($"Stretch: {rainStretchScale:F1}");
                rainStretchScale = GUILayout.HorizontalSlider(rainStretchScale, 1f, 10f);

                GUILayout.Label($"Speed Min: {rainSpeedMin:F1}");
                rainSpeedMin = GUILayout.HorizontalSlider(rainSpeedMin, 5f, 30f);

                GUILayout.Label($"Speed Max: {rainSpeedMax:F1}");
                rainSpeedMax = GUILayout.HorizontalSlider(rainSpeedMax, 5f, 30f);

                GUILayout.Label($"Gravity: {rainGravity:F2}");
                rainGravity = GUILayout.HorizontalSlider(rainGravity, 0.5f, 3f);

                GUILayout.Label($"Area Size: {rainAreaSize:F1}");
                rainAreaSize = GUILayout.HorizontalSlider(rainAreaSize, 10f, 50f);

                GUILayout.Label($"Height: {rainHeight:F1}");
                rainHeight = GUILayout.HorizontalSlider(rainHeight, 10f, 50f);

                GUILayout.Space(10);
                GUILayout.Label("COLOR (RGBA)");

                GUILayout.Label($"R: {rainColor.r:F2}");
                rainColor.r = GUILayout.HorizontalSlider(rainColor.r, 0f, 1f);

                GUILayout.Label($"G: {rainColor.g:F2}");
                rainColor.g = GUILayout.HorizontalSlider(rainColor.g, 0f, 1f);

                GUILayout.Label($"B: {rainColor.b:F2}");
                rainColor.b = GUILayout.HorizontalSlider(rainColor.b, 0f, 1f);

                GUILayout.Label($"Alpha: {rainAlpha:F2}");
                rainAlpha = GUILayout.HorizontalSlider(rainAlpha, 0f, 1f);

                GUILayout.Space(10);
                // Rebuilding reads every property again, so speed, gravity, area, height and
                // particle limits take effect here.
                if (GUILayout.Button("Apply Changes"))
                {
                    // Recreate rain with new settings
                    Debug.Log("[SimpleRainMaker] Recreating rain with new settings...");
                    if (_rainParticles != null)
                    {
                        DestroyRainMaterial();
                        Destroy(_rainParticles.gameObject);
                        _rainParticles = null;
                    }
                    CreateRainParticleSystem();
                    Debug.Log("[SimpleRainMaker] Rain recreated!");
                }

                // Reset writes the default values but does not rebuild; settings read only at
                // build time change on the next Apply.
                if (GUILayout.Button("Reset to Defaults"))
                {
                    rainEmissionRate = 8000f;
                    rainDropSize = 0.015f;
                    rainStretchScale = 3.5f;
                    rainSpeedMin = 15f;
                    rainSpeedMax = 22f;
                    rainGravity = 1.8f;
                    rainAreaSize = 40f;
                    rainHeight = 35f;
                    rainColor = new Color(0.9f, 0.95f, 1f, 0.25f);
                    rainAlpha = 0.25f;
                }

                GUILayout.EndArea();
            }
        }
    }
}
