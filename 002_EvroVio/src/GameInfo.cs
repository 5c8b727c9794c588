/*
 * Plain data record describing one game session, with IDs, settings, scores and a list of players.
 * ToString joins the fields, then each player's own text, for logging.
 */
using System.Collections.Generic;
using UnityEngine;


public class GameInfo
{
    public string uid;
    public string gameId;
    public string gameName;
    public string screen_orientation;
    public string pkId;
    public string gameType;
    public string gamePath;
    public int gameScore;
    public bool gameVoice;
    public string ip;
    public string singleGame;
    public int win_cnt;
    public int stageRank;
    public bool fromGo;
    public bool isTeam;
    public string roomId;
    public string multiGameId;
    public string platform_cal;
    public string gameShowAd;

    public override string ToString()
    {
        var str = "uid: " + uid + ",gameId: " + gameId + ",gameName: " + gameName + ",screen_orientation:" + screen_orientation + ",pkId:" + pkId + ",gameType:" + gameType + ",gamePath :" + gamePath + ",gameScore:" + gameScore + ",gameVoice:" + gameVoice + ",ip:" + ip + ",singleGame:" + singleGame + ",win_cnt:" + win_cnt + ",stageRank:" + stageRank + ",fromGo:" + fromGo + ",roomId:" + roomId + ",multiGameId:" + multiGameId;
        // Player strings are appended one after another with no separator.
        foreach(PlayerInfo info in userDate)
        {
            str += info.ToString();
        }
        return str;
    }

    /// <summary>
    /// Starts as an empty list, so ToString loops over nothing when no players are added.
    /// </summary>
    public List<PlayerInfo> userDate = new List<PlayerInfo>();
}
