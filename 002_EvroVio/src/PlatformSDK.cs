/*
 * Implements ISDK on Android by calling into the Java host through Unity's JNI wrappers. The
 * constructor captures the current activity and the UnityApi class. It then registers an
 * SDKCallbackListener so the host can push packets, emoji and restarts back into C#. Each method
 * either calls an instance method on the activity or a static UnityApi method, and many of those
 * static methods take the activity as their first argument. Unlike the iOS version, incoming
 * packets can also be polled through GetNetMsg.
 */
using EvroVio.Api;
using EvroVio.Net;
using UnityEngine;
using System.IO;


public class PlatformSDK : ISDK
{
    /// <summary>
    /// The current Unity activity. It is the target of instance calls and the context argument for
    /// many static UnityApi calls.
    /// </summary>
    public AndroidJavaObject sJavaObject;

    public AndroidJavaClass sJavaClass;

    /// <summary>
    /// Static entry points in the host's UnityApi class.
    /// </summary>
    public AndroidJavaClass sApiClass;

    public PlatformSDK()
    {
        sJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // Reads UnityPlayer.currentActivity, so these JNI calls only work inside a running Android
        // player.
        sJavaObject = sJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        sApiClass = new AndroidJavaClass("mobi.alnodex.littlegamecenter.unity.api.UnityApi");
        // The listener is registered here, so host callbacks reach SDKHandler only once a
        // PlatformSDK has been constructed.
        sJavaObject.Call("InitCallback", new SDKCallbackListener());
    }

    public void ChangeMicroState(string targetId)
    {
        sJavaObject.Call("startLianMaiVoice", targetId);
    }

    public void CloseWaitingWindow()
    {
        sJavaObject.Call("CloseLuanchWindow");
    }

    public void EndGame(string arg, string gameType, bool showResult)
    {
        Debug.Log("End Game");
        // When showResult is set, arg and gameType go to sendDialogChatData before CloseUnity
        // runs. When it is clear, they are not sent at all, and only the flag reaches CloseUnity.
        if (showResult)
        {
            sApiClass.CallStatic("sendDialogChatData", sJavaObject, arg, gameType);
        }

        sJavaObject.Call("CloseUnity", showResult);
    }

    public string GetExtStoDir()
    {
        // Appends a fixed subfolder to the host's storage root, e.g. "/sdcard" becomes
        // "/sdcard/elravex_game/Android".
        return Path.Combine(sJavaObject.Call<string>("GetExternStorageDir"), "elravex_game/Android");
    }

    public string GetGameInfo()
    {
        return sJavaObject.Call<string>("GetGameData");
    }

    public byte[] GetNetMsg()
    {
        // Polls one byte array from the host. Call<byte[]> converts the Java array into a managed
        // array.
        return sJavaObject.Call<byte[]>("getNetData");
    }

    public int GetNetSpeed()
    {
        return sJavaObject.Call<int>("GetNetSpeed");
    }

    public bool GetOtherTalkState()
    {
        return sJavaObject.Call<bool>("GetOtherTalkState");
    }

    public bool GetSelfTalkState()
    {
        return sJavaObject.Call<bool>("GetSelfTalkState");
    }

    public bool InitNetState()
    {
        // Calls the Java method GetNetState, whose name differs from this wrapper's name.
        return sJavaObject.Call<bool>("GetNetState");
    }

    public bool IsHasBangs()
    {
        return sJavaObject.Call<bool>("HasBangs");
    }

    public void OpenExitWindow(string context)
    {
        // A new OnExitCallback is created on each call. Its two buttons route to SDKHandler's
        // static exit and go-on delegates.
        sApiClass.CallStatic("showGameExitDialog", sJavaObject, new OnExitCallback(), context);
    }

    public void SendEmojiData(string emoji, string targetId)
    {
        sApiClass.CallStatic("sendEmojiData", sJavaObject, emoji, targetId);
    }

    public void SendNetMsg(byte[] msg)
    {
        sJavaObject.Call("sendNetData", msg);
    }

    public void ShowTip(string msg)
    {
        // showToast is called without the activity argument that most other UnityApi calls here
        // receive.
        sApiClass.CallStatic("showToast", msg);
    }

    public void ShowUserInfo(string id)
    {
        sApiClass.CallStatic("sendDialogInfoData", sJavaObject, id);
    }

    public void Vibrate()
    {
        Handheld.Vibrate();
    }

    public int getStatusBarHeight()
    {
        return sJavaObject.Call<int>("getStatusBarHeight");
    }

    public void MuteMultiAudioTalk(bool state)
    {
        sJavaObject.Call("muteAllRemoteAudioStreams", state);
    }

