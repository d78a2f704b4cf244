/*
 * Checks the plugin's lifecycle against the shared World host: a full load, a failed load,
 * unloading, reading and syncing settings, and audio routing. Some tests change global state, such
 * as the loaded plugin, its config file, the resource loader or the audio mixer groups. Those
 * tests undo it in finally blocks, mostly by booting the plugins again on the standard config root
 * through JobWorld.Reboot or GameHost.BootPlugins. Log output is checked by running the code
 * inside World.Capture and searching the text it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using Brivovel.Shared;
using LorvoRa.Config;
using LorvoRa.Monsters;
using LorvoRa.Networking;
using LorvoRa.Start;
using ServerSync;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace LorvoRa.Tests
{
    public class JobTestsPlugin
    {
        // Job 1
        [Fact]
        public void LoadSetsUpSyncSettingsAssetsDamageBiomesAndEveryPatch()
        {
            _ = World.Host;
            ModResourceLoader loader = Launch.modResourceLoader;
            // Loading registers a ServerSync ConfigSync under the plugin's GUID.
            Assert.Contains(ConfigSync.configSyncs, s => s.Name == Launch.PluginGUID);
            Assert.True(File.Exists(Path.Combine(World.ConfigRoot, "BepInEx", "config", Launch.PluginGUID + ".cfg")));
            // Passing null makes the audio hook fail. The captured log must then carry the
            // plugin's error line for audio routing.
            Assert.Contains("[Error  :LorvoRa] Audio routing", World.Capture(() => AudioRoutingService.OnAudioManAwake(null)));
            // The prefab container sits inactive under its root object, so clones parented to it
            // stay inactive.
            Assert.Equal("_LorvoRaRoot", Launch.PrefabContainer.transform.parent.name);
            Assert.False(Launch.PrefabContainer.activeSelf);
            // The counts use distinct names, so a duplicate asset in a list doesn't change them.
            Assert.Equal(43, loader.attackList.Select(a => a.name).Distinct().Count());
            Assert.Equal(64, loader.visualList.Select(v => v.name).Distinct().Count());
            Assert.Equal(36, loader.otherList.Select(o => o.name).Distinct().Count());
            Assert.All(new Object[]
            {
                loader.lvl4, loader.lvl5, loader.lvl6, loader.lvl7, loader.lvl2boss, loader.lvl3boss, loader.lvl4boss,
                loader.lvl5boss, loader.lvl6boss, loader.lvl7boss, loader.rightHand, loader.leftHand,
                loader.animatorController, loader.animatorControllerDraugr, loader.spiritBurnIcon
            }, Assert.NotNull);
            Assert.Equal(new[] { "heal_base", "heal_draugr", "heal_goblin", "Shield_MonsterRandomizer" },
                loader.statusEffects.Select(s => s.name).Distinct());
            Assert.Equal(18, HumanoidRandomizerDamageModificator.m_Modificators.Count);
            Assert.Equal(3, VariantTypeCheck.biome["Protector"]);
            Assert.Equal(8, JobWorld.PatchedByPlugin());
        }

        // Job 1
        [Fact]
        public void FailedLoadIsLoggedAndLeavesThePluginUnpatched()
        {
            _ = World.Host;
            StatusEffectBuilder builder = Launch.modResourceLoader.statusEffectBuilder;
            // Unloading first lets BootPlugins run the plugin's Awake again from scratch.
            GameHost.UnloadPlugins();
            try
            {
                // With no status effect builder, Awake fails part way through. The log must name
                // the failure, and no patch may remain.
                Launch.modResourceLoader.statusEffectBuilder = null;
                string log = World.Capture(() => GameHost.BootPlugins(World.ConfigRoot, new string[0]));
                Assert.Contains("LorvoRa: Awake failed", log);
                Assert.Equal(0, JobWorld.PatchedByPlugin());
            }
            finally
            {
                // The builder is put back before the reboot. Otherwise the reboot would fail the
                // same way and leave the host without patches.
                Launch.modResourceLoader.statusEffectBuilder = builder;
                JobWorld.Reboot(World.ConfigRoot);
            }
        }

        // Job 2
        [Fact]
        public void UnloadRemovesPatchesAndResetsFallbackLogsAndServerSync()
        {
            _ = World.Host;
            var none = new List<GameObject>();
            // Fetched before the unload, so the entry object still exists when AddConfigEntry is
            // tried after it.
            var lockEntry = JobWorld.Entry<bool>("00 - Server", "Lock Configuration");
            try
            {
                // Registering JobWorld.MonsterMayhem makes both fallbacks skip their work and log
                // that they are disabled.
                GameHost.Install(JobWorld.MonsterMayhem);
                StandaloneLevelEffectsService.Apply(none);
                SpiritResistanceManager.ApplyFallback(none);
                // After the unload, no patch remains and the bridge rejects new entries with
                // InvalidOperationException.
                GameHost.UnloadPlugins();
                Assert.Equal(0, JobWorld.PatchedByPlugin());
                Assert.Throws<InvalidOperationException>(() => ServerSyncBridge.AddConfigEntry(lockEntry));
                // JobWorld.MonsterMayhem is registered again so the fallbacks run a second time
                // after the unload. The disabled messages must show up in this second run's log.
                GameHost.Install(JobWorld.MonsterMayhem);
                string log = World.Capture(() =>
                {
                    StandaloneLevelEffectsService.Apply(none);
                    SpiritResistanceManager.ApplyFallback(none);
                });
                Assert.Contains("standalone LevelEffects fallback is disabled", log);
                Assert.Contains("Spirit resistance fallback is disabled", log);
            }
            finally
            {
                // The fake plugin is removed before rebooting, so the fallbacks are active for
                // later tests.
                Chainloader.PluginInfos.Remove(JobWorld.MonsterMayhem);
                GameHost.BootPlugins(World.ConfigRoot, new string[0]);
            }
        }

        // Job 3
        [Fact]
        public void SettingsAreReadFromTheFileSyncedAndAppliedAtOnce()
        {
            _ = World.Host;
            string root = Path.Combine(World.ConfigRoot, "settings");
            string file = Path.Combine(root, "BepInEx", "config", Launch.PluginGUID + ".cfg");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // A partial config file is written before boot. The load must read these two values
            // and write every other entry into the file.
            File.WriteAllLines(file, new[] { "[10 - Creature - Draugr]", "Damage Multiplier = 3.5", "[20 - Variant Weights]", "Warden Weight = 7" });
            try
            {
                JobWorld.Reboot(root);
                Assert.Equal(3.5f, DraugrMultiplier());
                Assert.Equal(7, VariantTypeCheck.weights["Warden"]);
                string text = File.ReadAllText(file);
                Assert.Contains("[00 - Server]", text);
                Assert.Contains("[20 - Variant Weights]", text);
                // Every creature in validNames gets its own section written back to the file.
                Assert.All(Launch.validNames, name => Assert.Contains("[10 - Creature - " + name + "]", text));

                // Changing entries after boot takes effect without a reboot: the damage table and
                // the variant weights change at once.
                JobWorld.Entry<float>("10 - Creature - Draugr", "Damage Multiplier").Value = 5f;
                JobWorld.Weight("Warden").Value = 0;
                Assert.Equal(5f, DraugrMultiplier());
                Assert.Equal(0, VariantTypeCheck.weights["Warden"]);

                ConfigSync sync = ConfigSync.configSyncs.Last(s => s.Name == Launch.PluginGUID);
                // allConfigs is a private field of ServerSync's ConfigSync, so reflection is used
                // to count the synchronized entries.
                var synced = (IEnumerable<OwnConfigEntryBase>)typeof(ConfigSync)
                    .GetField("allConfigs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sync);
                // Expected count: one, plus two for each creature name, plus one for each
                // setupChances() entry.
                Assert.Equal(1 + 2 * Launch.validNames.Length + VariantTypeCheck.setupChances().Count, synced.Count(e => e.SynchronizedConfig));
                // The lock is on by default, and turning the entry off unlocks the sync at once.
                Assert.True(sync.IsLocked);
                RandomizerConfig.LockConfiguration.Value = false;
                Assert.False(sync.IsLocked);
            }
            finally
            {
                // Rebooting on the standard root reloads the default file, which undoes the entry
                // changes and the lock.
                JobWorld.Reboot(World.ConfigRoot);
            }
        }

        /// <summary>
        /// Reads the live multiplier, so it reflects changes made to the config entry after boot.
        /// </summary>
        private static float DraugrMultiplier() =>
            HumanoidRandomizerDamageModificator.m_Modificators.Single(m => m.name == "Draugr").multiplier;

        // Job 13
        [Fact]
        public void PluginAudioIsRoutedWhenAudioManWakesAndAtOnceWhileItIsAwake()
        {
            GameHost host = World.Host;
            AudioSource fireball = Launch.modResourceLoader.attackList.First(a => a.name == "fireball_bal").GetComponent<AudioSource>();
            var audioObject = new GameObject("_AudioMan_job13");
            try
            {
                // AddComponent runs AudioMan's Awake at once. That routes the already-loaded
                // plugin audio, such as the fireball's source, into its sfx group.
                AudioMan woken = audioObject.AddComponent<AudioMan>();
                Assert.Same(woken.m_sfxGroup, fireball.outputAudioMixerGroup);
                var late = new GameObject("_late_audio");
                late.transform.SetParent(audioObject.transform, false);
                AudioSource source = late.AddComponent<AudioSource>();
                // An object made after AudioMan woke is routed by calling Process directly on it.
                AudioRoutingService.Process(late);
                Assert.Same(woken.m_sfxGroup, source.outputAudioMixerGroup);
            }
            finally
            {
                // The host's AudioMan wakes again before the test object is destroyed, so the
                // plugin audio is routed back to the host's groups.
                host.AudioMan.Awake();
                Object.DestroyImmediate(audioObject);
            }
        }
    }
}
