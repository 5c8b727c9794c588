/*
 * Holds event name strings, currently the one for game start.
 */
namespace Com.AlnoDex.Hole 
{
    public class MesgEvent
    {
        public const string Game_Start = "GameStart";
    }
}
