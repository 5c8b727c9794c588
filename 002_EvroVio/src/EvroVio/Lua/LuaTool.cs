/*
 * Extension and static helpers that connect GameObjects to xLua tables. Most helpers add a
 * behaviour component that loads a named script and returns its table, or find such a component
 * again by script name. Other helpers turn C# collections into fresh Lua tables, and keep a static
 * list of GameObjects addressed by instance ID so that positions can be set from plain numbers.
 * All table creation goes through the shared LuaManager singleton's environment. That environment
 * must therefore exist before any of these helpers run.
 */
using EvroVio.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLua;


namespace EvroVio.Lua
{
    public static class LuaTool
    {




        #region luaComponent

        /// <summary>
        /// AddLuaComponent, AddLuaScript and AddLuaCollision have identical bodies. Each adds a new
        /// LuaBehaviour, registers the named script on it and returns the table it exposes. Calling
        /// twice stacks two components on the object.
        /// </summary>
        public static LuaTable AddLuaComponent(this GameObject obj, string scriptName)
        {
            LuaBehaviour luaBehaviour = obj.AddComponent<LuaBehaviour>();
            luaBehaviour.RegisterToLuaTable(scriptName);
            return luaBehaviour.LuaScript;
        }

        public static LuaTable AddLuaScript(this GameObject obj, string scriptName)
        {
            LuaBehaviour luaComponent = obj.AddComponent<LuaBehaviour>();
            luaComponent.RegisterToLuaTable(scriptName);
            return luaComponent.LuaScript;
        }

        public static LuaTable AddLuaCollision(this GameObject obj, string scriptName)
        {
            LuaBehaviour luaComponent = obj.AddComponent<LuaBehaviour>();
            luaComponent.RegisterToLuaTable(scriptName);
            return luaComponent.LuaScript;
        }
        /// <summary>
        /// Same steps, but with a LuaTrigger, so the script also receives trigger enter, stay and
        /// exit callbacks.
        /// </summary>
        public static LuaTable AddLuaTrigger(this GameObject obj, string scriptName)
        {
            LuaTrigger luaComponent = obj.AddComponent<LuaTrigger>();
            luaComponent.RegisterToLuaTable(scriptName);
            return luaComponent.LuaScript;
        }


        /// <summary>
        /// Returns the table of the first LuaBehaviour whose LuaScriptName matches, in
        /// GetComponents order, or null if none matches. GetLuaCollision and GetLuaScript run the
        /// same search.
        /// </summary>
        public static LuaTable GetLuaComponent(this GameObject obj, string scriptName)
        {
            LuaBehaviour[] luaComponents = obj.GetComponents<LuaBehaviour>();
            foreach (var item in luaComponents)
            {
                if (item.LuaScriptName == scriptName)
                {
                    return item.LuaScript;
                }

            }
            return null;
        }

        public static LuaTable GetLuaCollision(this GameObject obj, string scriptName)
        {
            LuaBehaviour[] luaComponents = obj.GetComponents<LuaBehaviour>();
            foreach (var item in luaComponents)
            {
                if (item.LuaScriptName == scriptName)
                {
                    return item.LuaScript;
                }

            }
            return null;
        }

        /// <summary>
        /// Searches only LuaTrigger components, so scripts attached through the LuaBehaviour
        /// helpers are not found here.
        /// </summary>
        public static LuaTable GetLuaTrigger(this GameObject obj, string scriptName)
        {
            LuaTrigger[] luaComponents = obj.GetComponents<LuaTrigger>();
            foreach (var item in luaComponents)
            {
                if (item.LuaScriptName == scriptName)
                {
                    return item.LuaScript;
                }

            }
            return null;
        }


        public static LuaTable GetLuaScript(this GameObject obj, string scriptName)
        {
            LuaBehaviour[] luaComponents = obj.GetComponents<LuaBehaviour>();
            foreach (var item in luaComponents)
            {
                if (item.LuaScriptName == scriptName)
                {
                    return item.LuaScript;
                }

            }
            return null;
        }
        #endregion



        /// <summary>
        /// 创建新lua表
        /// </summary>
        /// <param name="objs"></param>
        /// <returns> This is LuaTable T</returns>
        public static LuaTable ToLuaTable(this IEnumerable objs)
        {
            return CreateLuaTable(objs);
        }

        public static LuaTable ToLuaTable(this IList objs)
        {
            return CreateLuaTable(objs);
        }

        /// <summary>
        /// Lists reach the enumerable overload and become one-based sequences. A dictionary gets
        /// key-value copying only when its static type selects this overload. If it is passed as a
        /// plain IEnumerable, its DictionaryEntry items are stored at positions instead.
        /// </summary>
        public static LuaTable ToLuaTable(this IDictionary objs)
        {
            return CreateLuaTable(objs);
        }

        public static LuaTable CreateLuaTable()
        {
            // Runs a chunk returning an empty table in the manager's environment and takes the
            // first result, so each call yields a new, separate table.
            return (LuaTable)UnitySingleton<LuaManager>.Instance.GetLuaEnv().DoString("return {}", "chunk", null)[0];
        }
        /// <summary>
        /// Keys are the one-based integer positions, as script-side # and ipairs expect: three items
        /// give keys 1, 2 and 3.
        /// </summary>
        public static LuaTable CreateLuaTable(IEnumerable objs)
        {
            LuaTable listData = CreateLuaTable();
            int index = 0;
            // An empty collection leaves the table empty.
            foreach (var item in objs)
            {
                listData[index + 1] = item;
                index++;
            }
            return listData;
        }
        public static LuaTable CreateLuaTable(IDictionary objs)
        {
            LuaTable DictData = CreateLuaTable();
            // Keys and values are stored unchanged; an empty dictionary gives an empty table.
            foreach (var item in objs.Keys)
            {
                DictData[item] = objs[item];
            }
            return DictData;
        }

