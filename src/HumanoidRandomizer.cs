/*
 * Gives eligible humanoid monster spawns one named equipment set and stores the choice in the
 * networked ZDO under "humanoidRandomizerActive" and "humanoidRandomizerSetName", so the same set
 * is picked again later. Awake checks the stripped object name against a fixed list of creature
 * prefab names, gathers the required components and applies a per-creature config switch. It then
 * loads the matching set list, assigns the animator controller and picks a set: the stored one
 * when the ZDO flag is set and the name still resolves, otherwise a weighted random set filtered
 * by biome and configured weight. The chosen set replaces Humanoid.m_randomSets, the animator's
 * weaponStance float is set from the set name, and null entries are stripped from the default and
 * random armor and shield arrays. Restoring only has an effect if CaptureOriginalEquipment has
 * filled the snapshot fields beforehand.
 */
using BepInEx;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using BepInEx.Configuration;
using System;
using LorvoRa.Monsters;
using LorvoRa.Config;
namespace LorvoRa
{
    [Serializable]
    public class HumanoidRandomizer : MonoBehaviour

    {

        /// <summary>
        /// Starts as the Humanoid's display name in Awake and is overwritten by setMonsterName.
        /// </summary>
        public string newName;
        private ZNetView m_zview;
        private MonsterAI m_monsterAI;
        private Humanoid m_humanoid;
        private VisEquipment m_visEquipment;
        /// <summary>
        /// If this list is already filled, Awake keeps it; otherwise setupItemSets assigns a shared
        /// list from VariantTypeCheck by reference.
        /// </summary>
        public List<Humanoid.ItemSet> itemSets;
        private Animator m_animator;
        /// <summary>
        /// Controller assigned by setAnimatorControler to the child Animator, or to the Humanoid's
        /// animator when there is no child Animator.
        /// </summary>
        public RuntimeAnimatorController sourceAnimator;
        /// <summary>
        /// Set once by CaptureOriginalEquipment; it blocks later captures and is required before
        /// RestoreOriginalEquipment does anything.
        /// </summary>
        public bool hasOriginalEquipmentSnapshot;
        /// <summary>
        /// The snapshot arrays start empty rather than null, so a restore never assigns null arrays
        /// to the Humanoid.
        /// </summary>
        public GameObject[] originalDefaultItems = new GameObject[0];
        public GameObject[] originalRandomArmor = new GameObject[0];
        public GameObject[] originalRandomShield = new GameObject[0];
        public GameObject[] originalRandomWeapon = new GameObject[0];
        public Humanoid.ItemSet[] originalRandomSets = new Humanoid.ItemSet[0];
        public ItemDrop originalUnarmedWeapon;
        public bool isNameSet = false;
        /// <summary>
        /// Empty means no set is applied; Awake restores the original equipment when it is still
        /// empty after picking.
        /// </summary>
        public string m_itemSetName = "";
        /// <summary>
        /// Holds the same value as m_itemSetName when a set is picked; setMonsterName appends it to
        /// the display name.
        /// </summary>
        public string m_itemSetSimplified = "";
        public int m_weaponStance = 0;

        /// <summary>
        /// Overwritten in Awake from the spawn position; IsCorrectBiome reads it to filter
        /// biome-restricted sets.
        /// </summary>
        public Heightmap.Biome spawnBiome = Heightmap.Biome.Meadows;



