using System;
using System.Collections.Generic;
using System.Linq;
using LorvoRa.Monsters;
using LorvoRa.Start;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace LorvoRa.Tests
{
    /// <summary>The item sets that the variant build gives each creature, and the item database's guards.</summary>
    public class RuleBuildTests
    {
        [Fact]
        public void DraugrEliteCastersHoldOnlyTheRightSpellHand()
        {
            _ = World.Host;
            List<Humanoid.ItemSet> elite = VariantTypeCheck.itemSetsDraugrElite;
            List<Humanoid.ItemSet> draugr = VariantTypeCheck.itemSetsDraugr;

            // The Elite list holds exactly the draugrEliteTypes, compared in ordinal name order.
            Assert.Equal(VariantTypeCheck.draugrEliteTypes.OrderBy(n => n, StringComparer.Ordinal), RuleWorld.SetNames(elite));
            foreach (string element in new[] { "spirit", "mage" })
            {
                // Spirit casters are the Cultist set and mage casters the Mage set.
                string caster = element == "spirit" ? "Cultist" : "Mage";
                string[] eliteItems = RuleWorld.Names(RuleWorld.Set(elite, caster).m_items);
                string[] draugrItems = RuleWorld.Names(RuleWorld.Set(draugr, caster).m_items);
                Assert.Contains("spellhand_right_" + element + "_bal", eliteItems);
                Assert.DoesNotContain("spellhand_left_" + element + "_bal", eliteItems);
                // A plain Draugr caster keeps its left spell hand; only the Elite drops it.
                Assert.Contains("spellhand_left_" + element + "_bal", draugrItems);
            }

            // No Elite set may hold any left-hand item or shield.
            string[] leftHanded = elite.SelectMany(s => s.m_items).Select(i => i.name)
                .Where(n => n.Contains("_left") || n.StartsWith("Shield")).ToArray();
            Assert.Empty(leftHanded);
        }

        [Theory]
        [InlineData("Guardian")]
        [InlineData("Protector")]
        [InlineData("Vanguard")]
        [InlineData("Defender")]
        [InlineData("Sentry")]
        [InlineData("Warden")]
        [InlineData("Hunter")]
        [InlineData("Corsair")]
        [InlineData("Brute")]
        [InlineData("Icecrusher")]
        [InlineData("Duelist")]
        [InlineData("Berserker")]
        [InlineData("Soulshreder")]
        [InlineData("Marauder")]
        [InlineData("Mercenary")]
        [InlineData("Fighter")]
        [InlineData("Thief")]
        public void DraugrEliteMeleeSetTradesTheLeftHandForAKick(string set)
        {
            // The shipped Elite pool holds none of these sets, so one fresh Elite is built with a pool of this set only.
            _ = World.Host;
            string[] pool = VariantTypeCheck.draugrEliteTypes;
            // The shared Elite cache is copied item by item, so it can be restored in place after
            // the build changes it.
            List<Humanoid.ItemSet> cache = VariantTypeCheck.itemSetsDraugrElite;
            List<Humanoid.ItemSet> cached = cache.ToList();
            List<GameObject> clones = Launch.itemSetBuilder.prefabs.ToList();
            GameObject root = RuleWorld.InactiveRoot("RuleElite");
            try
            {
                // A one-set pool makes the build create just this set for the new Elite.
                VariantTypeCheck.draugrEliteTypes = new[] { set };
                GameObject elite = World.Host.MakeCreature("Draugr_Elite", root.transform);
                // The last argument is the enabled flag, as in
                // BuildLeavesADisabledOrWeightlessCreatureAlone.
                Launch.itemSetBuilder.CreateItemSets(elite, Launch.modResourceLoader.animatorControllerDraugr, true);
                string[] items = RuleWorld.Names(RuleWorld.Set(elite.GetComponent<HumanoidRandomizer>().itemSets, set).m_items);

                Assert.Contains("attack_kick_unarmed_bal", items);
                // The left hand, the shield and the shield slam are all gone from the Elite set.
                Assert.DoesNotContain(items, n => n.Contains("_left") || n.StartsWith("Shield") || n == "shield_slam_bal");
                // The same set on a plain Draugr keeps its left hand or shield.
                Assert.Contains(RuleWorld.Names(RuleWorld.Set(VariantTypeCheck.itemSetsDraugr, set).m_items),
                    n => n.Contains("_left") || n.StartsWith("Shield"));
            }
            finally
            {
                VariantTypeCheck.draugrEliteTypes = pool;
                // Clear and AddRange refill the existing list object instead of assigning a new
                // one.
                cache.Clear();
                cache.AddRange(cached);
                // Clones the build added are taken off the builder's list and destroyed.
                RemoveClonesSince(clones);
                Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void NoArcherSkeletonsLoseTheRangedAndCasterSetsAndNoCreatureGetsArbalist()
        {
            GameHost host = World.Host;
            // The nine ranged and caster sets that the NoArcher list leaves out.
            string[] removed = { "Archer", "Firestarter", "Sharpshooter", "Coldblood", "Soulpiercer", "Cleric", "Venomancer", "Cultist", "Cryomancer" };
            string[] skeleton = RuleWorld.SetNames(VariantTypeCheck.itemSetsSkeleton);
            string[] noArcher = RuleWorld.SetNames(VariantTypeCheck.itemSetsSkeletonNoArcher);

            // Every removed set exists in the full skeleton list, so the difference below removes
            // all nine.
            Assert.Subset(skeleton.ToHashSet(), removed.ToHashSet());
            // NoArcher is the full list minus those sets, in the same order.
            Assert.Equal(skeleton.Except(removed), noArcher);
            foreach (string name in new[] { "Skeleton_NoArcher", "Skeleton_Meadows_noarcher", "Skeleton_Swamps_noarcher", "Skeleton_Mountains_noarcher" })
                Assert.Equal(noArcher, RuleWorld.SetNames(host.FindPrefab(name).GetComponent<HumanoidRandomizer>().itemSets));
            // No archer variant is built for the noarcher creature, but the plain swamp skeleton
            // has one.
            Assert.Null(host.FindPrefab("Skeleton_Swamps_noarcher_Variant_Archer"));
            Assert.NotNull(host.FindPrefab("Skeleton_Swamps_Variant_Archer"));

            List<Humanoid.ItemSet>[] lists =
            {
                VariantTypeCheck.itemSetsSkeleton, VariantTypeCheck.itemSetsSkeletonNoArcher, VariantTypeCheck.itemSetsSkeletonPoison,
                VariantTypeCheck.itemSetsDraugr, VariantTypeCheck.itemSetsDraugrRanged, VariantTypeCheck.itemSetsDraugrElite,
                VariantTypeCheck.itemSetsGoblin, VariantTypeCheck.itemSetsGoblinArcher, VariantTypeCheck.itemSetsGoblinShaman
            };
            // No list in any pool names an Arbalist set, and no scene prefab ends in
            // _Variant_Arbalist.
            Assert.DoesNotContain(lists.SelectMany(l => l), s => s.m_name == "Arbalist");
            Assert.DoesNotContain(host.ZNetScene.m_prefabs, p => p != null && p.name.EndsWith("_Variant_Arbalist"));
        }

        [Theory]
        [InlineData(false, null, false)]
        [InlineData(true, "", false)]
        [InlineData(true, "Brute", true)]
        public void BuildLeavesADisabledOrWeightlessCreatureAlone(bool enabled, string onlyWeight, bool built)
        {
            _ = World.Host;
            var settings = new RuleSettings();
            List<GameObject> clones = Launch.itemSetBuilder.prefabs.ToList();
            GameObject root = RuleWorld.InactiveRoot("RuleBuild");
            try
            {
                // An empty string calls OnlyWeights with no pairs, so every set gets zero weight.
                // A name gives only that set a weight of 3.
                if (onlyWeight == "") settings.OnlyWeights();
                else if (onlyWeight != null) settings.OnlyWeights((onlyWeight, 3));
                GameObject creature = World.Host.MakeCreature("Skeleton_Swamps", root.transform);
                Launch.itemSetBuilder.CreateItemSets(creature, Launch.modResourceLoader.animatorController, enabled);

                var randomizer = creature.GetComponent<HumanoidRandomizer>();
                string[] gear = RuleWorld.Names(creature.GetComponent<Humanoid>().m_defaultItems);
                string[] made = RuleWorld.Names(Launch.itemSetBuilder.prefabs.Except(clones)).OrderBy(n => n, StringComparer.Ordinal).ToArray();
                // In the cases that must not build, there is no randomizer, the stock gear stays
                // on the prefab and no clones are made.
                if (!built)
                {
                    Assert.Null(randomizer);
                    Assert.Equal(RuleWorld.StockGear, gear);
                    Assert.Empty(made);
                    return;
                }

                Assert.NotNull(randomizer);
                Assert.Empty(gear);
                // When built, the stock gear moves to originalDefaultItems and the prefab's own
                // default list is emptied.
                Assert.Equal(RuleWorld.StockGear, RuleWorld.Names(randomizer.originalDefaultItems));
                // Every set gets its variant, zero-weight ones included.
                Assert.Equal(RuleWorld.SetNames(VariantTypeCheck.itemSetsSkeleton).Select(n => "Skeleton_Swamps_Variant_" + n), made);
            }
            finally
            {
                // Weights are restored before the clones and the root are removed.
                settings.Restore();
                RemoveClonesSince(clones);
                Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void DatabaseIsLeftAloneUntilItIsValid()
        {
            GameHost host = World.Host;
            ObjectDB game = ObjectDB.instance;
            var made = new List<GameObject>();
            try
            {
                // An empty database is left with empty lists.
                ObjectDB empty = WakeDB(made, _ => { });
                Assert.Empty(empty.m_items);
                Assert.Empty(empty.m_recipes);
                Assert.Empty(empty.m_StatusEffects);

                StatusEffect spirit = GameHost.MakeStatus("Spirit");
                ObjectDB noAmber = WakeDB(made, db =>
                {
                    // Every host item except Amber, so the database is not yet valid.
                    db.m_items.AddRange(host.Items.Where(i => i.name != "Amber"));
                    db.m_recipes.Add(GameHost.MakeRecipe(host.Items.Find(i => i.name == "ShieldWood")));
                    db.m_StatusEffects.Add(spirit);
                });
                noAmber.CopyOtherDB(noAmber);
                // Calling the add methods directly still changes nothing while the database lacks
                // Amber.
                Launch.databaseAddMethods.AddItems(Launch.modResourceLoader.attackList);
                Launch.databaseAddMethods.AddStatuseffects(Launch.modResourceLoader.statusEffects);
                Launch.databaseAddMethods.AddRecipes(new List<Recipe> { GameHost.MakeRecipe(host.Items.Find(i => i.name == "Amber")) });

                HashSet<string> plugin = PluginItemNames();
                Assert.DoesNotContain(noAmber.m_items, i => plugin.Contains(i.name));
                Assert.Single(noAmber.m_recipes);
                // Only the database's own Spirit status remains, and its icon stays unset.
                Assert.Equal(new[] { "Spirit" }, noAmber.m_StatusEffects.Select(s => s.name));
                Assert.Null(spirit.m_icon);
            }
            finally
            {
                ObjectDB.instance = game;
                made.ForEach(Object.DestroyImmediate);
            }
        }

        [Fact]
        public void DatabaseGetsEachStatusRecipeAndItemOnce()
        {
            GameHost host = World.Host;
            ObjectDB game = ObjectDB.instance;
            var made = new List<GameObject>();
            try
            {
                StatusEffect spirit = GameHost.MakeStatus("Spirit");
                ObjectDB db = WakeDB(made, d =>
                {
                    d.m_items.AddRange(host.Items);
                    d.m_recipes.Add(GameHost.MakeRecipe(host.Items.Find(i => i.name == "ShieldWood")));
                    d.m_StatusEffects.Add(spirit);
                });
                // The second pass, as when the game copies the menu's database.
                db.CopyOtherDB(db);

                // Every plugin attack and visual item is present, and no item name appears twice.
                string[] itemNames = RuleWorld.Names(db.m_items);
                Assert.Empty(PluginItemNames().Except(itemNames));
                Assert.Empty(itemNames.GroupBy(n => n).Where(g => g.Count() > 1).Select(g => g.Key));
                Assert.NotNull(db.GetItemPrefab("attack_kick_unarmed_bal"));
                foreach (string status in new[] { StatusEffectBuilder.ShieldStatusName, "heal_base", "heal_draugr", "heal_goblin" })
                    Assert.Single(db.m_StatusEffects, s => s.name == status);
                // Spirit's icon is set to the loader's spiritBurnIcon.
                Assert.Same(Launch.modResourceLoader.spiritBurnIcon, spirit.m_icon);

                GameObject holder = RuleWorld.InactiveRoot("RuleTrinkets");
                made.Add(holder);
                var trinket = new GameObject("RuleTrinket");
                trinket.transform.SetParent(holder.transform, false);
                // Both recipes below are made for this one trinket.
                trinket.AddComponent<ItemDrop>().m_itemData.m_shared.m_name = "$item_ruletrinket";
                Recipe first = GameHost.MakeRecipe(trinket);
                Recipe second = GameHost.MakeRecipe(trinket);
                // Of two recipes for the same item, only the first is added. The same item passed
                // twice is added once and is found by its object name.
                Launch.databaseAddMethods.AddRecipes(new List<Recipe> { first, second });
                Launch.databaseAddMethods.AddItems(new List<GameObject> { trinket, trinket });
                Assert.Contains(first, db.m_recipes);
                Assert.DoesNotContain(second, db.m_recipes);
                Assert.Single(db.m_items, i => i == trinket);
                Assert.Same(trinket, db.GetItemPrefab("RuleTrinket"));
            }
            finally
            {
                ObjectDB.instance = game;
                made.ForEach(Object.DestroyImmediate);
            }
        }

        /// <summary>
        /// Names of every attack and visual item the plugin loads.
        /// </summary>
        private static HashSet<string> PluginItemNames() =>
            RuleWorld.Names(Launch.modResourceLoader.attackList.Concat(Launch.modResourceLoader.visualList)).ToHashSet();

        /// <summary>A database woken as the game's: filled while inactive, then activated.</summary>
        private static ObjectDB WakeDB(List<GameObject> made, Action<ObjectDB> fill)
        {
            // The woken database's object is recorded so the caller's finally block can destroy
            // it.
            ObjectDB db = World.Host.Wake("RuleObjectDB", fill);
            made.Add(db.gameObject);
            return db;
        }

        private static void RemoveClonesSince(List<GameObject> before)
        {
            // ToList takes a snapshot of the new clones first, because the loop removes items from
            // the list it reads.
            foreach (GameObject clone in Launch.itemSetBuilder.prefabs.Except(before).ToList())
            {
                Launch.itemSetBuilder.prefabs.Remove(clone);
                Object.DestroyImmediate(clone);
            }
        }
    }
}
