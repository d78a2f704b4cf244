// Stand-in for the game's Character (not the game): faction, level, health and taking a hit.
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public enum Faction
    {
        Players,
        AnimalsVeg,
        ForestMonsters,
        Undead,
        Demon,
        MountainMonsters,
        SeaMonsters,
        PlainsMonsters,
        Boss,
        MistlandsMonsters,
        Dverger
    }

    public string m_name = "";
    public Faction m_faction;
    public bool m_boss;
    public int m_level = 1;
    public float m_health = 10f;
    public Animator m_animator;
    public HitData.DamageModifiers m_damageModifiers;

    protected virtual void Awake()
    {
        m_animator = GetComponentInChildren<Animator>();
    }

    public int GetLevel() => m_level;
    public void SetLevel(int level) => m_level = level;
    public bool IsBoss() => m_boss;
    public virtual bool IsPlayer() => false;
    public float GetHealth() => m_health;

    /// <summary>Takes the hit's total damage off the health (the game also applies modifiers).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Damage(long sender, HitData hit)
    {
        if (hit == null) return;
        m_health -= hit.GetTotalDamage();
    }
}
