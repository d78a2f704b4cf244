using System.Reflection;
using UnityEngine;

/// <summary>
/// Bundled prefabs carry placeholder effect prefabs named after the game's. Each is swapped for
/// the game's prefab of the same name in ZNetScene, where the game has one.
/// </summary>
public class FxReplacment
{
    /// <summary>
    /// Swaps the effects in the effect lists of the item's shared data.
    /// </summary>
    public void ReplaceOnItem(GameObject item)
    {
        ItemDrop itemDrop = item != null ? item.GetComponent<ItemDrop>() : null;
        if (itemDrop == null || itemDrop.m_itemData == null || itemDrop.m_itemData.m_shared == null)
            return;

        ReplaceInEffectLists(itemDrop.m_itemData.m_shared);
    }

    /// <summary>
    /// Swaps the effects in the effect lists of every component on the object and its children.
    /// </summary>
    public void ReplaceOnObject(GameObject gameObject)
    {
        if (gameObject == null)
            return;

        foreach (MonoBehaviour component in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
        {
            ReplaceInEffectLists(component);
        }
    }

    private static void ReplaceInEffectLists(object owner)
    {
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (field.FieldType == typeof(EffectList))
                Replace((EffectList)field.GetValue(owner));
        }
    }

    private static void Replace(EffectList effects)
    {
        if (effects == null || effects.m_effectPrefabs == null || ZNetScene.instance == null)
            return;

        foreach (EffectList.EffectData effect in effects.m_effectPrefabs)
        {
            if (effect == null || effect.m_prefab == null)
                continue;

            GameObject gamePrefab = ZNetScene.instance.m_prefabs.Find(x => x != null && x.name == effect.m_prefab.name);
            if (gamePrefab != null)
                effect.m_prefab = gamePrefab;
        }
    }
}
