// Stand-in for the game's VisEquipment (not the game): the hand attach points; no equipment shown.
using UnityEngine;

public class VisEquipment : MonoBehaviour
{
    public Transform m_leftHand;
    public Transform m_rightHand;
}
