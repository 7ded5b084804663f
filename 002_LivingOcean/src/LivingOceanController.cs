/*
 * Waits frame by frame for a Crest ocean renderer, then attaches an OceanPresetDriver and moves
 * the ocean's transform up and down on a sine tide each frame. The target multiplier comes either
 * from the manual override or from the base setting scaled by the OverCloud weather, and
 * SmoothDamp eases the applied multiplier toward it. The same phase drives a countdown shown in a
 * draggable IMGUI window, whose sliders edit the settings live.
 */
using System.Collections;
using BalsaCore;
using UnityEngine;
using OC;

namespace LivingOcean
{
    public class LivingOceanController : MonoBehaviour
    {
        public LivingOceanPlugin Plugin;

        /// <summary>
        /// Unity's overloaded null check makes this read as null once a scene change destroys the
        /// renderer, which lets ApplyTides restart the search.
        /// </summary>
        private Object _ocean;
        private OceanPresetDriver _presetDriver;

        private bool _ready;
        private double _start;

        private string _weather = "Clear";
        private float _targetTide = 1f;
        private float _currentTide = 1f;
        private float _velTide;

        private Rect _win = new Rect(40, 40, 1, 1);
        private GUIStyle _bold;

        private double _nextTransitionTime = 0;
        private string _nextTransitionLabel = "High Tide";
        /// <summary>
        /// Height currently added to the ocean's local y, removed before each new offset so offsets
        /// never pile up.
        /// </summary>
        private float _lastAppliedOffset = 0f;

        private void OnEnable()
        {
            DontDestroyOnLoad(this.gameObject);
            StartCoroutine(InitRoutine());
        }

        private IEnumerator InitRoutine()
        {
            while (_ocean == null)
            {
                _ocean = CrestShim.FindOceanRendererInstance();
                yield return null;
            }

            // A later ocean, after a scene change, reuses the driver made for the first one.
            if (_presetDriver == null) _presetDriver = gameObject.AddComponent<OceanPresetDriver>();
            _presetDriver.Init(_ocean);

            _start = Time.timeAsDouble;
            // A newly found ocean carries none of the old offset, so nothing may be subtracted
            // from it.
            _lastAppliedOffset = 0f; 
            _ready = true;
        }

        private void Update()
        {
            if (!_ready) return;

            if (Input.GetKeyDown(Plugin.ToggleUIKey.Value))
                Plugin.ShowUI.Value = !Plugin.ShowUI.Value;

            ReadWeather();
            SmoothTideMultiplier();
            ApplyTides();
        }

        private void ReadWeather()
        {
            if (Plugin.AllowManualOverride.Value)
            {
                _targetTide = Plugin.ManualTideMultiplier.Value;
            }
            else
            {
                _targetTide = Plugin.ConfigTideMultiplier.Value;
                if (OverCloud.instance == null) return;

                // Rain and Storm scale the base: 1.0 becomes 1.3 in rain and 1.8 in a storm, and
                // other presets leave it unchanged.
                switch (OverCloud.instance.activePreset)
                {
                    case "Rain": _targetTide *= 1.3f; break;
                    case "Storm": _targetTide *= 1.8f; break;
                }

                // Runs every frame, but the driver returns early on the name it already holds, so
                // a blend starts only on a change.
                _presetDriver?.ApplyWeatherPreset(OverCloud.instance?.activePreset ?? "Clear", 1.5f);
            }
        }

        private void SmoothTideMultiplier()
        {
            // _velTide carries the velocity across frames, so a jump from 1.0 to 1.8 settles over
            // roughly 2.5 seconds.
            _currentTide = Mathf.SmoothDamp(_currentTide, _targetTide, ref _velTide, 2.5f);
        }

