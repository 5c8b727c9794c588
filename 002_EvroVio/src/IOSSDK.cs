/*
 * Implements ISDK on iOS by forwarding each call to C functions linked into the app itself, which
 * is what the "__Internal" DllImport target means. Outgoing requests are direct calls. Incoming
 * packets, emoji and restart signals travel the other way, through three function pointers that
 * the constructor registers with native code. Each of those callbacks hands its data to
 * SDKHandler.Instance. An instance must therefore be constructed before native code can deliver
 * anything, and there is nothing for GetNetMsg to poll.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using AOT;
using EvroVio.Api;
using EvroVio.Net;
using UnityEngine;

/// <summary>
/// All of the class's state sits in static fields. Constructing a second instance registers fresh
/// delegates with native code and replaces the stored ones.
/// </summary>
public class IOSSDK : ISDK
{
    /// <summary>
    /// Native code delivers an incoming packet as a pointer to len bytes. receiveMsgHandler copies
    /// those bytes and then releases the buffer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ReceiveMsgHandler(IntPtr data, int len);
    
    /// <summary>
    /// Native code passes the emoji payload as a C string. The marshaler turns it into a managed
    /// string before receiveEmojiHandler runs.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ReceiveEmojiHandler(string data);

    /// <summary>
    /// Carries a single int that is passed unchanged to SDKHandler.SetRestart.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void RestartHandler(int arg);
    
    #region Dll Define
    /// <summary>
    /// Declared but never called here; game data comes from Elravex_GetGameData instead.
    /// </summary>
    [DllImport("__Internal")]
    private static extern string getGameInfo(byte[] data, int length);

    /// <summary>
    /// Receives the function pointer for the packet callback. Only the constructor calls this and
    /// the next two registration functions.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void initNetMsgCallback(IntPtr handler);
    
    [DllImport("__Internal")]
    private static extern void initEmojiCallback(IntPtr handler);

    [DllImport("__Internal")]
    private static extern void initRestartHandler(IntPtr handler);

    /// <summary>
    /// Supplies the string that GetGameInfo logs and returns without parsing.
    /// </summary>
    [DllImport("__Internal")]
    private static extern string Elravex_GetGameData();

    [DllImport("__Internal")]
    private static extern void Elravex_OpenExitWindow(string context);
    
    [DllImport("__Internal")]
    private static extern void Elravex_ExitGame(string info, string gameType);

    [DllImport("__Internal")]
    private static extern int Elravex_GetNetSpeed();

    [DllImport("__Internal")]
    private static extern void Elravex_ShowUserInfo(string userid);

    /// <summary>
    /// The byte count is passed separately because a byte[] reaches native code as a bare pointer,
    /// with no length attached.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void Elravex_SendNetMsg(byte[] data, int length);

    [DllImport("__Internal")]
    private static extern void Elravex_SendEmojiData(string emoji, string targetId);

    [DllImport("__Internal")]
    private static extern void Elravex_ShowTip(string msg);
    
    [DllImport("__Internal")]
    private static extern void Elravex_CloseWaiting();

    [DllImport("__Internal")]
    private static extern void Elravex_ChangeSelfTalkState(string targetId);

    [DllImport("__Internal")]
    private static extern bool Elravex_GetSelfTalkState();

    [DllImport("__Internal")]
    private static extern bool Elravex_GetOtherTalkState();

    [DllImport("__Internal")]
    private static extern bool Elravex_HasBangs();

    [DllImport("__Internal")]
    private static extern bool Elravex_InitNetState();

    [DllImport("__Internal")]
    private static extern int Elravex_GetStatusBarHeight();

    [DllImport("__Internal")]
    private static extern void Elravex_MuteMultiAudioTalk(bool state);

    [DllImport("__Internal")]
    private static extern void Elravex_MuteSelfMultiAudioTalk(bool state);

    [DllImport("__Internal")]
    private static extern void Elravex_UploadSingleInfo(string gameId, string jsonStr);

    [DllImport("__Internal")]
    private static extern void Elravex_ShowAds(string name, string type);
    
    [DllImport("__Internal")]
    private static extern void Elravex_HideAds(string name);

    [DllImport("__Internal")]
    private static extern bool Elravex_CanShowAds(string name);
    
    [DllImport("__Internal")]
    private static extern int Elravex_GetAdsConfig();

    [DllImport("__Internal")]
    private static extern void Elravex_ShareQqByCipher(string uid, string gameId, string roomId);

    [DllImport("__Internal")]
    private static extern void Elravex_ShareWechatByCipher(string uid, string gameId, string roomId);

    [DllImport("__Internal")]
    private static extern void Elravex_OpenSingleRank(string gameId);

    [DllImport("__Internal")]
    private static extern void Elravex_ShareSingleGame(string gameId);

    [DllImport("__Internal")]
    private static extern void Elravex_GetStageInfo(string gameId, string uids);

    [DllImport("__Internal")]
    private static extern void Elravex_GetFriendData();
    
    [DllImport("__Internal")]
    private static extern void Elravex_OpenFriendView(string gameId, string roomId);
    
    [DllImport("__Internal")]
    private static extern void Elravex_InviteGame(string userId, string userName, string userHead, string gameId, string roomId);
    
    [DllImport("__Internal")]
    private static extern void Elravex_GetFollowState(string gameid, string uids);
    
    [DllImport("__Internal")]
    private static extern void Elravex_SetFollowState(string uid, bool state);
    
    [DllImport("__Internal")]
    private static extern void Elravex_StartMultiAudioTalk(string roomId);
    
    [DllImport("__Internal")]
    private static extern void Elravex_LeaveRoom(string roomId);
    
    [DllImport("__Internal")]
    private static extern void Elravex_StopMultiAudio();
    
    [DllImport("__Internal")]
    private static extern void Elravex_SaveHighScore(string score, string gameId);
    
    [DllImport("__Internal")]
    private static extern void Elravex_ReflashRoomState();
    
    [DllImport("__Internal")]
    private static extern void Elravex_GetSingleGameData(string gameId);
    
    [DllImport("__Internal")]
    private static extern void Elravex_Vibrate();
    
    #endregion

    private static ReceiveMsgHandler netMsgCallback;
    private static ReceiveEmojiHandler emojiCallback;
    private static RestartHandler restartCallback;

    public IOSSDK()
    {
        // The delegates are kept in static fields, or the GC could collect them while native code
        // holds their pointers; their targets are static methods tagged MonoPInvokeCallback, which
        // is what lets AOT builds call them from native code.
        netMsgCallback = new ReceiveMsgHandler(receiveMsgHandler);
        initNetMsgCallback(Marshal.GetFunctionPointerForDelegate(netMsgCallback));

        emojiCallback = new ReceiveEmojiHandler(receiveEmojiHandler);
        initEmojiCallback(Marshal.GetFunctionPointerForDelegate(emojiCallback));
        
        restartCallback = new RestartHandler(restartHandler);
        initRestartHandler(Marshal.GetFunctionPointerForDelegate(restartCallback));
    }
    
    [MonoPInvokeCallback(typeof(ReceiveMsgHandler))]
    private static void receiveMsgHandler(IntPtr data, int len)
    {
        // A zero or negative length is dropped without the pointer being read or freed.
        if (len > 0)
        {
            var b = new byte[len];
            // The bytes are copied into managed memory before the native buffer is released, so
            // the packet built below only refers to the managed copy.
            Marshal.Copy(data, b, 0, len);
            // Freeing the buffer here means the managed side takes ownership of it once the
            // callback runs. The native sender must not free or reuse the buffer after the call
            // returns.
            Marshal.FreeHGlobal(data);
            // This UTF-8 decoding is only for the log. The packet is parsed from the raw bytes, so
            // binary payloads simply log as garbled text.
            Debug.Log("receiveMsgHandler : " + Encoding.UTF8.GetString(b));
            // Parsing happens here. What is done with the packet afterwards is left to
            // SDKHandler.AddRecNetData.
            var p = new SReadPacket(b);
            Debug.Log("Rec Msg : " + p.MesgId + "," + p.Srcid);
            SDKHandler.Instance.AddRecNetData(p);
        }
    }

    [MonoPInvokeCallback(typeof(ReceiveEmojiHandler))]
    private static void receiveEmojiHandler(string data)
    {
        Debug.Log("receiveEmojiHandler : " + data);
        SDKHandler.Instance.AddEmojiData(data);
    }

    [MonoPInvokeCallback(typeof(RestartHandler))]
    private static void restartHandler(int arg)
    {
        Debug.Log("restart handler");
        // The int from native code is passed on as-is. The Android listener reports the same event
        // as SetRestart(0).
        SDKHandler.Instance.SetRestart(arg);
    }

    public void ChangeMicroState(string targetId)
    {
        Elravex_ChangeSelfTalkState(targetId);
    }

    public void CloseWaitingWindow()
    {
        Elravex_CloseWaiting();
    }

    public void EndGame(string arg, string gameType, bool showResult)
    {
        Elravex_ExitGame(arg, gameType);
    }

    public string GetExtStoDir()
    {
        // iOS has no external storage directory, so callers get an empty string here where the
        // Android implementation returns a path.
        return string.Empty;
    }
    
    public string GetGameInfo()
    {
        // The string is whatever native code returns. It is logged and passed back without any
        // parsing.
        string data = Elravex_GetGameData();
        Debug.Log(data);
        return data;
    }

    /// <summary>
    /// iOS delivers packets by callback (receiveMsgHandler), so polling always returns null here
    /// and callers must handle null.
    /// </summary>
    public byte[] GetNetMsg()
    {
        return null;
    }

    public int GetNetSpeed()
    {
        return Elravex_GetNetSpeed();
    }

    public bool GetSelfTalkState()
    {
        return Elravex_GetSelfTalkState();
    }
    
    public bool GetOtherTalkState()
    {
        return Elravex_GetOtherTalkState();
    }

    public bool InitNetState()
    {
        return Elravex_InitNetState();
    }

    public bool IsHasBangs()
    {
        return Elravex_HasBangs();
    }

    public void OpenExitWindow(string context)
    {
        Elravex_OpenExitWindow(context);
    }

    public void SendNetMsg(byte[] msg)
    {
        // msg.Length is read before the native call, so a null msg throws NullReferenceException
        // and never reaches native code.
        Elravex_SendNetMsg(msg, msg.Length);
    }

    public void SendEmojiData(string emoji, string targetId)
    {
        Elravex_SendEmojiData(emoji, targetId);
    }

    public void ShowTip(string msg)
    {
        Elravex_ShowTip(msg);
    }

    public void ShowUserInfo(string id)
    {
        Elravex_ShowUserInfo(id);
    }

    public void Vibrate()
    {
        // Uses Unity's Handheld.Vibrate, the same call the Android implementation makes.
        Handheld.Vibrate();
    }

    public int getStatusBarHeight()
    {
        return Elravex_GetStatusBarHeight();
    }

    public void MuteMultiAudioTalk(bool state)
    {
        Elravex_MuteMultiAudioTalk(state);
    }

    public void MuteSelfMultiAudioTalk(bool state)
    {
        Elravex_MuteSelfMultiAudioTalk(state);
    }

    public void UploadSingleInfo(string gameId, string jsonStr)
    {
        // Both the game id and the full JSON are logged before the upload call.
        UnityEngine.Debug.LogFormat("gameid: {0}, json: {1}", gameId, jsonStr);
        Elravex_UploadSingleInfo(gameId, jsonStr);
    }

    public void ShowAds(string name, string type)
    {
        UnityEngine.Debug.LogFormat("show ads {0}, type: {1}", name, type);
        Elravex_ShowAds(name, type);
    }

    public void HideAds(string name)
    {
        UnityEngine.Debug.LogFormat("hide ads {0}", name);
        Elravex_HideAds(name);
    }

    public bool CanShowAds(string name)
    {
        return Elravex_CanShowAds(name);
    }

    public int GetAdsConfig()
    {
        return Elravex_GetAdsConfig();
    }

    public void ShareQqByCipher(string uid, string gameId, string roomId)
    {
        Elravex_ShareQqByCipher(uid, gameId, roomId);
    }

    public void ShareWechatByCipher(string uid, string gameId, string roomId)
    {
        Elravex_ShareWechatByCipher(uid, gameId, roomId);
    }

    public void OpenSingleRank(string gameId)
    {
        Elravex_OpenSingleRank(gameId);
    }

    public void ShareSingleGame(string gameId)
    {
        UnityEngine.Debug.LogFormat("单机游戏分享，游戏id：{0}", gameId);
        Elravex_ShareSingleGame(gameId);
    }

    /// <summary>
    /// Returns nothing. The call only hands the game id and the uids string to native code.
    /// </summary>
    public void GetStageInfo(string gameid, string uids)
    {
        UnityEngine.Debug.LogFormat("获取段位信息，游戏id：{0}， 用户ids：{1}", gameid, uids);
        Elravex_GetStageInfo(gameid, uids);
    }

    /// <summary>
    /// Returns nothing. It only triggers the native request.
    /// </summary>
    public void GetFriendData()
    {
        Elravex_GetFriendData();
    }

    public void OpenFriendView(string gameId, string roomId)
    {
        UnityEngine.Debug.LogFormat("打开好友弹窗 {0}", gameId);
        Elravex_OpenFriendView(gameId, roomId);
    }

    public void InviteGame(string userId, string userName, string userHead, string gameId, string roomId)
    {
        UnityEngine.Debug.LogFormat("邀请好友{0}, {1}, {2}, {3}, {4}", userId, userName, userHead, gameId, roomId);
        Elravex_InviteGame(userId, userName, userHead, gameId, roomId);
    }

    /// <summary>
    /// Like GetStageInfo, this only forwards the game id and uids string and returns nothing.
    /// </summary>
    public void GetFollowState(string gameid, string uids)
    {
        UnityEngine.Debug.LogFormat("获取关注数据 {0}， {1}", gameid, uids);
        Elravex_GetFollowState(gameid, uids);
    }

    public void SetFollowState(string uid, bool state)
    {
        UnityEngine.Debug.LogFormat("设置关注数据 {0}， {1}", uid, state);
        Elravex_SetFollowState(uid, state);
    }

    public void StartMultiAudioTalk(string roomId)
    {
        Elravex_StartMultiAudioTalk(roomId);
    }

    public void LeaveRoom(string roomId)
    {
        Elravex_LeaveRoom(roomId);
    }

    public void StopMultiAudio()
    {
        Elravex_StopMultiAudio();
    }

    public void SaveHighScore(string score, string gameId)
    {
        Elravex_SaveHighScore(score, gameId);
    }

    public void ReflashRoomState()
    {
        Elravex_ReflashRoomState();
    }

    /// <summary>
    /// Returns nothing. The game id is only forwarded to native code.
    /// </summary>
    public void GetSingleGameData(string gameId)
    {
        Elravex_GetSingleGameData(gameId);
    }
}
