// Stand-in for the game's HitData (not the game): a hit's damage, push force and attacker.
using System;

/// <summary>
/// Carries a hit's per-type damage, push force and attacker; the DamageModifier enum and
/// DamageModifiers struct are plain data that nothing in this class applies to the damage.
/// </summary>
public class HitData
{
    [Serializable]
    public struct DamageTypes
    {
        public float m_damage;
        public float m_blunt;
        public float m_slash;
        public float m_pierce;
        public float m_chop;
        public float m_pickaxe;
        public float m_fire;
        public float m_frost;
        public float m_lightning;
        public float m_poison;
        public float m_spirit;

        /// <summary>Every damage type, summed.</summary>
        public float GetTotalDamage()
        {
            return m_damage + m_blunt + m_slash + m_pierce + m_chop + m_pickaxe + m_fire + m_frost + m_lightning + m_poison + m_spirit;
        }
    }

    public enum DamageModifier
    {
        Normal,
        Resistant,
        Weak,
        Immune,
        Ignore,
        VeryResistant,
        VeryWeak
    }

    [Serializable]
    public struct DamageModifiers
    {
        public DamageModifier m_blunt;
        public DamageModifier m_slash;
        public DamageModifier m_pierce;
        public DamageModifier m_chop;
        public DamageModifier m_pickaxe;
        public DamageModifier m_fire;
        public DamageModifier m_frost;
        public DamageModifier m_lightning;
        public DamageModifier m_poison;
        public DamageModifier m_spirit;
    }

    public DamageTypes m_damage;
    public float m_pushForce;

    // The game keeps the attacker's ZDO id; here the character itself.
    private Character m_attacker;

    public void SetAttacker(Character attacker) => m_attacker = attacker;
    public Character GetAttacker() => m_attacker;
    public float GetTotalDamage() => m_damage.GetTotalDamage();
}
