/*
 * Sends an outgoing SPacket through SDKHandler as raw bytes. Before sending, it logs the packet's
 * message id and source id and sets SubCommand to 1.
 */
using System;
using EvroVio.Net;
using UnityEngine;

/// <summary>平台网络SDK</summary>
public class PlatformNet
{
    /// <summary>接收网络数据监听</summary>
    public static Action<SReadPacket> ReceiveCallBack;

    /// <summary>发送网络数据.</summary>
    /// <param name="packet">Packet.</param>
    public static void SendMessage(SPacket packet)
    {
        Debug.Log("Send Msg : " + packet.MesgId + "," + packet.Srcid);
        packet.SubCommand = 1;
        SDKHandler.Instance.SendNetMsg(packet.PacketBytes);
    }
}
