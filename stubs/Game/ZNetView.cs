// Stand-in for the game's ZNetView (not the game): the link from an object to its ZDO.
using UnityEngine;

public class ZNetView : MonoBehaviour
{
    /// <summary>Set by the game before it re-creates an object from a stored ZDO.</summary>
    public static ZDO m_initZDO;

    public ZDO m_zdo;

    public void Awake()
    {
        if (m_initZDO != null)
        {
            m_zdo = m_initZDO;
            m_initZDO = null;
        }
        else if (m_zdo == null)
        {
            m_zdo = new ZDO();
        }
    }
}
