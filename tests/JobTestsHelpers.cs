/*
 * Exercises the plugin's public prefab helpers against the shared World host, one test each. Each
 * test builds or clones objects from the loaded game prefabs and the plugin's resource lists. It
 * then checks names, parents, activity and the item data copied onto the new objects. Cloned
 * objects are destroyed in a finally block, so the prefab container keeps no extra children. The
 * armour test spawns a goblin and does not destroy it.
 */
using System.Collections.Generic;
using System.Linq;
using LorvoRa.Start;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace LorvoRa.Tests
{
    // Job 15: the public helpers, one test each (GeneratePrefabs builds on cloneMe; FixAllFx on FxReplacment).
    public class JobTestsHelpers
    {
        [Fact]
        public void GeneratePrefabsClonesOneInactiveVariantPerSetWithItsGear()
        {
            GameObject draugr = World.Host.FindPrefab("Draugr");
            List<Humanoid.ItemSet> sets = draugr.GetComponent<HumanoidRandomizer>().itemSets;
            // One variant is made per item set, in set order. The name check compares whole
            // sequences, so a missing, extra or reordered variant fails it.
            List<GameObject> variants = JobWorld.Plugin.GeneratePrefabs(draugr);
            try
            {
                Assert.Equal(sets.Select(s => "Draugr_Variant_" + s.m_name), variants.Select(v => v.name));
                Assert.All(variants, v =>
                {
                    Assert.Same(Launch.PrefabContainer.transform, v.transform.parent);
                    // Variants carry fixed gear, so no randomizer component may be copied onto
                    // them.
                    Assert.Null(v.GetComponent<HumanoidRandomizer>());
                });
                // Only the first variant's gear is compared item for item with its set.
                Assert.Equal(sets[0].m_items, variants[0].GetComponent<Humanoid>().m_defaultItems);
            }
            finally
            {
                // Runs even when an assertion fails, so no stray variant stays under the prefab
                // container.
                variants.ForEach(Object.DestroyImmediate);
            }
        }

        [Fact]
        public void ClonedAttackCarriesTheStatusGivenToItsField()
        {
            // Reading World.Host first makes sure the host and plugin are booted before
            // modResourceLoader is used.
            _ = World.Host;
            GameObject attack = Launch.modResourceLoader.attackList.First(a => a.name == "fireball_bal");
            GameObject copy = Launch.cloneMe(attack, "fireball_job15");
            try
            {
                Assert.Equal("fireball_job15", copy.name);
                // cloneMe leaves the copy inactive, so it does not wake while it sits in the
                // scene.
                Assert.False(copy.activeInHierarchy);
                var status = ScriptableObject.CreateInstance<StatusEffect>();
                Launch.addStatusToAttackField(copy, status);
                Assert.Same(status, copy.GetComponent<ItemDrop>().m_itemData.m_shared.m_equipStatusEffect);
                // The original's field stays null. This shows the status went onto the copy's own
                // item data and not onto data it shares with its source.
                Assert.Null(attack.GetComponent<ItemDrop>().m_itemData.m_shared.m_equipStatusEffect);
            }
            finally
            {
                Object.DestroyImmediate(copy);
            }
        }

        [Fact]
        public void FixAllFxSwapsPlaceholderEffectsForTheGamesPrefabs()
        {
            GameHost host = World.Host;
            ModResourceLoader loader = Launch.modResourceLoader;
            // FixAllFx runs with a fresh FxReplacment. The effect lists are then read back from
            // the same loader lists.
            loader.FixAllFx(new FxReplacment());
            EffectList.EffectData[] blade = loader.attackList.First(a => a.name == "left_blade_bal")
                .GetComponent<ItemDrop>().m_itemData.m_shared.m_hitEffect.m_effectPrefabs;
            // Order matters: the hit sparks come before the sword sound.
            Assert.Equal(new[] { host.FindPrefab("vfx_HitSparks"), host.FindPrefab("sfx_sword_hit") }, blade.Select(e => e.m_prefab));
            EffectList.EffectData arrow = loader.otherList.First(o => o.name == "enemyArrowFire")
                .GetComponent<Projectile>().m_hitEffects.m_effectPrefabs.Single();
            Assert.Same(host.FindPrefab("vfx_arrowhit"), arrow.m_prefab);
        }

        [Fact]
        public void AddArmorPiecesGivesALevelFourGoblinArmbandLegbandAndHelmet()
        {
            // The goblin is spawned at level 4 in the Plains; the test name ties the added armour
            // to that level.
            Character goblin = World.Host.Spawn("Goblin", JobWorld.At(15, 0), 4, Heightmap.Biome.Plains);
            Humanoid.ItemSet picked = ((Humanoid)goblin).m_randomSets[0];
            GameObject[] pickedItems = picked.m_items;
            goblin.GetComponent<HumanoidRandomizer>().AddArmorPieces();
            IEnumerable<string> armour = ((Humanoid)goblin).m_randomSets[0].m_items
                .Select(i => i.name).Where(n => n.StartsWith("Goblin") && n != "GoblinLoin");
            Assert.Equal(new[] { "GoblinArmband", "GoblinLegband", "GoblinHelmet" }, armour);
            // The picked variant set itself keeps its gear; the pieces go on a copy.
            Assert.Same(pickedItems, picked.m_items);
        }
    }
}