        private void ApplyTides()
        {
            // A scene change that destroys the ocean starts the search for the next one.
            if (_ocean == null)
            {
                _ready = false;
                StartCoroutine(InitRoutine());
                return;
            }

            if (!Plugin.EnableTides.Value)
            {
                // Switching tides off takes the last offset back out, so the ocean returns to its
                // own level.
                ((MonoBehaviour)_ocean).transform.localPosition -= new Vector3(0f, _lastAppliedOffset, 0f);
                _lastAppliedOffset = 0f;
                return;
            }

            double elapsed = Time.timeAsDouble - _start;
            // With the default 360 minutes the period is 21600 s; after 5400 s the phase is π/2,
            // sin gives 1, and the offset is multiplier × amplitude, e.g. 1 × 2 = 2 m.
            double period = Plugin.ConfigTidePeriod.Value * 60.0;
            double rate = 2 * System.Math.PI / period;
            double phase = (elapsed % period) * rate;
            // The modulo of a negative elapsed time stays negative, so it is moved into 0–2π.
            if (phase < 0) phase += 2 * System.Math.PI;

            float offset = _currentTide * Plugin.ConfigTideAmplitude.Value * Mathf.Sin((float)phase);

            Transform trans = ((MonoBehaviour)_ocean).transform;

            // Taking out the old offset before adding the new one moves only the tide part and
            // keeps the ocean's own position.
            trans.localPosition = new Vector3(
                trans.localPosition.x,
                trans.localPosition.y - _lastAppliedOffset,
                trans.localPosition.z);

            trans.localPosition = new Vector3(
                trans.localPosition.x,
                trans.localPosition.y + offset,
                trans.localPosition.z);

            _lastAppliedOffset = offset;

            UpdateTransitionTimer(phase, rate);
        }

        private void UpdateTransitionTimer(double phase, double rate)
        {
            double[] marks = new[]
            {
                System.Math.PI * 0.0,
                System.Math.PI * 0.5,
                System.Math.PI * 1.0,
                System.Math.PI * 1.5,
                System.Math.PI * 2.0
            };

            string[] names = new[]
            {
                "Rising Tide",
                "High Tide",
                "Falling Tide",
                "Low Tide",
                "Rising Tide"
            };

            // Picks the first mark strictly above the phase: at phase π that is 1.5π, Low Tide, a
            // quarter period or 5400 s away; phases from 1.5π go to the 2π entry.
            for (int i = 0; i < marks.Length; i++)
            {
                if (phase < marks[i])
                {
                    _nextTransitionLabel = names[i];
                    _nextTransitionTime = Time.timeAsDouble + ((marks[i] - phase) / rate);
                    break;
                }
            }
        }

        private string Remaining()
        {
            double rem = _nextTransitionTime - Time.timeAsDouble;
            if (rem < 0) rem = 0;
            int m = (int)(rem / 60);
            int s = (int)(rem % 60);
            return $"{m:00}:{s:00}";
        }

        private void OnGUI()
        {
            if (!Plugin.ShowUI.Value) return;

            // GUI.skin is only usable inside OnGUI, so the style is built here on first draw.
            if (_bold == null)
                _bold = new GUIStyle(GUI.skin.label) { richText = true, fontStyle = FontStyle.Bold };

            _win = GUILayout.Window(928833, _win, DrawUI, "Living Ocean",
                GUILayout.MinWidth(300));
        }

        private void DrawUI(int id)
        {
            GUILayout.Label("<b>Tide Status</b>", _bold);
            GUILayout.Label("Next: " + _nextTransitionLabel);
            GUILayout.Label("In:   " + Remaining());

            GUILayout.Space(10);
            GUILayout.Label("<b>Ocean Tuning</b>", _bold);

            GUILayout.Label($"Amplitude (m): {Plugin.ConfigTideAmplitude.Value:F1}");
            // Sliders write straight into the settings, within 0.1–20 m, 10–720 min and 0.1–3;
            // changing the period shifts the phase at once.
            Plugin.ConfigTideAmplitude.Value =
                GUILayout.HorizontalSlider(Plugin.ConfigTideAmplitude.Value, 0.1f, 20f);

            GUILayout.Label($"Period (min): {Plugin.ConfigTidePeriod.Value:F0}");
            Plugin.ConfigTidePeriod.Value =
                GUILayout.HorizontalSlider(Plugin.ConfigTidePeriod.Value, 10f, 720f);

            GUILayout.Label($"Base Multiplier: {Plugin.ConfigTideMultiplier.Value:F2}");
            Plugin.ConfigTideMultiplier.Value =
                GUILayout.HorizontalSlider(Plugin.ConfigTideMultiplier.Value, 0.1f, 3f);

            GUILayout.Space(5);
            GUILayout.Label("<i>Settings auto-save</i>");

            GUI.DragWindow();
        }
    }
}
