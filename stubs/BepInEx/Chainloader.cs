// Stand-in for BepInEx's Bootstrap.Chainloader (not BepInEx): loads the plug-in classes of the given DLLs onto one manager GameObject and lists them by GUID.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        private static readonly ManualLogSource Log = new ManualLogSource("BepInEx");

        /// <summary>Installed plug-ins by GUID; the start program may add other plug-ins counted as installed.</summary>
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();

        public static GameObject ManagerObject { get; private set; }

        /// <summary>
        /// BepInEx's Start takes no paths and orders plug-ins by their dependencies; this one loads
        /// the given DLLs' plug-ins in type order, with no dependency or process checks.
        /// </summary>
        public static void Start(IEnumerable<string> assemblyPaths)
        {
            if (ManagerObject == null)
            {
                ManagerObject = new GameObject("BepInEx_Manager");
                UnityEngine.Object.DontDestroyOnLoad(ManagerObject);
            }

            foreach (string path in assemblyPaths)
            {
                Assembly assembly = Assembly.LoadFrom(path);
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (Type type in types)
                {
                    BepInPlugin metadata = type.GetCustomAttribute<BepInPlugin>();
                    if (metadata == null || type.IsAbstract || !typeof(BaseUnityPlugin).IsAssignableFrom(type)) continue;
                    if (PluginInfos.ContainsKey(metadata.GUID))
                    {
                        Log.LogWarning("Skipping [" + metadata + "] because a plug-in with GUID " + metadata.GUID + " is already loaded");
                        continue;
                    }

                    var info = new PluginInfo { Metadata = metadata, Location = path };
                    PluginInfos[metadata.GUID] = info;
                    Log.LogInfo("Loading [" + metadata + "]");
                    try
                    {
                        info.Instance = (BaseUnityPlugin)ManagerObject.AddComponent(type);
                    }
                    catch (Exception e)
                    {
                        PluginInfos.Remove(metadata.GUID);
                        Log.LogError("Error loading [" + metadata + "] : " + (e.InnerException ?? e));
                    }
                }
            }
        }
    }
}
