/*
 * Lists what the game can ask of its host app: network messages, voice chat, emoji, ads, sharing,
 * friends, follow state, ranks, scores and ending the match. SDKHandler.Init chooses the
 * implementation by platform and exposes it as SDK. On any other platform no implementation is
 * chosen, so SDK stays null.
 */
namespace EvroVio.Api
{
    /// <summary>The host app's platform SDK: PlatformSDK on Android, IOSSDK on iPhone.</summary>
    public interface ISDK
    {
        void ChangeMicroState(string targetId);
        void CloseWaitingWindow();
        void EndGame(string arg, string gameType, bool showResult);
        string GetExtStoDir();
        /// <summary>
        /// SDKHandler.GetGameInfo parses this string with JsonUtility into a GameInfo, so it has to
        /// be JSON whose fields match that type.
        /// </summary>
        string GetGameInfo();
        byte[] GetNetMsg();
        int GetNetSpeed();
        bool GetOtherTalkState();
        bool GetSelfTalkState();
        bool InitNetState();
        bool IsHasBangs();
        void OpenExitWindow(string context);
        void SendEmojiData(string emoji, string targetId);
        /// <summary>
        /// SDKHandler.SendNetMsg passes its bytes here unchanged, or drops them when no SDK was
        /// chosen.
        /// </summary>
        void SendNetMsg(byte[] msg);
        void ShowTip(string msg);
        void ShowUserInfo(string id);
        void Vibrate();
        int getStatusBarHeight();
        void MuteMultiAudioTalk(bool state);
        void MuteSelfMultiAudioTalk(bool state);
        void UploadSingleInfo(string gameId, string jsonStr);
        void ShowAds(string name, string type);
        void HideAds(string name);
        bool CanShowAds(string name);
        int GetAdsConfig();
        void ShareQqByCipher(string uid, string gameId, string roomId);
        void ShareWechatByCipher(string uid, string gameId, string roomId);
        void OpenSingleRank(string gameId);
        void ShareSingleGame(string gameId);
        void GetStageInfo(string gameid, string uids);
        void GetFriendData();
        void OpenFriendView(string gameId, string roomId);
        void InviteGame(string userId, string userName, string userHead, string gameId, string roomId);
        void GetFollowState(string gameid, string uids);
        void SetFollowState(string uid, bool state);
        void StartMultiAudioTalk(string roomId);
        void LeaveRoom(string roomId);
        void StopMultiAudio();
        void SaveHighScore(string score, string gameId);
        void ReflashRoomState();
        void GetSingleGameData(string gameId);
    }
}