    public void MuteSelfMultiAudioTalk(bool state)
    {
        sJavaObject.Call("muteSelfAudioStreams", state);
    }

    public void UploadSingleInfo(string gameId, string jsonStr)
    {
        Debug.LogFormat("gameid: {0}, json: {1}", gameId, jsonStr);
        sApiClass.CallStatic("setGameJsonData", gameId, jsonStr);
    }

    public void ShowAds(string name, string type)
    {
        sJavaObject.Call("showAdsWithScene", name);
    }

    public void HideAds(string name)
    {
        sJavaObject.Call("hideWithScene", name);
    }

    public bool CanShowAds(string name)
    {
        return sJavaObject.Call<bool>("canShowAds", name);
    }

    public int GetAdsConfig()
    {
        return sJavaObject.Call<int>("getAdsConfig");
    }

    public void ShareQqByCipher(string uid, string gameId, string roomId)
    {
        Debug.LogFormat("用户：{0} 分享到qq", uid);
        sApiClass.CallStatic("shareQqByCipher", sJavaObject, uid, gameId, roomId);
    }

    public void ShareWechatByCipher(string uid, string gameId, string roomId)
    {
        Debug.LogFormat("用户：{0} 分享到微信", uid);
        sApiClass.CallStatic("shareWechatByCipher", sJavaObject, uid, gameId, roomId);
    }

    public void OpenSingleRank(string gameId)
    {
        Debug.LogFormat("打开游戏排行榜{0}", gameId);
        sJavaObject.Call("getGameRank", gameId);
    }

    public void ShareSingleGame(string gameId)
    {
        Debug.LogFormat("单机游戏分享，游戏id：{0}", gameId);
        sApiClass.CallStatic("shareAloneGame", sJavaObject, gameId);
    }

    public void GetStageInfo(string gameid, string uids)
    {
        Debug.LogFormat("获取段位信息，游戏id：{0}， 用户ids：{1}", gameid, uids);
        // The arguments are passed as uids first and gameid second, the reverse of this method's
        // parameter order.
        sApiClass.CallStatic("getStageInfo", uids, gameid);
    }

    public void GetFriendData()
    {
        sApiClass.CallStatic("getFriendsData");
    }

    public void OpenFriendView(string gameId, string roomId)
    {
        Debug.LogFormat("打开好友弹窗 {0}", gameId);
        sApiClass.CallStatic("shareFriendsInvite", sJavaObject, gameId, roomId);
    }

    public void InviteGame(string userId, string userName, string userHead, string gameId, string roomId)
    {
        Debug.LogFormat("邀请好友{0}, {1}, {2}, {3}, {4}", userId, userName, userHead, gameId, roomId);
        sApiClass.CallStatic("inviteGame", sJavaObject, userId, userName, userHead, gameId, roomId);
    }

    public void GetFollowState(string gameid, string uids)
    {
        Debug.LogFormat("获取关注数据 {0}， {1}", gameid, uids);
        sApiClass.CallStatic("getFollowState", gameid, uids);
    }

    public void SetFollowState(string uid, bool state)
    {
        Debug.LogFormat("设置关注数据 {0}， {1}", uid, state);
        // The C# bool is passed to the Java method as a boolean argument alongside the user id.
        sApiClass.CallStatic("setFollowState", uid, state);
    }

    public void StartMultiAudioTalk(string roomId)
    {
        sJavaObject.Call("startMultiLianMai", roomId);
    }

    public void LeaveRoom(string roomId)
    {
        Debug.LogFormat("离开语言房 {0}", roomId);
        sApiClass.CallStatic("sendleaveRoom", sJavaObject, roomId);
    }

    public void StopMultiAudio()
    {
        Debug.Log("退出多人连麦");
        // Stopping multi-person audio goes through UnityApi.backToLastPage, which receives no room
        // id and no activity.
        sApiClass.CallStatic("backToLastPage");
    }

    public void SaveHighScore(string score, string gameId)
    {
        Debug.LogFormat("保存最高分：{0}， 游戏id： {1}", score, gameId);
        sApiClass.CallStatic("saveHightScore", sJavaObject, score, gameId);
    }

    public void ReflashRoomState()
    {
        Debug.Log("刷新语音房的连麦状态");
        // Passes only the activity, with no room id, to refresh the speaker and microphone state.
        sApiClass.CallStatic("initGameSpeakerAndMicUi", sJavaObject);
    }

    public void GetSingleGameData(string gameId)
    {
        Debug.LogFormat("获取单机游戏信息：{0}", gameId);
        sApiClass.CallStatic("getSingleGameData", gameId);
    }
}
