// Stand-in for the game's StatusEffect (not the game): name, icon and start effects; no effect logic.
using UnityEngine;

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public Sprite m_icon;
    public EffectList m_startEffects = new EffectList();
}
