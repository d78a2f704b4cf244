// Stand-in for the game's Game (not the game): the in-game session object.
using UnityEngine;

public class Game : MonoBehaviour
{
    public static Game instance;

    public void Awake()
    {
        instance = this;
    }
}
