/*
 * Holds two thread-safe queues and a restart flag. Host callbacks on any thread only enqueue or
 * set the flag, and Update on the main thread drains them in order: the restart first, then every
 * packet to PlatformNet.ReceiveCallBack, then every emoji to ReceiveEmojiCallBack. Init must run
 * before any SDK use; on other platforms SDK stays null.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using EvroVio;
using EvroVio.Api;
using EvroVio.Lua;
using EvroVio.Net;
using UnityEngine;

/// <summary>
/// Joins the game to the host app: picks the platform SDK, starts the Lua game, and hands what the
/// host sends from any thread (packets, emoji, restarts) to the game on the main thread.
/// </summary>
public class SDKHandler : UnitySingleton<SDKHandler>
{
    public static Action ExitGameBtnCallback;
    public static Action GoOnBtnCallback;
    public static Action<string> ReceiveEmojiCallBack;

    public ISDK SDK { get; private set; }

    private readonly ConcurrentQueue<SReadPacket> netData = new ConcurrentQueue<SReadPacket>();
    private readonly ConcurrentQueue<string> emojiData = new ConcurrentQueue<string>();
    private int restart;

    public void Init()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            SDK = new PlatformSDK();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            SDK = new IOSSDK();
        }
    }

    public void StartLuaGame()
    {
        UnitySingleton<LuaManager>.Instance.DoString("Main");
    }

    public GameInfo GetGameInfo()
    {
        return SDK == null ? null : JsonUtility.FromJson<GameInfo>(SDK.GetGameInfo());
    }

    public void SetRestart(int arg)
    {
        // Several restarts before the next Update collapse into one StartLuaGame.
        Interlocked.Exchange(ref restart, 1);
    }

    public void AddRecNetData(SReadPacket packet)
    {
        netData.Enqueue(packet);
    }

    public void AddEmojiData(string emoji)
    {
        emojiData.Enqueue(emoji);
    }

    public void SendNetMsg(byte[] msg)
    {
        SDK?.SendNetMsg(msg);
    }

    private void Update()
    {
        // Exchange reads and clears the flag in one step, so a restart set on another thread
        // meanwhile is kept for the next frame.
        if (Interlocked.Exchange(ref restart, 0) == 1)
        {
            StartLuaGame();
        }
        while (netData.TryDequeue(out SReadPacket packet))
        {
            // A packet or emoji that arrives with no callback set is dequeued and dropped.
            PlatformNet.ReceiveCallBack?.Invoke(packet);
        }
        while (emojiData.TryDequeue(out string emoji))
        {
            ReceiveEmojiCallBack?.Invoke(emoji);
        }
    }
}
