/*
 * Checks that changing the rule settings at run time reaches the live damage layer and the variant
 * weight table without a respawn. It also checks that the server sync bridge refuses config
 * entries until it has been initialized. Each test changes shared static state and undoes it in a
 * finally block, so a failed assertion does not carry into later tests.
 */
using System;
using System.Linq;
using BepInEx.Configuration;
using Brivovel.Shared;
using LorvoRa.Monsters;
using LorvoRa.Networking;
using LorvoRa.Start;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace LorvoRa.Tests
{
    /// <summary>Settings that take effect at once, the server sync bridge's guard, and audio routing.</summary>
    public class RuleConfigTests
    {
        [Fact]
        public void ChangedMultiplierAndWeightRebuildTheDamageLayerAndWeightTableAtOnce()
        {
            _ = World.Host;
            var settings = new RuleSettings();
            try
            {
                Character reaver = RuleWorld.Spawn("Skeleton_Swamps_Variant_Reaver");
                // The reaver is spawned before the multiplier changes, so the damage check shows
                // the new value also applies to a creature that already exists.
                settings.Multiplier("Skeleton_Swamps", 2f);
                Assert.Equal(2f, HumanoidRandomizerDamageModificator.m_Modificators.Single(m => m.name == "Skeleton_Swamps").multiplier);
                // (20 + 15 chop + 10 poison) x 2.
                Assert.Equal(90f, RuleWorld.Strike(reaver, 20f).GetTotalDamage(), 3);

                settings.Weight("Warden", 7);
                Assert.Equal(7, VariantTypeCheck.weights["Warden"]);
            }
            finally
            {
                settings.Restore();
            }
        }

        [Fact]
        public void ServerSyncBridgeRefusesEntriesWithoutAnInitializedSync()
        {
            ConfigEntry<bool> locking = RuleWorld.Config.Bind("00 - Server", "Lock Configuration", true);
            ConfigEntry<int> weight = RuleWorld.Config.Bind("20 - Variant Weights", "Warden Weight", 100);
            try
            {
                // After Reset the bridge is uninitialized, so both the locking add and the plain
                // add must throw InvalidOperationException.
                ServerSyncBridge.Reset();
                Assert.Throws<InvalidOperationException>(() => ServerSyncBridge.AddLockingConfigEntry(locking));
                Assert.Throws<InvalidOperationException>(() => ServerSyncBridge.AddConfigEntry(weight));

                ServerSyncBridge.Initialize(Launch.PluginGUID, Launch.PluginName, Launch.PluginVersion);
                ServerSyncBridge.AddConfigEntry(weight);
            }
            finally
            {
                // Initializing again in finally leaves the bridge set up with the plug-in's
                // identity for whatever runs next, even if a throws check failed.
                ServerSyncBridge.Initialize(Launch.PluginGUID, Launch.PluginName, Launch.PluginVersion);
            }
        }
    }
}
