// Stand-in for the game's Recipe (not the game): the item a recipe makes.
using UnityEngine;

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
}
