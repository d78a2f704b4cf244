/*
 * Builds equipment variants of humanoid monster prefabs. CreateItemSets picks named item sets for
 * a monster by its exact name (BuildItemSets, CreateSet, FindItem), empties the source monster's
 * equipment in ClearEq, then GeneratePrefabs clones it once per set with that set as its default
 * equipment. The clones stay in prefabs until ResetRuntimeState destroys them. Every item lookup
 * searches the pool passed to setup by exact name, so setup must come first. Built sets are also
 * written into static lists on VariantTypeCheck. Regional skeleton names only copy those lists, so
 * Skeleton and Skeleton_NoArcher must be processed before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorvoRa.Monsters
{
    /// <summary>
    /// Holds the item pool and the generated variant clones for one run. Instance state belongs to
    /// each builder, but the per-monster caches it fills are static on VariantTypeCheck and shared
    /// by every builder.
    /// </summary>
    public class ItemSetBuilder
    {
        /// <summary>
        /// Nothing in this class adds to this list. ResetRuntimeState clears it along with the
        /// caches. The sets CreateItemSets builds go to the HumanoidRandomizer and the static
        /// caches instead.
        /// </summary>
        public List<Humanoid.ItemSet> itemSets = new List<Humanoid.ItemSet>();
        /// <summary>
        /// Item pool searched by FindItem and fixAllReferences. It starts empty, so every lookup
        /// yields null until setup supplies a list. setup stores the caller's list reference
        /// itself, so later changes made by the caller are seen here.
        /// </summary>
        private List<GameObject> items = new List<GameObject>();
        /// <summary>
        /// Every clone that GeneratePrefabs finishes without dropping is appended here, across all
        /// monsters processed. ResetRuntimeState destroys and clears them.
        /// </summary>
        public List<GameObject> prefabs = new List<GameObject>();
        /// <summary>
        /// Names of the six models whose VisEquipment hand transforms fixAllReferences adjusts. A
        /// name missing from the item pool only logs a warning.
        /// </summary>
        private string[] modelsToChange = new string[6]
        {"Draugr",
            "Draugr_ragdoll",
            "Draugr_Elite",
            "Draugr_elite_ragdoll",
            "Draugr_Ranged",
            "Draugr_ranged_ragdoll"};
        
        
        
        /// <summary>
        /// Master list of the fifty set names. AddAllowedSets walks it in this order, so a
        /// monster's sets come out in this order whatever order its allowed-type array uses. A name
        /// absent here, such as Arbalist, is never produced by that route.
        /// </summary>
        public static string[] setNames = new[]
        {
            "Guardian",
            "Protector",
            "Vanguard",
            "Defender",
            "Sentry",
            "Warden",
            "Archer",
            "Firestarter",
            "Sharpshooter",
            "Coldblood",
            "Soulpiercer",
            "Hunter",
            "Assassin",
            "Cutthroat",
            "Brute",
            "Duelist",
            "Berserker",
            "Bonebreaker",
            "Swordmaster",
            "Executioner",
            "Marauder",
            "Mercenary",
            "Fighter",
            "Warrior",
            "Bruiser",
            "Solider",
            "Thug",
            "Scout",
            "Savage",
            "Pugilist",
            "Corsair",
            "Sailor",
            "Stabber",
            "Thief",
            "Lightbringer",
            "Reaper",
            "Frozenhammer",
            "Icecrusher",
            "Soulshreder",
            "Blackblade",
            "Soulcalibur",
            "Splasher",
            "Pyromancer",
            "Cryomancer",
            "Thundercaller",
            "Venomancer",
            "Cultist",
            "Mage",
            "Cleric",
            "Reaver"
        };

        /// <summary>
        /// Looks up each model name in the item pool and passes the first match to fixAttach. It
        /// does nothing if setup was given null. It searches the current pool, so it must follow
        /// setup. fixAttach writes absolute names and positions, so calling this twice gives the
        /// same result.
        /// </summary>
        public void fixAllReferences()
        {
            if (items == null) return;

            foreach (string name in modelsToChange)
            {
                // Null pool entries are skipped; with duplicate names only the first match is
                // adjusted.
                GameObject go = items.Find(x => x != null && x.name == name);
                if (go != null)
                {
                    fixAttach(go);
                }
                else
                {
                    Debug.LogWarning("Model to fix attach not found: " + name);
                }
            }
        }

        /// <summary>
        /// Replaces the item pool wholesale. Passing null makes every later FindItem return null
        /// and makes fixAllReferences return at once.
        /// </summary>
        public void setup(List<GameObject> itemList)
        {
            items = itemList;
        }

        /// <summary>
        /// Undoes one run. It destroys every generated clone at once with DestroyImmediate, then
        /// empties the prefab list, itemSets and all nine static per-monster caches. After this the
        /// regional skeletons get no sets until Skeleton or Skeleton_NoArcher is built again.
        /// </summary>
        public void ResetRuntimeState()
        {
            for (int i = 0; i < prefabs.Count; i++)
            {
                GameObject variant = prefabs[i];
                // Entries already destroyed elsewhere compare equal to null under Unity's
                // overloaded check and are skipped.
                if (variant != null)
                {
                    UnityEngine.Object.DestroyImmediate(variant);
                }
            }

            prefabs.Clear();
            itemSets.Clear();
            // These caches are static, so clearing them affects every builder and every later
            // BuildItemSets call that copies them.
            VariantTypeCheck.itemSetsSkeleton.Clear();
            VariantTypeCheck.itemSetsSkeletonNoArcher.Clear();
            VariantTypeCheck.itemSetsSkeletonPoison.Clear();
            VariantTypeCheck.itemSetsDraugr.Clear();
            VariantTypeCheck.itemSetsDraugrRanged.Clear();
            VariantTypeCheck.itemSetsDraugrElite.Clear();
            VariantTypeCheck.itemSetsGoblin.Clear();
            VariantTypeCheck.itemSetsGoblinArcher.Clear();
            VariantTypeCheck.itemSetsGoblinShaman.Clear();
        }

        /// <summary>
        /// Turns one monster prefab into its variants. The sets are built, and the static caches
        /// refreshed, before variantsEnabled is checked, so the caches fill even when variants are
        /// off. The source is changed only if at least one weight is positive and a Humanoid is
        /// present. Every early return happens before any component is added or any field written,
        /// so the monster stays as it was.
        /// </summary>
        public void CreateItemSets(GameObject monster, RuntimeAnimatorController runtimeAnimatorController, bool variantsEnabled)
        {
            if (monster == null)
            {
                Debug.LogWarning("monster not found");
                return;
            }

            // BuildItemSets never returns null; an unrecognised name gives an empty list and ends
            // at the warning below.
            var sets = BuildItemSets(monster);
            if (sets == null || sets.Count == 0)
            {
                Debug.LogWarning("No item sets available for: " + monster.name);
                return;
            }

            // Returning here still leaves the caches that BuildItemSets just wrote, which later
            // regional skeleton builds read.
            if (!variantsEnabled)
            {
                return;
            }

            // Example: if RandomizerConfig gives weight 0 to every set name, this returns before
            // anything is added. The monster keeps its prefab equipment and no clones are made.
            if (!HasAnyPositiveWeight(sets))
            {
                Debug.LogWarning("[HUMANOID RANDOMIZER] All configured variant weights are zero for " + monster.name + "; leaving the original prefab equipment unchanged.");
                return;
            }

            // Both the capture and ClearEq need the Humanoid. The check runs before the randomizer
            // is added, so a monster without a Humanoid gains no component.
            Humanoid humanoid = monster.GetComponent<Humanoid>();
            if (humanoid == null)
            {
                Debug.LogWarning("Humanoid component not found on: " + monster.name);
                return;
            }

            // An existing randomizer is reused, so a second call on the same monster does not
            // stack components.
            HumanoidRandomizer randomizer = monster.GetComponent<HumanoidRandomizer>();
            if (randomizer == null)
            {
                randomizer = monster.AddComponent<HumanoidRandomizer>();
            }
            // Called while the Humanoid still holds its prefab equipment; ClearEq below empties
            // those arrays on the same object.
            randomizer.CaptureOriginalEquipment(humanoid);
            setAnimatorControler(runtimeAnimatorController, randomizer);
            // The randomizer gets its own list instance, but the ItemSet objects inside are the
            // same ones held in the static caches and assigned to the clones.
            randomizer.itemSets = new List<Humanoid.ItemSet>(sets);
            // Clearing happens before cloning, so each clone starts from the emptied equipment
            // arrays and only gains the items of its own set.
            ClearEq(monster);
            GeneratePrefabs(monster, sets, runtimeAnimatorController);
        }

        /// <summary>
        /// Chooses the sets for a monster by exact prefab name. Regional skeletons copy a cache
        /// filled by an earlier Skeleton or Skeleton_NoArcher build. The other known names build
        /// fresh sets through CreateSet and overwrite their cache. Any other name yields an empty
        /// list.
        /// </summary>
        private List<Humanoid.ItemSet> BuildItemSets(GameObject monster)
        {
            // These are exact, case-sensitive names. A regional skeleton spelled any other way
            // falls through to the switch, matches no case and gets no sets.
            bool isSkeletonPrimary = monster.name == "Skeleton_Meadows" ||
                                     monster.name == "Skeleton_Swamps" ||
                                     monster.name == "Skeleton_Mountains" ||
                                     monster.name == "Skeleton_DeepNorth" ||
                                     monster.name == "Skeleton_aspect" ||
                                     monster.name == "Skeleton_Friendly";
            bool isSkeletonShared = monster.name == "Skeleton_Meadows_noarcher" ||
                                    monster.name == "Skeleton_Swamps_noarcher" ||
                                    monster.name == "Skeleton_Mountains_noarcher";

            if (isSkeletonPrimary || isSkeletonShared)
            {
                // Example: Skeleton_Swamps_noarcher reads itemSetsSkeletonNoArcher, while
                // Skeleton_Swamps reads itemSetsSkeleton.
                List<Humanoid.ItemSet> skeletonSource = isSkeletonShared
                    ? VariantTypeCheck.itemSetsSkeletonNoArcher
                    : VariantTypeCheck.itemSetsSkeleton;
                // Empty when the base skeleton was not built earlier in this run, or when
                // ResetRuntimeState has cleared the caches since.
                if (skeletonSource == null || skeletonSource.Count == 0)
                {
                    Debug.LogWarning("No base skeleton item sets available for: " + monster.name);
                    return new List<Humanoid.ItemSet>();
                }
                // A new list is returned so callers can change it without altering the cache,
                // though the ItemSet objects are shared. This early return also bypasses the
                // Arbalist filter at the end.
                return new List<Humanoid.ItemSet>(skeletonSource);
            }

            List<Humanoid.ItemSet> finalSets = new List<Humanoid.ItemSet>();
            // Cases match exact prefab names; an unlisted name leaves finalSets empty.
            switch (monster.name)
            {
                // Bow sets plus Cleric, in this fixed order. In CreateSet each of these
                // GoblinArcher sets also gets GoblinLoin and the goblin bow variant.
                case "GoblinArcher":
                    AddSet(finalSets, "Archer", monster.name);
                    AddSet(finalSets, "Firestarter", monster.name);
                    AddSet(finalSets, "Sharpshooter", monster.name);
                    AddSet(finalSets, "Coldblood", monster.name);
                    AddSet(finalSets, "Soulpiercer", monster.name);
                    AddSet(finalSets, "Cleric", monster.name);
                    ReplaceCachedSets(VariantTypeCheck.itemSetsGoblinArcher, finalSets);
                    break;
                case "Goblin":
                    // Goblin, Draugr, Draugr_Elite, the skeleton names and GoblinShaman take their
                    // allowed names from arrays on VariantTypeCheck. AddAllowedSets filters and
                    // orders those names by setNames.
                    AddAllowedSets(finalSets, VariantTypeCheck.goblinTypes, monster.name);
                    ReplaceCachedSets(VariantTypeCheck.itemSetsGoblin, finalSets);
                    break;
                case "Draugr":
                    AddAllowedSets(finalSets, VariantTypeCheck.draugrTypes, monster.name);
                    ReplaceCachedSets(VariantTypeCheck.itemSetsDraugr, finalSets);
                    break;
                // Same bow and Cleric sets as GoblinArcher plus three caster sets. CreateSet picks
                // the draugr bows and getHealName gives heal_draugr_bal for this name.
                case "Draugr_Ranged":
                    AddSet(finalSets, "Archer", monster.name);
                    AddSet(finalSets, "Firestarter", monster.name);
                    AddSet(finalSets, "Sharpshooter", monster.name);
                    AddSet(finalSets, "Coldblood", monster.name);
                    AddSet(finalSets, "Soulpiercer", monster.name);
                    AddSet(finalSets, "Cleric", monster.name);
                    AddSet(finalSets, "Venomancer", monster.name);
                    AddSet(finalSets, "Cultist", monster.name);
                    AddSet(finalSets, "Cryomancer", monster.name);
                    ReplaceCachedSets(VariantTypeCheck.itemSetsDraugrRanged, finalSets);
                    break;
                case "Draugr_Elite":
                    AddAllowedSets(finalSets, VariantTypeCheck.draugrEliteTypes, monster.name);
                    ReplaceCachedSets(VariantTypeCheck.itemSetsDraugrElite, finalSets);
                    break;
                // Skeleton and Skeleton_NoArcher start from the same allowed names. The no-archer
                // build then drops the nine ranged and caster sets before caching, so the two
                // caches differ only by those.
                case "Skeleton":
                case "Skeleton_NoArcher":
                    AddAllowedSets(finalSets, VariantTypeCheck.skeletonTypes, monster.name);
                    if (monster.name == "Skeleton_NoArcher")
                    {
                        RemoveRangedSkeletonSets(finalSets);
                        ReplaceCachedSets(VariantTypeCheck.itemSetsSkeletonNoArcher, finalSets);
                    }
                    else
                    {
                        ReplaceCachedSets(VariantTypeCheck.itemSetsSkeleton, finalSets);
                    }
                    break;
                case "Skeleton_Poison":
                    AddAllowedSets(finalSets, VariantTypeCheck.skeletonGreenTypes, monster.name);
                    ReplaceCachedSets(VariantTypeCheck.itemSetsSkeletonPoison, finalSets);
                    break;
                case "GoblinShaman":
                    AddAllowedSets(finalSets, VariantTypeCheck.goblinShaman, monster.name);
                    ReplaceCachedSets(VariantTypeCheck.itemSetsGoblinShaman, finalSets);
                    break;
            }

            // Removes nulls and any set named Arbalist from the returned list only; the caches
            // were already written above.
            finalSets.RemoveAll(x => x == null || x.m_name == "Arbalist");
            return finalSets;
        }

        /// <summary>
        /// Walks setNames rather than allowedNames, so both order and membership come from
        /// setNames. Example: allowed {"Mage", "Guardian"} yields Guardian then Mage. A duplicate
        /// in allowedNames still yields one set, and a name not in setNames yields none.
        /// </summary>
        private void AddAllowedSets(List<Humanoid.ItemSet> destination, string[] allowedNames, string monsterName)
        {
            for (int i = 0; i < setNames.Length; i++)
            {
                string setName = setNames[i];
                // This is the LINQ Contains extension on the array: a linear search with default,
                // case-sensitive string equality.
                if (allowedNames.Contains(setName))
                {
                    AddSet(destination, setName, monsterName);
                }
            }
        }

        /// <summary>
        /// CreateSet always returns a set, so each call here appends one, even when FindItem found
        /// nothing and the set's item array is empty.
        /// </summary>
        private void AddSet(List<Humanoid.ItemSet> destination, string setName, string monsterName)
        {
            Humanoid.ItemSet set = CreateSet(setName, monsterName);
            if (set != null)
            {
                destination.Add(set);
            }
        }

        /// <summary>
        /// Overwrites the static cache in place rather than assigning a new list, so anything
        /// already holding a reference to that list sees the new contents.
        /// </summary>
        private static void ReplaceCachedSets(List<Humanoid.ItemSet> cache, List<Humanoid.ItemSet> source)
        {
            cache.Clear();
            cache.AddRange(source);
        }

        /// <summary>
        /// Drops sets by exact m_name. The removed names are the five bow sets, Cleric and three
        /// caster sets.
        /// </summary>
        private static void RemoveRangedSkeletonSets(List<Humanoid.ItemSet> sets)
        {
            string[] removed = {
                "Archer",
                "Firestarter",
                "Sharpshooter",
                "Coldblood",
                "Soulpiercer",
                "Cleric",
                "Venomancer",
                "Cultist",
                "Cryomancer"
            };

            // Array.IndexOf uses ordinary string equality, so names must match exactly, including
            // case.
            sets.RemoveAll(x => x != null && Array.IndexOf(removed, x.m_name) >= 0);
        }

        /// <summary>
        /// Returns true as soon as one set has a non-empty name whose configured weight is above
        /// zero. Example: weights Guardian 0 and Archer 2 give true at Archer. An empty list or
        /// null gives false, and CreateItemSets then leaves the monster unchanged.
        /// </summary>
        private static bool HasAnyPositiveWeight(List<Humanoid.ItemSet> sets)
        {
            if (sets == null)
            {
                return false;
            }

            for (int i = 0; i < sets.Count; i++)
            {
                Humanoid.ItemSet set = sets[i];
                if (set != null && !string.IsNullOrEmpty(set.m_name) &&
                    LorvoRa.Config.RandomizerConfig.GetVariantWeight(set.m_name) > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes one clone per set, named &lt;monster&gt;_Variant_&lt;set&gt;. Each clone gets the
        /// set's items as default equipment, a suffixed display name and a fixed weaponStance
        /// animator value. A clone lacking a Humanoid or an Animator is destroyed and skipped. Only
        /// finished clones go into prefabs.
        /// </summary>
        public void GeneratePrefabs(GameObject gameObject, List<Humanoid.ItemSet> list, RuntimeAnimatorController runtimeAnimatorController)
        {
            if (gameObject == null)
            {
                Debug.LogWarning("No game object to work with");
                return;
            }
            // An empty list means there is nothing to clone; prefabs stays unchanged.
            if (list == null || list.Count == 0)
            {
                Debug.LogWarning("No list set");
                return;
            }

            foreach (Humanoid.ItemSet itemSet in list)
            {
                // A set with no name is skipped, since the name forms both the clone name and the
                // display suffix.
                if (itemSet.m_name == null || itemSet.m_name == "")
                {
                    Debug.LogWarning("No set name: " + gameObject.name);
                    continue;
                }

                // Example: Draugr with set Archer gives a clone named Draugr_Variant_Archer.
                GameObject clone = Launch.cloneMe(gameObject, gameObject.name + "_Variant_" + itemSet.m_name);
                if (clone == null)
                {
                    Debug.LogWarning("Unable to clone: " + gameObject.name);
                    continue;
                }

                var human = clone.GetComponent<Humanoid>();
                if (human == null)
                {
                    Debug.LogWarning("Unable to get Humanoid: " + clone.name);
                    // Destroy is deferred to the end of the frame, unlike the DestroyImmediate
                    // used on the randomizer below and in ResetRuntimeState.
                    UnityEngine.Object.Destroy(clone);
                    continue;
                }

                // Assigns the set's array itself, so the clone, the ItemSet and the randomizer's
                // list entry all point at one array of items.
                human.m_defaultItems = itemSet.m_items;
                // If the clone carried over the HumanoidRandomizer added to the source in
                // CreateItemSets, it is removed at once, so the variant keeps the equipment set
                // here.
                var randomizer = clone.GetComponent<HumanoidRandomizer>();
                if (randomizer != null)
                {
                    UnityEngine.Object.DestroyImmediate(randomizer);
                }

                // Poison skeleton variants take the base name Rancid before the suffix below,
                // giving names like Rancid Guardian. Other monsters keep their existing m_name
                // with the set name appended after a space.
                if (gameObject.name == "Skeleton_Poison")
                {
                    human.m_name = "Rancid";
                }

                human.m_name = human.m_name + " " + itemSet.m_name;
                // Searches the clone itself first, then its children.
                var ani = clone.GetComponentInChildren<Animator>();
                if (ani == null)
                {
                    Debug.LogWarning("Unable to get Animator: " + clone.name);
                    UnityEngine.Object.Destroy(clone);
                    continue;
                }

                // A null controller leaves the clone's own controller in place; weaponStance is
                // still set below.
                if (runtimeAnimatorController != null)
                {
                    ani.runtimeAnimatorController = runtimeAnimatorController;
                }

                // Set names map to weaponStance values: Executioner 1, Swordmaster 2, Sailor and
                // Bonebreaker 3, Arbalist 4, and Assassin, Corsair, Savage and Pugilist 5. Every
                // other name gets 0, including every bow and caster set.
                switch (itemSet.m_name)
                {
                    case "Sailor":
                    case "Bonebreaker":
                        ani.SetFloat("weaponStance", 3);
                        break;
                    case "Swordmaster":
                        ani.SetFloat("weaponStance", 2);
                        break;
                    case "Executioner":
                        ani.SetFloat("weaponStance", 1);
                        break;
                    case "Arbalist":
                        ani.SetFloat("weaponStance", 4);
                        break;
                    case "Assassin":
                    case "Corsair":
                    case "Savage":
                    case "Pugilist":
                        ani.SetFloat("weaponStance", 5);
                        break;
                    default:
                        ani.SetFloat("weaponStance", 0);
                        break;
                }

                // Only clones that passed every check reach this list, which ResetRuntimeState
                // later destroys.
                prefabs.Add(clone);
            }
        }
        
        /// <summary>
        /// Strips the source monster's equipment so its clones start bare. Default items, random
        /// shields, random weapons and random sets become empty arrays. The unarmed weapon becomes
        /// the pool's attack_punch_bal when that item exists. m_randomArmor is replaced only for
        /// GoblinShaman; other monsters keep their prefab value.
        /// </summary>
        private void ClearEq(GameObject gameObject)
        {
           var humanoid = gameObject.GetComponent<Humanoid>();
           if (humanoid == null)
           {
               Debug.LogWarning("Unable to clear equipment; Humanoid missing on: " + gameObject.name);
               return;
           }

           // Empty arrays are assigned rather than null.
           humanoid.m_defaultItems = new GameObject[] { };

           // Example: GoblinShaman ends with m_randomArmor holding the antlers headdress and then
           // the feathers headdress, each looked up by exact name.
           if (gameObject.name == "GoblinShaman")
           {
               var ls = new List<GameObject>();
               ls.Add(FindItem("GoblinShaman_Headdress_antlers"));
               ls.Add(FindItem("GoblinShaman_Headdress_feathers"));
               humanoid.m_randomArmor = ls.ToArray();
           }
           humanoid.m_randomShield = new GameObject[] { };
           humanoid.m_randomWeapon = new GameObject[] { };
            humanoid.m_randomSets = new Humanoid.ItemSet[] { };
            // When the item is absent, m_unarmedWeapon keeps its prefab value.
            var unarmed = FindItem("attack_punch_bal");
            if (unarmed != null)
            {
                humanoid.m_unarmedWeapon = unarmed.GetComponent<ItemDrop>();
            }
            else
            {
                Debug.LogWarning("Missing attack_punch_bal; preserving existing unarmed weapon for " + gameObject.name);
            }
        }

        /// <summary>
        /// Stores the controller on the randomizer as sourceAnimator. With null it only warns,
        /// leaving whatever value an existing randomizer already had.
        /// </summary>
        private void setAnimatorControler(RuntimeAnimatorController runtimeAnimatorController, HumanoidRandomizer randomizer)
        {
            if (runtimeAnimatorController == null)
            {
                Debug.LogWarning("ANimator not found!");
                return;
            }
            randomizer.sourceAnimator = runtimeAnimatorController;
        }

        /// <summary>
        /// Renames the VisEquipment left and right hand transforms and sets their local positions,
        /// which mirror each other on the z axis. Each hand is handled only if assigned. The values
        /// are absolute, so repeated calls give the same result.
        /// </summary>
        private void fixAttach(GameObject gameObject)
        {
            if (gameObject == null)
                return;

            // Without VisEquipment there are no hand transforms to adjust, so the model is left
            // unchanged after a warning.
            var vs = gameObject.GetComponent<VisEquipment>();
            if (vs == null)
            {
                Debug.LogWarning("VisEquipment missing while fixing attach points on: " + gameObject.name);
                return;
            }

            if (vs.m_leftHand != null)
            {
                vs.m_leftHand.name = "LeftHand_Attach";
                vs.m_leftHand.localPosition = new Vector3(0f, 0.0009f, 0.0002f);
            }

            if (vs.m_rightHand != null)
            {
                vs.m_rightHand.name = "RightHand_Attach";
                vs.m_rightHand.localPosition = new Vector3(0f, 0.0009f, -0.0002f);
            }
        }

        /// <summary>
        /// Builds one named set for one monster by adding pool items by exact name. The monster
        /// name picks variants. Goblin and GoblinArcher get GoblinLoin first. GoblinShaman casters
        /// get a bone staff instead of spell hands. Draugr_Elite loses most left-hand weapons and
        /// shields. Names FindItem cannot find are dropped at the end, so the result is never null
        /// but its item array can be short or empty.
        /// </summary>
        private Humanoid.ItemSet CreateSet(string setName, string monsterName)
        {
            var itemSet = new Humanoid.ItemSet();
            itemSet.m_name = setName;

            var pickedItems = new List<GameObject>();

            // Only these two names get GoblinLoin; GoblinShaman does not.
            if ((monsterName == "Goblin") || (monsterName == "GoblinArcher"))
            {
                pickedItems.Add(FindItem("GoblinLoin"));
            }

            switch (setName)
            {
                // Cleric hand items differ three ways: GoblinShaman gets the bone staff and
                // cast_protect_caster_bal, Draugr_Elite gets only base_staff_right_bal, and every
                // other monster gets the poison right hand with base_staff_left_bal. All then get
                // the heal chosen by getHealName plus thunderbolt and spiritbolt.
                case "Cleric":
                    if (monsterName != "GoblinShaman")
                    {
                        if (monsterName != "Draugr_Elite")
                        {
                            pickedItems.Add(FindItem("spellhand_right_poison_bal"));
                            pickedItems.Add(FindItem("base_staff_left_bal"));
                        }
                        else
                        {
                            pickedItems.Add(FindItem("base_staff_right_bal"));
                        }
                    }
                    else
                    {
                        pickedItems.Add(FindItem("GoblinShaman_Staff_Bones"));
                        pickedItems.Add(FindItem("cast_protect_caster_bal"));
                    }
                    pickedItems.Add(FindItem(getHealName(monsterName)));
                    pickedItems.Add(FindItem("thunderbolt_bal"));
                    pickedItems.Add(FindItem("spiritbolt_bal"));
                    break;
                // Caster pattern shared by Pyromancer, Cryomancer, Thundercaller, Venomancer and
                // Cultist. Every monster but GoblinShaman gets the right spell hand, and the left
                // one too unless it is Draugr_Elite. GoblinShaman gets the staff and
                // cast_protect_caster_bal instead. The spells after the branch go to every
                // monster.
                case "Pyromancer":
                    if (monsterName != "GoblinShaman")
                    {
                        pickedItems.Add(FindItem("spellhand_right_fire_bal"));
                        if (monsterName != "Draugr_Elite")
                        {
                            pickedItems.Add(FindItem("spellhand_left_fire_bal"));
                        }
                    }
                    else
                    {
                        pickedItems.Add(FindItem("GoblinShaman_Staff_Bones"));
                        pickedItems.Add(FindItem("cast_protect_caster_bal"));
                    }
                    pickedItems.Add(FindItem("fireball_bal"));
                    pickedItems.Add(FindItem("fire_spray_bal"));
                    pickedItems.Add(FindItem("firebomb_bal"));
                    break;
                case "Cryomancer":
                    if (monsterName != "GoblinShaman")
                    {
                        pickedItems.Add(FindItem("spellhand_right_ice_bal"));
                        if (monsterName != "Draugr_Elite")
                        {
                            pickedItems.Add(FindItem("spellhand_left_ice_bal"));
                        }
                    }
                    else
                    {
                        pickedItems.Add(FindItem("GoblinShaman_Staff_Bones"));
                        pickedItems.Add(FindItem("cast_protect_caster_bal"));
                    }
                    pickedItems.Add(FindItem("frostbolt_bal"));
                    break;
                case "Thundercaller":
                    if (monsterName != "GoblinShaman")
                    {
                        pickedItems.Add(FindItem("spellhand_right_thunder_bal"));
                        if (monsterName != "Draugr_Elite")
                        {
                            pickedItems.Add(FindItem("spellhand_left_thunder_bal"));
                        }
                    }
                    else
                    {
                        pickedItems.Add(FindItem("GoblinShaman_Staff_Bones"));
                        pickedItems.Add(FindItem("cast_protect_caster_bal"));
                    }
                    pickedItems.Add(FindItem("thunderbolt_bal"));
                    break;
                case "Venomancer":
                    if (monsterName != "GoblinShaman")
                    {
                        pickedItems.Add(FindItem("spellhand_right_poison_bal"));
                        if (monsterName != "Draugr_Elite")
                        {
                            pickedItems.Add(FindItem("spellhand_left_poison_bal"));
                        }
                    }
                    else
                    {
                        pickedItems.Add(FindItem("GoblinShaman_Staff_Bones"));
                        pickedItems.Add(FindItem("cast_protect_caster_bal"));
                    }
                    pickedItems.Add(FindItem("poisonbolt_bal"));
                    pickedItems.Add(FindItem("poison_spray_bal"));
                    break;
                case "Cultist":
                    if (monsterName != "GoblinShaman")
                    {
                        pickedItems.Add(FindItem("spellhand_right_spirit_bal"));
                        if (monsterName != "Draugr_Elite")
                        {
                            pickedItems.Add(FindItem("spellhand_left_spirit_bal"));
                        }
                    }
                    else
                    {
                        pickedItems.Add(FindItem("GoblinShaman_Staff_Bones"));
                        pickedItems.Add(FindItem("cast_protect_caster_bal"));
                    }
                    pickedItems.Add(FindItem("spirit_spray_bal"));
                    pickedItems.Add(FindItem("spiritbolt_bal"));
                    break;
                // Mage gives GoblinShaman only the staff, without cast_protect_caster_bal, and
                // carries nine spells, more than any other caster set.
                case "Mage":
                    if (monsterName != "GoblinShaman")
                    {
                        pickedItems.Add(FindItem("spellhand_right_mage_bal"));
                        if (monsterName != "Draugr_Elite")
                        {
                            pickedItems.Add(FindItem("spellhand_left_mage_bal"));
                        }
                    }
                    else
                    {
                        pickedItems.Add(FindItem("GoblinShaman_Staff_Bones"));
                    }
                    pickedItems.Add(FindItem("spiritbolt_bal"));
                    pickedItems.Add(FindItem("poisonbolt_bal"));
                    pickedItems.Add(FindItem("thunderbolt_bal"));
                    pickedItems.Add(FindItem("frostbolt_bal"));
                    pickedItems.Add(FindItem("fireball_bal"));
                    pickedItems.Add(FindItem("fire_spray_bal"));
                    pickedItems.Add(FindItem("poison_spray_bal"));
                    pickedItems.Add(FindItem("spirit_spray_bal"));
                    pickedItems.Add(FindItem("firebomb_bal"));
                    break;
                // The bow depends on the monster family. For any monster name outside these six no
                // bow is added, and with no GoblinLoin either, the set ends with no items.
                case "Archer":
                    switch (monsterName)
                    {
                        case "Draugr":
                        case "Draugr_Ranged":
                            pickedItems.Add(FindItem("draugr_bow_base_bal"));
                            break;
                        case "Goblin":
                        case "GoblinArcher":
                            pickedItems.Add(FindItem("goblin_bow_base_bal"));
                            break;
                        case "Skeleton":
                        case "Skeleton_Poison":
                            pickedItems.Add(FindItem("skeleton_bow_base_bal"));
                            break;
                    }
                    break;
                // Same monster mapping as Archer with the fire bows. Sharpshooter, Coldblood and
                // Soulpiercer below follow it with the poison, frost and spirit bows.
                case "Firestarter":
                    switch (monsterName)
                    {
                        case "Draugr":
                        case "Draugr_Ranged":
                            pickedItems.Add(FindItem("draugr_bow_fire_bal"));
                            break;
                        case "Goblin":
                        case "GoblinArcher":
                            pickedItems.Add(FindItem("goblin_bow_fire_bal"));
                            break;
                        case "Skeleton":
                        case "Skeleton_Poison":
                            pickedItems.Add(FindItem("skeleton_bow_fire_bal"));
                            break;
                    }
                    break;
                case "Sharpshooter":
                    switch (monsterName)
                    {
                        case "Draugr":
                        case "Draugr_Ranged":
                            pickedItems.Add(FindItem("draugr_bow_poison_bal"));
                            break;
                        case "Goblin":
                        case "GoblinArcher":
                            pickedItems.Add(FindItem("goblin_bow_poison_bal"));
                            break;
                        case "Skeleton":
                        case "Skeleton_Poison":
                            pickedItems.Add(FindItem("skeleton_bow_poison_bal"));
                            break;
                    }
                    break;
                case "Coldblood":
                    switch (monsterName)
                    {
                        case "Draugr":
                        case "Draugr_Ranged":
                            pickedItems.Add(FindItem("draugr_bow_frost_bal"));
                            break;
                        case "Goblin":
                        case "GoblinArcher":
                            pickedItems.Add(FindItem("goblin_bow_frost_bal"));
                            break;
                        case "Skeleton":
                        case "Skeleton_Poison":
                            pickedItems.Add(FindItem("skeleton_bow_frost_bal"));
                            break;
                    }
                    break;
                case "Soulpiercer":
                    switch (monsterName)
                    {
                        case "Draugr":
                        case "Draugr_Ranged":
                            pickedItems.Add(FindItem("draugr_bow_spirit_bal"));
                            break;
                        case "Goblin":
                        case "GoblinArcher":
                            pickedItems.Add(FindItem("goblin_bow_spirit_bal"));
                            break;
                        case "Skeleton":
                        case "Skeleton_Poison":
                            pickedItems.Add(FindItem("skeleton_bow_spirit_bal"));
                            break;
                    }
                    break;
                case "Arbalist":
                    pickedItems.Add(FindItem("base_arbalest_bal"));
                    pickedItems.Add(FindItem("arbalest_shoot_bal"));
                    break;
                // Spear set. Monsters other than Draugr_Elite get the buckler and shield_slam_bal;
                // Draugr_Elite gets attack_kick_unarmed_bal in their place.
                case "Hunter":
                    pickedItems.Add(FindItem("base_spear_bal"));
                    pickedItems.Add(FindItem("spear_throw_bal"));
                    pickedItems.Add(FindItem("dual_pierce_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("ShieldBronzeBuckler"));
                        pickedItems.Add(FindItem("shield_slam_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    pickedItems.Add(FindItem("attack_punch_bal"));
                    break;
                case "Corsair":
                    // Sabre version of the dual pattern. For Draugr_Elite only the right sabre and
                    // its attacks remain; the kick and punch are added for every monster.
                    pickedItems.Add(FindItem("base_saber_right_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("base_saber_left_bal"));
                        pickedItems.Add(FindItem("dual_pierce_bal"));
                        pickedItems.Add(FindItem("dual_pierce_slash_bal"));
                        pickedItems.Add(FindItem("left_blade_bal"));
                        pickedItems.Add(FindItem("left_special_bal"));
                    }
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    pickedItems.Add(FindItem("attack_punch_bal"));
                    break;
                // Shield pattern shared by Guardian, Defender, Warden, Protector, Vanguard and
                // Sentry. These sets differ only in the right-hand weapon and the shield.
                // Draugr_Elite gets an added kick entry instead of the shield pair.
                case "Guardian":
                    pickedItems.Add(FindItem("base_mace_right_bal"));
                    pickedItems.Add(FindItem("right_blunt_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("right_specialBlunt_bal"));
                    pickedItems.Add(FindItem("attack_punch_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("ShieldBronzeBuckler"));
                        pickedItems.Add(FindItem("shield_slam_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    break;
                case "Defender":
                    pickedItems.Add(FindItem("base_mace_right_bal"));
                    pickedItems.Add(FindItem("right_blunt_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("right_specialBlunt_bal"));
                    pickedItems.Add(FindItem("attack_punch_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("ShieldIronTower"));
                        pickedItems.Add(FindItem("shield_slam_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    break;
                case "Warden":
                    pickedItems.Add(FindItem("base_sword_right_bal"));
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    pickedItems.Add(FindItem("attack_punch_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("ShieldWood"));
                        pickedItems.Add(FindItem("shield_slam_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    break;
                case "Protector":
                    pickedItems.Add(FindItem("base_sword_right_bal"));
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    pickedItems.Add(FindItem("attack_punch_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("ShieldBoneTower"));
                        pickedItems.Add(FindItem("shield_slam_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    break;
                case "Vanguard":
                    pickedItems.Add(FindItem("base_axe_right_bal"));
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    pickedItems.Add(FindItem("attack_punch_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("ShieldBanded"));
                        pickedItems.Add(FindItem("shield_slam_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    break;
                case "Sentry":
                    pickedItems.Add(FindItem("base_axe_right_bal"));
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    pickedItems.Add(FindItem("attack_punch_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("ShieldIronBuckler"));
                        pickedItems.Add(FindItem("shield_slam_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    break;
                // Savage and Pugilist have the same three claw items here and both get stance 5 in
                // GeneratePrefabs. Only the set name, and so the clone name and display suffix,
                // tells them apart.
                case "Savage":
                    pickedItems.Add(FindItem("dual_claws_attack_bal"));
                    pickedItems.Add(FindItem("dual_claws_kick_bal"));
                    pickedItems.Add(FindItem("dual_claws_pierce_bal"));
                    break;
                case "Pugilist":
                    pickedItems.Add(FindItem("dual_claws_attack_bal"));
                    pickedItems.Add(FindItem("dual_claws_kick_bal"));
                    pickedItems.Add(FindItem("dual_claws_pierce_bal"));
                    break;
                // Assassin and Cutthroat have identical items, but GeneratePrefabs gives Assassin
                // stance 5 and Cutthroat 0.
                case "Assassin":
                    pickedItems.Add(FindItem("dual_dagger_base_bal"));
                    pickedItems.Add(FindItem("dual_dagger_kick_bal"));
                    pickedItems.Add(FindItem("dual_dagger_slash_bal"));
                    break;
                case "Cutthroat":
                    pickedItems.Add(FindItem("dual_dagger_base_bal"));
                    pickedItems.Add(FindItem("dual_dagger_kick_bal"));
                    pickedItems.Add(FindItem("dual_dagger_slash_bal"));
                    break;
                // Dual-wield pattern also used by Icecrusher, Duelist, Berserker, Soulshreder,
                // Marauder, Mercenary and Fighter. The right weapon is always added. The left
                // weapon and its attacks are added unless the monster is Draugr_Elite, which gets
                // a kick instead.
                case "Brute":
                    pickedItems.Add(FindItem("base_mace_right_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("base_mace_left_bal"));
                        pickedItems.Add(FindItem("left_blunt_bal"));
                        pickedItems.Add(FindItem("left_specialBlunt_bal"));
                        pickedItems.Add(FindItem("dual_slashBLUNT_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    pickedItems.Add(FindItem("right_blunt_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("right_specialBlunt_bal"));
                    break;
                case "Icecrusher":
                    pickedItems.Add(FindItem("base_mace_frost_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("base_mace_left_frost_bal"));
                        pickedItems.Add(FindItem("left_blunt_bal"));
                        pickedItems.Add(FindItem("left_specialBlunt_bal"));
                        pickedItems.Add(FindItem("dual_slashBLUNT_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    pickedItems.Add(FindItem("right_blunt_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("right_specialBlunt_bal"));
                    break;
                case "Duelist":
                    pickedItems.Add(FindItem("base_sword_right_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("base_sword_left_bal"));
                        pickedItems.Add(FindItem("dual_pierce_bal"));
                        pickedItems.Add(FindItem("dual_pierce_slash_bal"));
                        pickedItems.Add(FindItem("left_blade_bal"));
                        pickedItems.Add(FindItem("left_special_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    break;
                case "Berserker":
                    pickedItems.Add(FindItem("base_axe_right_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("base_axe_left_bal"));
                        pickedItems.Add(FindItem("dual_slashSLASH_bal"));
                        pickedItems.Add(FindItem("left_blade_bal"));
                        pickedItems.Add(FindItem("left_special_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    break;
                case "Soulshreder":
                    pickedItems.Add(FindItem("base_curse_axe_right_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("base_curse_axe_left_bal"));
                        pickedItems.Add(FindItem("dual_slashSLASH_bal"));
                        pickedItems.Add(FindItem("left_blade_bal"));
                        pickedItems.Add(FindItem("left_special_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    break;
                // Two-handed sledge sets share the same three attacks and differ only in the base
                // weapon. Frozenhammer and Splasher below swap in the frost and poison sledges.
                case "Bonebreaker":
                    pickedItems.Add(FindItem("base_sledge_bal"));
                    pickedItems.Add(FindItem("twoHand_swingBlunt_bal"));
                    pickedItems.Add(FindItem("twoHand_slamBlunt_bal"));
                    pickedItems.Add(FindItem("twoHand_uppercutBlunt_bal"));
                    break;
                case "Frozenhammer":
                    pickedItems.Add(FindItem("base_sledge_frost_bal"));
                    pickedItems.Add(FindItem("twoHand_swingBlunt_bal"));
                    pickedItems.Add(FindItem("twoHand_slamBlunt_bal"));
                    pickedItems.Add(FindItem("twoHand_uppercutBlunt_bal"));
                    break;
                case "Splasher":
                    pickedItems.Add(FindItem("base_sledge_poison_bal"));
                    pickedItems.Add(FindItem("twoHand_swingBlunt_bal"));
                    pickedItems.Add(FindItem("twoHand_slamBlunt_bal"));
                    pickedItems.Add(FindItem("twoHand_uppercutBlunt_bal"));
                    break;
                // The two-handed sets have no Draugr_Elite branch, so every monster gets the same
                // items.
                case "Sailor":
                    pickedItems.Add(FindItem("base_anchor_bal"));
                    pickedItems.Add(FindItem("twoHand_spinBlunt_bal"));
                    pickedItems.Add(FindItem("twoHand_swingBlunt_bal"));
                    pickedItems.Add(FindItem("twoHand_spin_bal"));
                    pickedItems.Add(FindItem("twoHand_uppercutSlash_bal"));
                    pickedItems.Add(FindItem("twoHand_uppercutBlunt_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    break;
                case "Swordmaster":
                    pickedItems.Add(FindItem("base_bastard_bal"));
                    pickedItems.Add(FindItem("twoHand_sword_bal"));
                    pickedItems.Add(FindItem("twoHand_slash_bal"));
                    pickedItems.Add(FindItem("twoHand_Pierce_bal"));
                    pickedItems.Add(FindItem("twoHand_spin_bal"));
                    pickedItems.Add(FindItem("twoHand_uppercutSlash_bal"));
                    break;
                case "Blackblade":
                    pickedItems.Add(FindItem("base_bastard_poison_bal"));
                    pickedItems.Add(FindItem("twoHand_sword_bal"));
                    pickedItems.Add(FindItem("twoHand_slash_bal"));
                    pickedItems.Add(FindItem("twoHand_Pierce_bal"));
                    pickedItems.Add(FindItem("twoHand_spin_bal"));
                    pickedItems.Add(FindItem("twoHand_uppercutSlash_bal"));
                    break;
                case "Soulcalibur":
                    pickedItems.Add(FindItem("base_bastard_spirit_bal"));
                    pickedItems.Add(FindItem("twoHand_sword_bal"));
                    pickedItems.Add(FindItem("twoHand_slash_bal"));
                    pickedItems.Add(FindItem("twoHand_Pierce_bal"));
                    pickedItems.Add(FindItem("twoHand_spin_bal"));
                    pickedItems.Add(FindItem("twoHand_uppercutSlash_bal"));
                    break;
                // Reaper and Reaver below both use the spirit battleaxe with these same attacks.
                // They build identical item lists and differ only by name.
                case "Executioner":
                    pickedItems.Add(FindItem("base_battleaxe_bal"));
                    pickedItems.Add(FindItem("twoHand_swing_bal"));
                    pickedItems.Add(FindItem("twoHand_slash_bal"));
                    pickedItems.Add(FindItem("twoHand_uppercutSlash_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    break;
                case "Reaper":
                    pickedItems.Add(FindItem("base_battleaxe_spirit_bal"));
                    pickedItems.Add(FindItem("twoHand_swing_bal"));
                    pickedItems.Add(FindItem("twoHand_slash_bal"));
                    pickedItems.Add(FindItem("twoHand_uppercutSlash_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    break;
                case "Reaver":
                    pickedItems.Add(FindItem("base_battleaxe_spirit_bal"));
                    pickedItems.Add(FindItem("twoHand_swing_bal"));
                    pickedItems.Add(FindItem("twoHand_slash_bal"));
                    pickedItems.Add(FindItem("twoHand_uppercutSlash_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    break;
                case "Marauder":
                    pickedItems.Add(FindItem("base_knife_right_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("base_mace_left_bal"));
                        pickedItems.Add(FindItem("dual_slashSLASH_bal"));
                        pickedItems.Add(FindItem("left_blunt_bal"));
                        pickedItems.Add(FindItem("left_specialBlunt_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    break;
                case "Mercenary":
                    pickedItems.Add(FindItem("base_axe_right_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("base_mace_left_bal"));
                        pickedItems.Add(FindItem("dual_slashSLASH_bal"));
                        pickedItems.Add(FindItem("left_blunt_bal"));
                        pickedItems.Add(FindItem("left_specialBlunt_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    break;
                case "Fighter":
                    pickedItems.Add(FindItem("base_sword_right_bal"));
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("base_mace_left_bal"));
                        pickedItems.Add(FindItem("dual_slashSLASH_bal"));
                        pickedItems.Add(FindItem("left_blunt_bal"));
                        pickedItems.Add(FindItem("left_specialBlunt_bal"));
                    }
                    if (monsterName == "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    }
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    break;
                // The single-weapon sets from here to Thug add no left-hand item for any monster,
                // so Draugr_Elite gets the same items as the others.
                case "Warrior":
                    pickedItems.Add(FindItem("base_sword_right_bal"));
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("attack_punch_bal"));
                    break;
                case "Solider":
                    pickedItems.Add(FindItem("base_axe_right_bal"));
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    break;
                case "Bruiser":
                    pickedItems.Add(FindItem("base_mace_right_bal"));
                    pickedItems.Add(FindItem("right_blunt_bal"));
                    pickedItems.Add(FindItem("right_specialBlunt_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("attack_punch_bal"));
                    break;
                case "Thug":
                    pickedItems.Add(FindItem("base_knife_right_bal"));
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    break;
                // The shield pair is added first here. For every monster other than Draugr_Elite
                // the buckler therefore comes before the knife in the item array.
                case "Thief":
                    if (monsterName != "Draugr_Elite")
                    {
                        pickedItems.Add(FindItem("ShieldBronzeBuckler"));
                        pickedItems.Add(FindItem("shield_slam_bal"));
                    }
                    pickedItems.Add(FindItem("base_knife_right_bal"));
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("attack_punch_bal"));
                    break;
                // Scout, Stabber and Lightbringer add a left-hand item with no Draugr_Elite
                // branch, so an elite also gets its left-hand torch or sword.
                case "Scout":
                    pickedItems.Add(FindItem("base_axe_right_bal"));
                    pickedItems.Add(FindItem("base_torch_bal"));
                    pickedItems.Add(FindItem("left_blunt_bal"));
                    pickedItems.Add(FindItem("left_specialBlunt_bal"));
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    break;
                case "Stabber":
                    pickedItems.Add(FindItem("base_knife_right_bal"));
                    pickedItems.Add(FindItem("base_sword_left_bal"));
                    pickedItems.Add(FindItem("dual_slashSLASH_bal"));
                    pickedItems.Add(FindItem("left_blade_bal"));
                    pickedItems.Add(FindItem("left_special_bal"));
                    pickedItems.Add(FindItem("right_blade_bal"));
                    pickedItems.Add(FindItem("right_special_bal"));
                    break;
                // Two torch items, one of them the right-hand torch, with blunt attacks on both
                // sides.
                case "Lightbringer":
                    pickedItems.Add(FindItem("base_torch_right_bal"));
                    pickedItems.Add(FindItem("base_torch_bal"));
                    pickedItems.Add(FindItem("dual_slashBLUNT_bal"));
                    pickedItems.Add(FindItem("left_blunt_bal"));
                    pickedItems.Add(FindItem("left_specialBlunt_bal"));
                    pickedItems.Add(FindItem("right_blunt_bal"));
                    pickedItems.Add(FindItem("attack_kick_unarmed_bal"));
                    pickedItems.Add(FindItem("right_specialBlunt_bal"));
                    break;
            }

            // Drops every lookup that found nothing. Example: if the pool lacks firebomb_bal, a
            // Pyromancer set keeps its other items and just loses that one, without any warning.
            var usableItems = new List<GameObject>();
            foreach (GameObject item in pickedItems)
            {
                if (item != null)
                {
                    usableItems.Add(item);
                }
            }
            // The array is built after filtering, so its length counts found items only; an empty
            // array is a valid result.
            itemSet.m_items = usableItems.ToArray();
            return itemSet;
        }

        /// <summary>
        /// Picks the heal item by a case-sensitive substring test on the monster name. Goblin is
        /// tested last, so a name containing both words gets the goblin heal. Examples:
        /// Draugr_Ranged gives heal_draugr_bal, GoblinShaman gives heal_goblin_bal and Skeleton
        /// gives heal_base_bal.
        /// </summary>
        private string getHealName(string monsterName)
        {
            string healName = "heal_base_bal";
            if (monsterName.Contains("Draugr"))
            {
                healName = "heal_draugr_bal";
            }
            if (monsterName.Contains("Goblin"))
            {
                healName = "heal_goblin_bal";
            }
            return healName;
        }

        /// <summary>
        /// Exact, case-sensitive name match on the pool, skipping null entries. The first match
        /// wins if names repeat. Returns null when setup was given null or nothing matches.
        /// </summary>
        private GameObject FindItem(string name)
        {
            if (items == null)
                return null;
            return items.Find(x => x != null && x.name == name);
        }

        /// <summary>
        /// Appends the right item and, when left is not the empty string, the left item to the
        /// given list, then returns that same list. An item FindItem cannot find is appended as
        /// null.
        /// </summary>
        private List<GameObject> FindAttackForHands(List<GameObject> pickedItems, string right, string monsterName = "", string left = "")
        {
            pickedItems.Add(FindItem(right));
            if (left != "")
            {
                pickedItems.Add(FindItem(left));
            }
            return pickedItems;
        }

        /// <summary>
        /// UnityEngine.Random.Range with int arguments excludes the upper bound, so rnd is 0 to 3
        /// and each of the four names is equally likely.
        /// </summary>
        private string FindRandomRight()
        {
            string[] rights = { "base_axe_right", "base_knife_right", "base_mace_right", "base_sword_right" };
            int rnd = UnityEngine.Random.Range(0, rights.Length);
            return rights[rnd];
        }

        /// <summary>
        /// Same draw as FindRandomRight, over the four left-hand names.
        /// </summary>
        private string FindRandomLeft()
        {
            string[] lefts = { "base_axe_left", "base_knife_left", "base_mace_left", "base_sword_left" };
            int rnd = UnityEngine.Random.Range(0, lefts.Length);
            return lefts[rnd];
        }
    }
}
