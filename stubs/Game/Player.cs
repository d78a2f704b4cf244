// Stand-in for the game's Player (not the game): a Humanoid that is a player.
public class Player : Humanoid
{
    public override bool IsPlayer() => true;
}