        private void Awake()
        {
            // Rejects objects whose stripped name is not one of the known creature prefabs, before
            // any component lookups.
            if (!validatePrefab())
            {
                Debug.LogWarning("I should not  be randomized: " + this.gameObject.name);
                return;
            }


            this.m_zview = base.GetComponent<ZNetView>();
            this.m_monsterAI = base.GetComponent<MonsterAI>();
            this.m_humanoid = base.GetComponent<Humanoid>();
            this.m_animator = this.m_humanoid != null ? this.m_humanoid.m_animator : null;
            this.m_visEquipment = base.GetComponent<VisEquipment>();
            this.newName = this.m_humanoid != null ? this.m_humanoid.m_name : string.Empty;
            // The biome is taken from the position at Awake time, so later movement does not
            // change set eligibility.
            this.spawnBiome = GetBiome();
            // All five components and the ZDO are required, because the later steps write to the
            // ZDO, the animator, MonsterAI and the Humanoid.
            if ((m_visEquipment == null || m_animator == null || m_humanoid == null || m_monsterAI == null || m_zview == null || m_zview.m_zdo == null))
            {
                Debug.LogWarning("[HUMANOID RANDOMIZER]Incomplete requirments for: " + this.gameObject.name);
                if (m_visEquipment == null)
                {
                    Debug.LogWarning("missing: VisEquipment  script");
                }
                if (m_animator == null)
                {
                    Debug.LogWarning("missing: animator");
                }
                if (m_humanoid == null)
                {
                    Debug.LogWarning("missing: Humanoid script");
                }
                if (m_monsterAI == null)
                {
                    Debug.LogWarning("missing: MonsterAi script");
                }
                if (m_zview == null)
                {
                    Debug.LogWarning("missing: ZNetView script");
                    // Returns here so that m_zdo is not read through a null ZNetView.
                    return;
                }
                if (m_zview.m_zdo == null)
                {
                    Debug.LogWarning("missing: ZDO");
                }
                return;
            }

            // Config gate: if this creature type is disabled, clear any stale ZDO state,
            // snap back to original equipment, and bail before touching itemSets.
            string znetName = editZnetName(this.gameObject.name);
            if (!RandomizerConfig.IsCreatureEnabled(znetName))
            {
                RestoreOriginalEquipment();
                m_zview.m_zdo.Set("humanoidRandomizerActive", false);
                m_zview.m_zdo.Set("humanoidRandomizerSetName", string.Empty);
                return;
            }

            // A pre-filled public list takes precedence over the list picked by name.
            if (itemSets == null || itemSets.Count == 0)
            {
                setupItemSets();
            }

            setAnimatorControler();
           
                
        
            // A true flag means an earlier pick was stored on this ZDO, and PickRandomSet then
            // tries to reuse the stored set name first.
            bool chosen =this.m_zview.m_zdo.GetBool("humanoidRandomizerActive", false);
            this.PickRandomSet(chosen);
            // The name stays empty when no set list is available; PickRandomSet returns early in
            // that case without restoring anything itself.
            if (string.IsNullOrEmpty(m_itemSetName))
            {
                RestoreOriginalEquipment();
                return;
            }
            setWeaponState(m_itemSetName);
            this.m_monsterAI.m_minAttackInterval = 2f;
            // Runs after the pick so the arrays the Humanoid will use contain no null entries.
            clearMissingItems();

          }

        /// <summary>
        /// Records the Humanoid's equipment only once per component; a null humanoid leaves the
        /// snapshot unset.
        /// </summary>
        public void CaptureOriginalEquipment(Humanoid humanoid)
        {
            if (hasOriginalEquipmentSnapshot || humanoid == null)
            {
                return;
            }

            originalDefaultItems = CloneArray(humanoid.m_defaultItems);
            originalRandomArmor = CloneArray(humanoid.m_randomArmor);
            originalRandomShield = CloneArray(humanoid.m_randomShield);
            originalRandomWeapon = CloneArray(humanoid.m_randomWeapon);
            // Array.Clone is shallow: the snapshot holds the same ItemSet and GameObject
            // references in new arrays.
            originalRandomSets = humanoid.m_randomSets != null
                ? (Humanoid.ItemSet[])humanoid.m_randomSets.Clone()
                : new Humanoid.ItemSet[0];
            originalUnarmedWeapon = humanoid.m_unarmedWeapon;
            hasOriginalEquipmentSnapshot = true;
        }

        private void RestoreOriginalEquipment()
        {
            if (!hasOriginalEquipmentSnapshot || m_humanoid == null)
            {
                return;
            }

            // Fresh copies are assigned so later edits to the Humanoid's arrays cannot change the
            // snapshot, and the snapshot can be restored again.
            m_humanoid.m_defaultItems = CloneArray(originalDefaultItems);
            m_humanoid.m_randomArmor = CloneArray(originalRandomArmor);
            m_humanoid.m_randomShield = CloneArray(originalRandomShield);
            m_humanoid.m_randomWeapon = CloneArray(originalRandomWeapon);
            m_humanoid.m_randomSets = originalRandomSets != null
                ? (Humanoid.ItemSet[])originalRandomSets.Clone()
                : new Humanoid.ItemSet[0];
            m_humanoid.m_unarmedWeapon = originalUnarmedWeapon;
            // Clearing the set names marks that no randomized set is active.
            m_itemSetName = string.Empty;
            m_itemSetSimplified = string.Empty;
        }

