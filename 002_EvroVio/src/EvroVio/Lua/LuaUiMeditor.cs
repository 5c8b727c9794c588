/*
 * Mediator component that binds a Lua table to a UI object and forwards Awake, Start, Update and
 * OnDestroy to it. LuaUiPanel.AddUiMediator adds it and calls RegisterToLuaTable with the panel's
 * own table. The script can then reach the panel through the Panel field.
 */
using EvroVio.UI;
using UnityEngine;
using XLua;

namespace EvroVio.Lua
{
    public class LuaUiMeditor : UiMediator
    {
        public LuaTable LuaScript { get; private set; }
        #region lua函数缓存
        protected LuaFunction AwakeFunction;
        protected LuaFunction StartFunction;
        protected LuaFunction UpdateFunction;
        protected LuaFunction OnDestroyFunction;
        #endregion


        public string LuaScriptName;
        protected override void Awake()
        {
            base.Awake();
            
        }

        protected override void Start()
        {
            base.Start();
            if (StartFunction != null)
            {
                StartFunction.Call();
            }
        }

        protected override void Update()
        {
            base.Update();
            if (UpdateFunction != null)
            {
                UpdateFunction.Call();
            }
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (OnDestroyFunction != null)
            {
                OnDestroyFunction.Call();
            }

        }
        #region 函数

        public void RegisterToLuaTable(string luaFileName,LuaTable panel)
        {
            this.LuaScriptName = luaFileName;
            // The first returned element must be a table, or only the error is logged and no hooks
            // are cached.
            object[] luaTableObjs = UnitySingleton<LuaManager>.Instance.DoString(luaFileName);

            LuaScript = luaTableObjs[0] as XLua.LuaTable;
            if (LuaScript == null)
            {
                Log.Error("lua script no table callback...." + luaFileName);
            }
            else
            {
                LuaScript.Set("transform", transform);
                LuaScript.Set("gameObject", gameObject);
                // Exposes this mediator and the owning panel's table so the script can reach both.
                LuaScript.Set("UiMediator", this);
                LuaScript.Set("Panel", panel);
                LuaScript.Get("Awake", out AwakeFunction);
                LuaScript.Get("Start", out StartFunction);
                LuaScript.Get("Update", out UpdateFunction);
                LuaScript.Get("OnDestroy", out OnDestroyFunction);
            }
            // Called here, not in Awake, because Unity's Awake ran during AddComponent, before the
            // table existed.
            if (AwakeFunction != null)
            {
                AwakeFunction.Call();
            }

        }
        #endregion
    }
}
