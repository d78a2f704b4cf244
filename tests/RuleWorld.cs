/*
 * Rule-test helpers spawn creatures at separate points in the shared world, hit the player with
 * them and read back per-type damage, and gather item-set and prefab names. RuleSettings changes
 * plug-in settings through RuleWorld.Config, which boots the world on first use. Each change
 * records the old value as an undo action, and Restore replays these newest first, so a test calls
 * it once after all its changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using LorvoRa.Monsters;
using UnityEngine;

namespace LorvoRa.Tests
{
    /// <summary>Helpers of the rule tests: far-apart spawn points, hits, fresh creature prefabs.</summary>
    internal static class RuleWorld
    {
        /// <summary>
        /// Bumped by every NextPosition call and never reset, so spawns across all rule tests stay
        /// 1000 apart.
        /// </summary>
        private static int s_next;

        /// <summary>The plug-in's settings as currently booted (another test may re-boot it).</summary>
        public static ConfigFile Config
        {
            get
            {
                // Reading Host boots the world and plug-in on first use, so that Plugin below
                // resolves.
                _ = World.Host;
                // Read on each access rather than cached, because a reboot gives the plug-in a new
                // ConfigFile.
                return JobWorld.Plugin.Config;
            }
        }

        /// <summary>A point 1000 apart from every other rule test's, away from the other tests' rows.</summary>
        public static Vector3 NextPosition() => new Vector3(50000f + s_next++ * 1000f, 0f, 250000f);

        public static Character Spawn(string prefabName, int level = 1, Heightmap.Biome biome = Heightmap.Biome.None)
        {
            Character character = World.Host.Spawn(prefabName, NextPosition(), level, biome);
            if (character == null) throw new InvalidOperationException("No prefab " + prefabName + " in the scene");
            return character;
        }

        public static HumanoidRandomizer Randomizer(Character character) => character.GetComponent<HumanoidRandomizer>();

        /// <summary>The attacker hits the player; returns the hit as the damage layer left it.</summary>
        public static HitData Strike(Character attacker, float slash, float push = 10f)
        {
            var hit = new HitData();
            hit.m_damage.m_slash = slash;
            hit.m_pushForce = push;
            hit.SetAttacker(attacker);
            // The damage layer works on this same HitData object, so the caller sees the damage as
            // it left it.
            World.Host.Player.RPC_Damage(0L, hit);
            return hit;
        }

        public static float Damage(HitData hit, string type)
        {
            switch (type)
            {
                case "chop": return hit.m_damage.m_chop;
                case "poison": return hit.m_damage.m_poison;
                case "spirit": return hit.m_damage.m_spirit;
                case "frost": return hit.m_damage.m_frost;
                case "fire": return hit.m_damage.m_fire;
                case "lightning": return hit.m_damage.m_lightning;
                // Only these six types can be read; any other name throws rather than returning
                // zero.
                default: throw new ArgumentException(type);
            }
        }

        public static string[] Names(IEnumerable<GameObject> objects) => objects.Select(o => o.name).ToArray();

        /// <summary>
        /// Duplicate names are merged and sorted ordinally, so comparisons do not depend on set
        /// order or culture.
        /// </summary>
        public static string[] SetNames(IEnumerable<Humanoid.ItemSet> sets) =>
            sets.Select(s => s.m_name).Distinct().OrderBy(n => n, StringComparer.Ordinal).ToArray();

        /// <summary>
        /// Throws if no set has that name.
        /// </summary>
        public static Humanoid.ItemSet Set(IEnumerable<Humanoid.ItemSet> sets, string name) => sets.First(s => s.m_name == name);

        /// <summary>An inactive root: prefabs built under it never wake.</summary>
        public static GameObject InactiveRoot(string name)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            return root;
        }

        public static readonly string[] StockGear = { "skeleton_sword", "skeleton_bow" };
    }

    /// <summary>Settings a test changes; Restore, called in its finally, puts every old value back.</summary>
    internal sealed class RuleSettings
    {
        private readonly List<Action> m_undo = new List<Action>();

        public void Enabled(string creature, bool value) => Set("10 - Creature - " + creature, "Enabled", value);

        public void Multiplier(string creature, float value) => Set("10 - Creature - " + creature, "Damage Multiplier", value);

        public void Weight(string variant, int value) => Set("20 - Variant Weights", variant + " Weight", value);

        /// <summary>Every variant weight 0 except the ones given.</summary>
        public void OnlyWeights(params (string variant, int weight)[] kept)
        {
            // For a variant not listed, FirstOrDefault yields a default tuple whose weight is 0.
            // For example, OnlyWeights(("A", 5)) sets A to 5 and every other variant to 0.
            foreach (string variant in VariantTypeCheck.setupChances().Keys)
                Weight(variant, kept.FirstOrDefault(k => k.variant == variant).weight);
        }

        public void Restore()
        {
            // Newest first: if X goes 1→2 and then 2→3, the undos set it to 2 and then to 1,
            // leaving the original value.
            for (int i = m_undo.Count - 1; i >= 0; i--)
                m_undo[i]();
            m_undo.Clear();
        }

        private void Set<T>(string section, string key, T value)
        {
            // If the key is already bound, Bind returns that entry and ignores value.
            ConfigEntry<T> entry = RuleWorld.Config.Bind(section, key, value);
            // Captured before the write, so the undo puts back the value that was in place.
            T previous = entry.Value;
            m_undo.Add(() => entry.Value = previous);
            entry.Value = value;
        }
    }
}
