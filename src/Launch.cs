/*
 * Loads the plugin's assets, hooks the game through Harmony, and turns a fixed set of humanoid
 * creatures into item-set variants with extra level-star HUD elements. Awake reads the config,
 * builds a hidden prefab container, loads assets and registers their audio, and only then applies
 * the patches. ObjectDB hooks add status effects, recipes and items. The ZNetScene prefix builds
 * item sets and adds the generated prefabs to the scene's prefab list. The EnemyHud prefix shows
 * star elements for high levels, and the damage prefix sends hits from non-player humanoids
 * through a modifier. Static fields such as hasSpawned, the HUD roots and the shared helper
 * instances carry state between these hooks, and the Game.Awake prefix resets that state.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Logging;
using LorvoRa.Config;
using LorvoRa.Monsters;
using LorvoRa.Networking;
using Brivovel.Shared;
using HarmonyLib;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorvoRa
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class Launch : BaseUnityPlugin
    {
        public const string PluginGUID = "brivovel.beldevio.LorvoRa";
        public const string PluginName = "LorvoRa";
        public const string PluginVersion = "1.6.1";

        /// <summary>
        /// Harmony instance keyed by the plugin GUID, so UnpatchSelf in OnDestroy removes only the
        /// patches this instance applied.
        /// </summary>
        private readonly Harmony harmony = new Harmony(PluginGUID);
        /// <summary>
        /// Stays null until Awake assigns the BepInEx logger; LogInfo, LogWarning and LogError fall
        /// back to Unity's Debug log while it is null.
        /// </summary>
        private static ManualLogSource log;

        /// <summary>
        /// Found or created by createPrefabContainer and kept across scene loads; PrefabContainer
        /// is its inactive "Prefabs" child, which holds every clone made by cloneMe.
        /// </summary>
        public static GameObject RootObject;
        public static GameObject PrefabContainer;

        /// <summary>
        /// These helpers are built by static initializers, so they exist before Awake runs, and
        /// every patch class below shares the same instances.
        /// </summary>
        public static ModResourceLoader modResourceLoader = new ModResourceLoader();
        public static ItemEdits itemEdits = new ItemEdits();
        public static DatabaseAddMethods databaseAddMethods = new DatabaseAddMethods();
        public static ItemSetBuilder itemSetBuilder = new ItemSetBuilder();
        /// <summary>
        /// Copied from the resource loader right after loadAssets, so they hold whatever the loader
        /// assigned at that moment.
        /// </summary>
        public static GameObject rightHand;
        public static GameObject leftHand;
        public static HumanoidRandomizerDamageModificator HumanoidRandomizerDamageModificator = new HumanoidRandomizerDamageModificator();

        /// <summary>
        /// Guards the one-time setup in the ZNetScene prefix. The Game.Awake prefix clears it, and
        /// the setup sets it only after a full pass, so a pass that throws leaves it false and the
        /// next ZNetScene.Awake retries.
        /// </summary>
        public static bool hasSpawned = false;
        private static readonly string MainSceneName = "main";
        private static readonly string GuiPath = "_GameMain/LoadingGUI/PixelFix/IngameGui/EnemyHud/HudRoot/HudBase";
        private static readonly string GuiBossPath = "_GameMain/LoadingGUI/PixelFix/IngameGui/EnemyHud/HudRoot/HudBaseBoss";
        public static GameObject gui;
        public static GameObject gui2;
        /// <summary>
        /// Set lazily on the first EnemyHud.UpdateHuds call. After modDetected becomes true, the
        /// plugin lookup never runs again in this process, because neither OnDestroy nor Game.Awake
        /// resets these flags.
        /// </summary>
        public static bool CLLCdetected = false;
        public static bool modDetected = false;
        public static bool StarLevelSystemDetected = false;
        /// <summary>
        /// Holds the names of star objects already reported as missing, compared ordinally, so each
        /// missing name is logged only once for the life of the process.
        /// </summary>
        private static readonly HashSet<string> MissingStarUiWarnings =
            new HashSet<string>(StringComparer.Ordinal);

        /// <summary>
        /// Holds the same eighteen exact, case-sensitive prefab names that the ZNetScene prefix
        /// looks up one by one.
        /// </summary>
        public static string[] validNames =
        {
            "Skeleton_NoArcher",
            "Skeleton_Poison",
            "Skeleton",
            "Skeleton_Meadows",
            "Skeleton_Meadows_noarcher",
            "Skeleton_Swamps",
            "Skeleton_Swamps_noarcher",
            "Skeleton_Mountains",
            "Skeleton_Mountains_noarcher",
            "Skeleton_DeepNorth",
            "Skeleton_aspect",
            "Skeleton_Friendly",
            "Draugr",
            "Draugr_Elite",
            "Draugr_Ranged",
            "Goblin",
            "GoblinArcher",
            "GoblinShaman"
        };

        /// <summary>
        /// The order matters: the config is initialized before anything reads RandomizerConfig, the
        /// container exists before assets load, and PatchAll runs last. Any exception in the try
        /// block skips every later step, including PatchAll, so the game then runs with none of
        /// these hooks applied.
        /// </summary>
        private void Awake()
        {
            log = Logger;

            try
            {
                ServerSyncBridge.Initialize(PluginGUID, PluginName, PluginVersion);
                RandomizerConfig.Initialize(this);
                // Routes AudioRoutingService's own messages into this plugin's BepInEx log at the
                // matching severity.
                AudioRoutingService.ConfigureLogging(
                    message => Logger.LogInfo(message),
                    message => Logger.LogWarning(message),
                    message => Logger.LogError(message));
                // Creates the container before loadAssets so that PrefabContainer is set for any
                // cloneMe call made from here on.
                createPrefabContainer();

                if (modResourceLoader != null)
                {
                    modResourceLoader.loadAssets();
                    rightHand = modResourceLoader.rightHand;
                    leftHand = modResourceLoader.leftHand;
                    RegisterOwnedAudioRoots();
                }

                if (HumanoidRandomizerDamageModificator != null)
                {
                    HumanoidRandomizerDamageModificator.setup();
                }

                VariantTypeCheck.setBiomeRestriction();

                // Applies every [HarmonyPatch] class in this assembly, including all the nested
                // patch classes below.
                harmony.PatchAll();
            }
            catch (Exception e)
            {
                Debug.LogError("LorvoRa: Awake failed\n" + e);
            }
        }

        /// <summary>
        /// Registers assets loaded by the plugin before their Awake/Start methods can use Unity audio.
        /// </summary>
        private static void RegisterOwnedAudioRoots()
        {
            if (modResourceLoader == null)
                return;

            AudioRoutingService.Process(modResourceLoader.attackList);
            AudioRoutingService.Process(modResourceLoader.visualList);
            AudioRoutingService.Process(modResourceLoader.otherList);
            AudioRoutingService.Process(modResourceLoader.rightHand);
            AudioRoutingService.Process(modResourceLoader.leftHand);
            // Holds four regular star elements (levels 4 to 7) and six boss elements (levels 2 to
            // 7), the same sets that SetupNewHudElements later attaches to the two HUD roots.
            GameObject[] starElements =
            {
                modResourceLoader.lvl4, modResourceLoader.lvl5, modResourceLoader.lvl6,
                modResourceLoader.lvl7, modResourceLoader.lvl2boss, modResourceLoader.lvl3boss,
                modResourceLoader.lvl4boss, modResourceLoader.lvl5boss,
                modResourceLoader.lvl6boss, modResourceLoader.lvl7boss
            };
            AudioRoutingService.Process(starElements);
        }

        /// <summary>
        /// Removes this plugin's Harmony patches and clears its own local caches during BepInEx unload.
        /// </summary>
        private void OnDestroy()
        {
            try
            {
                // Unpatching comes first, so the patched game methods stop calling into these
                // managers before their state is cleared.
                harmony.UnpatchSelf();
                SpiritResistanceManager.Reset();
                StandaloneLevelEffectsService.Reset();
                ServerSyncBridge.Reset();
            }
            catch (Exception e)
            {
                Debug.LogError("LorvoRa: OnDestroy failed\n" + e);
            }
        }

        internal static void LogInfo(string message)
        {
            // Before Awake assigns the BepInEx logger, messages go to Unity's log with a
            // "[LorvoRa]" prefix.
            if (log != null)
                log.LogInfo(message);
            else
                Debug.Log("[LorvoRa] " + message);
        }

        /// <summary>
        /// Uses the same fallback as LogInfo, at warning level.
        /// </summary>
        internal static void LogWarning(string message)
        {
            if (log != null)
                log.LogWarning(message);
            else
                Debug.LogWarning("[LorvoRa] " + message);
        }

        /// <summary>
        /// Uses the same fallback as LogInfo, at error level.
        /// </summary>
        internal static void LogError(string message)
        {
            if (log != null)
                log.LogError(message);
            else
                Debug.LogError("[LorvoRa] " + message);
        }

        /// <summary>
        /// Can be called more than once. A root left in the scene is reused by name, and an
        /// existing "Prefabs" child is adopted without changing its active state. Only a newly
        /// created container is deactivated. Objects instantiated under an inactive parent do not
        /// run Awake, so cloned creatures stay dormant until the game instantiates them.
        /// </summary>
        public void createPrefabContainer()
        {
            if (RootObject == null)
            {
                RootObject = GameObject.Find("_LorvoRaRoot");
            }

            if (RootObject == null)
            {
                RootObject = new GameObject("_LorvoRaRoot");
                // The root is marked DontDestroyOnLoad so it survives scene changes; the
                // container, as its child, goes with it.
                DontDestroyOnLoad(RootObject);
            }

            if (PrefabContainer == null)
            {
                Transform existingPrefabs = RootObject.transform.Find("Prefabs");
                if (existingPrefabs != null)
                {
                    PrefabContainer = existingPrefabs.gameObject;
                }
                else
                {
                    PrefabContainer = new GameObject("Prefabs");
                    PrefabContainer.transform.SetParent(RootObject.transform, false);
                    PrefabContainer.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Returns null, with a warning, when the source or container is missing. An empty name
        /// keeps the source's name, so cloneMe(skeleton) yields "Skeleton" rather than Unity's
        /// default "Skeleton(Clone)".
        /// </summary>
        public static GameObject cloneMe(GameObject source, string name = "")
        {
            if (source == null)
            {
                Debug.LogWarning("LorvoRa: cloneMe source is null");
                return null;
            }

            if (PrefabContainer == null)
            {
                Debug.LogWarning("LorvoRa: PrefabContainer is null");
                return null;
            }

            // Instantiates straight under the inactive container, so the clone never becomes
            // active in the scene while it serves as a prefab.
            GameObject clone = UnityEngine.Object.Instantiate(source, PrefabContainer.transform);

            if (clone == null)
            {
                Debug.LogWarning("LorvoRa: Failed to clone " + source.name);
                return null;
            }

            clone.name = !string.IsNullOrEmpty(name) ? name : source.name;
            return clone;
        }

        /// <summary>
        /// Reduces an instance name to its base prefab name. Example:
        /// "Skeleton_Variant_Swordmaster(Clone)" becomes "Skeleton_Variant_Swordmaster", is cut at
        /// "_Variant_" to "Skeleton", and stays "Skeleton". "Draugr(Clone) (1)" becomes "Draugr
        /// (1)", is cut at "(" to "Draugr ", and is trimmed to "Draugr". A null object or an empty
        /// name gives an empty string.
        /// </summary>
        internal static string GetBaseCreatureName(GameObject gameObject)
        {
            if (gameObject == null || string.IsNullOrEmpty(gameObject.name))
                return string.Empty;

            string baseName = gameObject.name.Replace("(Clone)", string.Empty);
            // The "_Variant_" match ignores case, while the parenthesis search below is ordinal.
            int variantIndex = baseName.IndexOf("_Variant_", StringComparison.OrdinalIgnoreCase);
            if (variantIndex >= 0)
            {
                baseName = baseName.Substring(0, variantIndex);
            }

            int prefabSuffixIndex = baseName.IndexOf("(", StringComparison.Ordinal);
            if (prefabSuffixIndex >= 0)
            {
                baseName = baseName.Substring(0, prefabSuffixIndex);
            }

            return baseName.Trim();
        }

        /// <summary>
        /// Both ObjectDB postfixes do nothing until the database has an instance, non-empty item
        /// and recipe lists, and a resolvable "Amber" item prefab.
        /// </summary>
        private static bool IsObjectDBValid()
        {
            return ObjectDB.instance != null &&
                   ObjectDB.instance.m_items != null &&
                   ObjectDB.instance.m_recipes != null &&
                   ObjectDB.instance.m_items.Count > 0 &&
                   ObjectDB.instance.m_recipes.Count > 0 &&
                   ObjectDB.instance.GetItemPrefab("Amber") != null;
        }

        /// <summary>
        /// Passes every newly awakened AudioMan to the routing service.
        /// </summary>
        [HarmonyPatch(typeof(AudioMan), "Awake")]
        public static class AudioMan_Awake_Patch
        {
            public static void Postfix(AudioMan __instance)
            {
                AudioRoutingService.OnAudioManAwake(__instance);
            }
        }

        /// <summary>
        /// Runs before Game.Awake. It clears hasSpawned so that the next ZNetScene.Awake rebuilds
        /// item sets, resets both managers' caches, and tries the HUD setup, which does nothing
        /// outside the scene named "main".
        /// </summary>
        [HarmonyPatch(typeof(Game), "Awake")]
        public static class Game_Awake_Patch
        {
            public static void Prefix()
            {
                hasSpawned = false;
                SpiritResistanceManager.Reset();
                StandaloneLevelEffectsService.Reset();
                SetupNewHudElements();
            }
        }

        [HarmonyPatch(typeof(MonsterAI), "Awake")]
        public static class MonsterAI_Patch
        {
            /// <summary>
            /// Treats a creature as a variant if its name contains "Variant" (case-sensitive) or if
            /// it still carries a HumanoidRandomizer. Example: "Draugr_Variant_Executioner(Clone)"
            /// resolves to "Draugr", and if that creature is enabled its minimum attack interval
            /// becomes 2.5 seconds. Non-variant monsters keep their own value.
            /// </summary>
            public static void Postfix(MonsterAI __instance)
            {
                if (__instance == null || __instance.gameObject == null)
                {
                    return;
                }

                bool isVariant = __instance.gameObject.name.Contains("Variant") ||
                                 __instance.gameObject.GetComponent<HumanoidRandomizer>() != null;
                if (!isVariant)
                {
                    return;
                }

                string baseCreatureName = GetBaseCreatureName(__instance.gameObject);
                if (RandomizerConfig.IsCreatureEnabled(baseCreatureName))
                {
                    __instance.m_minAttackInterval = 2.5f;
                }
            }
        }

        /// <summary>
        /// Has the same body as ObjectDB_Awake_Patch, so the edits are applied after either
        /// ObjectDB.Awake or CopyOtherDB, whichever runs while the database passes IsObjectDBValid.
        /// </summary>
        [HarmonyPatch(typeof(ObjectDB), "CopyOtherDB")]
        public static class ObjectDB_CopyOtherDB_Patch
        {
            public static void Postfix()
            {
                if (!IsObjectDBValid())
                    return;

                try
                {
                    // Finds the status effect by its Unity object name, "Spirit", and swaps in the
                    // plugin's icon. Nothing happens if the effect is absent or the loader is
                    // null.
                    StatusEffect spiritStatus = ObjectDB.instance.m_StatusEffects.Find(x => x != null && x.name == "Spirit");
                    if (spiritStatus != null && modResourceLoader != null)
                    {
                        spiritStatus.m_icon = modResourceLoader.spiritBurnIcon;
                    }

                    // Items are edited first, then status effects, recipes, and the attack and
                    // visual item lists are added. An exception at any step skips the remaining
                    // steps and is only logged.
                    itemEdits.editItems(ObjectDB.instance.m_items);
                    databaseAddMethods.AddStatuseffects(modResourceLoader.statusEffects);
                    databaseAddMethods.AddRecipes(modResourceLoader.recipes);
                    databaseAddMethods.AddItems(modResourceLoader.attackList);
                    databaseAddMethods.AddItems(modResourceLoader.visualList);
                }
                catch (Exception e)
                {
                    Debug.LogError("LorvoRa: ObjectDB_CopyOtherDB_Patch failed\n" + e);
                }
            }
        }

        /// <summary>
        /// Runs the same item, status-effect and recipe pass as the CopyOtherDB postfix, but after
        /// ObjectDB.Awake.
        /// </summary>
        [HarmonyPatch(typeof(ObjectDB), "Awake")]
        public static class ObjectDB_Awake_Patch
        {
            public static bool hasSpawned;

            public static void Postfix()
            {
                if (!IsObjectDBValid())
                    return;

                try
                {
                    StatusEffect spiritStatus = ObjectDB.instance.m_StatusEffects.Find(x => x != null && x.name == "Spirit");
                    if (spiritStatus != null && modResourceLoader != null)
                    {
                        spiritStatus.m_icon = modResourceLoader.spiritBurnIcon;
                    }

                    itemEdits.editItems(ObjectDB.instance.m_items);
                    databaseAddMethods.AddStatuseffects(modResourceLoader.statusEffects);
                    databaseAddMethods.AddRecipes(modResourceLoader.recipes);
                    databaseAddMethods.AddItems(modResourceLoader.attackList);
                    databaseAddMethods.AddItems(modResourceLoader.visualList);
                }
                catch (Exception e)
                {
                    Debug.LogError("LorvoRa: ObjectDB_Awake_Patch failed\n" + e);
                }
            }
        }

        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        public static class ZNetScene_Awake_Patch
        {
            /// <summary>
            /// A prefix, so the scene's m_prefabs list is changed before the original Awake body
            /// runs. A null instance only logs a warning.
            /// </summary>
            public static void Prefix(ZNetScene __instance)
            {
                if (__instance == null)
                {
                    Debug.LogWarning("LorvoRa: No ZnetScene found");
                    return;
                }

                try
                {
                    // Runs on every ZNetScene.Awake. Everything below it runs only once between
                    // Game.Awake calls, gated by Launch.hasSpawned.
                    modResourceLoader.AddPrefabsToZnetScene(__instance);
                    if (Launch.hasSpawned)
                    {
                        return;
                    }
                    // Clears the builder's runtime state first, so each pass starts from a clean
                    // builder before setup reads the scene prefabs and fixAllReferences runs.
                    itemSetBuilder.ResetRuntimeState();
                    itemSetBuilder.setup(__instance.m_prefabs);
                    itemSetBuilder.fixAllReferences();

                    // Each lookup needs an exact, case-sensitive name. A prefab that is absent
                    // stays null and is skipped by its matching CreateItemSets line below.
                    GameObject skeleton = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton");
                    GameObject skeleton_NoArcher = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton_NoArcher");
                    GameObject skeleton_Poison = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton_Poison");
                    GameObject skeleton_Meadows = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton_Meadows");
                    GameObject skeleton_Meadows_NoArcher = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton_Meadows_noarcher");
                    GameObject skeleton_Swamps = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton_Swamps");
                    GameObject skeleton_Swamps_NoArcher = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton_Swamps_noarcher");
                    GameObject skeleton_Mountains = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton_Mountains");
                    GameObject skeleton_Mountains_NoArcher = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton_Mountains_noarcher");
                    GameObject skeleton_DeepNorth = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton_DeepNorth");
                    GameObject skeleton_aspect = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton_aspect");
                    GameObject skeleton_Friendly = __instance.m_prefabs.Find(x => x != null && x.name == "Skeleton_Friendly");

                    GameObject Draugr = __instance.m_prefabs.Find(x => x != null && x.name == "Draugr");
                    GameObject Draugr_Ranged = __instance.m_prefabs.Find(x => x != null && x.name == "Draugr_Ranged");
                    GameObject Draugr_Elite = __instance.m_prefabs.Find(x => x != null && x.name == "Draugr_Elite");

                    GameObject Goblin = __instance.m_prefabs.Find(x => x != null && x.name == "Goblin");
                    GameObject GoblinArcher = __instance.m_prefabs.Find(x => x != null && x.name == "GoblinArcher");
                    GameObject GoblinShaman = __instance.m_prefabs.Find(x => x != null && x.name == "GoblinShaman");

                    // Looks up the shield effect by m_name, not by object name. It is skipped
                    // silently when ObjectDB or its status list is not ready yet.
                    if (ObjectDB.instance != null && ObjectDB.instance.m_StatusEffects != null)
                    {
                        StatusEffect shieldMonsterRandomizerStatus = ObjectDB.instance.m_StatusEffects.Find(x =>
                            x != null && x.m_name == "Shield_MonsterRandomizer");
                        if (shieldMonsterRandomizerStatus != null)
                        {
                            StatusEffectBuilder.setupVisualsForStatus(shieldMonsterRandomizerStatus,
                                __instance.m_prefabs);
                        }
                    }

                    // The skeletons and goblins share animatorController, while the three Draugr
                    // prefabs use animatorControllerDraugr. The config flag is passed as an
                    // argument instead of skipping the call, so a disabled creature still reaches
                    // CreateItemSets, with false.
                    if (skeleton != null) itemSetBuilder.CreateItemSets(skeleton, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton"));
                    if (skeleton_NoArcher != null) itemSetBuilder.CreateItemSets(skeleton_NoArcher, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton_NoArcher"));
                    if (skeleton_Poison != null) itemSetBuilder.CreateItemSets(skeleton_Poison, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton_Poison"));
                    if (skeleton_Meadows != null) itemSetBuilder.CreateItemSets(skeleton_Meadows, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton_Meadows"));
                    if (skeleton_Meadows_NoArcher != null) itemSetBuilder.CreateItemSets(skeleton_Meadows_NoArcher, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton_Meadows_noarcher"));
                    if (skeleton_Swamps != null) itemSetBuilder.CreateItemSets(skeleton_Swamps, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton_Swamps"));
                    if (skeleton_Swamps_NoArcher != null) itemSetBuilder.CreateItemSets(skeleton_Swamps_NoArcher, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton_Swamps_noarcher"));
                    if (skeleton_Mountains != null) itemSetBuilder.CreateItemSets(skeleton_Mountains, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton_Mountains"));
                    if (skeleton_Mountains_NoArcher != null) itemSetBuilder.CreateItemSets(skeleton_Mountains_NoArcher, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton_Mountains_noarcher"));
                    if (skeleton_DeepNorth != null) itemSetBuilder.CreateItemSets(skeleton_DeepNorth, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton_DeepNorth"));
                    if (skeleton_aspect != null) itemSetBuilder.CreateItemSets(skeleton_aspect, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton_aspect"));
                    if (skeleton_Friendly != null) itemSetBuilder.CreateItemSets(skeleton_Friendly, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Skeleton_Friendly"));
                    if (Draugr != null) itemSetBuilder.CreateItemSets(Draugr, modResourceLoader.animatorControllerDraugr, RandomizerConfig.IsCreatureEnabled("Draugr"));
                    if (Draugr_Ranged != null) itemSetBuilder.CreateItemSets(Draugr_Ranged, modResourceLoader.animatorControllerDraugr, RandomizerConfig.IsCreatureEnabled("Draugr_Ranged"));
                    if (Draugr_Elite != null) itemSetBuilder.CreateItemSets(Draugr_Elite, modResourceLoader.animatorControllerDraugr, RandomizerConfig.IsCreatureEnabled("Draugr_Elite"));
                    if (Goblin != null) itemSetBuilder.CreateItemSets(Goblin, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("Goblin"));
                    if (GoblinArcher != null) itemSetBuilder.CreateItemSets(GoblinArcher, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("GoblinArcher"));
                    if (GoblinShaman != null) itemSetBuilder.CreateItemSets(GoblinShaman, modResourceLoader.animatorController, RandomizerConfig.IsCreatureEnabled("GoblinShaman"));

                    // Only builder prefabs whose names are not already in the scene list are
                    // appended. After that, audio routing runs on the builder's prefabs, and level
                    // effects and the spirit fallback run on the whole scene list.
                    addPrefabList(itemSetBuilder.prefabs, __instance.m_prefabs);
                    AudioRoutingService.Process(itemSetBuilder.prefabs);
                    StandaloneLevelEffectsService.Apply(__instance.m_prefabs);
                    SpiritResistanceManager.ApplyFallback(__instance.m_prefabs);
                    // Set only after the full pass has succeeded, just before the dedicated-server
                    // check, so servers are marked done as well.
                    Launch.hasSpawned = true;

                    // A dedicated server returns here and never runs the material fix, which only
                    // client processes reach.
                    if (ZNet.instance != null && ZNet.instance.IsDedicated())
                    {
                        return;
                    }

                    ShaderReplacment.runMaterialFix();
                }
                catch (Exception e)
                {
                    Debug.LogError("LorvoRa: ZNetScene_Awake_Patch failed\n" + e);
                }
            }
        }

        /// <summary>
        /// Works only in the scene named "main". The two HUD roots are found by full hierarchy path
        /// and kept in gui and gui2. Once found, they are not searched for again until they become
        /// null.
        /// </summary>
        public static void SetupNewHudElements()
        {
            if (SceneManager.GetActiveScene().name != MainSceneName)
                return;

            if (gui == null)
            {
                gui = GameObject.Find(GuiPath);
            }

            if (gui2 == null)
            {
                gui2 = GameObject.Find(GuiBossPath);
            }

            // Returning here leaves both HUD roots cached but attaches no star elements.
            if (modResourceLoader == null)
            {
                Debug.LogWarning("Resource loader is empty!");
                return;
            }

            // Both calls pass Vector3.zero, so SetupHud reparents the star elements under the HUD
            // root instead of moving the root.
            SetupHud(
                gui,
                () => modResourceLoader.LoadNewStars(),
                () => new[]
                {
                    modResourceLoader.lvl4,
                    modResourceLoader.lvl5,
                    modResourceLoader.lvl6,
                    modResourceLoader.lvl7
                },
                "I did not load the UI",
                Vector3.zero);

            SetupHud(
                gui2,
                () => modResourceLoader.LoadNewBossStars(),
                () => new[]
                {
                    modResourceLoader.lvl2boss,
                    modResourceLoader.lvl3boss,
                    modResourceLoader.lvl4boss,
                    modResourceLoader.lvl5boss,
                    modResourceLoader.lvl6boss,
                    modResourceLoader.lvl7boss
                },
                "I did not load the BOSS UI",
                Vector3.zero);
        }

        /// <summary>
        /// Takes a Func for the elements instead of an array, so that after loadAction runs the
        /// elements can be read again from the loader's fields. Only the first element is checked:
        /// if lvl4 is null, LoadNewStars runs and the array is rebuilt. Null entries are skipped in
        /// the loop.
        /// </summary>
        private static void SetupHud(
            GameObject hud,
            Action loadAction,
            Func<GameObject[]> getElements,
            string warning,
            Vector3 offset)
        {
            if (hud == null)
            {
                Debug.LogWarning(warning);
                return;
            }

            if (getElements == null)
            {
                Debug.LogWarning("LorvoRa: SetupHud element provider is empty");
                return;
            }

            GameObject[] elements = getElements();
            if (elements == null || elements.Length == 0)
            {
                Debug.LogWarning("LorvoRa: SetupHud elements array is empty");
                return;
            }

            if (elements[0] == null)
            {
                loadAction?.Invoke();
                elements = getElements();
            }

            AudioRoutingService.Process(elements);
            foreach (GameObject hudElement in elements)
            {
                if (hudElement == null)
                    continue;
                // With a non-zero offset, the HUD root itself moves by the offset once for each
                // non-null element, and nothing is reparented.
                if (offset.x != 0f || offset.y != 0f || offset.z != 0f)
                {
                    hud.transform.position += offset;
                }
                else
                {
                    // Passing false keeps the element's local position, rotation and scale
                    // relative to its new HUD parent.
                    hudElement.transform.SetParent(hud.transform, false);
                }
            }
        }

        /// <summary>
        /// Sets the given status effect as the item's equip status effect. It returns silently if
        /// either argument is null or the object lacks ItemDrop or item data.
        /// </summary>
        public static void addStatusToAttackField(GameObject gameObject, StatusEffect statusEffect)
        {
            if (gameObject == null || statusEffect == null)
                return;

            ItemDrop itemDrop = gameObject.GetComponent<ItemDrop>();
            if (itemDrop == null || itemDrop.m_itemData == null || itemDrop.m_itemData.m_shared == null)
                return;

            itemDrop.m_itemData.m_shared.m_equipStatusEffect = statusEffect;
        }

        /// <summary>
        /// Adds each prefab only if no entry in the target list has the same name. Example: if
        /// newList holds two prefabs named "X" and the scene has none, the first is added and the
        /// second is then skipped. Each check scans the whole target list, so the cost grows with
        /// both list sizes.
        /// </summary>
        public static void addPrefabList(List<GameObject> newList, List<GameObject> znetScene)
        {
            if (newList == null || znetScene == null)
                return;

            foreach (GameObject prefab in newList)
            {
                if (prefab != null && znetScene.FindAll(x => x != null && x.name == prefab.name).Count == 0)
                {
                    znetScene.Add(prefab);
                }
            }
        }

        /// <summary>
        /// Makes one clone per item set, named "&lt;source&gt;_Variant_&lt;set name&gt;", for
        /// example "Skeleton_Variant_Swordmaster". Each clone gets that set's items as its default
        /// items and has its randomizer removed. A null source, or a source with no randomizer or
        /// item sets, returns an empty list.
        /// </summary>
        public List<GameObject> GeneratePrefabs(GameObject gameObject)
        {
            List<GameObject> newPrefabList = new List<GameObject>();

            if (gameObject == null)
            {
                Debug.LogWarning("LorvoRa: GeneratePrefabs gameObject is null");
                return newPrefabList;
            }

            HumanoidRandomizer controller = gameObject.GetComponent<HumanoidRandomizer>();
            if (controller == null || controller.itemSets == null)
            {
                Debug.LogWarning("LorvoRa: GeneratePrefabs no HumanoidRandomizer/itemSets on " + gameObject.name);
                return newPrefabList;
            }

            List<Humanoid.ItemSet> itemSets = controller.itemSets;
            foreach (Humanoid.ItemSet itemSet in itemSets)
            {
                if (itemSet == null)
                    continue;

                GameObject variant = cloneMe(gameObject, gameObject.name + "_Variant_" + itemSet.m_name);
                if (variant == null)
                {
                    Debug.LogWarning("Unable to clone: " + gameObject.name);
                    continue;
                }

                Humanoid humanoid = variant.GetComponent<Humanoid>();
                if (humanoid == null)
                {
                    Debug.LogWarning("LorvoRa: No Humanoid on cloned variant " + variant.name);
                    continue;
                }

                humanoid.m_defaultItems = itemSet.m_items;

                HumanoidRandomizer variantController = variant.GetComponent<HumanoidRandomizer>();
                if (variantController != null)
                {
                    // DestroyImmediate removes the component now rather than at the end of the
                    // frame, so the returned variant no longer carries a HumanoidRandomizer.
                    // MonsterAI_Patch can still recognize it by name.
                    UnityEngine.Object.DestroyImmediate(variantController);
                }

                if (humanoid.m_animator != null)
                {
                    // Maps each set name to a weaponStance value on the animator. Bonebreaker gets
                    // 3, Swordmaster 2, Executioner 1 and Arbalist 4. Assassin and Savage share 5,
                    // and any other name gets 0.
                    switch (itemSet.m_name)
                    {
                        case "Bonebreaker":
                            humanoid.m_animator.SetFloat("weaponStance", 3f);
                            break;
                        case "Swordmaster":
                            humanoid.m_animator.SetFloat("weaponStance", 2f);
                            break;
                        case "Executioner":
                            humanoid.m_animator.SetFloat("weaponStance", 1f);
                            break;
                        case "Arbalist":
                            humanoid.m_animator.SetFloat("weaponStance", 4f);
                            break;
                        case "Assassin":
                        case "Savage":
                            humanoid.m_animator.SetFloat("weaponStance", 5f);
                            break;
                        default:
                            humanoid.m_animator.SetFloat("weaponStance", 0f);
                            break;
                    }
                }

                newPrefabList.Add(variant);
            }

            Debug.LogWarning("Generated variants: " + newPrefabList.Count.ToString());
            return newPrefabList;
        }

        /// <summary>
        /// Finds the star object for one HUD entry and aligns it with an anchor. A regular HUD
        /// anchors on m_level2 and looks for a sibling named "level_N". A boss HUD anchors on
        /// m_healthFast and looks two levels up for "level_N_boss". Example: a level-5 boss looks
        /// for "level_5_boss" under the health bar's grandparent.
        /// </summary>
        private static void SetUiStarElement(EnemyHud.HudData hudData, int level, bool isBoss)
        {
            if (hudData == null)
                return;

            Transform anchor = isBoss
                ? hudData.m_healthFast != null ? hudData.m_healthFast.transform : null
                : hudData.m_level2 != null ? hudData.m_level2.transform : null;
            if (anchor == null)
            {
                return;
            }

            string objectName = isBoss ? $"level_{level}_boss" : $"level_{level}";
            Transform star = isBoss
                ? anchor.parent != null && anchor.parent.parent != null ? anchor.parent.parent.Find(objectName) : null
                : anchor.parent != null ? anchor.parent.Find(objectName) : null;
            // A missing star is logged only on the first miss for each object name, because
            // HashSet.Add returns false for names already recorded.
            if (star == null)
            {
                if (MissingStarUiWarnings.Add(objectName)) LogWarning("Star UI object not found: " + objectName + ". Further warnings for this element are suppressed.");
                return;
            }

            GameObject starElement = star.gameObject;
            starElement.SetActive(true);
            CopyTransform(anchor, starElement.transform);
        }

        /// <summary>
        /// Copies the anchor's position and rotation onto the target. Because localPosition is
        /// written after position, the target ends up at the anchor's local offset within its own
        /// parent.
        /// </summary>
        private static void CopyTransform(Transform source, Transform target)
        {
            if (source == null || target == null)
                return;

            target.position = source.position;
            target.localPosition = source.localPosition;
            target.rotation = source.rotation;
        }

        /// <summary>
        /// A prefix on the per-frame HUD update. It checks once for the two GUIDs of other
        /// level-display plugins and skips all star work for the rest of the process if either is
        /// loaded.
        /// </summary>
        [HarmonyPatch(typeof(EnemyHud), "UpdateHuds")]
        public static class EnemyHudUpdateHudsPatch
        {
            public static void Prefix(EnemyHud __instance)
            {
                if (__instance == null || __instance.m_huds == null)
                    return;

                if (!modDetected)
                {
                    string guidCLLC = "org.bepinex.plugins.creaturelevelcontrol";
                    if (Chainloader.PluginInfos.ContainsKey(guidCLLC))
                    {
                        Debug.Log("LorvoRa: CLLC mod assembly detected. Disabling inbuild star display");
                        CLLCdetected = true;
                    }
                    string guidStarLevelSystem = "MidnightsFX.StarLevelSystem";
                    if (Chainloader.PluginInfos.ContainsKey(guidStarLevelSystem))
                    {
                        Debug.Log("LorvoRa: StarLevelSystem mod assembly detected. Disabling inbuild star display");
                        StarLevelSystemDetected = true;
                    }
                    modDetected = true;
                }

                if (CLLCdetected || StarLevelSystemDetected) return;

                foreach (KeyValuePair<Character, EnemyHud.HudData> keyValuePair in __instance.m_huds)
                {
                    EnemyHud.HudData hudData = keyValuePair.Value;
                    Character character = hudData?.m_character;
                    if (hudData == null || character == null)
                    {
                        continue;
                    }

                    // Skips ordinary monster HUDs whose hover timer has reached the show duration.
                    // Players, bosses and mounts always go on to be processed.
                    if (!character.IsPlayer() && !character.IsBoss() && !hudData.m_isMount && hudData.m_hoverTimer >= __instance.m_hoverShowDuration)
                    {
                        continue;
                    }

                    if (hudData.m_gui != null)
                    {
                        // Forces the HUD GameObject active for each entry that passes the hover
                        // check, before the level test.
                        hudData.m_gui.SetActive(true);
                    }

                    int level = character.GetLevel();
                    if (level < 2)
                    {
                        continue;
                    }

                    // Regular creatures show stars only at levels 4 to 7, and bosses at levels 2
                    // to 7. Example: a regular level-3 creature shows nothing, a boss at level 2
                    // gets "level_2_boss", and any level above 7 shows no extra element.
                    bool isBoss = character.IsBoss();
                    bool shouldDisplay = isBoss
                        ? level >= 2 && level <= 7
                        : level >= 4 && level <= 7;
                    if (shouldDisplay) SetUiStarElement(hudData, level, isBoss);
                }
            }
        }

        [HarmonyPatch(typeof(Character), "RPC_Damage")]
        public static class RPC_DamagePatch
        {
            public static int chanceForBlunt = 1;
            public static int chanceForPierce = 1;
            public static int chanceForSLash = 1;

            /// <summary>
            /// The hit is taken by ref, so assigning a new HitData replaces what the original
            /// RPC_Damage goes on to process. A null result from the modifier leaves the original
            /// hit in place.
            /// </summary>
            public static void Prefix(Character __instance, ref HitData hit)
            {
                if (hit == null)
                    return;

                // Only non-player Humanoid attackers are modified. Attackers that are missing, are
                // not Humanoid, or are players leave the hit unchanged.
                Humanoid attacker = hit.GetAttacker() as Humanoid;
                if (attacker == null || attacker.IsPlayer())
                {
                    return;
                }

                try
                {
                    HitData modifiedHit = HumanoidRandomizerDamageModificator.modifyOutput(attacker.gameObject, hit);
                    if (modifiedHit != null)
                    {
                        hit = modifiedHit;
                    }
                }
                catch (Exception e)
                {
                    // If the modifier throws, the error is logged and the unmodified hit continues
                    // into RPC_Damage.
                    Debug.LogError("LorvoRa: RPC_DamagePatch failed\n" + e);
                }
            }
        }
    }
}
