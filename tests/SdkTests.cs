/*
 * Tests game start-up, script-exception reporting and the platform SDK bridge, driving the engine
 * through EngineHost and the platform hosts through AndroidHost and IOSHost. Each test first calls
 * Scene.Fresh to reset the engine, platform and player pool, then seeds host game data, then
 * starts the game or calls SDKHandler.Init, in that order. Time moves only when a test calls
 * EngineHost.Step, so the tests can check that host callbacks wait for the next frame. Tests share
 * this static state, which is why the assembly disables parallel test runs.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Com.AlnoDex.Hole;
using EvroVio.Api;
using EvroVio.Net;
using UnityEngine;
using Xunit;

/// <summary>Start-up, exception reports and the platform SDK, through the host stand-ins.</summary>
public class SdkTests : IDisposable
{
    // ISDK call|args, then what the Android host and the iOS host (less "Elravex_") record, "vibrate", "=answer".
    private static readonly string[][] SdkCalls =
    {
        new[] { "ChangeMicroState|t1", "startLianMaiVoice(t1)", "ChangeSelfTalkState(t1)" },
        new[] { "CloseWaitingWindow", "CloseLuanchWindow()", "CloseWaiting()" },
        new[] { "EndGame|r|pk|True", "sendDialogChatData(activity,r,pk);CloseUnity(True)", "ExitGame(r,pk)" },
        new[] { "GetExtStoDir", "GetExternStorageDir()=/sd/elravex_game/Android", "=" },
        new[] { "GetNetMsg", "getNetData()", "" },
        new[] { "GetNetSpeed", "GetNetSpeed()=42", "GetNetSpeed()=42" },
        new[] { "GetOtherTalkState", "GetOtherTalkState()=True", "GetOtherTalkState()=True" },
        new[] { "GetSelfTalkState", "GetSelfTalkState()=False", "GetSelfTalkState()=False" },
        new[] { "InitNetState", "GetNetState()=True", "InitNetState()=True" },
        new[] { "IsHasBangs", "HasBangs()=True", "HasBangs()=True" },
        new[] { "ShowTip|hi", "showToast(hi)", "ShowTip(hi)" },
        new[] { "ShowUserInfo|u2", "sendDialogInfoData(activity,u2)", "ShowUserInfo(u2)" },
        new[] { "Vibrate", "vibrate", "vibrate" },
        new[] { "getStatusBarHeight", "getStatusBarHeight()=24", "GetStatusBarHeight()=24" },
        new[] { "MuteMultiAudioTalk|True", "muteAllRemoteAudioStreams(True)", "MuteMultiAudioTalk(1)" },
        new[] { "MuteSelfMultiAudioTalk|False", "muteSelfAudioStreams(False)", "MuteSelfMultiAudioTalk(0)" },
        new[] { "UploadSingleInfo|g1|{}", "setGameJsonData(g1,{})", "UploadSingleInfo(g1,{})" },
        new[] { "ShowAds|end|video", "showAdsWithScene(end)", "ShowAds(end,video)" },
        new[] { "HideAds|end", "hideWithScene(end)", "HideAds(end)" },
        new[] { "CanShowAds|end", "canShowAds(end)=True", "CanShowAds(end)=True" },
        new[] { "GetAdsConfig", "getAdsConfig()=3", "GetAdsConfig()=3" },
        new[] { "ShareQqByCipher|u1|g1|r1", "shareQqByCipher(activity,u1,g1,r1)", "ShareQqByCipher(u1,g1,r1)" },
        new[] { "ShareWechatByCipher|u1|g1|r1", "shareWechatByCipher(activity,u1,g1,r1)", "ShareWechatByCipher(u1,g1,r1)" },
        new[] { "OpenSingleRank|g1", "getGameRank(g1)", "OpenSingleRank(g1)" },
        new[] { "ShareSingleGame|g1", "shareAloneGame(activity,g1)", "ShareSingleGame(g1)" },
        new[] { "GetStageInfo|g1|u2", "getStageInfo(u2,g1)", "GetStageInfo(g1,u2)" },
        new[] { "GetFriendData", "getFriendsData()", "GetFriendData()" },
        new[] { "OpenFriendView|g1|r1", "shareFriendsInvite(activity,g1,r1)", "OpenFriendView(g1,r1)" },
        new[] { "InviteGame|u2|Bob|h2|g1|r1", "inviteGame(activity,u2,Bob,h2,g1,r1)", "InviteGame(u2,Bob,h2,g1,r1)" },
        new[] { "GetFollowState|g1|u2", "getFollowState(g1,u2)", "GetFollowState(g1,u2)" },
        new[] { "SetFollowState|u2|True", "setFollowState(u2,True)", "SetFollowState(u2,1)" },
        new[] { "StartMultiAudioTalk|r1", "startMultiLianMai(r1)", "StartMultiAudioTalk(r1)" },
        new[] { "LeaveRoom|r1", "sendleaveRoom(activity,r1)", "LeaveRoom(r1)" },
        new[] { "StopMultiAudio", "backToLastPage()", "StopMultiAudio()" },
        new[] { "SaveHighScore|900|g1", "saveHightScore(activity,900,g1)", "SaveHighScore(900,g1)" },
        new[] { "ReflashRoomState", "initGameSpeakerAndMicUi(activity)", "ReflashRoomState()" },
        new[] { "GetSingleGameData|g1", "getSingleGameData(g1)", "GetSingleGameData(g1)" },
    };

    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own server and its
    /// own Reports list.
    /// </summary>
    private readonly ReportServer server = new ReportServer();

    public SdkTests() => server.Start();

    public void Dispose() => server.Stop();

    private void HostData()
    {
        string data = $$"""{"uid":"u1","gameId":"g1","ip":"{{server.Url}}","userDate":[{"uid":"u1","name":"Ann"},{"uid":"u2","name":"Bob","isRobot":true}]}""";
        // Both hosts are reset and given the same data, so the game reads identical info on either
        // platform; only the iOS key carries the "Elravex_" prefix.
        AndroidHost.Reset();
        AndroidHost.Settings["GetGameData"] = data;
        IOSHost.Reset();
        IOSHost.Set("Elravex_GetGameData", data);
    }

    /// <summary>
    /// Host data is seeded before GameStart is added, so start-up can read it.
    /// </summary>
    private GameStart StartGame()
    {
        HostData();
        Scene.CameraRig();
        return new GameObject("GameStart").AddComponent<GameStart>();
    }

    /// <summary>
    /// Steps at most frames frames of 1/30 s, checking done before each one, so a condition that is
    /// already true steps nothing. The 5 ms sleep between frames gives the uploads counted by
    /// server.Reports wall-clock time to arrive.
    /// </summary>
    private static void Run(int frames, Func<bool> done)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            EngineHost.Step(1 / 30f);
            Thread.Sleep(5);
        }
    }

    /// <summary>
    /// Throws on every Update, so each stepped frame raises another exception with the same title,
    /// "InvalidOperationException: boom".
    /// </summary>
    private class Thrower : MonoBehaviour
    {
        private void Update() => throw new InvalidOperationException("boom");
    }

    [Fact]
    public void GameStartSetsUpSdkAndLuaGameAndClearResourceRestartsNextFrame()
    {
        Scene.Fresh(RuntimePlatform.Android);
        // The chained assignment sets all three to 2, so the next assertion proves that GameStart
        // overwrites each one (to 60, 0 and 1).
        Application.targetFrameRate = QualitySettings.vSyncCount = CommonData.GameMode = 2;
        GameStart start = StartGame();
        Assert.Equal((60, 0, 1, SleepTimeout.NeverSleep), (Application.targetFrameRate, QualitySettings.vSyncCount, CommonData.GameMode, Screen.sleepTimeout));
        Assert.Same(start.GetComponent<SDKHandler>(), SDKHandler.Instance);
        Assert.IsType<PlatformSDK>(SDKHandler.Instance.SDK);
        Assert.Contains("InitCallback(SDKCallbackListener)", AndroidHost.Calls);
        BaseHole player = PlayerPool.GetPlayers()[0];
        // ClearResource does not replace the player at once; only after the next Step does the old
        // player compare equal to null while a new one sits in the pool.
        start.ClearResource();
        Assert.Same(player, PlayerPool.GetPlayers()[0]);
        EngineHost.Step(1 / 30f);
        Assert.True(player == null && PlayerPool.GetPlayers()[0] != null);
    }

    [Fact]
    public void ScriptExceptionsAreUploadedFourTimesAndNotAfterStatusZero()
    {
        Scene.Fresh(RuntimePlatform.Android);
        string title = "InvalidOperationException: boom";
        Func<int> reports = () => server.Reports.Count(r => r["exp_title"] == title);
        StartGame().gameObject.AddComponent<Thrower>();
        // Waits for four reports, then steps 20 more frames to show that no fifth report follows.
        Run(200, () => reports() >= 4);
        Run(20, () => false);
        Assert.Equal(4, reports());
        var report = server.Reports.First(r => r["exp_title"] == title);
        Assert.Equal(("u1", "g1", SystemInfo.deviceModel), (report["uid"], report["game"], report["phone_name"]));
        Assert.Contains("Thrower.Update", report["exp_trace"]);

        // The server is kept, so reports() still counts the four uploads from the first half; if
        // the count stays at 4, nothing new was sent.
        Scene.Fresh(RuntimePlatform.Android);
        server.Status = "0";
        GameStart start = StartGame();
        // 200 frames let start-up finish and receive the server's "0" status before the thrower is
        // added.
        Run(200, () => false);
        start.gameObject.AddComponent<Thrower>();
        Run(30, () => false);
        Assert.Equal(4, reports());
    }

    [Fact]
    public void WithoutGameDataExceptionsAreCountedAndNothingIsSent()
    {
        Scene.Fresh(RuntimePlatform.Android);
        // The host is reset with no GetGameData setting, so the game has no info and no ip to
        // report to.
        AndroidHost.Reset();
        Scene.CameraRig();
        var thrown = new System.Collections.Generic.List<string>();
        Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) thrown.Add(message); };
        new GameObject("GameStart").AddComponent<GameStart>().gameObject.AddComponent<Thrower>();
        Run(30, () => false);
        Assert.Null(SDKHandler.Instance.GetGameInfo());
        // Distinct collapses the exception raised on every frame to a single entry.
        Assert.Equal(new[] { "InvalidOperationException: boom" }, thrown.Distinct());
        Assert.Empty(server.Reports);
    }

    [Fact]
    public void GameInfoComesFromTheHostsGameDataAndIsNullWithoutSdk()
    {
        // On the default LinuxPlayer platform, Init leaves the game info null.
        Scene.Fresh();
        SDKHandler.Instance.Init();
        Assert.Null(SDKHandler.Instance.GetGameInfo());
        Scene.Fresh(RuntimePlatform.IPhonePlayer);
        HostData();
        SDKHandler.Instance.Init();
        GameInfo info = SDKHandler.Instance.GetGameInfo();
        Assert.Equal(("u1", "g1", server.Url), (info.uid, info.gameId, info.ip));
        // Ann has no isRobot field, so it arrives as false.
        Assert.Equal(new[] { "AnnFalse", "BobTrue" }, info.userDate.Select(p => p.name + p.isRobot));
    }

    [Theory]
    [InlineData(RuntimePlatform.Android)]
    [InlineData(RuntimePlatform.IPhonePlayer)]
    public void PacketsGoThroughTheHostAndBack(RuntimePlatform platform)
    {
        Scene.Fresh(platform);
        SDKHandler.Instance.Init();
        SReadPacket got = null;
        PlatformNet.ReceiveCallBack = p => got = p;
        // Delivery is not synchronous: got stays null until the next Step. SubCommand comes back
        // as 1 even though the packet sets none.
        PlatformNet.SendMessage(new SPacket { MesgId = 7, Srcid = 42, Body = new byte[] { 1, 2, 3 } });
        Assert.Null(got);
        EngineHost.Step(1 / 30f);
        Assert.Equal((7, 42, 1), (got.MesgId, got.Srcid, got.SubCommand));
        Assert.Equal(new byte[] { 1, 2, 3 }, got.Body);
    }

    [Theory]
    [InlineData(RuntimePlatform.Android)]
    [InlineData(RuntimePlatform.IPhonePlayer)]
    public void EmojiAndRestartFromTheHostArriveNextFrame(RuntimePlatform platform)
    {
        Scene.Fresh(platform);
        StartGame();
        string emoji = null;
        SDKHandler.ReceiveEmojiCallBack = e => emoji = e;
        SDKHandler.Instance.SDK.SendEmojiData("smile", "u2");
        BaseHole player = PlayerPool.GetPlayers()[0];
        // The restart is started from the host side. Like the emoji, it only takes effect on the
        // following frame.
        if (platform == RuntimePlatform.Android)
            AndroidHost.Restart();
        else
            IOSHost.Restart();
        Assert.True(emoji == null && player == PlayerPool.GetPlayers()[0]);
        EngineHost.Step(1 / 30f);
        Assert.Equal("smile", emoji);
        Assert.True(player == null && PlayerPool.GetPlayers()[0] != null);
    }

    [Fact]
    public void ExitDialogButtonsCallTheGamesCallbacks()
    {
        Scene.Fresh(RuntimePlatform.Android);
        SDKHandler.Instance.Init();
        string pressed = "";
        SDKHandler.ExitGameBtnCallback = () => pressed += "exit;";
        SDKHandler.GoOnBtnCallback = () => pressed += "goOn;";
        SDKHandler.Instance.SDK.OpenExitWindow("Leave?");
        AndroidHost.PressExitButton("onGoOn");
        AndroidHost.PressExitButton("onFinish");
        // The dialog call is still the last host call, so pressing the buttons records no host
        // calls. The callbacks run at once and in press order.
        Assert.Equal("showGameExitDialog(activity,OnExitCallback,Leave?)", AndroidHost.Calls.Last());
        Assert.Equal("goOn;exit;", pressed);
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, 1)]
    [InlineData(RuntimePlatform.IPhonePlayer, 2)]
    public void EveryOtherSdkCallReachesTheHost(RuntimePlatform platform, int column)
    {
        Scene.Fresh(platform);
        HostData();
        // Android answers are seeded as typed values. The iOS answers below are strings, with
        // booleans as "1". iOS has no storage-dir entry, so that row expects a bare "=", meaning
        // an empty but non-null answer.
        foreach (var (key, value) in new (string, object)[] { ("GetExternStorageDir", "/sd"), ("GetNetSpeed", 42), ("GetOtherTalkState", true), ("GetNetState", true), ("HasBangs", true), ("getStatusBarHeight", 24), ("getAdsConfig", 3), ("canShowAds", true) })
            AndroidHost.Settings[key] = value;
        foreach (string[] pair in "GetNetSpeed=42 GetOtherTalkState=1 InitNetState=1 HasBangs=1 GetStatusBarHeight=24 GetAdsConfig=3 CanShowAds=1".Split(' ').Select(s => s.Split('=')))
            IOSHost.Set("Elravex_" + pair[0], pair[1]);
        SDKHandler.Instance.Init();
        Func<string[]> calls = () => platform == RuntimePlatform.Android ? AndroidHost.Calls.ToArray() : IOSHost.Calls;
        foreach (string[] row in SdkCalls)
        {
            // Each row's first column is an ISDK method name followed by its arguments, split on
            // '|'.
            string[] call = row[0].Split('|');
            MethodInfo method = typeof(ISDK).GetMethod(call[0]);
            // Each argument is converted from text to the parameter's type, so "True" becomes a
            // bool and "900" an int.
            object[] args = method.GetParameters().Select((p, i) => Convert.ChangeType(call[i + 1], p.ParameterType)).ToArray();
            // Call and vibration counts are taken before the call, so only what this call adds is
            // compared.
            int before = calls().Length, vibrations = EngineHost.Vibrations;
            object answer = method.Invoke(SDKHandler.Instance.SDK, args);
            // Builds the actual text from the new host calls joined by ';' with the prefix
            // stripped, then "vibrate" if the vibration counter rose, then "=answer" for a
            // non-null return. For example, GetNetSpeed on iOS records "Elravex_GetNetSpeed()" and
            // returns 42, giving "GetNetSpeed()=42".
            Assert.Equal(row[column], string.Join(";", calls().Skip(before)).Replace("Elravex_", "") + (EngineHost.Vibrations > vibrations ? "vibrate" : "") + (answer == null ? "" : "=" + answer));
        }
    }

    [Fact]
    public void DataClassesToString()
    {
        Scene.Fresh();
        var game = new GameInfo { uid = "u1", gameId = "g1", ip = "i", gameScore = 5, gameVoice = true };
        game.userDate.Add(new PlayerInfo { uid = "u2", name = "Bob", sex = 2, headImg = "h", isRobot = true });
        // Pins the exact format, including the lack of any separator between multiGameId and the
        // first player's text.
        Assert.Equal("uid: u1,gameId: g1,gameName: ,screen_orientation:,pkId:,gameType:,gamePath :,gameScore:5,gameVoice:True,ip:i,singleGame:,win_cnt:0,stageRank:0,fromGo:False,roomId:,multiGameId:uid: u2,name: Bob,sex: 2,headImg: h,isRobot:True", game.ToString());
        var single = new SingleInfo { player_level = 3, exp = 40, high_score = 900, gold = 7, level = 2, cur_skins = { 3, 5 } };
        single.maps.Add(new SingleMapInfo { map_id = 1, map_high = 800 });
        single.skins.Add(new SingleSkinInfo { skin_id = 3, skin_level = 2, skin_ability = 1, skin_lock = 0 });
        // cur_skins prints each value after a comma, so { 3, 5 } becomes ",3,5".
        Assert.Equal("player_level:3, exp:40, h_score:900, gold:7, level:2, cur_skins:,3,5, maps:map_id: 1, high: 800, skins:id:3, level: 2, ability:1, lock:0", single.ToString());
    }
}
