// Stand-in for Unity's Android bridge (AndroidJavaObject/Class/Proxy, AndroidJNIHelper) and, behind it,
// the Android host app: UnityPlayer's currentActivity and the UnityApi class. Plain: no JNI, no Java.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string _name;
        internal readonly object raw;
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        internal AndroidJavaObject(string name, object raw = null)
        {
            _name = name;
            this.raw = raw;
        }

        public void Call(string methodName, params object[] args) => AndroidHost.Receive(methodName, args);

        public T Call<T>(string methodName, params object[] args) => AndroidHost.Receive(methodName, args) is T v ? v : default;

        public T Get<T>(string fieldName) => (T)fields[fieldName];

        /// <summary>A handle to the Java value, read once by AndroidJNIHelper.</summary>
        public IntPtr GetRawObject() => GCHandle.ToIntPtr(GCHandle.Alloc(raw));

        public override string ToString() => _name;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) => fieldName == "currentActivity" ? (T)(object)AndroidHost.Activity : default;

        public void CallStatic(string methodName, params object[] args) => AndroidHost.Receive(methodName, args);
    }

    /// <summary>A C# object that Java calls by method name.</summary>
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }

    public static class AndroidJNIHelper
    {
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array)
        {
            GCHandle handle = GCHandle.FromIntPtr(array);
            object value = handle.Target;
            handle.Free();
            return (ArrayType)value;
        }
    }

    /// <summary>
    /// The Android host app. Records every call as "method(arg,...)" and answers from Settings, keyed by
    /// the Java method name (GetGameData, GetExternStorageDir, GetNetSpeed, HasBangs, getAdsConfig...);
    /// absent is the default, so no ad is available. Net data and emoji come straight back.
    /// </summary>
    public static class AndroidHost
    {
        private static AndroidJavaProxy _listener, _exitDialog;

        public static AndroidJavaObject Activity { get; } = new AndroidJavaObject("activity");
        public static List<string> Calls { get; } = new List<string>();
        public static Dictionary<string, object> Settings { get; } = new Dictionary<string, object>();

        public static void Reset()
        {
            Calls.Clear();
            Settings.Clear();
            _listener = _exitDialog = null;
        }

        /// <summary>Presses a button of the open exit dialog: "onFinish" or "onGoOn".</summary>
        public static void PressExitButton(string button) => Invoke(_exitDialog, button);

        /// <summary>The host restarts the game.</summary>
        public static void Restart() => Invoke(_listener, "OnGameRestart");

        internal static object Receive(string method, object[] args)
        {
            Calls.Add(method + "(" + string.Join(",", args) + ")");
            switch (method)
            {
                case "InitCallback":
                    _listener = (AndroidJavaProxy)args[0];
                    break;
                case "showGameExitDialog":
                    _exitDialog = (AndroidJavaProxy)args[1];
                    break;
                case "sendNetData":
                    var msg = new AndroidJavaObject("NetMsg");
                    msg.fields["Buffer"] = new AndroidJavaObject("byte[]", args[0]);
                    Invoke(_listener, "OnReceiveNetMsg", msg);
                    break;
                case "sendEmojiData":
                    Invoke(_listener, "OnReveiveEmoji", args[1]);
                    break;
            }
            return Settings.TryGetValue(method, out object value) ? value : null;
        }

        private static void Invoke(AndroidJavaProxy proxy, string method, params object[] args) =>
            proxy.GetType().GetMethod(method).Invoke(proxy, args);
    }
}
