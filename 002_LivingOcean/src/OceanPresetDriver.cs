/*
 * Keeps a table from weather names to ocean water presets derived from the scene's own preset, and
 * blends between them by writing interpolated colors and floats into the Crest ocean material.
 * Init must run first: it fetches the material, finds or creates the scene preset, builds the
 * table and applies the scene preset at once. Lerp only fills the cached fields and
 * ApplyToMaterial pushes them to the shader, so the two run as a pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BalsaCore.Scenery;
using UnityEngine;

namespace LivingOcean
{
    public class OceanPresetDriver : MonoBehaviour
    {
        private readonly Dictionary<string, OceanWaterPresetSO> _namedPresets =
            new Dictionary<string, OceanWaterPresetSO>();
        private UnityEngine.Object _ocean;
        private Material _mat;

        private OceanWaterPresetSO _scenePreset;
        private OceanWaterPresetSO _currentPreset;

        public string ActivePresetName { get; private set; } = "Unknown";

        private Color _waterColor;
        private float _reflectBlend;
        private float _reflectPower;
        private float _specularPower;

        private Color _sssColor;

        private float _clarity;

        private Color _foamColor;
        private float _foamThreshold;

        public void Init(UnityEngine.Object ocean)
        {
            _ocean = ocean;
            _mat = CrestShim.GetOceanMaterial(ocean);

            TryFindScenePreset();
            LoadDefaults();
            ApplyPresetInstant(_scenePreset);
        }

        private void TryFindScenePreset()
        {
            Scn_OceanWater ocn = FindObjectOfType<Scn_OceanWater>(true);
            if (ocn != null)
            {
                _scenePreset = ocn.Preset;
                ActivePresetName = _scenePreset != null ? _scenePreset.name : "ScenePreset";
            }

            // With no scene ocean a fresh preset instance is created so the table and blends have
            // a source; ActivePresetName then stays Unknown, so the first weather name always
            // starts a blend.
            if (_scenePreset == null)
                _scenePreset = ScriptableObject.CreateInstance<OceanWaterPresetSO>();
        }

        private void LoadDefaults()
        {
            // Calm weathers use the scene preset
            _namedPresets["Clear"] = _scenePreset;
            _namedPresets["Broken"] = _scenePreset;
            _namedPresets["Foggy"] = _scenePreset;
            _namedPresets["Overcast"] = _scenePreset;

            // Rain = stronger waves
            var rain = Instantiate(_scenePreset);
            // Instantiate made a copy, so these multipliers leave the scene preset untouched; e.g.
            // a reflect blend of 0.5 becomes 0.6 for rain.
            rain.waveSettings.amplitude *= 1.25f;
            rain.surfaceFX.reflectBlend *= 1.2f;
            _namedPresets["Rain"] = rain;

            // Storm = big waves + foam
            var storm = Instantiate(_scenePreset);
            storm.waveSettings.amplitude *= 1.8f;
            storm.surfaceFX.reflectBlend *= 1.6f;
            storm.surfaceFX.specularPower *= 1.2f;
            storm.shoreFX.deepFoam.enableDeepFoam = true;
            _namedPresets["Storm"] = storm;
        }

        public void ApplyWeatherPreset(string name, float blendSpeed = 1.5f)
        {
            // Repeated calls with the current name return here, which keeps per-frame calls from
            // restarting the blend.
            if (name == ActivePresetName) return;

            if (!_namedPresets.TryGetValue(name, out var target))
                target = _scenePreset; // fallback

            // Unknown names blend to the scene preset but are still stored as active, so they are
            // not retried each frame.
            ActivePresetName = name;

            // Cancelling an unfinished blend leaves _currentPreset at the preset before it, so the
            // new blend starts from that preset, not from partly blended values.
            StopAllCoroutines();
            StartCoroutine(BlendToPreset(target, blendSpeed));
        }

        private IEnumerator BlendToPreset(OceanWaterPresetSO target, float duration)
        {
            if (_currentPreset == null)
                _currentPreset = _scenePreset;

            float t = 0f;

            while (t < 1f)
            {
                // blendSpeed arrives as a duration in seconds: at 60 fps and 1.5 s, t grows about
                // 0.011 per frame and ends near 90 frames; a last step past 1 is clamped by the
                // Lerps.
                t += Time.deltaTime / duration;

                Lerp(_currentPreset, target, t);
                ApplyToMaterial();

                yield return null;
            }

            _currentPreset = target;
        }

        private void ApplyPresetInstant(OceanWaterPresetSO preset)
        {
            // Lerping a preset with itself at t = 1 copies its values into the cached fields.
            Lerp(preset, preset, 1f);
            ApplyToMaterial();
            _currentPreset = preset;
        }

        private void Lerp(OceanWaterPresetSO a, OceanWaterPresetSO b, float t)
        {
            _waterColor = Color.Lerp(a.surfaceFX.waterColor, b.surfaceFX.waterColor, t);
            _reflectBlend = Mathf.Lerp(a.surfaceFX.reflectBlend, b.surfaceFX.reflectBlend, t);
            _reflectPower = Mathf.Lerp(a.surfaceFX.reflectPower, b.surfaceFX.reflectPower, t);
            _specularPower = Mathf.Lerp(a.surfaceFX.specularPower, b.surfaceFX.specularPower, t);

            _sssColor = Color.Lerp(
                a.subsurfaceFX.subsurfaceColor,
                b.subsurfaceFX.subsurfaceColor,
                t);

            _clarity = Mathf.Lerp(a.shoreFX.waterClarity, b.shoreFX.waterClarity, t);
            _foamColor = Color.Lerp(a.shoreFX.foamColor, b.shoreFX.foamColor, t);
            _foamThreshold = Mathf.Lerp(a.shoreFX.deepFoam.threshold, b.shoreFX.deepFoam.threshold, t);
        }

        private void ApplyToMaterial()
        {
            // Without a material the blended values stay only in the fields.
            if (_mat == null) return;

            _mat.SetColor("_LO_WaterColor", _waterColor);
            _mat.SetFloat("_LO_ReflectBlend", _reflectBlend);
            _mat.SetFloat("_LO_ReflectPower", _reflectPower);
            _mat.SetFloat("_LO_SpecularPower", _specularPower);

            _mat.SetColor("_LO_SSSColor", _sssColor);

            _mat.SetFloat("_LO_WaterClarity", _clarity);

            _mat.SetColor("_LO_FoamColor", _foamColor);
            _mat.SetFloat("_LO_FoamThreshold", _foamThreshold);
        }
    }
}
