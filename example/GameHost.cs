// Plays BepInEx's and the game's part around the plug-in, and no more: boots the chainloader,
// loads the main scene with its HUD, wakes AudioMan, ObjectDB, ZNetScene and Game with the game's
// prefabs, spawns, re-creates, hits and shows creatures, and unloads the plug-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace LorvoRa.Start
{
    /// <summary>
    /// Every root object it makes goes through Track so that Shutdown can destroy it, and children
    /// go with their root. The steps share state: WakeObjectDB fills Items, which MakeCreature
    /// reads for gear; WakeZNetScene sets ZNetScene, which FindPrefab, Spawn and Recreate read;
    /// LoadMainScene sets EnemyHud for ShowHud.
    /// </summary>
    public sealed class GameHost
    {
        /// <summary>
        /// LoadMainScene turns each slash-separated part into one nested GameObject, five in all,
        /// and puts the EnemyHud component on the last one.
        /// </summary>
        public const string HudPath = "_GameMain/LoadingGUI/PixelFix/IngameGui/EnemyHud";

        /// <summary>The game's items that the plug-in names, with Amber, which makes ObjectDB valid.</summary>
        public static readonly string[] ItemNames =
        {
            "Amber", "draugr_sword", "draugr_bow", "draugr_axe", "skeleton_bow", "skeleton_sword", "skeleton_bow2",
            "skeleton_mace", "skeleton_sword2", "GoblinShaman_attack_fireball", "GoblinLoin", "GoblinHelmet",
            "GoblinArmband", "GoblinShoulders", "GoblinLegband", "GoblinShaman_Staff_Bones",
            "GoblinShaman_Headdress_antlers", "GoblinShaman_Headdress_feathers", "ShieldBronzeBuckler",
            "ShieldIronTower", "ShieldWood", "ShieldBoneTower", "ShieldBanded", "ShieldIronBuckler"
        };

        /// <summary>The game's effect prefabs that the bundle's placeholders are named after.</summary>
        public static readonly string[] EffectNames = { "vfx_HitSparks", "sfx_sword_hit", "vfx_arrowhit", "sfx_staff_fireball_launch" };

        /// <summary>
        /// Parent of the objects made by Under and of MakeCreature's default prefabs. Kept
        /// inactive, so their components wait to wake, while copies made by Instantiate have no
        /// parent and do wake.
        /// </summary>
        public readonly GameObject PrefabRoot;
        /// <summary>
        /// WakeObjectDB fills this in ItemNames order. MakeCreature finds gear here by name, and
        /// WakeZNetScene also hands these items to ZNetScene.
        /// </summary>
        public readonly List<GameObject> Items = new List<GameObject>();
        public readonly List<GameObject> Prefabs = new List<GameObject>();
        /// <summary>
        /// MenuDB wakes with the items, one recipe and one status effect; ObjectDB wakes empty and
        /// gets them only through CopyOtherDB.
        /// </summary>
        public ObjectDB MenuDB;
        public ObjectDB ObjectDB;
        public ZNetScene ZNetScene;
        public EnemyHud EnemyHud;
        public AudioMan AudioMan;
        /// <summary>
        /// The copy spawned by WakeZNetScene, with its health raised to 1000; its prefab keeps 200.
        /// </summary>
        public Character Player;
        private readonly List<GameObject> m_world = new List<GameObject>();

        public GameHost()
        {
            // The game's prefabs are assets: kept under an inactive root, they never wake.
            PrefabRoot = Track(new GameObject("_GamePrefabs"));
            PrefabRoot.SetActive(false);
        }

        /// <summary>Step 1: the chainloader loads the built plug-in, whose Awake runs.</summary>
        public static void BootPlugins(string configRoot, IEnumerable<string> installedGuids)
        {
            // Set before Start, because the plug-in's Awake runs inside Start and would otherwise
            // see the default folder.
            Paths.ConfigPath = Path.Combine(configRoot, "BepInEx", "config");
            // Registered before Start, so the plug-in finds them in PluginInfos during Awake; its
            // own GUID here would make Start skip it.
            foreach (string guid in installedGuids)
                Install(guid);
            Chainloader.Start(new[] { Path.Combine(AppContext.BaseDirectory, "LorvoRa.dll") });
        }

        /// <summary>Counts another plug-in as installed.</summary>
        public static void Install(string guid) =>
            Chainloader.PluginInfos[guid] = new PluginInfo { Metadata = new BepInPlugin(guid, guid, "1.0.0") };

        /// <summary>Step 6: destroying the plug-in's object runs its OnDestroy.</summary>
        public static void UnloadPlugins()
        {
            Object.DestroyImmediate(Chainloader.ManagerObject);
            // Cleared so that a later BootPlugins does not skip the plug-in as a duplicate GUID.
            Chainloader.PluginInfos.Clear();
        }

        /// <summary>Step 2: the main scene with the enemy HUD templates, and the game's audio.</summary>
        public void LoadMainScene()
        {
            SceneManager.LoadScene("main");
            Transform parent = null;
            // The first part becomes a tracked root and each later part a child of the one before,
            // so parent ends on the EnemyHud object.
            foreach (string part in HudPath.Split('/'))
            {
                var go = new GameObject(part);
                if (parent == null) Track(go);
                else go.transform.SetParent(parent, false);
                parent = go.transform;
            }

            // The HUD templates: HudBase with an inactive level_2 star and a health_fast GuiBar,
            // and HudBaseBoss with only its own health bar.
            GameObject hudRoot = Child(parent, "HudRoot");
            GameObject hudBase = Child(hudRoot.transform, "HudBase");
            Child(hudBase.transform, "level_2").SetActive(false);
            Child(Child(hudBase.transform, "Health").transform, "health_fast").AddComponent<GuiBar>();
            GameObject hudBaseBoss = Child(hudRoot.transform, "HudBaseBoss");
            Child(Child(hudBaseBoss.transform, "Health").transform, "health_fast").AddComponent<GuiBar>();
            // Added after the templates exist, because on this active object AddComponent runs
            // Awake at once.
            EnemyHud = parent.gameObject.AddComponent<EnemyHud>();

            // The game's loaded shaders.
            new Shader("Custom/Creature");
            new Shader("Custom/Piece");
            AudioMan = Track(new GameObject("_AudioMan")).AddComponent<AudioMan>();
        }

        /// <summary>Step 3: the menu's database, then the game's, copied from it.</summary>
        public void WakeObjectDB(Action<string> report)
        {
            foreach (string name in ItemNames)
                Items.Add(MakeItem(name));

            // The setup runs while the object is still inactive, so ObjectDB's Awake already sees
            // the filled lists.
            MenuDB = Wake<ObjectDB>("_ObjectDB_menu", db =>
            {
                db.m_items.AddRange(Items);
                db.m_recipes.Add(MakeRecipe(Items.Find(i => i.name == "ShieldWood")));
                db.m_StatusEffects.Add(MakeStatus("Spirit"));
            });
            report?.Invoke(Counts("menu ObjectDB after Awake", MenuDB));
            // Woken with empty lists, so everything the second report counts came through
            // CopyOtherDB.
            ObjectDB = Wake<ObjectDB>("_ObjectDB", _ => { });
            ObjectDB.CopyOtherDB(MenuDB);
            report?.Invoke(Counts("game ObjectDB after CopyOtherDB", ObjectDB));
        }

        /// <summary>Step 4: ZNet, ZNetScene with the creatures, a player and a boss, then Game.</summary>
        public void WakeZNetScene(bool dedicated)
        {
            // Set before ZNet wakes, so the value is in place when its Awake runs.
            ZNet.m_isDedicated = dedicated;
            Wake<ZNet>("_ZNet", _ => { });
            foreach (string name in Launch.validNames)
                Prefabs.Add(MakeCreature(name));
            Prefabs.Add(MakeCreature("Player"));
            Prefabs.Add(MakeCreature("Eikthyr"));
            // Effect placeholders are bare objects under PrefabRoot that carry nothing but a name.
            foreach (string name in EffectNames)
                Prefabs.Add(Under(new GameObject(name)));

            ZNetScene = Wake<ZNetScene>("_ZNetScene", scene =>
            {
                // Creatures and effects come before items, and FindPrefab takes the first match,
                // so a creature wins over an item of the same name.
                scene.m_prefabs.AddRange(Prefabs);
                scene.m_prefabs.AddRange(Items);
            });
            Wake<Game>("_Game", _ => { });
            Player = Spawn("Player", Vector3.zero);
            Player.m_health = 1000f;
        }

        /// <summary>
        /// Skips null and destroyed entries, and gives null when no name matches; ZNetScene must
        /// already be set.
        /// </summary>
        public GameObject FindPrefab(string name) => ZNetScene.m_prefabs.Find(p => p != null && p.name == name);

        /// <summary>Spawns a creature from its prefab where the game would, in a heightmap's biome.</summary>
        public Character Spawn(string prefabName, Vector3 position, int level = 1, Heightmap.Biome biome = Heightmap.Biome.None)
        {
            GameObject prefab = FindPrefab(prefabName);
            if (prefab == null) return null;
            // Each call with a biome leaves its own Heightmap object at the spawn point until
            // Shutdown.
            if (biome != Heightmap.Biome.None)
            {
                GameObject ground = Track(new GameObject("Heightmap_" + biome));
                ground.transform.position = position;
                ground.AddComponent<Heightmap>().m_biome = biome;
            }

            // Unity names the copy after the prefab with "(Clone)" appended, e.g. "Draugr(Clone)",
            // which Recreate strips again.
            Character character = Track(Object.Instantiate(prefab, position, Quaternion.identity)).GetComponent<Character>();
            character.SetLevel(level);
            return character;
        }

        /// <summary>Re-creates a creature from its ZDO, as another client would.</summary>
        public Character Recreate(Character character)
        {
            // Set just before Instantiate, so the copy's ZNetView, which wakes during Instantiate,
            // can take the original's ZDO instead of a fresh one.
            ZNetView.m_initZDO = character.GetComponent<ZNetView>().m_zdo;
            // E.g. "Draugr(Clone)" gives the prefab name "Draugr"; the copy gets no SetLevel call,
            // unlike in Spawn.
            string prefabName = character.gameObject.name.Replace("(Clone)", string.Empty);
            GameObject copy = Track(Object.Instantiate(FindPrefab(prefabName), character.transform.position, Quaternion.identity));
            return copy.GetComponent<Character>();
        }

        /// <summary>The attacker hits the target; returns the damage before and after the plug-in's layer.</summary>
        public (float before, float after) Hit(Character attacker, Character target, float slash)
        {
            var hit = new HitData();
            hit.m_damage.m_slash = slash;
            hit.m_pushForce = 10f;
            hit.SetAttacker(attacker);
            // Read before the hit lands, so before is the raw total; with only slash set, a slash
            // of 20 gives 20.
            float before = hit.GetTotalDamage();
            float health = target.GetHealth();
            // after is the health the target actually lost, e.g. 1000 down to 985 gives 15, so it
            // covers every change made while the damage is applied.
            target.RPC_Damage(0L, hit);
            return (before, health - target.GetHealth());
        }

        /// <summary>Shows the character's HUD and returns the names of the star markers shown.</summary>
        public List<string> ShowHud(Character character)
        {
            EnemyHud.ShowHud(character);
            // UpdateHuds runs right after ShowHud, so this character's star objects are set before
            // they are read.
            EnemyHud.UpdateHuds();
            Transform hud = EnemyHud.m_huds[character].m_gui.transform;
            var shown = new List<string>();
            for (int i = 0; i < hud.childCount; i++)
            {
                GameObject child = hud.GetChild(i).gameObject;
                // Only direct children are checked, by their own activeSelf, so a star counts even
                // while the HUD itself is hidden.
                if (child.activeSelf && child.name.StartsWith("level_")) shown.Add(child.name);
            }

            return shown;
        }

        /// <summary>Removes what this host made from the scene.</summary>
        public void Shutdown()
        {
            foreach (GameObject go in m_world)
                Object.DestroyImmediate(go);
            m_world.Clear();
        }

        private GameObject MakeItem(string name)
        {
            GameObject item = Under(new GameObject(name));
            // E.g. "ShieldWood" gets the shared name "$item_shieldwood".
            item.AddComponent<ItemDrop>().m_itemData.m_shared.m_name = "$item_" + name.ToLowerInvariant();
            return item;
        }

        public static Recipe MakeRecipe(GameObject item)
        {
            var recipe = ScriptableObject.CreateInstance<Recipe>();
            recipe.name = "Recipe_" + item.name;
            recipe.m_item = item.GetComponent<ItemDrop>();
            return recipe;
        }

        public static StatusEffect MakeStatus(string name)
        {
            var status = ScriptableObject.CreateInstance<StatusEffect>();
            status.name = name;
            // E.g. "Spirit" gets "$se_spirit".
            status.m_name = "$se_" + name.ToLowerInvariant();
            return status;
        }

        /// <summary>A creature prefab built as the plug-in expects of the game's, under the game's prefabs by default.</summary>
        public GameObject MakeCreature(string name, Transform parent = null)
        {
            // With the default parent the prefab is inactive; under an active parent, each
            // component wakes as soon as it is added.
            GameObject prefab = Child(parent != null ? parent : PrefabRoot.transform, name);
            GameObject visual = Child(prefab.transform, "Visual");
            visual.AddComponent<Animator>();
            Child(visual.transform, name == "Eikthyr" ? "Deer" : "Body").AddComponent<SkinnedMeshRenderer>();
            prefab.AddComponent<ZNetView>();
            if (name == "Eikthyr")
            {
                Character boss = prefab.AddComponent<Character>();
                boss.m_name = "Eikthyr";
                boss.m_boss = true;
                boss.m_faction = Character.Faction.Boss;
                boss.m_health = 500f;
                return prefab;
            }

            Humanoid humanoid = name == "Player" ? prefab.AddComponent<Player>() : prefab.AddComponent<Humanoid>();
            // Goblin names become "Fuling" and others keep the text before their first underscore,
            // e.g. "Draugr_Elite" gives "Draugr".
            humanoid.m_name = name.StartsWith("Goblin") ? "Fuling" : name.Split('_')[0];
            humanoid.m_faction = name == "Player" ? Character.Faction.Players
                : name.StartsWith("Goblin") ? Character.Faction.PlainsMonsters : Character.Faction.Undead;
            humanoid.m_health = 200f;
            // Gear names missing from Items are dropped, so before WakeObjectDB has run every
            // creature gets an empty array.
            humanoid.m_defaultItems = StockGear(name).Select(n => Items.Find(i => i.name == n)).Where(i => i != null).ToArray();
            if (name == "Player") return prefab;

            // Non-player creatures also get a MonsterAI with a 1 s minimum attack interval and
            // hand slots under Visual.
            prefab.AddComponent<MonsterAI>().m_minAttackInterval = 1f;
            VisEquipment equipment = prefab.AddComponent<VisEquipment>();
            equipment.m_leftHand = Child(visual.transform, "LeftHand").transform;
            equipment.m_rightHand = Child(visual.transform, "RightHand").transform;
            return prefab;
        }

        private static string[] StockGear(string name)
        {
            // Order matters: GoblinShaman is tested before Goblin, so "GoblinShaman" gets the
            // fireball and the staff, while other Goblin names get a loin and ShieldWood; Draugr
            // names must match exactly.
            if (name.StartsWith("GoblinShaman")) return new[] { "GoblinShaman_attack_fireball", "GoblinShaman_Staff_Bones" };
            if (name.StartsWith("Goblin")) return new[] { "GoblinLoin", "ShieldWood" };
            if (name == "Draugr_Elite") return new[] { "draugr_sword" };
            if (name == "Draugr_Ranged") return new[] { "draugr_bow" };
            if (name == "Draugr") return new[] { "draugr_axe" };
            if (name.StartsWith("Skeleton")) return new[] { "skeleton_sword", "skeleton_bow" };
            return new string[0];
        }

        private static string Counts(string what, ObjectDB db) =>
            $"{what}: {db.m_items.Count} items, {db.m_recipes.Count} recipes, {db.m_StatusEffects.Count} status effects";

        /// <summary>The component is set up on an inactive object, then woken, as a scene object would.</summary>
        public T Wake<T>(string name, Action<T> setup) where T : Component
        {
            // The object is made inactive before AddComponent, so Awake waits until
            // SetActive(true), by which time setup has filled the fields.
            GameObject go = Track(new GameObject(name));
            go.SetActive(false);
            T component = go.AddComponent<T>();
            setup(component);
            go.SetActive(true);
            return component;
        }

        private GameObject Under(GameObject go)
        {
            go.transform.SetParent(PrefabRoot.transform, false);
            return go;
        }

        private static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        private GameObject Track(GameObject go)
        {
            m_world.Add(go);
            return go;
        }
    }
}
