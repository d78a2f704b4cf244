// Stand-in for BepInEx's BepInPlugin attribute, PluginInfo and Paths (not BepInEx): a plug-in's metadata and the config folder.
using System;
using System.IO;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            // Version stays the given string here; BepInEx parses it into a System.Version.
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public override string ToString() => Name + " " + Version;
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; set; }
        public BaseUnityPlugin Instance { get; set; }
        public string Location { get; set; }

        public override string ToString() => Metadata?.ToString() ?? string.Empty;
    }

    public static class Paths
    {
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }
}
