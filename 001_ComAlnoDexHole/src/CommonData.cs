/*
 * Holds tuning constants such as speeds, the arena bound and the revival delay, and static match
 * state shared by every script.
 */
namespace Com.AlnoDex.Hole
{
    public class CommonData
    {
        //基础速度
        public const float MinMoveSpeed = 10;
        //增加速度
        public const float AddMoveSpeed = 0.5f;
        //边界距离
        public const float BoundaryDistance = 124.5f;
        //可吃到的距离
        public const float EateDistance = 40f;
        //复活时间
        public const float ResurrectionTime = 5;
        //当前游戏模式
        public static int GameMode = 1;
        //生成对局玩家数据
        public static HoleMatchData MatchData = new HoleMatchData();
        //游戏开始
        public static bool GameStart = false;

        //工厂AI标示
        public static string AiFlag = "2001";
   }
}
