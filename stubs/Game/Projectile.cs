// Stand-in for the game's Projectile (not the game): only its hit effects; no flight.
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public EffectList m_hitEffects = new EffectList();
}