        private static GameObject[] CloneArray(GameObject[] source)
        {
            return source != null ? (GameObject[])source.Clone() : new GameObject[0];
        }


        private void clearMissingItems()
        {
            m_humanoid.m_defaultItems = FilterMissing(m_humanoid.m_defaultItems);
            m_humanoid.m_randomArmor = FilterMissing(m_humanoid.m_randomArmor);
            m_humanoid.m_randomShield = FilterMissing(m_humanoid.m_randomShield);
        }

        /// <summary>
        /// Unity's overloaded null check also drops destroyed objects; for example [a, null, b]
        /// becomes [a, b], and a null or empty source becomes an empty array.
        /// </summary>
        private static GameObject[] FilterMissing(GameObject[] source)
        {
            if (source == null || source.Length == 0)
            {
                return new GameObject[0];
            }

            List<GameObject> kept = new List<GameObject>(source.Length);
            for (int i = 0; i < source.Length; i++)
            {
                GameObject go = source[i];
                if (go != null)
                {
                    kept.Add(go);
                }
            }

            return kept.ToArray();
        }

        
        /// <summary>
        /// The switch compares names exactly, with case sensitivity; each name accepted by
        /// validatePrefab has a case here, and several prefab names share one list.
        /// </summary>
        private void setupItemSets()
        {
            switch (editZnetName(this.gameObject.name))
            {
                case "Skeleton_Meadows":
                case "Skeleton_Swamps":
                case "Skeleton_Mountains":
                case "Skeleton_DeepNorth":
                case "Skeleton_aspect":
                case "Skeleton_Friendly":
                case "Skeleton":
                    this.itemSets = VariantTypeCheck.itemSetsSkeleton;
                    break;
                case "Skeleton_Meadows_noarcher":
                case "Skeleton_Swamps_noarcher":
                case "Skeleton_Mountains_noarcher":
                case "Skeleton_NoArcher":
                    this.itemSets = VariantTypeCheck.itemSetsSkeletonNoArcher;
                    break;
                case "Skeleton_Poison":
                    this.itemSets = VariantTypeCheck.itemSetsSkeletonPoison;
                    break;
                case "Draugr":
                    this.itemSets = VariantTypeCheck.itemSetsDraugr;
                    break;
                case "Draugr_Elite":
                    this.itemSets = VariantTypeCheck.itemSetsDraugrElite;
                    break;
                case "Draugr_Ranged":
                    this.itemSets = VariantTypeCheck.itemSetsDraugrRanged;
                    break;

                    // goblins
                case "Goblin":
                    this.itemSets = VariantTypeCheck.itemSetsGoblin;
                    break;

                case "GoblinArcher":
                    this.itemSets = VariantTypeCheck.itemSetsGoblinArcher;
                    break;
                case "GoblinShaman":
                    this.itemSets = VariantTypeCheck.itemSetsGoblinShaman;
                    break;

            }
        }

        /// <summary>
        /// The substring pass cheaply rejects unrelated objects, and the exact pass on the stripped
        /// name rejects lookalikes: "Skeleton_Big(Clone)" contains "Skeleton" but strips to
        /// "Skeleton_Big", which is not in the list.
        /// </summary>
        private bool validatePrefab()
        {
            // checkingif this is even right prefab to process
            string[] prefabNames = {"Skeleton" ,"Skeleton_NoArcher", "Skeleton_Poison",
                "Draugr",  "Draugr_Elite", "Draugr_Ranged",
                "Goblin", "GoblinArcher","GoblinShaman" ,
                
                "Skeleton_Meadows", "Skeleton_Meadows_noarcher","Skeleton_Swamps","Skeleton_Swamps_noarcher", "Skeleton_Mountains","Skeleton_Mountains_noarcher","Skeleton_DeepNorth" ,"Skeleton_aspect" ,"Skeleton_Friendly"
            };
            bool matched = false;
            foreach (string namePiece in prefabNames)
            {
                if (this.gameObject.name.Contains(namePiece))
                {
                    matched = true; break;
                }
            }
            if (!matched) return false;
            // second checkinng
            return prefabNames.Contains(editZnetName(this.gameObject.name));
        }




