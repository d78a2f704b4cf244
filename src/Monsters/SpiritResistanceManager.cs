/*
 * Gives humanoid monster prefabs a spirit damage modifier chosen by their faction, but changes
 * nothing when Monster Mayhem is detected. ApplyFallback walks the prefab list, skips the player
 * prefab and any prefab without a Humanoid, and asks TryGetSpiritModifier for each faction's
 * modifier. The static flag makes the Monster Mayhem notice log once, until Reset clears it.
 */
using System;
using System.Collections.Generic;
using LorvoRa.Compatibility;
using UnityEngine;

namespace LorvoRa.Monsters
{
    internal static class SpiritResistanceManager
    {
        private static bool _loggedMonsterMayhemOwnership;

        internal static void Reset()
        {
            _loggedMonsterMayhemOwnership = false;
        }
        internal static void ApplyFallback(IList<GameObject> prefabs)
        {
            if (prefabs == null)
            {
                return;
            }

            // This check comes before the loop, so when Monster Mayhem is present no prefab is
            // touched and no count is logged.
            if (MonsterMayhemCompatibility.IsMonsterMayhemPresent)
            {
                if (!_loggedMonsterMayhemOwnership)
                {
                    Launch.LogInfo("Monster Mayhem detected; Humanoid Randomizer Spirit resistance fallback is disabled. Monster Mayhem owns final monster resistances.");
                    _loggedMonsterMayhemOwnership = true;
                }

                return;
            }

            int applied = 0;

            for (int i = 0; i < prefabs.Count; i++)
            {
                GameObject currentPrefab = prefabs[i];

                // The match is by exact, case-sensitive name, so only a prefab called "Player" is
                // excluded here.
                if (currentPrefab == null ||
                    string.Equals(currentPrefab.name, "Player", StringComparison.Ordinal))
                {
                    continue;
                }

                Humanoid humanoid = currentPrefab.GetComponent<Humanoid>();

                if (humanoid == null || !TryGetSpiritModifier(humanoid.m_faction, out HitData.DamageModifier spiritModifier))
                {
                    continue;
                }

                // Overwrites whatever spirit modifier the prefab had, so an Undead humanoid ends
                // as Weak even if its prefab said Resistant.
                humanoid.m_damageModifiers.m_spirit = spiritModifier;
                applied++;
            }

            // The count includes only prefabs whose modifier was set; prefabs whose faction has no
            // mapping are left out.
            Launch.LogInfo($"Standalone Spirit resistance fallback applied to {applied} humanoid monster prefabs.");
        }

        /// <summary>
        /// Returns false for any faction not listed, which leaves that prefab's existing modifier
        /// untouched. AnimalsVeg and PlainsMonsters still return true with Normal, so they are
        /// counted and set to Normal.
        /// </summary>
        private static bool TryGetSpiritModifier(Character.Faction faction, out HitData.DamageModifier modifier)
        {
            switch (faction)
            {
                case Character.Faction.AnimalsVeg:
                    modifier = HitData.DamageModifier.Normal;
                    return true;
                case Character.Faction.ForestMonsters:
                    modifier = HitData.DamageModifier.Resistant;
                    return true;
                case Character.Faction.SeaMonsters:
                    modifier = HitData.DamageModifier.VeryResistant;
                    return true;
                case Character.Faction.Undead:
                case Character.Faction.Demon:
                    modifier = HitData.DamageModifier.Weak;
                    return true;
                case Character.Faction.PlainsMonsters:
                    modifier = HitData.DamageModifier.Normal;
                    return true;
                case Character.Faction.MountainMonsters:
                    modifier = HitData.DamageModifier.VeryResistant;
                    return true;
                default:
                    modifier = HitData.DamageModifier.Normal;
                    return false;
            }
        }
    }
}
