/*
 * Registers item prefabs, recipes and status effects into the shared ObjectDB instance and skips
 * any entry that is already present. Each public list method loops and hands every element to a
 * private single-add method. Each single add first checks that ObjectDB is ready and returns
 * silently if it is not. Items are also written into ObjectDB's private hash table through
 * reflection, so lookups by name hash can find them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorvoRa
{
    public class DatabaseAddMethods
    {
        public void AddItems(List<GameObject> items)
        {
            foreach (GameObject item in items)
            {
                AddItem(item);
            }
        }
        public void AddRecipes(List<Recipe> recipes)
        {
            foreach (Recipe recipe in recipes)
            {
                AddRecipe(recipe);
            }
        }
        public void AddStatuseffects(List<StatusEffect> statusEffects)
        {
            foreach (StatusEffect status in statusEffects)
            {
                AddStatus(status);
            }
        }

        private bool IsObjectDBValid()
        {
            // Ready means the instance exists, its item and recipe lists are both non-empty, and
            // the "Amber" prefab resolves; if any check fails, every add is skipped without a log.
            return ObjectDB.instance != null && ObjectDB.instance.m_items.Count != 0 && ObjectDB.instance.m_recipes.Count != 0 && ObjectDB.instance.GetItemPrefab("Amber") != null;
        }
        private void AddStatus(StatusEffect status)
        {
            if (!IsObjectDBValid()) return;

            if (status != null)
            {
                // Duplicates are detected by name, so a different object with an already
                // registered name is not added.
                if (ObjectDB.instance.m_StatusEffects.Find(x => x.name == status.name) == null)
                {
                    ObjectDB.instance.m_StatusEffects.Add(status);
                }
            }
            else
            {
                Debug.LogError("LorvoRa:  Status not found");
            }
        }
        private void AddRecipe(Recipe recipe)
        {
            if (!IsObjectDBValid()) return;

            if (recipe != null)
            {
                // A recipe counts as a duplicate when ObjectDB already has a recipe for the same
                // crafted item data, whatever the recipe's own name.
                if (ObjectDB.instance.GetRecipe(recipe.m_item.m_itemData) == null)
                {
                    ObjectDB.instance.m_recipes.Add(recipe);
                }
            }
            else
            {
                Debug.LogError("LorvoRa:  Recipe not found");
            }
        }

       
        private void AddItem(GameObject newPrefab)
        {
            if (!IsObjectDBValid()) return;

            // Only prefabs carrying an ItemDrop are accepted; the others are logged and skipped.
            ItemDrop itemDrop = newPrefab.GetComponent<ItemDrop>();
            if (itemDrop != null)
            {
                if (ObjectDB.instance.GetItemPrefab(newPrefab.name) == null)
                {
                    ObjectDB.instance.m_items.Add(newPrefab);
                    // Adding to m_items alone leaves the private name-hash dictionary unaware of
                    // the prefab, so the dictionary is fetched by reflection and updated as well.
                    var m_itemByHash = (Dictionary<int, GameObject>)typeof(ObjectDB).GetField("m_itemByHash", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ObjectDB.instance);
                    // The indexer assignment overwrites an existing key instead of throwing on a
                    // hash collision.
                    m_itemByHash[newPrefab.name.GetHashCode()] = newPrefab;
                }
            }
            else
            {
                Debug.LogError("LorvoRa:  " + newPrefab.name + " - ItemDrop not found on prefab");
            }
        }
        

    }

}
