/*
 * Serializable plain record of one player, with a ToString listing each field as name and value.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerInfo
{
    public string uid;
    public string name;
    public int sex;
    public string headImg;
    public bool isRobot;

    public override string ToString()
    {
        return "uid: " + uid + ",name: " + name + ",sex: " + sex + ",headImg: " + headImg+",isRobot:"+isRobot;
    }
}
