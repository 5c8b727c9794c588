/*
 * Makes MoreMountains.NiceVibrations.HapticTypes visible to Lua. A class table holds its seven
 * members by name, and a __CastFrom function turns a Lua number or string into a HapticTypes
 * value. __Register builds the tables once for a state. __CastFrom is then called from Lua, reads
 * its first argument and pushes one converted value through the state's translator. Both methods
 * fetch that translator from ObjectTranslatorPool.
 */
using System;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;
using System.Runtime.CompilerServices;


namespace XLua.CSObjectWrap
{
    public class MoreMountainsNiceVibrationsHapticTypesWrap
    {
        public MoreMountainsNiceVibrationsHapticTypesWrap()
		{
		}
		public static void __Register(System.IntPtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
			Utils.BeginObjectRegister(typeof(MoreMountains.NiceVibrations.HapticTypes), L, translator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(typeof(MoreMountains.NiceVibrations.HapticTypes), L, translator, null, null, null, null, null);
            // The count 8 is the seven members registered below plus __CastFrom. The zero counts
            // in BeginObjectRegister mean HapticTypes instances get no instance members from this
            // wrapper.
            Utils.BeginClassRegister(typeof(MoreMountains.NiceVibrations.HapticTypes), L, null, 8, 0, 0);
            
            // Each member is boxed and stored under its C# name, so Lua can read it as
            // HapticTypes.Selection and so on.
            Utils.RegisterObject(L, translator, -4, "Selection", (object)MoreMountains.NiceVibrations.HapticTypes.Selection);
			Utils.RegisterObject(L, translator, -4, "Success", (object)MoreMountains.NiceVibrations.HapticTypes.Success);
			Utils.RegisterObject(L, translator, -4, "Warning", (object)MoreMountains.NiceVibrations.HapticTypes.Warning);
			Utils.RegisterObject(L, translator, -4, "Failure", (object)MoreMountains.NiceVibrations.HapticTypes.Failure);
			Utils.RegisterObject(L, translator, -4, "LightImpact", (object)MoreMountains.NiceVibrations.HapticTypes.LightImpact);
			Utils.RegisterObject(L, translator, -4, "MediumImpact", (object)MoreMountains.NiceVibrations.HapticTypes.MediumImpact);
			Utils.RegisterObject(L, translator, -4, "HeavyImpact", (object)MoreMountains.NiceVibrations.HapticTypes.HeavyImpact);
			Utils.RegisterFunc(L, -4, "__CastFrom", __CastFrom);
			Utils.EndClassRegister(typeof(MoreMountains.NiceVibrations.HapticTypes), L, translator);
        }

		
		/// <summary>
		/// The attribute lets the static method be handed to native Lua code as a lua_CSFunction
		/// callback on ahead-of-time compiled platforms.
		/// </summary>
		[MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int __CastFrom(System.IntPtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // Only argument 1 is inspected, and any further arguments are ignored.
            LuaTypes type = LuaAPI.lua_type(L, 1);
			if (type == LuaTypes.LUA_TNUMBER)
			{
				// The integer is cast without comparing it to the named members, so 42 yields a
				// HapticTypes value of 42.
				translator.PushMoreMountainsNiceVibrationsHapticTypes(L, (MoreMountains.NiceVibrations.HapticTypes)LuaAPI.xlua_tointeger(L, 1));
			}
			else if(type == LuaTypes.LUA_TSTRING)
			{
				// The names are compared exactly and case-sensitively, one after another. They are
				// all distinct, so at most one branch can match.
				if (LuaAPI.xlua_is_eq_str(L, 1, "Selection"))
				{
					translator.PushMoreMountainsNiceVibrationsHapticTypes(L, MoreMountains.NiceVibrations.HapticTypes.Selection);
				}
				else if (LuaAPI.xlua_is_eq_str(L, 1, "Success"))
				{
					translator.PushMoreMountainsNiceVibrationsHapticTypes(L, MoreMountains.NiceVibrations.HapticTypes.Success);
				}
				else if (LuaAPI.xlua_is_eq_str(L, 1, "Warning"))
				{
					translator.PushMoreMountainsNiceVibrationsHapticTypes(L, MoreMountains.NiceVibrations.HapticTypes.Warning);
				}
				else if (LuaAPI.xlua_is_eq_str(L, 1, "Failure"))
				{
					translator.PushMoreMountainsNiceVibrationsHapticTypes(L, MoreMountains.NiceVibrations.HapticTypes.Failure);
				}
				else if (LuaAPI.xlua_is_eq_str(L, 1, "LightImpact"))
				{
					translator.PushMoreMountainsNiceVibrationsHapticTypes(L, MoreMountains.NiceVibrations.HapticTypes.LightImpact);
				}
				else if (LuaAPI.xlua_is_eq_str(L, 1, "MediumImpact"))
				{
					translator.PushMoreMountainsNiceVibrationsHapticTypes(L, MoreMountains.NiceVibrations.HapticTypes.MediumImpact);
				}
				else if (LuaAPI.xlua_is_eq_str(L, 1, "HeavyImpact"))
				{
					translator.PushMoreMountainsNiceVibrationsHapticTypes(L, MoreMountains.NiceVibrations.HapticTypes.HeavyImpact);
				}
				else
				{
					// A string that matches none of the seven names, such as "heavyimpact", raises
					// a Lua error.
					return LuaAPI.luaL_error(L, "invalid string for MoreMountains.NiceVibrations.HapticTypes!");
				}
			}
            else
			{
				// Values such as nil, a table or a boolean end here, and the error text includes
				// the Lua type that was received.
				return LuaAPI.luaL_error(L, "invalid lua type for MoreMountains.NiceVibrations.HapticTypes! Expect number or string, got + " + type);
			}
			
            // On success exactly one value, the pushed HapticTypes, is returned to Lua.
            return 1;
        }
	}
}
