/*
 * Gives character prefabs level-dependent visuals by making sure each has a LevelEffects component
 * with at least six level setups. When Monster Mayhem is present, it only logs once and does
 * nothing else. Apply filters the prefab list and calls EnsureVisuals, which finds an existing
 * LevelEffects or creates one on the "Visual" child. EnsureVisuals then has the shared generator
 * pad the setups. The generator takes base values from the last existing setup, or from defaults
 * for a new component, and derives each added level by a fixed step.
 */
using System;
using System.Collections.Generic;
using LorvoRa.Compatibility;
using UnityEngine;

namespace LorvoRa.Monsters
{
    internal static class StandaloneLevelEffectsService
    {
        private static readonly LevelEffectGenerator Generator = new LevelEffectGenerator();
        /// <summary>
        /// Set once the ownership message has been logged, so repeated Apply calls stay quiet until
        /// Reset clears it.
        /// </summary>
        private static bool _loggedMonsterMayhemOwnership;
        private static readonly HashSet<string> Excluded = new HashSet<string>(StringComparer.Ordinal)
        {
            "TheHive", "Haugbui", "Greydwarf_Mystic"
        };
        /// <summary>
        /// Prefabs named here take their renderer from the given child path instead of the
        /// single-renderer search under Visual. If that path is missing, no component is created.
        /// </summary>
        private static readonly Dictionary<string, string> SpecificRendererPaths = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            { "Lox", "Visual/offset/Body" }, { "Wraith", "Visual/wraith/wraith" }, { "TentaRoot", "Visual/Tentaroots/Cube.001" },
            { "Hatchling", "Visual/Hatchling_mountain/Hatchling" }, { "GoblinKing", "Visual/Yagluth" }, { "Eikthyr", "Visual/Deer" },
            { "Bonemass", "Visual/model/bonemass" }, { "SeekerQueen", "Visual/Cube" }
        };
        internal static void Reset() { _loggedMonsterMayhemOwnership = false; }
        internal static void Apply(IList<GameObject> prefabs)
        {
            if (prefabs == null) return;
            if (MonsterMayhemCompatibility.IsMonsterMayhemPresent)
            {
                if (!_loggedMonsterMayhemOwnership)
                {
                    Launch.LogInfo("Monster Mayhem detected; Humanoid Randomizer standalone LevelEffects fallback is disabled. Monster Mayhem owns creature LevelEffects.");
                    _loggedMonsterMayhemOwnership = true;
                }
                return;
            }

            int inspected = 0, complete = 0;
            for (int i = 0; i < prefabs.Count; i++)
            {
                GameObject prefab = prefabs[i];
                // Only prefabs with a Character component count as inspected. Of those, complete
                // counts the ones that end with six or more setups.
                if (prefab == null || string.Equals(prefab.name, "Player", StringComparison.Ordinal)) continue;
                if (prefab.GetComponent<Character>() == null) continue;
                inspected++;
                if (EnsureVisuals(prefab)) complete++;
            }
            Launch.LogInfo($"Standalone LevelEffects fallback inspected {inspected} character prefabs; {complete} have a complete/usable level visual pipeline.");
        }

        private static bool EnsureVisuals(GameObject prefab)
        {
            // Excluded names are matched exactly; they count as inspected but never as complete.
            if (Excluded.Contains(prefab.name)) return false;
            Transform visual = prefab.transform.Find("Visual");
            if (visual == null) return false;
            LevelEffects levelEffects = prefab.GetComponentInChildren<LevelEffects>();
            if (levelEffects == null)
            {
                // The generic path creates a component only when Visual holds exactly one
                // SkinnedMeshRenderer. Zero or several renderers leave levelEffects null.
                if (SpecificRendererPaths.TryGetValue(prefab.name, out string path))
                {
                    Transform renderTransform = prefab.transform.Find(path);
                    if (renderTransform != null) levelEffects = Generator.CreateLevelEffectAt(visual, renderTransform.GetComponent<SkinnedMeshRenderer>());
                }
                else levelEffects = Generator.CreateLevelEffectComponent(visual);
            }
            if (levelEffects == null) return false;
            Generator.CreateVisuals(levelEffects);
            // CreateVisuals always leaves at least six setups, so this is true whenever a
            // LevelEffects was found or created.
            return levelEffects.m_levelSetups != null && levelEffects.m_levelSetups.Count >= 6;
        }

