/*
 * Registers the generated xLua wrappers for two enums, EvroVio.LoadType and NiceVibrations'
 * HapticTypes, with a Lua environment. It also gives ObjectTranslator push methods that hand their
 * values to Lua through PushAny. LuaManager calls Register right after creating its LuaEnv.
 */
using System;
using XLua.CSObjectWrap;

namespace XLua
{
    public static class XLuaGenAutoRegister
    {
        public static void Register(LuaEnv luaEnv)
        {
            EvroVioLoadTypeWrap.__Register(luaEnv.L);
            MoreMountainsNiceVibrationsHapticTypesWrap.__Register(luaEnv.L);
        }

        public static void PushEvroVioLoadType(this ObjectTranslator translator, IntPtr L, EvroVio.LoadType val)
        {
            translator.PushAny(L, val);
        }

        public static void PushMoreMountainsNiceVibrationsHapticTypes(this ObjectTranslator translator, IntPtr L, MoreMountains.NiceVibrations.HapticTypes val)
        {
            translator.PushAny(L, val);
        }
    }
}
