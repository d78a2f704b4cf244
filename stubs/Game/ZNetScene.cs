// Stand-in for the game's ZNetScene (not the game): the list of prefabs that can be spawned.
using System.Collections.Generic;
using UnityEngine;

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    public List<GameObject> m_prefabs = new List<GameObject>();

    public void Awake()
    {
        instance = this;
    }

    /// <summary>The prefab of that name, or null.</summary>
    public GameObject GetPrefab(string name)
    {
        return m_prefabs.Find(prefab => prefab != null && prefab.name == name);
    }
}
