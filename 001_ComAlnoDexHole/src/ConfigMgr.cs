/*
 * Holds every config table as a static dictionary of rows keyed by their first column, filled from
 * CSV resources by Init. Init must run before buildings wake and holes call SetHole. Until then
 * lookups find nothing, so buildings keep a score of 1 and holes keep their level 1 radius.
 */
using System;
using System.Collections.Generic;
using EvroVio;
using UnityEngine;

namespace Com.AlnoDex.Hole
{
    public class ConfigMgr
    {
        //配置文件
        public static Dictionary<string, string[]> ScoreConfig = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> HoleLevelConfig = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> UserLevelConfig = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> CameraConfig = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> ClassicRobotConfig = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> SkinConfig = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> LoadingTips = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> ScenesConfig = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> AiConfig = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> UmengEvent = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> ClassicReward = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> SurvivalReward = new Dictionary<string, string[]>();
        public static Dictionary<string, string[]> PersonReward = new Dictionary<string, string[]>();

        public static string[] Names;


        public static void Init()
        {
            // Only these four tables and the name list are loaded; the other dictionaries remain
            // the empty ones created above.
            ScoreConfig = CSVHelper.Read("Config/score");
            HoleLevelConfig = CSVHelper.Read("Config/holeLevel");
            SkinConfig = CSVHelper.Read("Config/skin");
            AiConfig = CSVHelper.Read("Config/ai");
            // One name per line; a trailing newline leaves an empty last entry.
            Names = SResources.Load<TextAsset>("Config/playerNeme").text.Split('\n');
        }
    }
}
