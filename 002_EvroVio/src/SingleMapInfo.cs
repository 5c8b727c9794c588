/*
 * Serializable data classes for single-player progress. One record is per map, one is per skin,
 * and the player record holds lists of both plus the current skin IDs. Each ToString flattens its
 * fields into one line of text for logs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关于单机的数据类
/// </summary>
[Serializable]
public class SingleMapInfo
{
    public int map_id;
    //int map_id: 表示用那个地图样式显示的地图
    public int map_high;
    //int map_high: 这张地图历史最高分

    public override string ToString()
    {
        return $"map_id: {map_id}, high: {map_high}";
    }
}
[Serializable]
public class SingleSkinInfo
{
    public int skin_id;
    public int skin_level;
    public int skin_ability;
    public int skin_lock; //1是锁，0是非锁

    public override string ToString()
    {
        return $"id:{skin_id}, level: {skin_level}, ability:{skin_ability}, lock:{skin_lock}";
    }
}

[Serializable]
public class SingleInfo
{
    public int player_level;
    //int player_level: player的当前等级
    public int exp;
    //int exp: player当前经验
    public int high_score;
    //int high_score: 当前历史分数
    public int history_high_score;
    //历史纪录 最高历史分数
    public int gold;
    //int gold: 金币数
    public int level;
    //int level: 游戏最面的等级数
    public List<int> cur_skins = new List<int>();   //int cur_skin: 当前角色
    public List<SingleMapInfo> maps = new List<SingleMapInfo>();
    public List<SingleSkinInfo> skins = new List<SingleSkinInfo>();

    public override string ToString()
    {
        string strSkins = String.Empty;

        // Each ID is preceded by a comma, so IDs 3 and 5 give ",3,5".
        foreach (var item in cur_skins)
        {
            strSkins = strSkins + "," + item.ToString();
        }

        string strMaps = String.Empty;

        // Entries are joined with no separator, so two maps read "map_id: 1, high: 10map_id: 2,
        // high: 20".
        foreach (var item in maps)
        {
            strMaps += item.ToString();
        }

        string strOtherSkins = String.Empty;
        
        foreach (var item in skins)
        {
            strOtherSkins += item.ToString();
        }

        return $"player_level:{player_level}, exp:{exp}, h_score:{high_score}, gold:{gold}, level:{level}, cur_skins:{strSkins}, maps:{strMaps}, skins:{strOtherSkins}";
    }
}
