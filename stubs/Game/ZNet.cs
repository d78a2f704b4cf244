// Stand-in for the game's ZNet (not the game): only whether this is a dedicated server.
using UnityEngine;

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    public static bool m_isDedicated;

    public void Awake()
    {
        instance = this;
    }

    public bool IsDedicated()
    {
        return m_isDedicated;
    }
}