        /// <summary>
        /// Removes "(Clone)", cuts at the first remaining "(" and trims, so "Draugr_Elite(Clone)"
        /// gives "Draugr_Elite" and "Goblin (1)" gives "Goblin".
        /// </summary>
        private string editZnetName(string name)
        {
            name = name.Replace("(Clone)", "");
            int num = name.IndexOf("(");
            if (num >= 0)
                name = name.Substring(0, num);
            return name.Trim();
        }

        private Heightmap.Biome GetBiome()
        {
            return Heightmap.FindBiome(base.transform.position);
        }

        /// <summary>
        /// GetComponentInChildren also searches this object itself, so the Humanoid's own animator
        /// is used only when the whole hierarchy has no Animator.
        /// </summary>
        private void setAnimatorControler()
        {
            Animator childAnimator = this.gameObject.GetComponentInChildren<Animator>();
            if (childAnimator != null)
            {
                childAnimator.runtimeAnimatorController = sourceAnimator;
            }
           else  m_animator.runtimeAnimatorController = sourceAnimator;
        }
     

        /// <summary>
        /// Order of preference: the stored ZDO set name when chosen is true and the name still
        /// matches a list entry, then a weighted random pick, then a restore of the original
        /// equipment.
        /// </summary>
        private void PickRandomSet(bool chosen=false)
        {
            if (itemSets == null || itemSets.Count == 0)
            {
                Debug.LogWarning("[HUMANOID RANDOMIZER] No item sets available for " + this.gameObject.name);
                return;
            }

            string setName = null;
            Humanoid.ItemSet chosenSet = null;

            if (chosen && m_zview != null && m_zview.m_zdo != null)
            {
                // With no stored name this returns "", which FindItemSet treats as not found.
                setName = m_zview.m_zdo.GetString("humanoidRandomizerSetName", "");
                chosenSet = FindItemSet(setName);
            }

            if (chosenSet == null)
            {
                setName = getWeightedSetName();
                chosenSet = FindItemSet(setName);
            }

            // Both ZDO keys are cleared so a later Awake does not try to reuse a stale set.
            if (chosenSet == null)
            {
                RestoreOriginalEquipment();
                m_zview.m_zdo.Set("humanoidRandomizerSetName", string.Empty);
                m_zview.m_zdo.Set("humanoidRandomizerActive", false);
                Debug.LogWarning("[HUMANOID RANDOMIZER] No enabled biome-eligible variant is available for " + editZnetName(this.gameObject.name) + "; restoring original equipment.");
                return;
            }

            // The name is stored before the active flag is set to true; both must be present for a
            // later Awake to reuse the set.
            m_zview.m_zdo.Set("humanoidRandomizerSetName", setName);
            m_itemSetName = setName;
            m_itemSetSimplified = setName;
            // The single-element array holds the shared ItemSet itself; AddArmorPieces puts a copy
            // in its place before changing the items.
            m_humanoid.m_randomSets = new Humanoid.ItemSet[] { chosenSet };
            m_zview.m_zdo.Set("humanoidRandomizerActive", true);
        }

