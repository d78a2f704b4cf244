// Stand-in for the game's GuiBar (not the game): a hud bar, only as a component to find; no drawing.
using UnityEngine;

public class GuiBar : MonoBehaviour
{
}
