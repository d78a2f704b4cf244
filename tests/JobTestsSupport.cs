using System.Linq;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using LorvoRa.Start;
using UnityEngine;

namespace LorvoRa.Tests
{
    /// <summary>What the job tests share: places to spawn, the plug-in's settings and patches, other plug-ins.</summary>
    internal static class JobWorld
    {
        public const string MonsterMayhem = "brivovel.beldevio.BrivovelMonsterMayhem";
        public const string Cllc = "org.bepinex.plugins.creaturelevelcontrol";

        /// <summary>A spawn point of its own for each job and spawn, far from every other.</summary>
        public static Vector3 At(int job, int spawn) => new Vector3(10000f + spawn * 1000f, 0f, 70000f + job * 1000f);

        public static Launch Plugin => (Launch)Chainloader.PluginInfos[Launch.PluginGUID].Instance;

        /// <summary>The plug-in's bound setting (Bind hands back the entry already bound).</summary>
        public static ConfigEntry<T> Entry<T>(string section, string key) => Plugin.Config.Bind(section, key, default(T));

        public static ConfigEntry<int> Weight(string variant) => Entry<int>("20 - Variant Weights", variant + " Weight");

        public static int PatchedByPlugin() =>
            Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Contains(Launch.PluginGUID));

        /// <summary>Unloads the plug-in and boots it again on the given config folder.</summary>
        public static void Reboot(string configRoot)
        {
            GameHost.UnloadPlugins();
            GameHost.BootPlugins(configRoot, new string[0]);
        }

        /// <summary>A new game session: Game wakes, then the scene wakes again.</summary>
        public static void NewSession(ZNetScene scene)
        {
            Game.instance.Awake();
            scene.Awake();
        }
    }
}
