// Stand-in for the iOS host app: binds the game's DllImport("__Internal") to the C host (ioshost.c) built
// with gcc, and gives the host its side: the call log, settings, a restart.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class IOSHost
    {
        private static readonly IntPtr Lib = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libioshost.so"));
        private static bool _bound;

        static IOSHost() => NativeLibrary.SetDllImportResolver(typeof(IOSHost).Assembly, Resolve);

        /// <summary>Each call the game made, as "Elravex_ShowTip(text)".</summary>
        public static string[] Calls => Marshal.PtrToStringUTF8(host_calls()).Split('\n', StringSplitOptions.RemoveEmptyEntries);

        /// <summary>What the named function answers, e.g. Set("Elravex_GetGameData", json); bools as "1".</summary>
        public static void Set(string function, string value) => host_set(function, value);

        /// <summary>Clears the call log and the settings.</summary>
        public static void Reset() => host_reset();

        /// <summary>The host restarts the game.</summary>
        public static void Restart(int arg = 0) => host_restart(arg);

        internal static void Bind()
        {
            if (_bound)
                return;
            _bound = true;
            NativeLibrary.SetDllImportResolver(Assembly.Load("Assembly-CSharp"), Resolve);
        }

        private static IntPtr Resolve(string name, Assembly assembly, DllImportSearchPath? path) => name == "__Internal" ? Lib : IntPtr.Zero;

        [DllImport("__Internal")]
        private static extern IntPtr host_calls();

        [DllImport("__Internal")]
        private static extern void host_set(string key, string value);

        [DllImport("__Internal")]
        private static extern void host_reset();

        [DllImport("__Internal")]
        private static extern void host_restart(int arg);
    }
}
