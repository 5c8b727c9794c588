/*
 * Binds a GameObject to a Lua table and forwards Unity lifecycle, physics, mouse and visibility
 * events to the same-named functions in that table. RegisterToLuaTable runs the script through
 * LuaManager, stores the first returned value as the table, puts the component's transform,
 * gameObject and itself into it, then caches each hook as a LuaFunction field. Every Unity event
 * method checks its cached field and calls it only when non-null, so nothing reaches Lua before
 * binding. Binding happens lazily in Start unless other code calls RegisterToLuaTable first.
 */
using UnityEngine;
using XLua;

namespace EvroVio.Lua
{
    public class LuaBehaviour : BaseBehaviour
    {
        /// <summary>
        /// lua脚本名 (应与lua脚本名相同)，此值应与lua的脚本名相同
        /// </summary>
        public string LuaScriptName;

        /// <summary>
        /// Null until RegisterToLuaTable gets a table back; Start reads it to avoid binding the
        /// same component twice.
        /// </summary>
        public LuaTable LuaScript { get; private set; }

        /// <summary>
        /// lua的Awake()
        /// </summary>
        protected LuaFunction AwakeFunction;
        /// <summary>
        /// lua的Start()
        /// </summary>
        protected LuaFunction StartFunction;
        /// <summary>
        /// lua的Update()
        /// </summary>
        protected LuaFunction UpdateFunction;
        /// <summary>
        /// lua的FixedUpdate()
        /// </summary>
        protected LuaFunction FixedUpdateFunction;
        /// <summary>
        /// lua的LateUpdate()
        /// </summary>
        protected LuaFunction LateUpdateFunction;
        /// <summary>
        /// lua的OnEnable()
        /// </summary>
        protected LuaFunction OnEnableFunction;
        /// <summary>
        /// lua的OnDisable()
        /// </summary>
        protected LuaFunction OnDisableFunction;
        /// <summary>
        /// lua的OnDestroy()
        /// </summary>
        protected LuaFunction OnDestroyFunction;
        /// <summary>
        /// lua的OnCollisionEnter()
        /// </summary>
        protected LuaFunction OnCollisionEnterFunction;
        /// <summary>
        /// lua的OnCollisionStay()
        /// </summary>
        protected LuaFunction OnCollisionStayFunction;
        /// <summary>
        /// lua的OnCollisionExit()
        /// </summary>
        protected LuaFunction OnCollisionExitFunction;
        /// <summary>
        /// lua的OnTriggerEnter()
        /// </summary>
        protected LuaFunction OnTriggerEnterFunction;
        /// <summary>
        /// lua的OnTriggerStay()
        /// </summary>
        protected LuaFunction OnTriggerStayFunction;
        /// <summary>
        /// lua的OnTriggerExit()
        /// </summary>
        protected LuaFunction OnTriggerExitFunction;
        /// <summary>
        /// lua的OnMouseDown()
        /// </summary>
        protected LuaFunction OnMouseDownFunction;
        /// <summary>
        /// lua的OnMouseDrag()
        /// </summary>
        protected LuaFunction OnMouseDragFunction;
        /// <summary>
        /// lua的OnMouseEnter()
        /// </summary>
        protected LuaFunction OnMouseEnterFunction;
        /// <summary>
        /// lua的OnMouseExit()
        /// </summary>
        protected LuaFunction OnMouseExitFunction;
        /// <summary>
        /// lua的OnMouseOver()
        /// </summary>
        protected LuaFunction OnMouseOverFunction;
        /// <summary>
        /// lua的OnMouseUp()
        /// </summary>
        protected LuaFunction OnMouseUpFunction;
        /// <summary>
        /// lua的OnBecameInvisible()
        /// </summary>
        protected LuaFunction OnBecameInvisibleFunction;
        /// <summary>
        /// lua的OnBecameVisible()
        /// </summary>
        protected LuaFunction OnBecameVisibleFunction;

        /// <summary>
        /// 启动Awake
        /// </summary>
        protected override void Awake()
        {
            // Only forwards to the base class: the Lua table usually does not exist yet, so Lua's
            // Awake is called from RegisterToLuaTable instead.
            base.Awake();
        }

        /// <summary>
        /// 启动Start
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // Binds only when a script name was set in the inspector and no table is bound yet, so
            // an earlier explicit RegisterToLuaTable call is not repeated here.
            if (!string.IsNullOrEmpty(LuaScriptName) && LuaScript == null)
            {
                RegisterToLuaTable(LuaScriptName);
            }
            // Checked after binding, so on a fresh bind Lua's Awake (called inside
            // RegisterToLuaTable) runs right before Lua's Start in the same frame.
            if (StartFunction != null)
            {
                StartFunction.Call();
            }
        }

        /// <summary>
        /// Unity dispatches these message methods by name even though they are private; each one
        /// quietly does nothing when the table has no matching function.
        /// </summary>
        private void OnMouseDown()
        {
            if (OnMouseDownFunction != null)
            {
                OnMouseDownFunction.Call();
            }
        }

        private void OnMouseDrag()
        {
            if (OnMouseDragFunction != null)
            {
                OnMouseDragFunction.Call();
            }
        }

