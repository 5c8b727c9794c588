/*
 * Makes EvroVio.LoadType visible to Lua as a class table that holds its two members by name, plus
 * a __CastFrom function. __CastFrom turns a Lua number or string into a LoadType and pushes it
 * back. __Register and __CastFrom each look up the state's translator from ObjectTranslatorPool,
 * and every value goes back to Lua through that translator.
 */
using System;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;
using System.Runtime.CompilerServices;


namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Exposes EvroVio.LoadType to Lua as a table of named values plus a __CastFrom converter.
    /// </summary>
    public class EvroVioLoadTypeWrap
    {
        public EvroVioLoadTypeWrap()
		{
		}
		public static void __Register(System.IntPtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			
			Utils.BeginObjectRegister(typeof(EvroVio.LoadType), L, translator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(typeof(EvroVio.LoadType), L, translator, null, null, null, null, null);
            // The count 3 is the two members plus __CastFrom. The object-register counts above are
            // all zero, so LoadType instances get no methods, fields or properties from this
            // wrapper.
            Utils.BeginClassRegister(typeof(EvroVio.LoadType), L, null, 3, 0, 0);
            
            Utils.RegisterObject(L, translator, -4, "Resources", (object)EvroVio.LoadType.Resources);
			Utils.RegisterObject(L, translator, -4, "AssetBundle", (object)EvroVio.LoadType.AssetBundle);
			Utils.RegisterFunc(L, -4, "__CastFrom", __CastFrom);
			Utils.EndClassRegister(typeof(EvroVio.LoadType), L, translator);
        }

		
		[MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int __CastFrom(System.IntPtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            LuaTypes type = LuaAPI.lua_type(L, 1);
			if (type == LuaTypes.LUA_TNUMBER)
			{
				// Any integer is cast as it is, so 5 gives a LoadType whose value is 5 even though
				// no named member has it.
				translator.PushEvroVioLoadType(L, (EvroVio.LoadType)LuaAPI.xlua_tointeger(L, 1));
			}
			else if(type == LuaTypes.LUA_TSTRING)
			{
				if (LuaAPI.xlua_is_eq_str(L, 1, "Resources"))
				{
					translator.PushEvroVioLoadType(L, EvroVio.LoadType.Resources);
				}
				else if (LuaAPI.xlua_is_eq_str(L, 1, "AssetBundle"))
				{
					translator.PushEvroVioLoadType(L, EvroVio.LoadType.AssetBundle);
				}
				else
				{
					// Matching is exact, so a string such as "resources" in lower case lands here
					// and raises a Lua error.
					return LuaAPI.luaL_error(L, "invalid string for EvroVio.LoadType!");
				}
			}
            else
			{
				return LuaAPI.luaL_error(L, "invalid lua type for EvroVio.LoadType! Expect number or string, got + " + type);
			}
			
            // One result, the pushed LoadType, is left for the Lua caller.
            return 1;
        }
	}
}
