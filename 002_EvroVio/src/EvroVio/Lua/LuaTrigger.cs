/*
 * Component that binds a Lua table to a GameObject and forwards Unity lifecycle and
 * trigger-collider events to functions of the same name in that table. RegisterToLuaTable must run
 * right after AddComponent: it loads the table, gives it transform, gameObject and script, and
 * caches the handler functions. Every event method calls its cached function only when it is
 * present. Unity has already run Awake and the first OnEnable inside AddComponent, before anything
 * is cached. The script's Awake is therefore called from RegisterToLuaTable, and only later
 * enables reach its OnEnable.
 */
using UnityEngine;
using XLua;

namespace EvroVio.Lua
{
    public class LuaTrigger : BaseBehaviour
    {
        public LuaTable LuaScript { get; private set; }
        #region lua函数缓存
        /// <summary>
        /// Looked up once at registration, so replacing a function in the table afterwards is not
        /// seen; a key absent from the table leaves its field null.
        /// </summary>
        protected LuaFunction AwakeFunction;
        protected LuaFunction StartFunction;
        protected LuaFunction UpdateFunction;
        protected LuaFunction FixedUpdateFunction;
        protected LuaFunction LateUpdateFunction;
        protected LuaFunction OnEnableFunction;
        protected LuaFunction OnDisableFunction;
        protected LuaFunction OnDestroyFunction;

        /// <summary>
        /// These three receive the other Collider as their single argument.
        /// </summary>
        protected LuaFunction OnTriggerEnterFunction;
        protected LuaFunction OnTriggerStayFunction;
        protected LuaFunction OnTriggerExitFunction;

        #endregion


        public string LuaScriptName;
        protected override void Awake()
        {
            base.Awake();
            
        }

        /// <summary>
        /// Start runs after registration when RegisterToLuaTable follows AddComponent in the same
        /// frame, so the cached function is in place.
        /// </summary>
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
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (FixedUpdateFunction != null)
            {
                FixedUpdateFunction.Call();
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (LateUpdateFunction != null)
            {
                LateUpdateFunction.Call();
            }
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            if (OnEnableFunction != null)
            {
                OnEnableFunction.Call();
            }
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            if (OnDisableFunction != null)
            {
                OnDisableFunction.Call();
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


        protected void OnTriggerEnter(Collider col)
        {
            if (OnTriggerEnterFunction != null)
            {
                OnTriggerEnterFunction.Call(col);
            }
        }
        protected void OnTriggerStay(Collider col)
        {
            if (OnTriggerStayFunction != null)
            {
                OnTriggerStayFunction.Call(col);
            }
        }

        protected void OnTriggerExit(Collider col)
        {
            if (OnTriggerExitFunction != null)
            {
                OnTriggerExitFunction.Call(col);
            }
        }
        #region 函数

        public void RegisterToLuaTable(string luaFileName)
        {
            this.LuaScriptName = luaFileName;
            // The first element of the manager's DoString result is taken as the script's table.
            object[] luaTableObjs = UnitySingleton<LuaManager>.Instance.DoString(luaFileName);

            LuaScript = luaTableObjs[0] as XLua.LuaTable;
            if (LuaScript == null)
            {
                // Without a table nothing is cached, so every later event is skipped; the Awake
                // check below still runs and finds null.
                Log.Error("lua script no table callback...." + luaFileName);
            }
            else
            {
                // Published before the handlers run so the script can reach its host from inside
                // Awake.
                LuaScript.Set("transform", transform);
                LuaScript.Set("gameObject", gameObject);
                LuaScript.Set("script", this);

                LuaScript.Get("Awake", out AwakeFunction);
                LuaScript.Get("Start", out StartFunction);
                LuaScript.Get("Update", out UpdateFunction);
                LuaScript.Get("FixedUpdate", out FixedUpdateFunction);
                LuaScript.Get("LateUpdate", out LateUpdateFunction);
                LuaScript.Get("OnEnable", out OnEnableFunction);
                LuaScript.Get("OnDisable", out OnDisableFunction);
                LuaScript.Get("OnDestroy", out OnDestroyFunction);

                LuaScript.Get("OnTriggerEnter", out  OnTriggerEnterFunction);
                LuaScript.Get("OnTriggerStay", out  OnTriggerStayFunction);
                LuaScript.Get("OnTriggerExit", out OnTriggerExitFunction);
            }

            if (AwakeFunction != null)
            {
                AwakeFunction.Call();
            }

        }
        #endregion
    }
}
