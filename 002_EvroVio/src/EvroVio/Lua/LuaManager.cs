/*
 * Owns the game's one Lua environment, which is created and given the generated type wrappers in
 * Awake and disposed in OnDestroy. Scripts are text assets loaded through SResources from
 * Lua/<name>.lua. They run either in the shared globals or in a fresh table of their own.
 */
using UnityEngine;
using XLua;

namespace EvroVio.Lua
{
    public class LuaManager : UnitySingleton<LuaManager>
    {
        private LuaEnv luaEnv;

        private void Awake()
        {
            luaEnv = new LuaEnv();
            XLuaGenAutoRegister.Register(luaEnv);
        }

        public LuaEnv GetLuaEnv()
        {
            return luaEnv;
        }

        /// <summary>
        /// Runs in the shared globals. The chunk name is the script name, which Lua error messages
        /// show.
        /// </summary>
        public object[] DoString(string scriptName)
        {
            return luaEnv.DoString(LoadScript(scriptName), scriptName);
        }

        /// <summary>
        /// The script's globals land in the new table, which still reads the shared globals through __index.
        /// </summary>
        public LuaTable RunLuaScriptOnNewTable(string scriptName)
        {
            LuaTable table = (LuaTable)luaEnv.DoString("return setmetatable({}, {__index = _G})")[0];
            // The third argument makes table the chunk's environment, so globals the script
            // defines are written into table, not into _G.
            luaEnv.DoString(LoadScript(scriptName), scriptName, table);
            return table;
        }

        private string LoadScript(string scriptName)
        {
            TextAsset asset = SResources.Load<TextAsset>("Lua/" + scriptName + ".lua");
            if (asset == null)
            {
                throw new System.IO.FileNotFoundException("no lua script Lua/" + scriptName + ".lua");
            }
            return asset.text;
        }

        private void OnDestroy()
        {
            luaEnv.Dispose();
        }
    }
}
