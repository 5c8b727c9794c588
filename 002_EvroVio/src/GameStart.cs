/*
 * Bootstraps the game from the first scene: sets frame rate, background running and screen sleep,
 * turns off the Unity logger, attaches SDKHandler and keeps the object alive across scene loads.
 * GameInit sets the game mode and quality, initializes the SDK, hooks exception reporting, then
 * starts the Lua game. Each distinct exception message is counted and uploaded to the server from
 * GameInfo on its first four occurrences, while a status request can switch reporting off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Com.AlnoDex.Hole;
using UnityEngine;
using UnityEngine.Networking;

public class GameStart : MonoBehaviour
{
    /// <summary>
    /// Counts per exception message; reset only by SetLogUpload.
    /// </summary>
    private Dictionary<string, int> exceptions = new Dictionary<string, int>();
    private void Awake()
    {
        Debug.Log("gamestart awake");

        // 全局游戏初始化
        Application.targetFrameRate = 60;
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Debug.unityLogger.logEnabled = false;

        gameObject.AddComponent<SDKHandler>();

        DontDestroyOnLoad(gameObject);

        GameInit();
    }

    public void GameInit()
    {
        Debug.Log("gamestart gameinit");

        CommonData.GameMode = (int) GameMode.KillAnotherOne;

        QualitySettings.shadowDistance = 150.0f;


        // With vSync off, the targetFrameRate of 60 set in Awake governs frame pacing.
        QualitySettings.vSyncCount = 0;
        SDKHandler.Instance.Init();

        SetLogUpload();

        SDKHandler.Instance.StartLuaGame();
    }

    private void SetLogUpload()
    {
        exceptions.Clear();
        // Removing before adding keeps a single subscription if SetLogUpload runs more than once.
        Application.logMessageReceived -= Application_logMessageReceived;
        Application.logMessageReceived += Application_logMessageReceived;
        StartCoroutine(GetLogUploadState());
    }

    private void Application_logMessageReceived(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            Debug.Log("get one exp");
            if (exceptions.ContainsKey(condition))
            {
                exceptions[condition]++;
            }
            else
            {
                exceptions.Add(condition, 1);
            }

            // Counts 1 to 4 upload, so the fifth and later occurrences of the same message are
            // only counted.
            if (exceptions[condition] < 5)
            {
                StartCoroutine(UploadExceptionInfo(condition, stackTrace));
            }
        }
    }

    IEnumerator GetLogUploadState()
    {
        GameInfo info = SDKHandler.Instance.GetGameInfo();
        if (info != null)
        {
            string url = string.Format("{0}/report/status?game={1}", info.ip, info.gameId);

            using var www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();

            if (!www.isNetworkError && !www.isHttpError)
            {
                string value = www.downloadHandler.text;
                Debug.LogFormat("{0} log status {1}", info.gameId, value);

                // Only an exact "0" body disables reporting; any other reply, a failed request or
                // missing game info leaves it on.
                if (value == "0")
                {
                    Application.logMessageReceived -= Application_logMessageReceived;
                }
            }
        }

        yield return null;
    }

    IEnumerator UploadExceptionInfo(string condition, string stackTrace)
    {
        GameInfo info = SDKHandler.Instance.GetGameInfo();

        if (info != null)
        {
            Debug.Log("upload exception");

            WWWForm form = new WWWForm();

            form.AddField("uid", info.uid);
            form.AddField("game", info.gameId);
            form.AddField("exp_title", condition);
            form.AddField("exp_trace", stackTrace);
            form.AddField("phone_name", SystemInfo.deviceModel);
            form.AddField("phone_system", SystemInfo.operatingSystem);

            // The upload result is not inspected, so a failed post is dropped silently.
            using var www = UnityWebRequest.Post(string.Format("{0}/report/index", info.ip), form);
            yield return www.SendWebRequest();
        }

        yield return null;
    }

    public void ClearResource()
    {
        // Delegates to SDKHandler with an argument of 0.
        SDKHandler.Instance.SetRestart(0);
    }
}
