/*
 * Lists the game's modes; the only one here, KillAnotherOne, has the value 1.
 */
namespace Com.AlnoDex.Hole
{
    public enum GameMode
    {
        KillAnotherOne = 1
    }
}
