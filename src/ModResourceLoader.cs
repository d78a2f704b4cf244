/*
 * Loads an asset bundle embedded in the assembly and pulls from it star and boss-star prefabs,
 * attack, visual and projectile prefabs, animator controllers, sprites and status effects, keeping
 * each in public fields and lists. loadAssets must run first: it opens the bundle and throws if
 * that fails, and the Load methods after it use the bundle without a null check of their own. The
 * three prefab lists are later passed to AddPrefabsToZnetScene for registration and to FixAllFx
 * for effect replacement, so both must run after loadAssets has filled them. A missing prefab
 * named in the attack, visual or projectile lists is logged and skipped, and the load goes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static StatusEffectBuilder;
using UnityEngine;

namespace LorvoRa
{
    public class ModResourceLoader
    {
        /// <summary>
        /// Stays null until loadAssets runs, and all later loads read from it.
        /// </summary>
        public AssetBundle assetBundle;
        public List<Recipe> recipes = new List<Recipe>();
        /// <summary>
        /// Filled by prepareOtherEffects with the three heal assets first, then the builder's own
        /// effects.
        /// </summary>
        public List<StatusEffect> statusEffects = new List<StatusEffect>();
        public Sprite spiritBurnIcon = null;
        public StatusEffectBuilder statusEffectBuilder = new StatusEffectBuilder();

        /// <summary>
        /// Star-level prefabs. Each stays null if its load or clone failed, and a field that is
        /// already set is never reloaded.
        /// </summary>
        public GameObject lvl4;
        public GameObject lvl5;
        public GameObject lvl6;
        public GameObject lvl7;

        public GameObject lvl2boss;
        public GameObject lvl3boss;
        public GameObject lvl4boss;
        public GameObject lvl5boss;
        public GameObject lvl6boss;
        public GameObject lvl7boss;

        /// <summary>
        /// These hold the attack, visual and projectile prefabs in the order LoadAttacks,
        /// LoadVisuals and LoadOther list their names. Names that were not found are left out.
        /// </summary>
        public List<GameObject> attackList = new List<GameObject>();
        public List<GameObject> visualList = new List<GameObject>();
        public List<GameObject> otherList = new List<GameObject>();

        public GameObject rightHand;
        public GameObject leftHand;
        public FxReplacment fxReplacment = null;
        /// <summary>
        /// Star prefabs come from this UI folder, while the other loads build their paths from the
        /// mainPath that loadAssets passes in.
        /// </summary>
        private const string BasePath = "Assets/BrivovelNPC/UI/";
        public Sprite newLogo = null;

        public RuntimeAnimatorController animatorController = null;
        public RuntimeAnimatorController animatorControllerDraugr = null;

        public void loadAssets()
        {
            // The bundle is the embedded resource whose name ends with this text. See
            // GetAssetBundleFromResources for what happens when no resource or several resources
            // match.
            assetBundle = GetAssetBundleFromResources("monsterrandomizer");
            if (assetBundle == null)
            {
                throw new System.InvalidOperationException(
                    "Embedded asset bundle 'monsterrandomizer' could not be loaded.");
            }
            // Every path is an asset name inside the bundle. If a name does not match, LoadAsset
            // returns null.
            string mainPath = "Assets/BrivovelNPC/";
            // The sprites, controllers and hand prefabs loaded here are not checked. A missing one
            // stays null with no log, unlike the prefab loads that follow.
            spiritBurnIcon = assetBundle.LoadAsset<Sprite>(mainPath + "spiritburn1.png");
            animatorController = assetBundle.LoadAsset<RuntimeAnimatorController>(mainPath + "humanoid_randomizer.controller");
            animatorControllerDraugr = assetBundle.LoadAsset<RuntimeAnimatorController>(mainPath + "humanoidDraugr_randomizer.controller");
            rightHand = assetBundle.LoadAsset<GameObject>(mainPath + "Visuals/RightHand_Attach_bal.prefab");
            leftHand = assetBundle.LoadAsset<GameObject>(mainPath + "Visuals/LeftHand_Attach_bal.prefab");

            LoadNewStars();
            LoadNewBossStars();
            LoadAttacks(mainPath);
            LoadVisuals(mainPath);
            LoadOther(mainPath);
            prepareOtherEffects(mainPath);
        }

        public void LoadNewStars()
        {
            // LoadPrefabIfNull returns a field unchanged when it is already set, so calling this
            // again only retries the levels that failed before.
            lvl4 = LoadPrefabIfNull(lvl4, "level_4.prefab");
            lvl5 = LoadPrefabIfNull(lvl5, "level_5.prefab");
            lvl6 = LoadPrefabIfNull(lvl6, "level_6.prefab");
            lvl7 = LoadPrefabIfNull(lvl7, "level_7.prefab");
        }

        public void LoadNewBossStars()
        {
            lvl2boss = LoadPrefabIfNull(lvl2boss, "level_2_boss.prefab");
            lvl3boss = LoadPrefabIfNull(lvl3boss, "level_3_boss.prefab");
            lvl4boss = LoadPrefabIfNull(lvl4boss, "level_4_boss.prefab");
            lvl5boss = LoadPrefabIfNull(lvl5boss, "level_5_boss.prefab");
            lvl6boss = LoadPrefabIfNull(lvl6boss, "level_6_boss.prefab");
            lvl7boss = LoadPrefabIfNull(lvl7boss, "level_7_boss.prefab");
        }


        /// <summary>
        /// Returns current when it is already set. Otherwise it loads BasePath + prefabName, clones
        /// it and returns the clone deactivated, or returns null with a log line if any step fails.
        /// For "level_5.prefab" the asset path is "Assets/BrivovelNPC/UI/level_5.prefab".
        /// </summary>
        private GameObject LoadPrefabIfNull(GameObject current, string prefabName)
        {
            if (current != null) return current;

            if (assetBundle == null)
            {
                Debug.LogWarning($"AssetBundle is missing. Cannot load: {prefabName}");
                return null;
            }

            var prefab = assetBundle.LoadAsset<GameObject>(BasePath + prefabName);
            if (prefab == null)
            {
                Debug.LogError($"Could not load prefab: {prefabName}");
                return null;
            }

            var clone = Launch.cloneMe(prefab, "");
            if (clone == null)
            {
                Debug.LogError($"Could not clone prefab: {prefabName}");
                return null;
            }

            // An inactive object gets no Update calls and is not rendered, so the clone sits as a
            // template.
            clone.SetActive(false);
            return clone;
        }

        /// <summary>
        /// Adds the three prefab lists to the scene's prefab list, skipping any name already
        /// registered or seen earlier in the lists. Call it after loadAssets so the lists are
        /// filled.
        /// </summary>
        public void AddPrefabsToZnetScene(ZNetScene zNetScene)
        {
            if (zNetScene == null || zNetScene.m_prefabs == null)
            {
                Debug.LogWarning("LorvoRa: ZNetScene prefab list is unavailable.");
                return;
            }

            // The set starts with the names already in the scene, so existing prefabs win. If the
            // scene already holds a prefab named "fireball_projectile", the bundle's prefab of
            // that name is not added.
            HashSet<string> registeredNames = new HashSet<string>(StringComparer.Ordinal);

            for (int i = 0; i < zNetScene.m_prefabs.Count; i++)
            {
                GameObject prefab = zNetScene.m_prefabs[i];
                if (prefab != null && !string.IsNullOrEmpty(prefab.name))
                {
                    registeredNames.Add(prefab.name);
                }
            }

            // The lists go in this order, so when an attack prefab and a projectile prefab share a
            // name, the attack prefab is kept.
            AddPrefabCollection(zNetScene.m_prefabs, attackList, registeredNames);
            AddPrefabCollection(zNetScene.m_prefabs, visualList, registeredNames);
            AddPrefabCollection(zNetScene.m_prefabs, otherList, registeredNames);

            // Remove null entries if any got in
            zNetScene.m_prefabs.RemoveAll(x => x == null);
        }

        /// <summary>
        /// Parameter order is target then source, and prefabs flow from source into target.
        /// HashSet.Add returns false for a name already present, so one call both rejects
        /// duplicates and records each newly added name.
        /// </summary>
        private static void AddPrefabCollection(List<GameObject> target, List<GameObject> source,
            HashSet<string> registeredNames)
        {
            if (source == null) return;

            for (int i = 0; i < source.Count; i++)
            {
                GameObject prefab = source[i];
                if (prefab == null || string.IsNullOrEmpty(prefab.name)) continue;
                if (!registeredNames.Add(prefab.name)) continue;

                target.Add(prefab);
            }
        }
        public void LoadAttacks(string mainPath)
        {
            string[] attackNames = new[] {
            "attack_kick_unarmed_bal","dual_pierce_bal","dual_pierce_slash_bal","dual_slashBLUNT_bal","dual_slashSLASH_bal",
            "fireball_bal","frostbolt_bal","left_blade_bal","left_blunt_bal","left_special_bal","poisonbolt_bal","right_blade_bal",
            "right_blunt_bal","right_special_bal","spiritbolt_bal","thunderbolt_bal","twoHand_Pierce_bal","twoHand_slam_bal","twoHand_slash_bal",
            "twoHand_spin_bal","twoHand_swing_bal","twoHand_sword_bal","twoHand_uppercutBlunt_bal","twoHand_uppercutPierce_bal",
            "twoHand_uppercutSlash_bal","left_specialBlunt_bal","right_specialBlunt_bal","twoHand_slamBlunt_bal","twoHand_spinBlunt_bal",
            "twoHand_swingBlunt_bal","attack_punch_bal","shield_slam_bal","arbalest_shoot_bal","spear_throw_bal","cast_protect_caster_bal",
            "cast_protect_guardian_bal","heal_base_bal","heal_draugr_bal","heal_goblin_bal","poison_spray_bal","fire_spray_bal",
            "spirit_spray_bal","firebomb_bal"};

            foreach (var attackName in attackNames)
            {
                // Attack prefabs are added as loaded from the bundle, not cloned, so later edits
                // apply to the loaded object itself.
                var attackPrefab = assetBundle.LoadAsset<GameObject>($"{mainPath}Attacks/{attackName}.prefab");

                if (attackPrefab == null)
                {
                    Debug.LogWarning($"Could not find file with name: {attackName}");
                    continue;
                }

                ShaderReplacment.Replace(attackPrefab);

                // Only attack prefabs are set active here. Visual and projectile prefabs keep the
                // active state they have in the bundle.
                attackPrefab.SetActive(true);
                attackList.Add(attackPrefab);
            }
        }

        public void LoadVisuals(string mainPath)
        {
            string[] visualNames = new[] {
            "base_arbalest_bal","base_axe_left_bal","base_axe_right_bal","base_bastard_bal","base_battleaxe_bal","base_knife_left_bal",
            "base_knife_right_bal","base_mace_left_bal","base_mace_right_bal","base_sledge_bal","base_spear_bal","base_sword_left_bal",
            "base_sword_right_bal","dual_dagger_base_bal","spellhand_left_fire_bal","spellhand_left_ice_bal","spellhand_left_poison_bal",
            "spellhand_left_spirit_bal","spellhand_left_thunder_bal","spellhand_right_fire_bal","spellhand_right_ice_bal","spellhand_right_poison_bal",
            "spellhand_right_spirit_bal","spellhand_right_thunder_bal","spellhand_left_mage_bal","spellhand_right_mage_bal","dual_dagger_kick_bal",
            "base_torch_bal","dual_claws_attack_bal","dual_claws_kick_bal","dual_claws_pierce_bal","dual_dagger_slash_bal","base_saber_left_bal",
            "base_saber_right_bal","base_anchor_bal","base_staff_left_bal","base_staff_right_bal","base_sledge_frost_bal","base_sledge_poison_bal",
            "base_curse_axe_left_bal","base_curse_axe_right_bal","base_bastard_poison_bal","base_bastard_spirit_bal","base_battleaxe_poison_bal",
            "base_mace_frost_bal","base_mace_left_frost_bal","draugr_bow_base_bal","draugr_bow_fire_bal",
            "draugr_bow_frost_bal","draugr_bow_poison_bal","draugr_bow_spirit_bal",
            "skeleton_bow_base_bal","skeleton_bow_fire_bal","skeleton_bow_frost_bal",
            "skeleton_bow_poison_bal","skeleton_bow_spirit_bal",
            "goblin_bow_base_bal","goblin_bow_fire_bal","goblin_bow_frost_bal",
            "goblin_bow_poison_bal","goblin_bow_spirit_bal", "base_harpoon_bal", "base_torch_right_bal","base_battleaxe_spirit_bal"};

            foreach (var visualName in visualNames)
            {
                // Visuals are looked up in the Visuals folder, so "base_spear_bal" resolves to
                // mainPath + "Visuals/base_spear_bal.prefab".
                var visualPrefab = assetBundle.LoadAsset<GameObject>($"{mainPath}Visuals/{visualName}.prefab");

                if (visualPrefab == null)
                {
                    Debug.LogWarning($"Could not find file with name: {visualName}");
                    continue;
                }

                ShaderReplacment.Replace(visualPrefab);
                visualList.Add(visualPrefab);
            }
        }
        public void LoadOther(string mainPath)
        {
            string[] otherNames = new[] {
            "fx_firebomb_hit","bloodbolt_projectile","fireball_projectile","flamewave_ground_projectile 1",
            "frostbolt_projectile","poisonbolt_projectile","shadowbolt_projectile","spiritbolt_projectile","summon_projectile_skeleton",
            "thunderbolt_projectile","vfx_poisonbolt_explosion","vfx_bloodbolt_explosion","vfx_fireball_explosion","vfx_frostbolt_explosion",
            "vfx_shadowbolt_explosion","vfx_spiritbolt_explosion","vfx_thunderbolt_explosion","Protect_caster","Protect_guardian","spear_projectile","projectile_anchorNPC",
            "projectile_harpoonNPC","heal_aoe","spray_aoe_poison","spray_aoe_fire","spray_aoe_spirit","firebomb_aoe","firebomb_projectile",
            "vfx_spray_fire","vfx_spray_poison","vfx_spray_spirit",
            "enemyArrowFire","enemyArrowFrost","enemyArrowNormal","enemyArrowPoison","enemyArrowSpirt"};

            foreach (var otherName in otherNames)
            {
                // All of these come from the Projectile folder, including the vfx and aoe entries.
                // Names are used as written, spaces included, as in "flamewave_ground_projectile
                // 1".
                var otherPrefab = assetBundle.LoadAsset<GameObject>($"{mainPath}Projectile/{otherName}.prefab");

                if (otherPrefab == null)
                {
                    Debug.LogWarning($"Could not find file with name: {otherName}");
                    continue;
                }

                ShaderReplacment.Replace(otherPrefab);
                otherList.Add(otherPrefab);
            }
        }
        /// <summary>
        /// Stores the replacer for the three helpers, which call it without a null check, so a null
        /// argument throws as soon as any list has an entry. Attack and visual prefabs go through
        /// ReplaceOnItem and projectile prefabs through ReplaceOnObject.
        /// </summary>
        public void FixAllFx(FxReplacment fxReplacment)
        {
            this.fxReplacment = fxReplacment;
            fixItemFX();
            fixVisualFX();
            fixOtherFX();
        }

        private void fixItemFX()
        {
            foreach (var item in attackList)
            {
                fxReplacment.ReplaceOnItem(item);
            }
        }

        private void fixVisualFX()
        {
            foreach (var item in visualList)
            {
                fxReplacment.ReplaceOnItem(item);
            }
        }

        private void fixOtherFX()
        {
            foreach (var item in otherList)
            {
                fxReplacment.ReplaceOnObject(item);
            }
        }

        /// <summary>
        /// The shield effect is handed to the builder and not added here directly. statusEffects
        /// gets the three heal assets first, then whatever the builder's list holds at this point.
        /// </summary>
        private void prepareOtherEffects(string mainPath)
        {

            SE_LevelShield seLevelShield = ScriptableObject.CreateInstance<SE_LevelShield>();
            statusEffectBuilder.setShieldStatus(seLevelShield, assetBundle.LoadAsset<Sprite>(mainPath + "shieldMonster.png"));
            statusEffects.Add(assetBundle.LoadAsset<StatusEffect>(mainPath + "status/heal_base.asset"));
            statusEffects.Add(assetBundle.LoadAsset<StatusEffect>(mainPath + "status/heal_draugr.asset"));
            statusEffects.Add(assetBundle.LoadAsset<StatusEffect>(mainPath + "status/heal_goblin.asset"));
            statusEffects.AddRange(statusEffectBuilder.statusEffects);
        }

        /// <summary>
        /// Single throws unless exactly one embedded resource name ends with filename. A second
        /// resource with the same ending therefore stops the load with an exception instead of one
        /// being picked.
        /// </summary>
        private AssetBundle GetAssetBundleFromResources(string filename)
        {
            var execAssembly = Assembly.GetExecutingAssembly();
            var resourceName = execAssembly.GetManifestResourceNames()
                .Single(str => str.EndsWith(filename));
            using (var stream = execAssembly.GetManifestResourceStream(resourceName))
            {
                return AssetBundle.LoadFromStream(stream);
            }
        }
    }
}
