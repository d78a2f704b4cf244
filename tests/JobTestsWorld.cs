using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using LorvoRa.Monsters;
using LorvoRa.Start;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace LorvoRa.Tests
{
    public class JobTestsWorld
    {
        /// <summary>
        /// Bow set names shared by two tests. Zeroing these together with Cleric leaves
        /// GoblinArcher with no weighted set.
        /// </summary>
        private static readonly string[] BowSets = { "Archer", "Firestarter", "Sharpshooter", "Coldblood", "Soulpiercer" };

        // Job 4
        [Fact]
        public void ItemDatabaseGetsTheSpiritTableAndPluginItemsOnceAndOnlyWhenValid()
        {
            GameHost host = World.Host;
            // The plugin's items reach both the menu database and the game database, and the game
            // database holds each one only once.
            Assert.NotNull(host.MenuDB.GetItemPrefab("attack_punch_bal"));
            Assert.Single(host.ObjectDB.m_items, i => i.name == "attack_punch_bal");

            var dbObject = new GameObject("_ObjectDB_job4");
            // Kept inactive while it is filled, so the ObjectDB wakes only when activated, after
            // its lists are ready.
            dbObject.SetActive(false);
            ObjectDB db = dbObject.AddComponent<ObjectDB>();
            ItemDrop sword = Item(dbObject, "draugr_sword");
            StatusEffect spirit = GameHost.MakeStatus("Spirit");
            db.m_items.Add(sword.gameObject);
            db.m_recipes.Add(GameHost.MakeRecipe(sword.gameObject));
            db.m_StatusEffects.Add(spirit);
            try
            {
                // Activating the object wakes the database, and CopyOtherDB then runs the second
                // pass over it.
                string log = World.Capture(() =>
                {
                    dbObject.SetActive(true);
                    db.CopyOtherDB(db);
                });
                // Without Amber in its items, the database is left untouched: no spirit damage, no
                // plugin items, no icon and no lookup warnings.
                Assert.Equal(0f, sword.m_itemData.m_shared.m_damages.m_spirit);
                Assert.Single(db.m_items);
                Assert.Null(spirit.m_icon);
                Assert.DoesNotContain("not found", log);

                // Adding Amber makes the same call treat the database as valid.
                db.m_items.Add(Item(dbObject, "Amber").gameObject);
                log = World.Capture(() => db.CopyOtherDB(db));
                // The draugr sword now gets spirit damage 25. Missing attack prefabs such as
                // skeleton_mace are logged, and the pass still goes on to add the plugin items.
                Assert.Equal(25f, sword.m_itemData.m_shared.m_damages.m_spirit);
                Assert.Contains("Supported humanoid attack prefab not found: skeleton_mace", log);
                Assert.Equal("spiritburn1", spirit.m_icon.name);
                Assert.NotNull(db.GetItemPrefab("attack_punch_bal"));
                Assert.NotNull(db.GetItemPrefab("base_sword_right_bal"));
            }
            finally
            {
                // ObjectDB.instance is pointed back at the host's database before the test
                // database is destroyed.
                ObjectDB.instance = host.ObjectDB;
                Object.DestroyImmediate(dbObject);
            }
        }

        /// <summary>
        /// Creates a bare item under the given parent. As the child of an inactive object, it
        /// doesn't wake.
        /// </summary>
        private static ItemDrop Item(GameObject parent, string name)
        {
            var item = new GameObject(name);
            item.transform.SetParent(parent.transform, false);
            return item.AddComponent<ItemDrop>();
        }

        // Job 5
        [Fact]
        public void VariantBuildStripsEachCreatureAndRegistersOneInactiveCloneOfEachSet()
        {
            GameHost host = World.Host;
            // The fireball projectile is registered in the scene exactly once.
            Assert.Single(host.ZNetScene.m_prefabs, p => p != null && p.name == "fireball_projectile");
            foreach (string name in Launch.validNames)
            {
                GameObject prefab = host.FindPrefab(name);
                HumanoidRandomizer randomizer = prefab.GetComponent<HumanoidRandomizer>();
                // Each creature's stock gear is moved off the prefab into originalDefaultItems,
                // and its sets stay on the randomizer.
                Assert.Empty(prefab.GetComponent<Humanoid>().m_defaultItems);
                Assert.NotEmpty(randomizer.originalDefaultItems);
                Assert.NotEmpty(randomizer.itemSets);
                foreach (Humanoid.ItemSet set in randomizer.itemSets)
                {
                    // Every set gets exactly one clone, named creature_Variant_set.
                    GameObject variant = Assert.Single(host.ZNetScene.m_prefabs, p => p != null && p.name == name + "_Variant_" + set.m_name);
                    Humanoid humanoid = variant.GetComponent<Humanoid>();
                    Assert.False(variant.activeInHierarchy);
                    Assert.Equal(set.m_items, humanoid.m_defaultItems);
                    // The variant's display name ends with a space and the set name.
                    Assert.EndsWith(" " + set.m_name, humanoid.m_name);
                }
            }

            // Variants keep their set's weapon stance in the Animator; for Bonebreaker it is 3.
            Assert.Equal(3f, host.FindPrefab("Skeleton_Variant_Bonebreaker").GetComponentInChildren<Animator>().GetFloat("weaponStance"));
            Assert.All(new[] { "Draugr", "Draugr_Elite", "Draugr_Ranged" }, name =>
            {
                VisEquipment hands = host.FindPrefab(name).GetComponent<VisEquipment>();
                // The three Draugr prefabs get hand attach points with these names.
                Assert.Equal(("LeftHand_Attach", "RightHand_Attach"), (hands.m_leftHand.name, hands.m_rightHand.name));
            });
        }

        // Job 5
        [Fact]
        public void VariantBuildLeavesDisabledOrWeightlessCreaturesAloneAndRunsOncePerSession()
        {
            GameHost host = World.Host;
            var prefabs = new GameObject("_job5_prefabs");
            prefabs.SetActive(false);
            GameObject goblin = Creature(prefabs, "Goblin"), ranged = Creature(prefabs, "Draugr_Ranged"), archer = Creature(prefabs, "GoblinArcher");
            var sceneObject = new GameObject("_job5_scene");
            sceneObject.SetActive(false);
            ZNetScene scene = sceneObject.AddComponent<ZNetScene>();
            scene.m_prefabs.AddRange(new[] { goblin, ranged, archer });
            ConfigEntry<bool> enabled = JobWorld.Entry<bool>("10 - Creature - Draugr_Ranged", "Enabled");
            string[] archerSets = BowSets.Append("Cleric").ToArray();
            int[] weights = archerSets.Select(s => JobWorld.Weight(s).Value).ToArray();
            try
            {
                // Draugr_Ranged is switched off and every GoblinArcher set weight is zeroed, so
                // only the goblin may be built.
                enabled.Value = false;
                foreach (string set in archerSets) JobWorld.Weight(set).Value = 0;
                // Game's Awake starts a new session. Activating the scene then runs the build over
                // its prefab list.
                Game.instance.Awake();
                sceneObject.SetActive(true);
                GameObject warden = scene.GetPrefab("Goblin_Variant_Warden");
                Assert.NotNull(warden);
                Assert.NotNull(goblin.GetComponent<HumanoidRandomizer>());
                foreach (GameObject untouched in new[] { ranged, archer })
                {
                    Assert.Null(untouched.GetComponent<HumanoidRandomizer>());
                    // Creatures left untouched still hold their single stock item.
                    Assert.Single(untouched.GetComponent<Humanoid>().m_defaultItems);
                    Assert.DoesNotContain(scene.m_prefabs, p => p != null && p.name.StartsWith(untouched.name + "_Variant_"));
                }

                // A second Awake in the same session must not build again, so the same warden
                // object comes back.
                scene.Awake();
                Assert.Same(warden, scene.GetPrefab("Goblin_Variant_Warden"));
            }
            finally
            {
                enabled.Value = true;
                for (int i = 0; i < archerSets.Length; i++) JobWorld.Weight(archerSets[i]).Value = weights[i];
                JobWorld.NewSession(host.ZNetScene);
                Object.DestroyImmediate(sceneObject);
                Object.DestroyImmediate(prefabs);
            }
        }

        private static GameObject Creature(GameObject root, string name)
        {
            var creature = new GameObject(name);
            creature.transform.SetParent(root.transform, false);
            creature.AddComponent<Animator>();
            // A single stock item, so the untouched check can expect exactly one default item.
            creature.AddComponent<Humanoid>().m_defaultItems = new[] { World.Host.FindPrefab("GoblinLoin") };
            return creature;
        }

        // Job 6
        [Fact]
        public void LevelEffectsAreToppedUpToSixSetupsUnlessMonsterMayhemIsInstalled()
        {
            // The booted Skeleton already has six level setups.
            Assert.Equal(6, World.Host.FindPrefab("Skeleton").GetComponentInChildren<LevelEffects>().m_levelSetups.Count);
            var wolf = new GameObject("Wolf");
            wolf.SetActive(false);
            wolf.AddComponent<Character>();
            var visual = new GameObject("Visual");
            visual.transform.SetParent(wolf.transform, false);
            LevelEffects effects = visual.AddComponent<LevelEffects>();
            // Two setups stand in for a creature that has fewer than six.
            effects.m_levelSetups.Add(new LevelEffects.LevelSetup());
            effects.m_levelSetups.Add(new LevelEffects.LevelSetup());
            var prefabs = new List<GameObject> { wolf };
            try
            {
                // While JobWorld.MonsterMayhem is registered, Apply must leave the list at two.
                // Once it is removed, Apply tops the list up to six.
                GameHost.Install(JobWorld.MonsterMayhem);
                StandaloneLevelEffectsService.Apply(prefabs);
                Assert.Equal(2, effects.m_levelSetups.Count);
                Chainloader.PluginInfos.Remove(JobWorld.MonsterMayhem);
                StandaloneLevelEffectsService.Apply(prefabs);
                Assert.Equal(6, effects.m_levelSetups.Count);
            }
            finally
            {
                Chainloader.PluginInfos.Remove(JobWorld.MonsterMayhem);
                Object.DestroyImmediate(wolf);
            }
        }

        // Job 7
        [Fact]
        public void SpiritResistanceIsSetByFactionUnlessMonsterMayhemIsInstalled()
        {
            // Draugr on the booted host are weak to spirit.
            Assert.Equal(HitData.DamageModifier.Weak, World.Host.FindPrefab("Draugr").GetComponent<Humanoid>().m_damageModifiers.m_spirit);
            var greydwarf = new GameObject("Greydwarf");
            greydwarf.SetActive(false);
            Humanoid humanoid = greydwarf.AddComponent<Humanoid>();
            // A ForestMonsters creature whose spirit modifier starts at Normal.
            humanoid.m_faction = Character.Faction.ForestMonsters;
            var prefabs = new List<GameObject> { greydwarf };
            try
            {
                GameHost.Install(JobWorld.MonsterMayhem);
                // While JobWorld.MonsterMayhem is registered, the fallback leaves the modifier at
                // Normal. Once it is removed, the fallback sets Resistant for this faction.
                SpiritResistanceManager.ApplyFallback(prefabs);
                Assert.Equal(HitData.DamageModifier.Normal, humanoid.m_damageModifiers.m_spirit);
                Chainloader.PluginInfos.Remove(JobWorld.MonsterMayhem);
                SpiritResistanceManager.ApplyFallback(prefabs);
                Assert.Equal(HitData.DamageModifier.Resistant, humanoid.m_damageModifiers.m_spirit);
            }
            finally
            {
                Chainloader.PluginInfos.Remove(JobWorld.MonsterMayhem);
                Object.DestroyImmediate(greydwarf);
            }
        }

        // Job 8
        [Fact]
        public void MaterialFixGivesBundleMaterialsTheGamesShaderButNotOnADedicatedServer()
        {
            GameHost host = World.Host;
            Shader piece = Shader.Find("Custom/Piece");
            // Bundle visuals on the booted host already use the game's Custom/Piece shader.
            Assert.Same(piece, host.FindPrefab("base_sword_right_bal").GetComponent<MeshRenderer>().sharedMaterial.shader);

            Material fresh;
            // A fresh copy of the visual is loaded from the embedded bundle, so its material still
            // starts with the bundle's shader.
            using (Stream stream = typeof(Launch).Assembly.GetManifestResourceStream("LorvoRa.Assets.monsterrandomizer"))
            {
                GameObject visual = AssetBundle.LoadFromStream(stream).LoadAsset<GameObject>("Assets/BrivovelNPC/Visuals/base_axe_left_bal.prefab");
                // The swap shows up only after a session starts. On a dedicated server the shader
                // stays; otherwise it becomes Custom/Piece.
                ShaderReplacment.Replace(visual);
                fresh = visual.GetComponent<MeshRenderer>().sharedMaterial;
            }

            // With the dedicated server flag set, NewSession must not swap the shader.
            ZNet.m_isDedicated = true;
            try
            {
                JobWorld.NewSession(host.ZNetScene);
                Assert.NotSame(piece, fresh.shader);
            }
            finally
            {
                ZNet.m_isDedicated = false;
                JobWorld.NewSession(host.ZNetScene);
            }

            // Once a normal session has started, the material loaded earlier carries the game
            // shader.
            Assert.Same(piece, fresh.shader);
        }

        // Job 9
        [Fact]
        public void SpawnPicksAnEligibleWeightedSetOrRestoresTheOriginalGear()
        {
            GameHost host = World.Host;
            // A fixed seed makes the weighted pick the same on every run.
            UnityEngine.Random.InitState(9);
            Character skeleton = host.Spawn("Skeleton", JobWorld.At(9, 0), 1, Heightmap.Biome.Meadows);
            // The chosen set must be one whose VariantTypeCheck.biome value is 1, for a spawn in
            // the Meadows.
            Assert.Equal(1, VariantTypeCheck.biome[skeleton.GetComponent<HumanoidRandomizer>().m_itemSetName]);

            var stored = new ZDO();
            stored.Set("humanoidRandomizerActive", true);
            stored.Set("humanoidRandomizerSetName", "Bonebreaker");
            // A spawn with stored ZDO data reuses the saved set name instead of picking a new one.
            ZNetView.m_initZDO = stored;
            Character reused = host.Spawn("Skeleton", JobWorld.At(9, 1), 1, Heightmap.Biome.Meadows);
            Assert.Equal("Bonebreaker", reused.GetComponent<HumanoidRandomizer>().m_itemSetName);
            // Reusing Bonebreaker also restores its weapon stance of 3.
            Assert.Equal(3f, reused.GetComponentInChildren<Animator>().GetFloat("weaponStance"));

            string[] archerSets = BowSets.Append("Cleric").ToArray();
            int[] weights = archerSets.Select(s => JobWorld.Weight(s).Value).ToArray();
            ConfigEntry<bool> enabled = JobWorld.Entry<bool>("10 - Creature - GoblinArcher", "Enabled");
            try
            {
                // Only Cleric keeps a weight, so it must be the one set picked.
                foreach (string set in BowSets) JobWorld.Weight(set).Value = 0;
                JobWorld.Weight("Cleric").Value = 1;
                Character cleric = host.Spawn("GoblinArcher", JobWorld.At(9, 2), 1, Heightmap.Biome.Plains);
                Assert.Equal("Cleric", cleric.GetComponent<Humanoid>().m_randomSets.Single().m_name);

                JobWorld.Weight("Cleric").Value = 0;
                // With every archer weight at zero there is nothing to pick, so the stock
                // GoblinLoin and ShieldWood come back.
                Assert.Equal(new[] { "GoblinLoin", "ShieldWood" }, Gear(host.Spawn("GoblinArcher", JobWorld.At(9, 3), 1, Heightmap.Biome.Plains)));

                // Recreating the Cleric archer with its creature disabled also restores stock
                // gear. It clears the ZDO to inactive with an empty set name.
                enabled.Value = false;
                Character recreated = host.Recreate(cleric);
                Assert.Equal(new[] { "GoblinLoin", "ShieldWood" }, Gear(recreated));
                ZDO zdo = recreated.GetComponent<ZNetView>().m_zdo;
                Assert.False(zdo.GetBool("humanoidRandomizerActive", true));
                Assert.Equal(string.Empty, zdo.GetString("humanoidRandomizerSetName", "unset"));
            }
            finally
            {
                enabled.Value = true;
                for (int i = 0; i < archerSets.Length; i++) JobWorld.Weight(archerSets[i]).Value = weights[i];
            }
        }

        /// <summary>
        /// Flattens the default items and every random set's items into one list of names.
        /// </summary>
        private static IEnumerable<string> Gear(Character character)
        {
            var humanoid = (Humanoid)character;
            return humanoid.m_defaultItems.Concat(humanoid.m_randomSets.SelectMany(s => s.m_items)).Select(i => i.name);
        }

        // Job 10
        [Fact]
        public void SpawnedVariantsAttackEveryTwoAndAHalfSecondsWhileTheirCreatureIsEnabled()
        {
            GameHost host = World.Host;
            // An enabled variant has a minimum attack interval of 2.5 seconds.
            Assert.Equal(2.5f, host.Spawn("Draugr_Variant_Brute", JobWorld.At(10, 0)).GetComponent<MonsterAI>().m_minAttackInterval);
            ConfigEntry<bool> enabled = JobWorld.Entry<bool>("10 - Creature - Draugr", "Enabled");
            try
            {
                enabled.Value = false;
                // With the creature disabled, the variant keeps an interval of 1.
                Assert.Equal(1f, host.Spawn("Draugr_Variant_Brute", JobWorld.At(10, 1)).GetComponent<MonsterAI>().m_minAttackInterval);
            }
            finally
            {
                enabled.Value = true;
            }
        }

        // Job 11
        [Fact]
        public void DamageLayerAddsBonusesThenMultipliesOnlyEnabledRandomizedCreatures()
        {
            GameHost host = World.Host;
            Character reaver = host.Spawn("Skeleton_Swamps_Variant_Reaver", JobWorld.At(11, 0));
            // The bonuses 15 and 10 are added to the 20 before the 1.35 multiplier: 45 × 1.35 =
            // 60.75, compared to 3 decimal places.
            Assert.Equal((20f + 15f + 10f) * 1.35f, host.Hit(reaver, host.Player, 20f).after, 3);
            // A hit from the player, or from a humanoid that has no randomizer, stays at 20.
            Assert.Equal(20f, host.Hit(host.Player, host.Player, 20f).after);
            var greydwarf = new GameObject("Greydwarf");
            try
            {
                Assert.Equal(20f, host.Hit(greydwarf.AddComponent<Humanoid>(), host.Player, 20f).after);
            }
            finally
            {
                Object.DestroyImmediate(greydwarf);
            }

            ConfigEntry<bool> enabled = JobWorld.Entry<bool>("10 - Creature - Skeleton_Swamps", "Enabled");
            try
            {
                enabled.Value = false;
                // Disabling Skeleton_Swamps turns the whole layer off, even for the reaver that is
                // already spawned.
                Assert.Equal(20f, host.Hit(reaver, host.Player, 20f).after);
            }
            finally
            {
                enabled.Value = true;
            }
        }

        // Job 12
        [Fact]
        public void HudShowsExtraStarsOnEnemiesAndBossesUnlessALevelPluginIsInstalled()
        {
            GameHost host = World.Host;
            // A level 5 skeleton shows level_5 and a level 3 one shows nothing. A level 3 Eikthyr
            // shows level_3_boss.
            Assert.Equal(new[] { "level_5" }, host.ShowHud(host.Spawn("Skeleton", JobWorld.At(12, 0), 5)));
            Assert.Empty(host.ShowHud(host.Spawn("Skeleton", JobWorld.At(12, 1), 3)));
            Assert.Equal(new[] { "level_3_boss" }, host.ShowHud(host.Spawn("Eikthyr", JobWorld.At(12, 2), 3)));
            try
            {
                GameHost.Install(JobWorld.Cllc);
                // Clearing modDetected makes the HUD check the installed plugins again. It finds
                // Cllc and shows no extra stars.
                Launch.modDetected = false;
                Assert.Empty(host.ShowHud(host.Spawn("Skeleton", JobWorld.At(12, 3), 6)));
            }
            finally
            {
                // All detection flags are cleared, so later HUD checks detect the installed
                // plugins afresh.
                Chainloader.PluginInfos.Remove(JobWorld.Cllc);
                Launch.modDetected = false;
                Launch.CLLCdetected = false;
                Launch.StarLevelSystemDetected = false;
            }
        }

        // Job 14
        [Fact]
        public void ShieldStatusIsInTheDatabaseOnceWithItsIconAndVisual()
        {
            GameHost host = World.Host;
            // The shield status is present once, is an SE_LevelShield, and carries its own name,
            // its icon and the Protect_guardian start effect.
            StatusEffect shield = Assert.Single(host.ObjectDB.m_StatusEffects, s => s.name == "Shield_MonsterRandomizer");
            Assert.IsType<SE_LevelShield>(shield);
            Assert.Equal("Shield_MonsterRandomizer", shield.m_name);
            Assert.Equal("shieldMonster", shield.m_icon.name);
            Assert.Same(host.FindPrefab("Protect_guardian"), shield.m_startEffects.m_effectPrefabs.Single().m_prefab);
        }
    }
}