        /// <summary>
        /// One instance is shared through the static Generator, so its _base values carry over
        /// between prefabs; GetSetup resets them before each use.
        /// </summary>
        private sealed class LevelEffectGenerator
        {
            private readonly BaseLevelEffectSetupValue _base = new BaseLevelEffectSetupValue();
            internal void CreateVisuals(LevelEffects levelEffects)
            {
                if (levelEffects == null) return;
                if (levelEffects.m_levelSetups == null) levelEffects.m_levelSetups = new List<LevelEffects.LevelSetup>();
                _base.GetSetup(levelEffects);
                int existing = levelEffects.m_levelSetups.Count;
                // Only the missing levels are added. With two existing setups, four are created
                // and the existing ones stay as they are.
                int toCreate = Mathf.Max(0, 6 - existing);
                for (int i = 0; i < toCreate; i++)
                {
                    // Each new level steps further from the base by sumValue, which is 0.05 and
                    // never reassigned here. From a base scale of 1.2, the added levels get 1.25,
                    // 1.30, 1.35 and so on. Saturation, hue, value and the emissive red, green and
                    // blue channels step the same way.
                    float delta = _base.sumValue * (i + 1);
                    levelEffects.m_levelSetups.Add(CreateSetup(delta, toCreate, i + 1));
                }
            }
            /// <summary>
            /// Returns null when the object at the path has no SkinnedMeshRenderer, so no component
            /// is added.
            /// </summary>
            internal LevelEffects CreateLevelEffectAt(Transform visual, SkinnedMeshRenderer renderer)
            {
                if (visual == null || renderer == null) return null;
                return Init(visual, renderer);
            }
            internal LevelEffects CreateLevelEffectComponent(Transform visual)
            {
                if (visual == null) return null;
                var renderers = visual.GetComponentsInChildren<SkinnedMeshRenderer>();
                if (renderers.Length != 1) return null;
                return Init(visual, renderers[0]);
            }
            /// <summary>
            /// Adds the component to Visual itself and links the Humanoid on Visual's parent, or
            /// null if there is none. It starts an empty setup list, so GetSetup falls back to
            /// default values for this component.
            /// </summary>
            private static LevelEffects Init(Transform visual, SkinnedMeshRenderer renderer)
            {
                var levelEffects = visual.gameObject.AddComponent<LevelEffects>();
                levelEffects.m_mainRender = renderer;
                levelEffects.m_character = visual.parent != null ? visual.parent.GetComponent<Humanoid>() : null;
                levelEffects.m_levelSetups = new List<LevelEffects.LevelSetup>();
                return levelEffects;
            }
            /// <summary>
            /// The emissive alpha is copied unchanged. A white base emissive gives channels above 1
            /// for every new level.
            /// </summary>
            private LevelEffects.LevelSetup CreateSetup(float delta, int maxLevels, int level)
            {
                return new LevelEffects.LevelSetup
                {
                    m_scale = _base.scale + delta, m_saturation = _base.saturation + delta, m_hue = _base.hue + delta, m_value = _base.value + delta,
                    m_enableObject = PickEnabledObject(maxLevels, level), m_setEmissiveColor = _base.setEmissive,
                    m_emissiveColor = new Color(_base.emissive.r + delta, _base.emissive.g + delta, _base.emissive.b + delta, _base.emissive.a)
                };
            }
            /// <summary>
            /// With six new levels, levels 1-2 use the base object, 3-4 the level-2 object and 5-6
            /// the level-3 object; with three new levels, one level each. For counts other than 6 or 3,
            /// level 1 uses level 2's object and level 2 uses level 3's object.
            /// </summary>
            private GameObject PickEnabledObject(int maxLevels, int level)
            {
                if (maxLevels >= 6)
                {
                    if (level > 4) return _base.enabledObjectLevel3;
                    if (level > 2) return _base.enabledObjectLevel2;
                }
                else if (maxLevels == 3)
                {
                    if (level > 2) return _base.enabledObjectLevel3;
                    if (level > 1) return _base.enabledObjectLevel2;
                }
                else
                {
                    if (level == 2) return _base.enabledObjectLevel3;
                    if (level == 1) return _base.enabledObjectLevel2;
                }
                return _base.enabledObject;
            }
        }

