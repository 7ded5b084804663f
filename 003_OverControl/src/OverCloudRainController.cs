/*
 * Runs a camera-following particle rain emitter whose emission rate tracks an OverCloudProbe's
 * rain value on the main camera. Only one instance survives, and it persists across scene loads.
 * Each LateUpdate retries probe and emitter setup until Camera.main exists, sets a target rate
 * from the rain value and the active preset, and eases the emitter toward it; when disabled or
 * missing a dependency the target is zero, so rain fades out rather than stopping at once.
 */
using UnityEngine;
using OC;

namespace OverControl
{
    public class OverCloudRainController : MonoBehaviour
    {
        public static OverCloudRainController Instance;

        public bool enabled = true;

        public float rainRate = 900f;
        public float stormRate = 2200f;
        public float lerp = 3f;

        public float dropSize = 0.02f;
        public float dropSpeedMin = 8f;
        public float dropSpeedMax = 14f;
        public float gravity = 1.1f;
        public float stretch = 1.6f;

        private ParticleSystem rain;
        private ParticleSystemRenderer rend;
        private OverCloudProbe probe;

        private float currentRate = 0f;
        private float targetRate = 0f;

        void Awake ( )
        {
            // A later copy destroys its own GameObject, leaving the first instance in charge.
            if ( Instance )
            {
                Destroy ( gameObject );
                return;
            }

            Instance = this;
            DontDestroyOnLoad ( gameObject );

            // Both setup steps need Camera.main. Without a camera, rain and probe stay null and
            // LateUpdate tries again each frame.
            SetupProbe ( );
            SetupParticles ( );
        }

        void SetupProbe ( )
        {
            Camera cam = Camera.main;
            if ( !cam )
                return;

            // Reuses a probe already on the camera so repeated setup doesn't stack components.
            probe = cam.GetComponent<OverCloudProbe> ( );
            if ( !probe )
                probe = cam.gameObject.AddComponent<OverCloudProbe> ( );
        }

        void SetupParticles ( )
        {
            Camera cam = Camera.main;
            if ( !cam )
                return;

            GameObject go = new GameObject ( "UnityRainFX" );
            go.transform.SetParent ( cam.transform );
            go.transform.localPosition = new Vector3 ( 0, 14f, 0 );

            rain = go.AddComponent<ParticleSystem> ( );
            rend = rain.GetComponent<ParticleSystemRenderer> ( );

            var main = rain.main;
            main.loop = true;
            // World simulation keeps drops already emitted in place as the camera moves.
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.startSize = dropSize;
            main.startSpeed = new ParticleSystem.MinMaxCurve ( dropSpeedMin, dropSpeedMax );
            main.gravityModifier = gravity;
            main.maxParticles = 24000;

            var shape = rain.shape;
            shape.shapeType = ParticleSystemShapeType.Box;
            shape.scale = new Vector3 ( 16, 1, 16 );

            var emission = rain.emission;
            // Starts at zero; ApplyEmission raises it gradually.
            emission.rateOverTime = 0f;

            rend.renderMode = ParticleSystemRenderMode.Stretch;
            rend.lengthScale = stretch;

            rend.material = new Material (
                Shader.Find ( "Particles/Standard Unlit" )
            ) { color = new Color ( 1, 1, 1, 0.30f ) };
        }

        void LateUpdate ( )
        {
            // A camera made later, or one that replaces a destroyed camera with the emitter under
            // it, gets the emitter and probe set up again.
            if ( rain == null )
                SetupParticles ( );
            if ( probe == null )
                SetupProbe ( );

            if (
                !enabled ||
                rain == null ||
                probe == null ||
                OverCloud.instance == null )
            {
                // ApplyEmission still runs here so an existing rate decays toward zero.
                targetRate = 0f;
                ApplyEmission ( );
                return;
            }

            FollowCamera ( );

            // Example: a rain value of 0.5 gives 2200 × 0.5 = 1100 per second under the "Storm"
            // preset and 900 × 0.5 = 450 otherwise; below 0.01 the target is zero.
            float v = Mathf.Clamp01 ( probe.rain );

            if ( v < 0.01f )
                targetRate = 0f;
            else
            {
                float baseRate =
                    OverCloud.instance.activePreset == "Storm"
                    ? stormRate
                    : rainRate;

                targetRate = baseRate * v;
            }

            ApplyEmission ( );
        }

        void FollowCamera ( )
        {
            Camera cam = Camera.main;
            if ( !cam || rain == null )
                return;

            // Sets the world position straight up from the camera, overriding the parented local
            // offset, which would tilt with the camera's rotation.
            rain.transform.position =
                cam.transform.position +
                ( Vector3.up * 14f );
        }

        void ApplyEmission ( )
        {
            if ( rain == null )
                return;

            var emission = rain.emission;

            // With lerp 3 at 60 fps, the rate closes 5% of the remaining gap per frame.
            currentRate = Mathf.Lerp (
                currentRate,
                targetRate,
                Time.deltaTime * lerp
            );

            emission.rateOverTime = currentRate;
        }
    }
}
