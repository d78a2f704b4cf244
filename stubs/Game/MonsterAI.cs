// Stand-in for the game's MonsterAI (not the game): only the attack interval; no AI.
using UnityEngine;

public class MonsterAI : MonoBehaviour
{
    public float m_minAttackInterval;

    public void Awake()
    {
        // The game's AI setup is not rebuilt; this exists so that patches on it run.
    }
}
