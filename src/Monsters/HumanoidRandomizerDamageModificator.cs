/*
 * Adjusts hits dealt by skeleton, draugr and goblin creatures according to their base type and
 * rolled weapon variant. setup must run first: it fills the shared static modifier list from
 * built-in defaults, each of which RandomizerConfig may override. modifyOutput cleans the prefab
 * name, maps it to a canonical creature name and checks that the name is known and enabled. It
 * then adds flat per-creature and per-variant bonus damage. Finally it scales the hit by the
 * creature's multiplier when a variant was found and is not in the skip list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorvoRa.Config;

namespace LorvoRa.Monsters
{
    public class HumanoidRandomizerDamageModificator
    {
        private const string SkeletonNoArcherName = "Skeleton_NoArcher";
        private const string SkeletonPoisonName = "Skeleton_Poison";
        private const string SkeletonName = "Skeleton";
        private const string SkeletonMeadowsName = "Skeleton_Meadows";
        private const string SkeletonMeadowsNoArcherName = "Skeleton_Meadows_noarcher";
        private const string SkeletonSwampsName = "Skeleton_Swamps";
        private const string SkeletonSwampsNoArcherName = "Skeleton_Swamps_noarcher";
        private const string SkeletonMountainsName = "Skeleton_Mountains";
        private const string SkeletonMountainsNoArcherName = "Skeleton_Mountains_noarcher";
        private const string SkeletonDeepNorthName = "Skeleton_DeepNorth";
        private const string SkeletonAspectName = "Skeleton_aspect";
        private const string SkeletonFriendlyName = "Skeleton_Friendly";
        private const string DraugrName = "Draugr";
        private const string DraugrEliteName = "Draugr_Elite";
        private const string DraugrRangedName = "Draugr_Ranged";
        private const string GoblinName = "Goblin";
        private const string GoblinArcherName = "GoblinArcher";
        private const string GoblinShamanName = "GoblinShaman";
        /// <summary>
        /// Maps each known name to itself under a case-insensitive comparer, so a lookup returns
        /// the exact constant spelling. The switch in modifyOutput and GetModificatorByName compare
        /// ordinally, and without this step a name such as "skeleton_swamps" would match neither.
        /// </summary>
        private static readonly Dictionary<string, string> s_canonicalNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { SkeletonNoArcherName, SkeletonNoArcherName }, { SkeletonPoisonName, SkeletonPoisonName }, { SkeletonName, SkeletonName },
            { SkeletonMeadowsName, SkeletonMeadowsName }, { SkeletonMeadowsNoArcherName, SkeletonMeadowsNoArcherName },
            { SkeletonSwampsName, SkeletonSwampsName }, { SkeletonSwampsNoArcherName, SkeletonSwampsNoArcherName },
            { SkeletonMountainsName, SkeletonMountainsName }, { SkeletonMountainsNoArcherName, SkeletonMountainsNoArcherName },
            { SkeletonDeepNorthName, SkeletonDeepNorthName }, { SkeletonAspectName, SkeletonAspectName }, { SkeletonFriendlyName, SkeletonFriendlyName },
            { DraugrName, DraugrName }, { DraugrEliteName, DraugrEliteName }, { DraugrRangedName, DraugrRangedName },
            { GoblinName, GoblinName }, { GoblinArcherName, GoblinArcherName }, { GoblinShamanName, GoblinShamanName }
        };
        /// <summary>
        /// Variants listed here keep the flat bonuses added in modifyOutput but skip
        /// applyMultiplier. The match is exact and case-sensitive.
        /// </summary>
        public string[] skipVariats = new string[] { "Archer", "Firestarter", "Sharpshooter", "Coldblood", "Soulpiercer" };
        /// <summary>
        /// These are the built-in damage multipliers per canonical creature name. setup passes each
        /// value to RandomizerConfig as the default, so the config can override any of them. Each
        /// call returns a fresh dictionary.
        /// </summary>
        public static Dictionary<string, float> CreateDefaultMultipliers()
        {
            return new Dictionary<string, float>(StringComparer.Ordinal)
            {
                { SkeletonMeadowsName, 0.85f },{ SkeletonMeadowsNoArcherName, 0.85f },{ SkeletonAspectName, 1f },{ SkeletonName, 1f },
                { SkeletonNoArcherName, 1f },{ SkeletonPoisonName, 1.2f },{ SkeletonSwampsName, 1.35f },{ SkeletonSwampsNoArcherName, 1.35f },
                { SkeletonMountainsName, 2.15f },{ SkeletonMountainsNoArcherName, 2.15f },{ SkeletonDeepNorthName, 4.0f },{ SkeletonFriendlyName, 2f },
                { DraugrName, 2.1f },{ DraugrRangedName, 2.1f },{ DraugrEliteName, 2.25f },{ GoblinName, 4.1f },{ GoblinShamanName, 3.2f },
                { GoblinArcherName, 4.1f }
            };
        }
        public class Modificator
        {
            public string name;
            public float multiplier;
            public Modificator(string name, float multiplier)
            {
                this.name = name;
                this.multiplier = multiplier;
            }
        }

        /// <summary>
        /// This list is shared by every instance and is null until setup runs. While it is null,
        /// GetModificatorByName returns null and modifyOutput logs a warning and leaves hits
        /// unchanged.
        /// </summary>
        public static List<Modificator> m_Modificators;
        /// <summary>
        /// Rebuilds the list from scratch and replaces any previous one, so a later call picks up
        /// changed config values.
        /// </summary>
        public void setup()
        {
            var defaults = CreateDefaultMultipliers();
            m_Modificators = new List<Modificator>(defaults.Count);
            foreach (var pair in defaults)
            {
                m_Modificators.Add(new Modificator(pair.Key, RandomizerConfig.GetDamageMultiplier(pair.Key, pair.Value)));
            }
        }
        /// <summary>
        /// Removes every "(Clone)", then cuts at the first remaining parenthesis and trims. For
        /// example, "Draugr (1)" becomes "Draugr" and "Skeleton(Clone)" becomes "Skeleton".
        /// </summary>
        private string editZnetName(string name)
        {
            name = name.Replace("(Clone)", "");
            int p = name.IndexOf("(", StringComparison.Ordinal);
            if (p >= 0) name = name.Substring(0, p);
            return name.Trim();
        }
        /// <summary>
        /// A HumanoidRandomizer component takes precedence, and its m_itemSetSimplified is returned
        /// as is. Otherwise the text after "_Variant_" in the cleaned object name is used, so
        /// "Skeleton_Variant_Reaver" gives "Reaver". A missing marker, or nothing after it, gives
        /// an empty string, which callers treat as no variant.
        /// </summary>
        private string getClearVariantName(GameObject gameObject, string name)
        {
            var hr = gameObject.GetComponent<HumanoidRandomizer>();
            if (hr != null) return hr.m_itemSetSimplified;

            string cleanName = editZnetName(gameObject.name);
            int marker = cleanName.IndexOf("_Variant_", StringComparison.OrdinalIgnoreCase);
            if (marker < 0) return "";

            int variantStart = marker + "_Variant_".Length;
            if (variantStart >= cleanName.Length) return "";
            return cleanName.Substring(variantStart).Trim();
        }
        /// <summary>
        /// Adds a flat elemental bonus chosen by exact, case-sensitive variant name, and unlisted
        /// variants pass through unchanged. The HitData object is changed in place and also
        /// returned.
        /// </summary>
        private HitData modifyDamageBasedOnVariant(GameObject gameObject, HitData hitData, string name)
        {
            string variantName = getClearVariantName(gameObject, name);
            if (variantName == "") return hitData;
            switch (variantName)
            {
                case "Stabber":
                case "Assassin":
                    hitData.m_damage.m_poison += 5;
                    break;
                case "Reaver":
                case "Blackblade":
                case "Splasher":
                    hitData.m_damage.m_poison += 10;
                    break;
                case "Soulshreder":
                    hitData.m_damage.m_spirit += 5;
                    break;
                case "Soulcalibur":
                case "Reaper":
                    hitData.m_damage.m_spirit += 10;
                    break;
                case "Frozenhammer":
                    hitData.m_damage.m_frost += 10;
                    break;
                case "Icecrusher":
                case "Savage":
                    hitData.m_damage.m_frost += 5;
                    break;
                case "Lightbringer":
                case "Scout":
                    hitData.m_damage.m_fire += 5;
                    break;
                case "Sailor":
                    hitData.m_damage.m_lightning += 10;
                    break;
            }
            return hitData;
        }
        /// <summary>
        /// Returns the same HitData it was given, changed in place. A null prefab or hit, an
        /// unknown or disabled creature, or a creature without a modifier leaves the hit untouched.
        /// </summary>
        public HitData modifyOutput(GameObject prefab, HitData hitData)
        {
            if (prefab == null || hitData == null) { return hitData; }
            string name = editZnetName(prefab.name);
            name = mapName(name);
            if (!Launch.validNames.Contains(name)) { return hitData; }
            if (!RandomizerConfig.IsCreatureEnabled(name)) return hitData;

            Modificator modificator = GetModificatorByName(name);
            if (modificator == null) { Debug.LogWarning("No modificator found"); return hitData; }
            // Checked once, before any bonus is added, so a hit with no damage gets no flat or
            // variant bonus. Such a hit can still be multiplied below, which scales its push
            // force.
            bool hasPositiveDamage = hitData.GetTotalDamage() > 0;
            // Flat bonuses are added before the multiplier, so they are scaled too. A
            // Skeleton_Swamps Reaver hit with 20 slash gains 15 chop and 10 poison; with the
            // default 1.35 it ends with 27 slash, 20.25 chop and 13.5 poison.
            switch (name)
            {
                case SkeletonNoArcherName:
                case SkeletonName:
                case SkeletonDeepNorthName:
                case SkeletonAspectName:
                case SkeletonFriendlyName:
                    if (hasPositiveDamage)
                    {
                        hitData.m_damage.m_chop += 5f;
                        hitData = modifyDamageBasedOnVariant(prefab, hitData, name);
                    }
                    break;

                case SkeletonMeadowsName:
                case SkeletonMeadowsNoArcherName:
                    if (hasPositiveDamage)
                    {
                        hitData.m_damage.m_chop += 10f;
                        hitData = modifyDamageBasedOnVariant(prefab, hitData, name);
                    }
                    break;
                case SkeletonSwampsName:
                case SkeletonSwampsNoArcherName:
                    if (hasPositiveDamage)
                    {
                        hitData.m_damage.m_chop += 15f;
                        hitData = modifyDamageBasedOnVariant(prefab, hitData, name);
                    }
                    break;
                case SkeletonMountainsName:
                case SkeletonMountainsNoArcherName:
                    if (hasPositiveDamage)
                    {
                        hitData.m_damage.m_chop += 25f;
                        hitData = modifyDamageBasedOnVariant(prefab, hitData, name);
                    }
                    break;
                case SkeletonPoisonName:
                    if (hasPositiveDamage)
                    {
                        hitData.m_damage.m_poison += 15f;
                        hitData = modifyDamageBasedOnVariant(prefab, hitData, name);
                    }
                    break;
                case DraugrName:
                case DraugrRangedName:
                    if (hasPositiveDamage){ hitData = modifyDamageBasedOnVariant(prefab, hitData, name); }
                    break;
                case DraugrEliteName:
                    if (hasPositiveDamage)
                    {
                        hitData = modifyDamageBasedOnVariant(prefab, hitData, name);
                        // Stacks with any variant spirit bonus, so a Soulcalibur elite gains 25
                        // spirit before scaling.
                        hitData.m_damage.m_spirit += 15f;
                    }
                    break;
                case GoblinName:
                case GoblinArcherName:
                case GoblinShamanName:
                    if (hasPositiveDamage)
                    {
                        hitData = modifyDamageBasedOnVariant(prefab, hitData, name);
                    }
                    break;
            }

            // A creature with no detected variant is never multiplied, even though its flat
            // bonuses were applied above.
            string variantName = getClearVariantName(prefab, name);
            if (variantName != "" && Array.IndexOf(skipVariats, variantName) < 0)
            {
                hitData = applyMultiplier(modificator, hitData);
            }

            return hitData;
        }
        /// <summary>
        /// Scales each listed damage type by the multiplier and push force by three quarters of it.
        /// At 4.0 push force triples, while at 0.85 it drops to about 0.64 times.
        /// </summary>
        private HitData applyMultiplier(Modificator modificator, HitData hitData)
        {
            if (modificator == null) { Debug.LogWarning("There is no modificator !"); return hitData; }
            if (hitData == null) { Debug.LogWarning("hit data is null !"); return hitData; }
            float multi = modificator.multiplier;
            hitData.m_damage.m_blunt *= multi;
            hitData.m_damage.m_chop *= multi;
            hitData.m_damage.m_fire *= multi;
            hitData.m_damage.m_frost *= multi;
            hitData.m_damage.m_lightning *= multi;
            hitData.m_damage.m_pickaxe *= multi;
            hitData.m_damage.m_pierce *= multi;
            hitData.m_damage.m_poison *= multi;
            hitData.m_damage.m_slash *= multi;
            hitData.m_damage.m_spirit *= multi;
            hitData.m_pushForce *= multi * 0.75f;
            return hitData;
        }
        /// <summary>
        /// Linear search with exact ordinal comparison that returns the first match, so the name
        /// must already be canonical.
        /// </summary>
        private Modificator GetModificatorByName(string name)
        {
            if (m_Modificators == null || string.IsNullOrEmpty(name)) return null;
            for (int i = 0; i < m_Modificators.Count; i++)
            {
                Modificator modificator = m_Modificators[i];
                if (modificator.name == name) return modificator;
            }
            return null;
        }
        /// <summary>
        /// Cuts the name at the first "_Variant" in any case and looks up the base
        /// case-insensitively, returning the canonical spelling. If that fails and a variant marker
        /// existed, the prefixes Skeleton, Draugr and Goblin are tried in that order, so
        /// "Skeleton_Custom_Variant_X" maps to "Skeleton". Otherwise the input is returned
        /// unchanged, including any variant suffix.
        /// </summary>
        private string mapName(string name)
        {
            int variantMarker = name.IndexOf("_Variant", StringComparison.OrdinalIgnoreCase);
            string baseName = variantMarker >= 0 ? name.Substring(0, variantMarker) : name;
            if (s_canonicalNames.TryGetValue(baseName, out string canonicalName)) return canonicalName;

            if (variantMarker >= 0)
            {
                if (baseName.StartsWith(SkeletonName, StringComparison.OrdinalIgnoreCase)) return SkeletonName;
                if (baseName.StartsWith(DraugrName, StringComparison.OrdinalIgnoreCase)) return DraugrName;
                if (baseName.StartsWith(GoblinName, StringComparison.OrdinalIgnoreCase)) return GoblinName;
            }

            return name;
        }
    }
}
