// Stand-in for BepInEx's Configuration.ConfigFile (not BepInEx): reads "[Section]" and "Key = Value" lines, binds entries to them and saves the whole file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> _entries = new List<ConfigEntryBase>();
        /// <summary>Values read from the file, kept and written back even when nothing binds them.</summary>
        private readonly Dictionary<ConfigDefinition, string> _fileValues = new Dictionary<ConfigDefinition, string>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            if (File.Exists(ConfigFilePath)) Read();
            else if (saveOnInit) Save();
        }

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            var definition = new ConfigDefinition(section, key);
            ConfigEntryBase existing = _entries.FirstOrDefault(e => e.Definition.Equals(definition));
            if (existing != null)
            {
                return existing as ConfigEntry<T> ?? throw new ArgumentException(
                    "The setting " + definition + " is already bound with the type " + existing.SettingType.Name);
            }

            var entry = new ConfigEntry<T>(this, definition, defaultValue, configDescription);
            // Convert.ChangeType parses here, so an enum or other text it cannot convert keeps the
            // default; BepInEx uses its TomlTypeConverter.
            if (_fileValues.TryGetValue(definition, out string text) && TryParse(text, out T value))
                entry.SetInitialValue(value);
            _entries.Add(entry);
            // Saves on every bind; BepInEx saves only while SaveOnConfigSet is true, a property
            // missing here.
            Save();
            return entry;
        }

        public void Save()
        {
            var lines = new List<string>();
            IEnumerable<string> sections = _entries.Select(e => e.Definition.Section)
                .Concat(_fileValues.Keys.Select(d => d.Section)).Distinct();
            foreach (string section in sections)
            {
                lines.Add("[" + section + "]");
                lines.Add(string.Empty);
                foreach (ConfigEntryBase entry in _entries.Where(e => e.Definition.Section == section))
                {
                    string description = entry.Description?.Description;
                    if (!string.IsNullOrEmpty(description)) lines.Add("## " + description.Replace("\n", "\n## "));
                    lines.Add("# Setting type: " + entry.SettingType.Name);
                    // No acceptable-value line is written; BepInEx adds one from the description's
                    // acceptable values.
                    lines.Add("# Default value: " + ToText(entry.DefaultValue));
                    lines.Add(entry.Definition.Key + " = " + ToText(entry.BoxedValue));
                    lines.Add(string.Empty);
                }

                foreach (KeyValuePair<ConfigDefinition, string> orphan in _fileValues)
                {
                    if (orphan.Key.Section != section || _entries.Any(e => e.Definition.Equals(orphan.Key))) continue;
                    lines.Add(orphan.Key.Key + " = " + orphan.Value);
                    lines.Add(string.Empty);
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllLines(ConfigFilePath, lines);
        }

        private void Read()
        {
            string section = string.Empty;
            foreach (string rawLine in File.ReadAllLines(ConfigFilePath))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }

                int equals = line.IndexOf('=');
                if (equals < 0) continue;
                _fileValues[new ConfigDefinition(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
            }
        }

        private static bool TryParse<T>(string text, out T value)
        {
            try
            {
                value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                value = default;
                return false;
            }
        }

        private static string ToText(object value)
        {
            if (value is bool flag) return flag ? "true" : "false";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