        /// <summary>
        /// Holds the values each new level is derived from. ResetTransientState restores every
        /// field except sumValue.
        /// </summary>
        private sealed class BaseLevelEffectSetupValue
        {
            internal float scale = 1.1f, saturation = 0.5f, hue = -0.1f, value = -0.1f, sumValue = 0.05f;
            internal GameObject enabledObject, enabledObjectLevel2, enabledObjectLevel3;
            internal Color emissive = Color.white; internal bool setEmissive;
            private LevelEffects.LevelSetup _setup;
            internal void GetSetup(LevelEffects levelEffects)
            {
                ResetTransientState();
                var setups = levelEffects.m_levelSetups;
                int count = setups != null ? setups.Count : 0;
                // The last existing setup becomes the base, and all three enable objects are set
                // to its object, so PickEnabledObject's choices only differ after EditDeer. With
                // no setups, the base scale is Visual's local Y scale, and saturation, hue and
                // value start at 0.
                if (count > 0) { _setup = setups[count - 1]; ApplySetupValues(); }
                else SetDefaultValues(levelEffects.transform.localScale.y);
                var humanoid = levelEffects.m_character as Humanoid;
                // Runs after the base values are read, so its enable-object choices override them.
                if (humanoid != null && string.Equals(humanoid.gameObject.name, "Deer", StringComparison.Ordinal)) EditDeer(levelEffects);
            }
            private void ApplySetupValues()
            {
                if (_setup == null) return;
                scale = _setup.m_scale; saturation = _setup.m_saturation; hue = _setup.m_hue; value = _setup.m_value;
                enabledObject = _setup.m_enableObject; enabledObjectLevel2 = enabledObject; enabledObjectLevel3 = enabledObject;
                emissive = _setup.m_emissiveColor; setEmissive = _setup.m_setEmissiveColor;
            }
            private void SetDefaultValues(float baseScale) { scale = baseScale; saturation = 0f; hue = 0f; value = 0f; }
            /// <summary>
            /// Needs at least two existing setups and a non-null object in the first. The objects
            /// of the first two setups become the level-2 and level-3 objects. If the first object
            /// has an "Antler1" sibling, that sibling becomes the base object and replaces the
            /// objects of both existing setups. With two existing setups, four are added: level 1
            /// gets the old first object, level 2 the old second, and levels 3 and 4 the base
            /// object.
            /// </summary>
            private void EditDeer(LevelEffects effects)
            {
                if (effects.m_levelSetups == null || effects.m_levelSetups.Count < 2) return;
                var level1Enable = effects.m_levelSetups[0].m_enableObject;
                var level2Enable = effects.m_levelSetups[1].m_enableObject;
                if (level1Enable == null) return;
                enabledObjectLevel2 = level1Enable; enabledObjectLevel3 = level2Enable;
                Transform parent = level1Enable.transform.parent;
                GameObject antler = parent != null && parent.Find("Antler1") != null ? parent.Find("Antler1").gameObject : null;
                if (antler != null)
                {
                    enabledObject = antler; effects.m_levelSetups[0].m_enableObject = antler; effects.m_levelSetups[1].m_enableObject = antler;
                }
            }
            private void ResetTransientState()
            {
                _setup = null; enabledObject = null; enabledObjectLevel2 = null; enabledObjectLevel3 = null;
                setEmissive = false; emissive = Color.white; scale = 1.1f; saturation = 0.5f; hue = -0.1f; value = -0.1f;
            }
        }
    }
}
