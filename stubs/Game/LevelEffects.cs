// Stand-in for the game's LevelEffects (not the game): per-level looks of a creature; nothing is applied.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelEffects : MonoBehaviour
{
    [Serializable]
    public class LevelSetup
    {
        public float m_scale = 1f;
        public float m_saturation;
        public float m_hue;
        public float m_value;
        public bool m_setEmissiveColor;
        public Color m_emissiveColor = Color.white;
        public GameObject m_enableObject;
    }

    public List<LevelSetup> m_levelSetups = new List<LevelSetup>();
    public Renderer m_mainRender;
    public Character m_character;
}
