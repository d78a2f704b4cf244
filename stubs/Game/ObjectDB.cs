// Stand-in for the game's ObjectDB (not the game): the item, recipe and status effect database.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    // Items by name.GetHashCode(); private as in the game, mods write it by reflection.
    private Dictionary<int, GameObject> m_itemByHash = new Dictionary<int, GameObject>();

    public void Awake()
    {
        instance = this;
        UpdateItemHashes();
    }

    /// <summary>Takes copies of the other database's lists, as the game's menu does.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CopyOtherDB(ObjectDB other)
    {
        m_items = new List<GameObject>(other.m_items);
        m_recipes = new List<Recipe>(other.m_recipes);
        m_StatusEffects = new List<StatusEffect>(other.m_StatusEffects);
        UpdateItemHashes();
    }

    public void UpdateItemHashes()
    {
        m_itemByHash.Clear();
        foreach (GameObject item in m_items)
        {
            if (item != null) m_itemByHash[item.name.GetHashCode()] = item;
        }
    }

    public GameObject GetItemPrefab(string name)
    {
        if (name == null) return null;
        return m_itemByHash.TryGetValue(name.GetHashCode(), out GameObject item) ? item : null;
    }

    /// <summary>The recipe whose item has the same shared name as the given item.</summary>
    public Recipe GetRecipe(ItemDrop.ItemData item)
    {
        if (item == null || item.m_shared == null) return null;
        foreach (Recipe recipe in m_recipes)
        {
            if (recipe == null || recipe.m_item == null || recipe.m_item.m_itemData?.m_shared == null) continue;
            if (recipe.m_item.m_itemData.m_shared.m_name == item.m_shared.m_name) return recipe;
        }

        return null;
    }
}
