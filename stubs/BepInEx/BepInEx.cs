// Stand-in of the BepInEx plug-in loader's API (BepInEx, BepInEx.Configuration, BepInEx.Logging):
// a small working replacement written for the plug-ins' calls, not the loader itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    public static class Paths
    {
        /// <summary>The folder of the plug-ins' .cfg files; the host sets it before loading them.</summary>
        public static string ConfigPath { get; set; } = "config";
    }

    /// <summary>A plug-in: its config file is GUID.cfg in the config folder, its log source its name.</summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
            Logger = new ManualLogSource(info.Name);
        }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{SourceName}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error  :{SourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public abstract class AcceptableValueBase
    {
        internal abstract object Clamp(object value);
    }

    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }

        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        internal override object Clamp(object value) =>
            MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;
    }

    public sealed class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }
    }

    public sealed class ConfigEntry<T>
    {
        readonly ConfigFile _file;
        readonly AcceptableValueBase _range;
        T _value;

        internal ConfigEntry(ConfigFile file, T value, AcceptableValueBase range)
        {
            _file = file;
            _range = range;
            _value = Clamp(value);
        }

        T Clamp(T value) => _range == null ? value : (T)_range.Clamp(value);

        /// <summary>Clamped to the entry's range; a change saves the file, the same value does not.</summary>
        public T Value
        {
            get => _value;
            set
            {
                value = Clamp(value);
                if (EqualityComparer<T>.Default.Equals(value, _value)) return;
                _value = value;
                _file.Save();
            }
        }

        public override string ToString() => Convert.ToString(_value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// One .cfg file: [Section] headers and "Key = Value" lines. Saved values are loaded when an entry
    /// is bound; lines of entries not bound yet are kept when the file is saved.
    /// </summary>
    public sealed class ConfigFile
    {
        readonly string _path;
        readonly List<(string section, string key)> _order = new List<(string, string)>();
        readonly Dictionary<(string, string), string> _saved = new Dictionary<(string, string), string>();
        readonly Dictionary<(string, string), (object entry, string description)> _bound = new Dictionary<(string, string), (object, string)>();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    int eq = line.IndexOf('=');
                    var id = (section, line.Substring(0, eq).Trim());
                    if (!_saved.ContainsKey(id)) _order.Add(id);
                    _saved[id] = line.Substring(eq + 1).Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            var id = (section, key);
            if (_bound.TryGetValue(id, out var existing)) return (ConfigEntry<T>)existing.entry;
            T value = defaultValue;
            if (_saved.TryGetValue(id, out string text))
            {
                try { value = typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text, true) : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture); }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException) { }
            }
            else _order.Add(id);
            var entry = new ConfigEntry<T>(this, value, configDescription?.AcceptableValues);
            _bound[id] = (entry, configDescription?.Description);
            Save();
            return entry;
        }

        internal void Save()
        {
            // This stub writes only section headers, descriptions and values; BepInEx also writes
            // a header naming the plug-in and, above each entry, comment lines for its setting
            // type, default value and acceptable range.
            var lines = new List<string>();
            foreach (var group in _order.GroupBy(id => id.section))
            {
                lines.Add($"[{group.Key}]");
                lines.Add("");
                foreach (var id in group)
                {
                    if (_bound.TryGetValue(id, out var bound))
                    {
                        if (!string.IsNullOrEmpty(bound.description)) lines.Add("## " + bound.description);
                        lines.Add($"{id.key} = {bound.entry}");
                    }
                    else lines.Add($"{id.key} = {_saved[id]}");
                    lines.Add("");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            File.WriteAllLines(_path, lines);
        }
    }
}
