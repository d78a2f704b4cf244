/*
 * Sets fixed spirit damage values on a fixed set of attack item prefabs, matched by exact prefab
 * name. editItems indexes the given prefabs by name, then walks the table and hands each prefab it
 * finds to ApplySpiritDamage, which writes the value into the item's shared damage data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorvoRa
{
    public sealed class ItemEdits
    {
        /// <summary>
        /// Keys are matched against prefab names with ordinal, case-sensitive comparison, and each
        /// value replaces the spirit damage outright, so "skeleton_bow2" ends at 20 whatever it
        /// held before.
        /// </summary>
        private static readonly Dictionary<string, int> SpiritDamageByAttack =
            new Dictionary<string, int>(StringComparer.Ordinal)
            {
                { "draugr_sword", 25 },
                { "draugr_bow", 15 },
                { "draugr_axe", 15 },
                { "skeleton_bow", 10 },
                { "skeleton_sword", 10 },
                { "skeleton_bow2", 20 },
                { "skeleton_mace", 20 },
                { "skeleton_sword2", 20 },
                { "GoblinShaman_attack_fireball", 20 }
            };

        public void editItems(List<GameObject> list)
        {
            // An empty or null list returns here, before the table is walked, so no missing-prefab
            // warnings are logged.
            if (list == null || list.Count == 0) return;

            Dictionary<string, GameObject> prefabsByName =
                new Dictionary<string, GameObject>(StringComparer.Ordinal);

            for (int i = 0; i < list.Count; i++)
            {
                GameObject prefab = list[i];
                // When two prefabs share a name, the first one in the list is the one edited; null
                // and nameless entries are ignored.
                if (prefab != null && !string.IsNullOrEmpty(prefab.name) &&
                    !prefabsByName.ContainsKey(prefab.name))
                {
                    prefabsByName.Add(prefab.name, prefab);
                }
            }

            foreach (KeyValuePair<string, int> spiritDamageEntry in SpiritDamageByAttack)
            {
                GameObject prefab;
                if (!prefabsByName.TryGetValue(spiritDamageEntry.Key, out prefab) || prefab == null)
                {
                    Launch.LogWarning("Supported humanoid attack prefab not found: " + spiritDamageEntry.Key);
                    continue;
                }

                ApplySpiritDamage(prefab, spiritDamageEntry.Value);
            }
        }

        private static void ApplySpiritDamage(GameObject gameObject, int spiritDamage)
        {
            ItemDrop itemDrop = gameObject != null ? gameObject.GetComponent<ItemDrop>() : null;
            // A prefab without an ItemDrop or its item data is left untouched, with no warning.
            if (itemDrop == null || itemDrop.m_itemData == null || itemDrop.m_itemData.m_shared == null)
            {
                return;
            }

            itemDrop.m_itemData.m_shared.m_damages.m_spirit = spiritDamage;
        }
    }
}
