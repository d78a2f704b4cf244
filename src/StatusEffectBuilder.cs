using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the plugin's own status effects. The shield status gets its visual effect later, once
/// the scene's prefabs hold the bundle's prefabs.
/// </summary>
public class StatusEffectBuilder
{
    public const string ShieldStatusName = "Shield_MonsterRandomizer";
    /// <summary>
    /// Bundle prefab shown while the shield holds.
    /// </summary>
    private const string ShieldVisualName = "Protect_guardian";

    public List<StatusEffect> statusEffects = new List<StatusEffect>();

    /// <summary>
    /// Names the status by object name and m_name, so ObjectDB lookups by either find it.
    /// </summary>
    public void setShieldStatus(SE_LevelShield shieldStatus, Sprite icon)
    {
        if (shieldStatus == null)
            return;

        shieldStatus.name = ShieldStatusName;
        shieldStatus.m_name = ShieldStatusName;
        shieldStatus.m_icon = icon;
        statusEffects.Add(shieldStatus);
    }

    /// <summary>
    /// Looks the visual up by exact name in the list it is handed. A missing visual leaves the
    /// status without one.
    /// </summary>
    public static void setupVisualsForStatus(StatusEffect status, List<GameObject> prefabs)
    {
        if (status == null || prefabs == null)
            return;

        GameObject visual = prefabs.Find(x => x != null && x.name == ShieldVisualName);
        if (visual == null)
        {
            Debug.LogWarning("LorvoRa: visual for " + status.m_name + " not found: " + ShieldVisualName);
            return;
        }

        status.m_startEffects.m_effectPrefabs = new[]
        {
            new EffectList.EffectData { m_prefab = visual, m_enabled = true, m_attach = true }
        };
    }
}

/// <summary>
/// The shield that protecting casters put on their allies.
/// </summary>
public class SE_LevelShield : StatusEffect
{
}
