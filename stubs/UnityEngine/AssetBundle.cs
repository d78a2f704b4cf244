// Stand-in for the Unity engine's AssetBundle (not the engine). The bundle's art is missing: the
// plug-in embeds a blank placeholder, a plain list with one asset a line:
//   <Type> <asset path> [Component | Renderer=<shader name> | Fx=<effect prefab>,...]...
// LoadAsset makes an object of that type named after the file, with the listed components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Parses a text listing rather than bundle data, keeping the last line given for each exact
    /// asset path. LoadAsset builds an asset by reflection on its first request and returns that
    /// cached object afterwards, so every load of one path shares a single instance. Prefabs stay
    /// out of the scene, and an Fx token fills the first EffectList found on a component, at most
    /// two fields deep.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string[]> m_entries = new Dictionary<string, string[]>(StringComparer.Ordinal);
        private readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>(StringComparer.Ordinal);

        public static AssetBundle LoadFromStream(Stream stream)
        {
            if (stream == null) return null;
            var bundle = new AssetBundle();
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    // The path runs to its extension and may hold spaces.
                    Match match = Regex.Match(line, @"^(\S+)\s+(.+?\.\w+)(?:\s+(.*))?$");
                    if (!match.Success) continue;
                    var parts = new List<string> { match.Groups[1].Value, match.Groups[2].Value };
                    parts.AddRange(match.Groups[3].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    bundle.m_entries[match.Groups[2].Value] = parts.ToArray();
                }
            }

            return bundle;
        }

        /// <summary>Null when the bundle does not list the path, or lists it as another type.</summary>
        public T LoadAsset<T>(string path) where T : Object
        {
            if (m_loaded.TryGetValue(path, out Object loaded)) return loaded as T;
            if (!m_entries.TryGetValue(path, out string[] entry)) return null;
            Type type = FindType(entry[0]);
            if (type == null || !typeof(T).IsAssignableFrom(type)) return null;

            string assetName = Path.GetFileNameWithoutExtension(path);
            Object asset = type == typeof(GameObject)
                ? CreatePrefab(assetName, entry.Skip(2))
                : (Object)Activator.CreateInstance(type, true);
            asset.name = assetName;
            m_loaded[path] = asset;
            return (T)asset;
        }

        private static GameObject CreatePrefab(string name, IEnumerable<string> components)
        {
            var prefab = new GameObject(name, false);
            foreach (string token in components)
            {
                string[] pair = token.Split('=');
                if (pair[0] == "Fx")
                {
                    AddEffects(prefab, pair[1].Split(','));
                    continue;
                }

                Component component = prefab.AddComponent(FindType(pair[0]));
                if (component is Renderer renderer && pair.Length > 1)
                    renderer.sharedMaterial = new Material(new Shader { name = pair[1] }) { name = name + "_mat" };
            }

            return prefab;
        }

        /// <summary>Fills the first effect list of the prefab's components with placeholder prefabs.</summary>
        private static void AddEffects(GameObject prefab, string[] effectNames)
        {
            object list = prefab.m_components.Select(c => FindEffectList(c, 0)).FirstOrDefault(l => l != null);
            if (list == null) return;
            FieldInfo prefabsField = list.GetType().GetField("m_effectPrefabs");
            Type dataType = prefabsField.FieldType.GetElementType();
            Array effects = Array.CreateInstance(dataType, effectNames.Length);
            for (int i = 0; i < effectNames.Length; i++)
            {
                object data = Activator.CreateInstance(dataType);
                dataType.GetField("m_prefab").SetValue(data, new GameObject(effectNames[i], false));
                effects.SetValue(data, i);
            }

            prefabsField.SetValue(list, effects);
        }

        private static object FindEffectList(object owner, int depth)
        {
            foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                object value = field.GetValue(owner);
                if (value == null || value is Object || field.FieldType.IsValueType) continue;
                if (field.FieldType.Name == "EffectList") return value;
                if (depth < 2 && field.FieldType.IsSerializable && field.FieldType.IsClass && !(value is string))
                {
                    object nested = FindEffectList(value, depth + 1);
                    if (nested != null) return nested;
                }
            }

            return null;
        }

        private static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type;
                try
                {
                    type = assembly.GetTypes().FirstOrDefault(t => t.Name == name && (t.Namespace == null || t.Namespace.StartsWith("UnityEngine")));
                }
                catch (ReflectionTypeLoadException)
                {
                    continue;
                }

                if (type != null) return type;
            }

            return null;
        }
    }
}