        private void OnMouseEnter()
        {
            if (OnMouseEnterFunction != null)
            {
                OnMouseEnterFunction.Call();
            }
        }

        private void OnMouseExit()
        {
            if (OnMouseExitFunction != null)
            {
                OnMouseExitFunction.Call();
            }
        }

        private void OnMouseOver()
        {
            if (OnMouseOverFunction != null)
            {
                OnMouseOverFunction.Call();
            }
        }

        private void OnMouseUp()
        {
            if (OnMouseUpFunction != null)
            {
                OnMouseUpFunction.Call();
            }
        }

        protected override void Update()
        {
            base.Update();
            // Before Start has bound the table this field is null, so frames before binding run
            // only the base update.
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

        /// <summary>
        /// Unity calls the first OnEnable before Start, so on an object that starts active this
        /// call reaches Lua only if RegisterToLuaTable ran earlier; later re-enables do reach Lua.
        /// </summary>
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

        protected void OnBecameVisible()
        {
            if (OnBecameVisibleFunction != null)
            {
                OnBecameVisibleFunction.Call();
            }
        }

        protected void OnBecameInvisible()
        {
            if (OnBecameInvisibleFunction != null)
            {
                OnBecameInvisibleFunction.Call();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Base cleanup runs first, then Lua's OnDestroy, while transform and gameObject are
            // still reachable from the table.
            if (OnDestroyFunction != null)
            {
                OnDestroyFunction.Call();
            }
        }

        protected void OnCollisionEnter(Collision col)
        {
            if (OnCollisionEnterFunction != null)
            {
                // The Collision instance is passed straight through as the single argument of the
                // Lua function.
                OnCollisionEnterFunction.Call(col);
            }
        }

        protected void OnCollisionStay(Collision col)
        {
            if (OnCollisionStayFunction != null)
            {
                OnCollisionStayFunction.Call(col);
            }
        }

        protected void OnCollisionExit(Collision col)
        {
            if (OnCollisionExitFunction != null)
            {
                OnCollisionExitFunction.Call(col);
            }
        }

        protected void OnTriggerEnter(Collider col)
        {
            if (OnTriggerEnterFunction != null)
            {
                // Trigger hooks receive the other Collider rather than a Collision, matching
                // Unity's trigger message signatures.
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

        public void RegisterToLuaTable(string luaFileName)
        {
            // Stored so that a later Start sees a name and, finding LuaScript set, skips binding
            // again.
            LuaScriptName = luaFileName;
            // The script's first return value is expected to be the behaviour table; anything else
            // leaves LuaScript null.
            var results = UnitySingleton<LuaManager>.Instance.DoString(luaFileName);

            LuaScript = results[0] as LuaTable;
            // On failure the error is logged and the cached hook fields keep whatever they held
            // before.
            if (LuaScript == null)
            {
                Log.Error("lua script no table callback...." + luaFileName);
            }
            else
            {
                // These three entries let Lua functions reach the host transform, GameObject and
                // this component through the table itself.
                LuaScript.Set("transform", transform);
                LuaScript.Set("gameObject", gameObject);
                LuaScript.Set("LuaBehaviour", this);

                // Each lookup overwrites its field, so calling RegisterToLuaTable again with
                // another script replaces every hook; a name the table lacks leaves that event
                // unhandled.
                LuaScript.Get("Awake", out AwakeFunction);
                LuaScript.Get("Start", out StartFunction);
                LuaScript.Get("Update", out UpdateFunction);
                LuaScript.Get("FixedUpdate", out FixedUpdateFunction);
                LuaScript.Get("LateUpdate", out LateUpdateFunction);
                LuaScript.Get("OnEnable", out OnEnableFunction);
                LuaScript.Get("OnDisable", out OnDisableFunction);
                LuaScript.Get("OnDestroy", out OnDestroyFunction);
                LuaScript.Get("OnCollisionEnter", out OnCollisionEnterFunction);
                LuaScript.Get("OnCollisionStay", out OnCollisionStayFunction);
                LuaScript.Get("OnCollisionExit", out OnCollisionExitFunction);
                LuaScript.Get("OnTriggerEnter", out OnTriggerEnterFunction);
                LuaScript.Get("OnTriggerStay", out OnTriggerStayFunction);
                LuaScript.Get("OnTriggerExit", out OnTriggerExitFunction);
                LuaScript.Get("OnMouseDown", out OnMouseDownFunction);
                LuaScript.Get("OnMouseDrag", out OnMouseDragFunction);
                LuaScript.Get("OnMouseEnter", out OnMouseEnterFunction);
                LuaScript.Get("OnMouseExit", out OnMouseExitFunction);
                LuaScript.Get("OnMouseUp", out OnMouseUpFunction);
                LuaScript.Get("OnMouseOver", out OnMouseOverFunction);
                LuaScript.Get("OnBecameInvisible", out OnBecameInvisibleFunction);
                LuaScript.Get("OnBecameVisible", out OnBecameVisibleFunction);
            }

            // Lua's Awake runs at the end of binding rather than from Unity's Awake, so it fires
            // once per successful RegisterToLuaTable call.
            if (AwakeFunction != null)
            {
                AwakeFunction.Call();
            }
        }
    }
}
