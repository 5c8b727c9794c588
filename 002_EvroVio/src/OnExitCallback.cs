/*
 * Bridges the Android exit dialog's two buttons to SDKHandler's static ExitGameBtnCallback and
 * GoOnBtnCallback delegates. A button whose delegate is unset does nothing.
 */
using UnityEngine;

/// <summary>该类用于处理关闭游戏窗口的回调。</summary>
public class OnExitCallback : AndroidJavaProxy
{
    public OnExitCallback() : base("mobi.alnodex.littlegamecenter.unity.api.OnExitCallback")
    {
    }

    public void onFinish()
    {
        if (SDKHandler.ExitGameBtnCallback != null)
        {
            SDKHandler.ExitGameBtnCallback();
        }
    }

    public void onGoOn()
    {
        if (SDKHandler.GoOnBtnCallback != null)
        {
            SDKHandler.GoOnBtnCallback();
        }
    }
}
