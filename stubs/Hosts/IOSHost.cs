// Stand-in for the iOS host app: binds the game's DllImport("__Internal") to the C host built with gcc.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class IOSHost
    {
        private static bool _bound;

        internal static void Bind()
        {
            if (_bound)
                return;
            _bound = true;
            NativeLibrary.SetDllImportResolver(Assembly.Load("Assembly-CSharp"), (name, assembly, path) =>
                name == "__Internal" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libioshost.so")) : IntPtr.Zero);
        }
    }
}
