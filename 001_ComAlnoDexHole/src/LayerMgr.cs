/*
 * Unity layer indices for buildings, hole triggers and players.
 */
namespace Com.AlnoDex.Hole
{
    public class LayerMgr
    {
        public const int Building = 8;
        public const int Trigger = 9;
        public const int Player = 10;

    }
}
