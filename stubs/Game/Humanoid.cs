// Stand-in for the game's Humanoid (not the game): a character's gear lists and item sets.
using System;
using UnityEngine;

public class Humanoid : Character
{
    [Serializable]
    public class ItemSet
    {
        public string m_name = "";
        public GameObject[] m_items = new GameObject[0];
    }

    public GameObject[] m_defaultItems = new GameObject[0];
    public GameObject[] m_randomArmor = new GameObject[0];
    public GameObject[] m_randomShield = new GameObject[0];
    public GameObject[] m_randomWeapon = new GameObject[0];
    public ItemSet[] m_randomSets = new ItemSet[0];
    public ItemDrop m_unarmedWeapon;
}