        /// <summary>
        /// Unity's overloaded == on UnityEngine.Object also reports destroyed objects as null. As
        /// an extension it can be called on a null reference.
        /// </summary>
        public static bool IsNull(this UnityEngine.Object o)
        {
            return o == null;
        }

        /// <summary>
        /// Registry shared by Add, SetPos and SetLocalPos; callers hold an instance ID instead of
        /// the object.
        /// </summary>
        static List<GameObject> listObjs = new List<GameObject>();
        public static int Add(GameObject obj)
        {
            // Walks backwards so that RemoveAt does not shift an unvisited entry into the current
            // index. The pass drops entries that compare equal to null, such as destroyed objects.
            for (int i = listObjs.Count - 1; i >= 0; i--)
            {
                if (listObjs[i] == null)
                {
                    listObjs.RemoveAt(i);
                }
            }

            // Adding the same object twice keeps a single entry.
            if (!listObjs.Contains(obj))
                listObjs.Add(obj);

            // The instance ID is the handle later passed to SetPos or SetLocalPos.
            return obj.GetInstanceID();
        }

        public static void SetPos(int id, float x, float y, float z)
        {

            // Scans every entry and sets the world position of each match. For example, SetPos(id,
            // 1, 2, 3) places the object at (1, 2, 3). An unknown ID changes nothing.
            for (int i = 0; i < listObjs.Count; i++)
            {
                if (listObjs[i].GetInstanceID() == id)
                {
                    listObjs[i].transform.position = new Vector3(x, y, z);
                }
            }
        }

        public static void SetLocalPos(int id, float x, float y, float z)
        {

            for (int i = 0; i < listObjs.Count; i++)
            {
                if (listObjs[i].GetInstanceID() == id)
                {
                    listObjs[i].transform.localPosition = new Vector3(x, y, z);
                }
            }
        }

        /// <summary>
        /// Uses LuaScriptBehaviour rather than LuaBehaviour. The returned table comes from its
        /// RunLuaScript, and only the Ex getters below find it.
        /// </summary>
        public static LuaTable AddLuaComponentEx(this GameObject gameObject, string luaScriptName)
        {
            LuaScriptBehaviour component = gameObject.AddComponent<LuaScriptBehaviour>();
            return component.RunLuaScript(luaScriptName);
        }

        /// <summary>
        /// This Transform overload and the ones below forward to the GameObject version.
        /// </summary>
        public static LuaTable AddLuaComponentEx(this Transform transform, string luaScriptName)
        {
            return AddLuaComponentEx(transform.gameObject, luaScriptName);
        }
        /// <summary>
        /// Like AddLuaComponentEx, but hands an existing table to the component under the given
        /// name.
        /// </summary>
        public static LuaTable AddTableComponentEx(this GameObject gameObject, string luaScriptName, LuaTable luaTable)
        {
            LuaScriptBehaviour component = gameObject.AddComponent<LuaScriptBehaviour>();
            return component.RunLuaTable(luaScriptName, luaTable);
        }

        public static LuaTable AddTableComponentEx(this Transform transform, string luaScriptName, LuaTable luaTable)
        {
            return AddTableComponentEx(transform.gameObject, luaScriptName, luaTable);
        }

        /// <summary>
        /// First LuaScriptBehaviour whose luaScriptName matches, else null.
        /// </summary>
        public static LuaTable GetLuaComponentEx(this GameObject gameObject, string luaScriptName)
        {
            LuaScriptBehaviour[] components = gameObject.GetComponents<LuaScriptBehaviour>();
            foreach (LuaScriptBehaviour item in components)
            {
                if (item.luaScriptName == luaScriptName)
                    return item.luaScript;
            }
            return null;
        }

        public static LuaTable GetLuaComponentEx(this Transform transform, string luaScriptName)
        {
            return GetLuaComponentEx(transform.gameObject, luaScriptName);
        }

        public static void RemoveLuaComponentEx(this GameObject gameObject, string luaScriptName)
        {
            LuaScriptBehaviour[] components = gameObject.GetComponents<LuaScriptBehaviour>();
            foreach (LuaScriptBehaviour item in components)
            {
                if (item.luaScriptName == luaScriptName)
                {
                    // Only the first match is destroyed. Unity defers Destroy to the end of the
                    // frame, so GetLuaComponentEx can still return it until then.
                    UnityEngine.Object.Destroy(item);
                    break;
                }
            }
        }

        public static void RemoveLuaComponentEx(this Transform transform, string luaScriptName)
        {
            RemoveLuaComponentEx(transform.gameObject, luaScriptName);
        }

        public static LuaTable RunLuaScript(string luaScriptName)
        {
            // Runs the script without any component, using the manager's new-table path.
            return UnitySingleton<LuaManager>.Instance.RunLuaScriptOnNewTable(luaScriptName);
        }

        public static Component AddComponentEx(this GameObject gameObject, Type type)
        {
            // Returns an existing component of that type, including a derived one, before adding,
            // so repeated calls do not stack components.
            Component component = gameObject.GetComponent(type);
            if (component != null)
                return component;

            return gameObject.AddComponent(type);
        }

        public static Component GetComponentEx(this GameObject gameObject, Type type)
        {
            return gameObject.GetComponent(type);
        }

        public static void CombineSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer, SkinnedMeshRenderer[] childSkinnedMeshRenderers, Transform rootBone)
        {
            // Forwards unchanged to MeshTool.
            MeshTool.CombineSkinnedMesh(skinnedMeshRenderer, childSkinnedMeshRenderers, rootBone);
        }
    }
}
