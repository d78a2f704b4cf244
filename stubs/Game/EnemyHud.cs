// Stand-in for the game's EnemyHud (not the game): huds copied from the templates under HudRoot.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Keeps one hud per character in m_huds: ShowHud copies the boss or regular template found under
/// HudRoot at Awake, and UpdateHuds shows each hud's level_2 child only at level 2 and removes huds
/// whose character has been destroyed.
/// </summary>
public class EnemyHud : MonoBehaviour
{
    public class HudData
    {
        public Character m_character;
        public bool m_isMount;
        public float m_hoverTimer;
        public GameObject m_gui;
        public GuiBar m_healthFast;
        public Transform m_level2;
    }

    public static EnemyHud instance;

    public GameObject m_hudRoot;
    public GameObject m_baseHud;
    public GameObject m_baseHudBoss;
    public float m_hoverShowDuration = 60f;
    public Dictionary<Character, HudData> m_huds = new Dictionary<Character, HudData>();

    public void Awake()
    {
        instance = this;
        m_hudRoot = FindChild("HudRoot");
        m_baseHud = FindChild("HudRoot/HudBase");
        m_baseHudBoss = FindChild("HudRoot/HudBaseBoss");
    }

    private GameObject FindChild(string path)
    {
        Transform child = transform.Find(path);
        return child != null ? child.gameObject : null;
    }

    /// <summary>Copies the hud template (the boss one for a boss) under HudRoot, once per character.</summary>
    public void ShowHud(Character c)
    {
        if (c == null || m_huds.ContainsKey(c)) return;
        GameObject template = c.IsBoss() ? m_baseHudBoss : m_baseHud;
        if (template == null || m_hudRoot == null) return;

        GameObject gui = Instantiate(template, m_hudRoot.transform);
        gui.SetActive(true);
        Transform healthFast = gui.transform.Find("Health/health_fast");
        m_huds.Add(c, new HudData
        {
            m_character = c,
            m_gui = gui,
            m_hoverTimer = 0f,
            m_healthFast = healthFast != null ? healthFast.GetComponent<GuiBar>() : null,
            m_level2 = gui.transform.Find("level_2")
        });
    }

    /// <summary>The game's part: its own star marker at level 2; huds of destroyed characters removed.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateHuds()
    {
        foreach (KeyValuePair<Character, HudData> pair in m_huds.ToList())
        {
            HudData hud = pair.Value;
            if (pair.Key == null)
            {
                if (hud?.m_gui != null) Destroy(hud.m_gui);
                m_huds.Remove(pair.Key);
                continue;
            }

            if (hud?.m_level2 != null) hud.m_level2.gameObject.SetActive(pair.Key.GetLevel() == 2);
        }
    }
}
