/*
 * UI panel whose behaviour comes from a Lua table loaded under the panel GameObject's name. In
 * Awake it turns its own panel-management methods into delegates and publishes them on the table
 * with the panel's state. It then caches the script's lifecycle, click, show, hide and close
 * handlers. Each overridden event runs the base panel logic first and then the matching script
 * function if present. AddUiMediator attaches LuaUiMeditor helpers that get this panel's table.
 */
using EvroVio.UI;
using UnityEngine;
using UnityEngine.UI;
using XLua;

namespace EvroVio.Lua
{
    public class LuaUiPanel : UiPanel
    {
        #region lua函数缓存
        protected LuaFunction AwakeFunction;
        protected LuaFunction StartFunction;
        protected LuaFunction UpdateFunction;
        protected LuaFunction OnDestroyFunction;
        protected LuaFunction BtnClickFunction;
        /// <summary>
        /// Delegates over this panel's own methods, given to the script so it can open, find and
        /// hide panels and add mediators.
        /// </summary>
        protected System.Func<string,object[], UiPanel> NewPanelFunction;
        protected System.Func<string, object[], UiPanel> NewChildPanelFunction;
        protected System.Func<string, UiPanel> GetChildPanelFunction;
        protected System.Func<string,LuaTable> AddUiMediatorFunction;
        protected LuaFunction ShowFunction;
        protected LuaFunction HideFunction;
        protected LuaFunction CloseFunction;
        protected System.Action HideAllChildPanelFunction;
        #endregion
        public LuaTable LuaScript { get; private set; }

        public string LuaScriptName;
        protected override void Awake()
        {
            base.Awake();
            // These must be assigned before RegisterToLuaTable, which copies them into the table;
            // in the other order the script would receive null.
            NewPanelFunction = NewPanel;
            NewChildPanelFunction = NewChildPanel;
            GetChildPanelFunction = GetChildPanel;
            AddUiMediatorFunction = AddUiMediator;
            HideAllChildPanelFunction = HideAllChildPanel;
            // The GameObject's name is the script name, so renaming the panel object changes which
            // script is loaded.
            RegisterToLuaTable(gameObject.name);
            // Unlike the trigger and mediator components, the script's Awake is called here, right
            // after registration inside Unity's Awake.
            if (AwakeFunction != null)
            {
                AwakeFunction.Call();
            }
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

        public override void BtnClick(GameObject btn)
        {
            base.BtnClick(btn);
            if (BtnClickFunction != null)
            {
                BtnClickFunction.Call(btn);
            }
        }

        public override void Show()
        {
            base.Show();
            if (ShowFunction != null)
            {
                ShowFunction.Call();
            }
        }

        public override void Hide()
        {
            base.Hide();
            if (HideFunction != null)
            {
                HideFunction.Call();
            }
        }

        public override void Close(bool isAssetBundle=true)
        {
            // The asset-bundle flag goes only to the base close; the script's Close gets no
            // arguments.
            base.Close(isAssetBundle);
            if (CloseFunction != null)
            {
                CloseFunction.Call();
            }
        }

        /// <summary>
        /// Reached from script through the AddUiMediator delegate. It returns the mediator's table,
        /// which is null when its script yields no table.
        /// </summary>
        public LuaTable AddUiMediator(string mediatorName)
        {
            LuaUiMeditor luaComponent = gameObject.AddComponent<LuaUiMeditor>();
            luaComponent.RegisterToLuaTable(mediatorName, LuaScript);
            return luaComponent.LuaScript;
        }

        #region 函数

        public void RegisterToLuaTable(string luaFileName)
        {
            this.LuaScriptName = luaFileName;
            object[] luaTableObjs = UnitySingleton<LuaManager>.Instance.DoString(luaFileName);

            LuaScript = luaTableObjs[0] as XLua.LuaTable;
            if (LuaScript == null)
            {
                Log.Error("lua script no table callback...." + luaFileName);
                // Returning early leaves no delegates or handlers published, so every later event
                // is skipped.
                return;
            }
            LuaScript.Set("NewPanel", NewPanelFunction);
            LuaScript.Set("NewChildPanel", NewChildPanelFunction);
            LuaScript.Set("GetChildPanel", GetChildPanelFunction);
            LuaScript.Set("HideAllChildPanel", HideAllChildPanelFunction);
            LuaScript.Set("AddUiMediator", AddUiMediatorFunction);

            LuaScript.Set("transform", transform);
            LuaScript.Set("gameObject", gameObject);
            LuaScript.Set("Args", Args);
            LuaScript.Set("UiPanel", this);
            // ToLuaTable builds a new table, so components added to UIComponents after
            // registration do not appear in it.
            LuaScript.Set("UIComponents", UIComponents.ToLuaTable());
            LuaScript.Set("ParentPanel", ParentPanel);
            LuaScript.Get("Awake", out AwakeFunction);
            LuaScript.Get("Start", out StartFunction);
            LuaScript.Get("Update", out UpdateFunction);
            LuaScript.Get("OnDestroy",out OnDestroyFunction);
            LuaScript.Get("BtnClick",out BtnClickFunction);
            LuaScript.Get("Show", out ShowFunction);
            LuaScript.Get("Hide", out HideFunction);
            LuaScript.Get("Close", out CloseFunction);
        }
        #endregion
    }
}
