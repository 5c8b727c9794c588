/*
 * Receives the Android host callbacks that PlatformSDK's constructor registers and hands each one
 * to SDKHandler. For a network packet, the Java object's Buffer field is converted to a byte array
 * and parsed into an SReadPacket. Emoji ids are passed on as strings, and a game restart is
 * reported as SetRestart(0).
 */
using System;
using EvroVio.Api;
using EvroVio.Net;
using UnityEngine;

public class SDKCallbackListener : AndroidJavaProxy
{
    public SDKCallbackListener() : base("mobi.alnodex.littlegamecenter.unity.activity.SDKCallbackListener")
    {
    }

    public void OnReceiveNetMsg(AndroidJavaObject data)
    {
        var buffer = data.Get<AndroidJavaObject>("Buffer");
        var msg = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(buffer.GetRawObject());
        Debug.Log("OnReceiveNetMsg: " + new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds + "," + msg);
        var p = new SReadPacket(msg);
        Debug.Log("Rec Msg : " + p.MesgId + "," + p.Srcid);
        SDKHandler.Instance.AddRecNetData(p);
    }

    public void OnReveiveEmoji(string id)
    {
        Debug.Log("OnReveiveEmoji : " + id);
        SDKHandler.Instance.AddEmojiData(id);
    }

    public void OnGameRestart()
    {
        SDKHandler.Instance.SetRestart(0);
    }
}