        /// <summary>
        /// Returns the first entry whose name matches exactly, with ordinal comparison, skipping
        /// null entries; an empty name or a missing list gives null.
        /// </summary>
        private Humanoid.ItemSet FindItemSet(string setName)
        {
            if (string.IsNullOrEmpty(setName) || itemSets == null)
            {
                return null;
            }

            for (int i = 0; i < itemSets.Count; i++)
            {
                Humanoid.ItemSet itemSet = itemSets[i];
                if (itemSet != null && string.Equals(itemSet.m_name, setName, StringComparison.Ordinal))
                {
                    return itemSet;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets without a name, sets excluded by biome and sets whose configured weight is zero or
        /// less are dropped. The roll then falls in [0, total) because the upper bound of
        /// Random.Range is exclusive. With weights 3 and 1, rolls 0 to 2 pick the first set and
        /// roll 3 picks the second.
        /// </summary>
        private string getWeightedSetName()
        {
            if (itemSets == null || itemSets.Count == 0)
            {
                return null;
            }

            string name = editZnetName(this.name);
            List<Humanoid.ItemSet> eligibleSets = new List<Humanoid.ItemSet>();
            List<int> eligibleWeights = new List<int>();
            long totalWeight = 0;

            for (int i = 0; i < itemSets.Count; i++)
            {
                Humanoid.ItemSet itemSet = itemSets[i];
                if (itemSet == null || string.IsNullOrEmpty(itemSet.m_name))
                {
                    continue;
                }

                int requiredBiome;
                // Only sets listed in VariantTypeCheck.biome carry a biome requirement; unlisted
                // sets are eligible everywhere.
                if (VariantTypeCheck.biome.TryGetValue(itemSet.m_name, out requiredBiome) && !IsCorrectBiome(requiredBiome, name))
                {
                    continue;
                }

                int weight = RandomizerConfig.GetVariantWeight(itemSet.m_name);
                if (weight <= 0)
                {
                    continue;
                }

                eligibleSets.Add(itemSet);
                eligibleWeights.Add(weight);
                totalWeight += weight;
            }

            if (eligibleSets.Count == 0 || totalWeight <= 0)
            {
                return null;
            }

            // Totals beyond int.MaxValue are clamped, and each weight is then scaled to its share
            // of int.MaxValue so the cumulative ranges still cover the roll.
            int roll = UnityEngine.Random.Range(0, totalWeight > int.MaxValue ? int.MaxValue : (int)totalWeight);
            long cumulative = 0;
            for (int i = 0; i < eligibleSets.Count; i++)
            {
                long scaledWeight = totalWeight > int.MaxValue
                    ? (long)(((double)eligibleWeights[i] / totalWeight) * int.MaxValue)
                    : eligibleWeights[i];
                // Each eligible set covers at least one value, even when scaling rounds its share
                // down to zero.
                cumulative += Math.Max(1L, scaledWeight);

                if (roll < cumulative)
                {
                    return eligibleSets[i].m_name;
                }
            }

            // Reached only when scaled rounding leaves the cumulative sum below the roll; the last
            // eligible set absorbs that remainder.
            return eligibleSets[eligibleSets.Count - 1].m_name;
        }

        /// <summary>
        /// Biome rules apply only to the six skeleton names listed here; for all other creatures
        /// every set passes. Id 1 passes in any biome, 2 anywhere but Meadows, 3 outside Meadows
        /// and BlackForest, and any other id fails. For example, id 2 in Meadows is rejected.
        /// </summary>
        private bool IsCorrectBiome(int id, string name)
        {
            if (!(name == "Skeleton" || name == "Skeleton_NoArcher" || name == "Skeleton_Poison" || name== "Skeleton_DeepNorth" || name == "Skeleton_aspect" || name == "Skeleton_Friendly"))
            {
                return true;
            }
            if (id == 1) return true;
            if (id == 2 && !((spawnBiome == Heightmap.Biome.Meadows))) return true;
            if (id == 3 && (spawnBiome != Heightmap.Biome.Meadows && spawnBiome != Heightmap.Biome.BlackForest)) return true;

            return false;
        }

        public void AddArmorPieces() {

            // Applies only to clones named exactly "Goblin(Clone)" or "GoblinArcher(Clone)" above
            // level 1, and relies on m_randomSets[0] having been set by a successful pick.
            if (m_humanoid.m_level ==1 ||(this.gameObject.name != "Goblin(Clone)" && this.gameObject.name != "GoblinArcher(Clone)" )  ) return;
            if (m_humanoid.m_level == 1) return;

          
            List<GameObject> parts = new List<GameObject>();
          
            parts.AddRange(m_humanoid.m_randomSets[0].m_items);
            // The goblin armor prefabs are looked up by name in ObjectDB's item list each time
            // this runs.
            GameObject helmet = ObjectDB.instance.m_items.Find(x => x.name == "GoblinHelmet");
            GameObject arms = ObjectDB.instance.m_items.Find(x => x.name == "GoblinArmband");
            GameObject sholders = ObjectDB.instance.m_items.Find(x => x.name == "GoblinShoulders");
            GameObject boots = ObjectDB.instance.m_items.Find(x => x.name == "GoblinLegband");


            // The pieces add up by level: level 2 gets the armband, 3 adds the legband, 4 adds the
            // helmet, and 5 to 7 add the shoulders. Any other level adds nothing, but the set is
            // still replaced by a copy.
            switch (m_humanoid.m_level)
{
                                case 2: 
                                    // A piece is skipped when the set already holds an item with
                                    // the same name, so no piece appears twice.
                                    if (parts.Find(x => x.name == arms.name) ==null ) parts.Add(arms);
                                  
                                    break;
                case 3: 
                                    if (parts.Find(x => x.name == arms.name) == null) parts.Add(arms);
                                    if (parts.Find(x => x.name == boots.name) == null) parts.Add(boots);

                                    break;
                case 4:
                          
                                    if (parts.Find(x => x.name == arms.name) == null) parts.Add(arms);
                                    if (parts.Find(x => x.name == boots.name) == null) parts.Add(boots);
                                    if (parts.Find(x => x.name == helmet.name) == null) parts.Add(helmet);

                                    break;
                case 5:
                case 6:
                case 7:

                                    if (parts.Find(x => x.name == arms.name) == null) parts.Add(arms);
                                    if (parts.Find(x => x.name == boots.name) == null) parts.Add(boots);
                                    if (parts.Find(x => x.name == helmet.name) == null) parts.Add(helmet);
                                    if (parts.Find(x => x.name == sholders.name) == null) parts.Add(sholders);
                                    break;
               

            }

          
            // A copy of the chosen ItemSet takes the pieces, so the shared set stays as it was.
            m_humanoid.m_randomSets[0] = new Humanoid.ItemSet { m_name = m_humanoid.m_randomSets[0].m_name, m_items = parts.ToArray() };

        }

        /// <summary>
        /// Produces "&lt;prototype name&gt; &lt;set name&gt;"; for a Skeleton_Poison with the
        /// "Swordmaster" set this is "Rancid Swordmaster". The Humanoid is written only when the
        /// name actually differs.
        /// </summary>
        private void setMonsterName()
        {
            if (this.m_humanoid.m_name != (prototypeName() + " " + m_itemSetSimplified))
            {
                this.newName = prototypeName() + " " + m_itemSetSimplified;
                this.m_humanoid.m_name = newName;
            }
    }

        private string prototypeName()
        {
            // The base display name comes from the registered prefab with the same stripped name,
            // so names already changed on this instance do not build up.
            GameObject npc = ZNetScene.instance.m_prefabs.Find((GameObject x) => x.name == editZnetName(this.gameObject.name));
            if (npc == null)
            { Debug.LogWarning("Original not found"); return this.m_humanoid.m_name; }
            string normalName = npc.GetComponent<Humanoid>().m_name;
            // Skeleton_Poison always uses the fixed base name "Rancid" instead of the prefab's
            // name.
            if (editZnetName(this.gameObject.name) == "Skeleton_Poison") normalName = "Rancid";
                return normalName;
        }

        private string simplifyName(string setName)
        {
            // The checks read m_itemSetName, not the parameter, and the first match wins in the
            // order Guardian, Marauder, Warrior; with no match the parameter is returned as is.
            if (m_itemSetName.Contains("Guardian")) return "Guardian";
            if (m_itemSetName.Contains("Marauder")) return "Marauder";
            if (m_itemSetName.Contains("Warrior")) return "Warrior";
            return setName;
         
        }



        private void setWeaponState(string setName)
{
    // The stance is reset to 0 first, so a set name that matches no case leaves the default rather
    // than an earlier value.
    this.m_animator.SetFloat("weaponStance", 0);
    // Set names are matched exactly, with case sensitivity; "Bonebreaker", for example, gives
    // stance 3, and the stances used here run from 0 to 5.
    switch (setName)
    {
        case "Sailor":
        case "Bonebreaker":
        case "Frozenhammer":
        case "Splasher":
            this.m_animator.SetFloat("weaponStance", 3);
            break;

        case "Swordmaster":
        case "Blackblade":
        case "Soulcalibur":
            this.m_animator.SetFloat("weaponStance", 2);
            break;

        case "Executioner":
        case "Reaper":
        case "Reaver":
            this.m_animator.SetFloat("weaponStance", 1);
            break;

        case "Arbalist":
            this.m_animator.SetFloat("weaponStance", 4);
            break;

        case "Stabber":
        case "Thief":
        case "Assassin":
        case "Savage":
        case "Corsair":
        case "Lightbringer":
            this.m_animator.SetFloat("weaponStance", 5);
            break;

        default:
            this.m_animator.SetFloat("weaponStance", 0);
            break;
    }
}
    }

   

}
