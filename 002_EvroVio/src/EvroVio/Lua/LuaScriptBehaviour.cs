/*
 * Lets a Lua table act as a component: a script is run or a table is handed over, and Unity's
 * later messages reach it. Awake is not passed on. OnEnable and Start reach Lua only if the table
 * is set before Unity sends them, so a table set right after AddComponent misses the first
 * OnEnable but still gets Start.
 */
using XLua;

namespace EvroVio.Lua
{
    /// <summary>
    /// Passes its lifecycle to the functions of the same names in its table; the table also gets gameObject and transform.
    /// </summary>
    public class LuaScriptBehaviour : BaseBehaviour
    {
        public string luaScriptName;
        public LuaTable luaScript;

        public LuaTable RunLuaScript(string name)
        {
            return RunLuaTable(name, LuaTool.RunLuaScript(name));
        }

        public LuaTable RunLuaTable(string name, LuaTable table)
        {
            luaScriptName = name;
            luaScript = table;
            // These are set only after the table has been made, so code that ran while making it
            // did not see them; the lifecycle functions called later do.
            table.Set("gameObject", gameObject);
            table.Set("transform", transform);
            return table;
        }

        private void CallLua(string function)
        {
            LuaFunction luaFunction = null;
            if (luaScript != null)
            {
                // The function is looked up on every message, not cached, so one the script adds
                // or replaces later is used from the next message on. A missing name leaves
                // luaFunction null and nothing is called.
                luaScript.Get(function, out luaFunction);
            }
            if (luaFunction != null)
            {
                luaFunction.Call();
            }
        }

        protected override void Start()
        {
            CallLua("Start");
        }

        protected override void Update()
        {
            CallLua("Update");
        }

        protected override void FixedUpdate()
        {
            CallLua("FixedUpdate");
        }

        protected override void LateUpdate()
        {
            CallLua("LateUpdate");
        }

        protected override void OnEnable()
        {
            CallLua("OnEnable");
        }

        protected override void OnDisable()
        {
            CallLua("OnDisable");
        }

        protected override void OnDestroy()
        {
            CallLua("OnDestroy");
        }
    }
}
