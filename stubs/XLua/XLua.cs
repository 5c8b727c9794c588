// Stand-in for XLua (Tencent's Lua binding for Unity), handed on to NLua/KeraLua (real Lua 5.4): LuaEnv,
// LuaTable, LuaFunction, the CS namespace, and the registration and raw calls the generated wraps use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using KeraLua;
using XLua.LuaDLL;

namespace XLua
{
    public class LuaEnv : IDisposable
    {
        // CS.a.b.C: a class table the wraps registered, else the type (NLua's luanet), else a namespace table.
        private const string Init = @"
local reg, asm, load = {}, xlua_asm, load
xlua_asm = nil
debug.getregistry().xlua_cs = reg
local function ns(path)
    return setmetatable({}, {__index = function(t, k)
        local full = path and path .. '.' .. k or k
        local a = reg[full] == nil and asm(full)
        local v = reg[full] or a and (luanet.load_assembly(a) or luanet.import_type(full)) or ns(full)
        rawset(t, k, v)
        return v
    end})
end
CS = ns()
return function(c, n, e)
    local f, err = load(c, n, 't', e or _ENV)
    if not f then error(err, 0) end
    return f()
end";

        private static readonly ConditionalWeakTable<NLua.Lua, List<KeraLua.LuaFunction>> Alive = new ConditionalWeakTable<NLua.Lua, List<KeraLua.LuaFunction>>();
        internal readonly NLua.Lua lua = new NLua.Lua();
        private readonly NLua.LuaFunction run;
        public IntPtr L => lua.State.Handle;

        public LuaEnv()
        {
            lua.State.Encoding = System.Text.Encoding.UTF8;
            lua.RegisterFunction("xlua_asm", typeof(LuaEnv).GetMethod(nameof(AssemblyOf), BindingFlags.Static | BindingFlags.NonPublic));
            run = (NLua.LuaFunction)lua.DoString(Init, "xlua")[0];
            ObjectTranslatorPool.Instance.map[L] = new ObjectTranslator(lua);
        }

        private static string AssemblyOf(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetType(name) != null)?.GetName().Name;

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null) =>
            run.Call(chunk, chunkName, env)?.Select(v => Wrap(v, lua)).ToArray();

        /// <summary>A Lua value as a C# value of type t: tables and functions wrapped, a table as object[], numbers converted.</summary>
        internal static object Cast(object v, Type t, NLua.Lua lua)
        {
            v = Wrap(v, lua);
            if (v is LuaTable table && t == typeof(object[]))
            {
                var items = new List<object>();
                for (long i = 1; table[i] != null; i++)
                    items.Add(table[i]);
                return items.ToArray();
            }
            return v is IConvertible && t.IsPrimitive ? Convert.ChangeType(v, t) : v;
        }

        /// <summary>Pushes d as a Lua function; a C# exception becomes a Lua error.</summary>
        internal static void PushDelegate(NLua.Lua lua, Delegate d)
        {
            MethodInfo invoke = d.GetType().GetMethod("Invoke");
            ParameterInfo[] ps = invoke.GetParameters();
            KeraLua.LuaFunction f = L =>
            {
                string error;
                try
                {
                    var args = new object[ps.Length];
                    for (int i = 0; i < ps.Length; i++)
                    {
                        lua.State.PushCopy(i + 1);
                        args[i] = Cast(lua.Pop(), ps[i].ParameterType, lua);
                    }
                    object result = d.DynamicInvoke(args);
                    if (invoke.ReturnType == typeof(void))
                        return 0;
                    lua.Push(result);
                    return 1;
                }
                catch (Exception e)
                {
                    error = (e.InnerException ?? e).Message;
                }
                return LuaDLL.Lua.luaL_error(L, error);
            };
            Keep(lua, f);
            lua.State.PushCFunction(f);
        }

        internal static void Keep(NLua.Lua lua, KeraLua.LuaFunction f) => Alive.GetOrCreateValue(lua).Add(f);

        /// <summary>NLua's tables and functions become XLua's, with their own reference.</summary>
        internal static object Wrap(object v, NLua.Lua lua)
        {
            bool table = v is NLua.LuaTable && !(v is LuaTable);
            if (!table && !(v is NLua.LuaFunction && !(v is LuaFunction)))
                return v;
            lua.Push(v);
            int r = lua.State.Ref(LuaRegistry.Index);
            ((NLua.LuaBase)v).Dispose();
            return table ? new LuaTable(r, lua) : new LuaFunction(r, lua);
        }

        public void Dispose()
        {
            ObjectTranslatorPool.Instance.map.Remove(L);
            lua.Dispose();
        }
    }

    public class LuaTable : NLua.LuaTable
    {
        public LuaTable(int reference, NLua.Lua lua) : base(reference, lua) { }

        public new object this[object key]
        {
            get => TryGet(out NLua.Lua lua) ? LuaEnv.Wrap(base[key], lua) : null;
            set
            {
                if (value is Delegate d && TryGet(out NLua.Lua lua))
                {
                    lua.Push(this);
                    lua.Push(key);
                    LuaEnv.PushDelegate(lua, d);
                    lua.State.SetTable(-3);
                    lua.State.Pop(1);
                }
                else
                {
                    base[key] = value;
                }
            }
        }

        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            value = TryGet(out NLua.Lua lua) && LuaEnv.Cast(base[key], typeof(TValue), lua) is object v ? (TValue)v : default;
        }

        public void Set<TKey, TValue>(TKey key, TValue value) => this[key] = value;
    }

    public class LuaFunction : NLua.LuaFunction
    {
        public LuaFunction(int reference, NLua.Lua lua) : base(reference, lua) { }

        public new object[] Call(params object[] args) =>
            TryGet(out NLua.Lua lua) ? base.Call(args)?.Select(v => LuaEnv.Wrap(v, lua)).ToArray() : null;
    }

    public class ObjectTranslator
    {
        internal readonly NLua.Lua lua;
        internal ObjectTranslator(NLua.Lua lua) { this.lua = lua; }
        public void PushAny(IntPtr L, object o) => lua.Push(o);
    }

    public class ObjectTranslatorPool
    {
        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();
        internal readonly Dictionary<IntPtr, ObjectTranslator> map = new Dictionary<IntPtr, ObjectTranslator>();
        public ObjectTranslator Find(IntPtr L) => map.TryGetValue(L, out var t) ? t : map[KeraLua.Lua.FromIntPtr(L).MainThread.Handle];
    }

    public enum LuaTypes
    {
        LUA_TNONE = -1, LUA_TNIL, LUA_TBOOLEAN, LUA_TLIGHTUSERDATA, LUA_TNUMBER, LUA_TSTRING, LUA_TTABLE, LUA_TFUNCTION, LUA_TUSERDATA, LUA_TTHREAD
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }

    public static class Utils
    {
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int metaCount, int methodCount, int getterCount, int setterCount, int typeId = -1) { }

        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, lua_CSFunction csIndexer, lua_CSFunction csNewIndexer, Type baseType, lua_CSFunction arrayIndexer, lua_CSFunction arrayNewIndexer) { }

        /// <summary>Leaves the class table, its metatable, the getters and the setters on the stack (-4 .. -1).</summary>
        public static void BeginClassRegister(Type type, IntPtr L, lua_CSFunction creator, int classFieldCount, int staticGetterCount, int staticSetterCount)
        {
            KeraLua.Lua s = KeraLua.Lua.FromIntPtr(L);
            s.CreateTable(0, classFieldCount);
            for (int i = 0; i < 3; i++)
                s.NewTable();
        }

        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int idx, string field, object obj)
        {
            translator.PushAny(L, obj);
            KeraLua.Lua.FromIntPtr(L).SetField(idx < 0 ? idx - 1 : idx, field);
        }

        public static void RegisterFunc(IntPtr L, int idx, string name, lua_CSFunction func)
        {
            var f = new KeraLua.LuaFunction(func);
            LuaEnv.Keep(ObjectTranslatorPool.Instance.Find(L).lua, f);
            KeraLua.Lua s = KeraLua.Lua.FromIntPtr(L);
            s.PushCFunction(f);
            s.SetField(idx < 0 ? idx - 1 : idx, name);
        }

        /// <summary>The class table becomes what CS.&lt;full type name&gt; gives; pops the four tables.</summary>
        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            KeraLua.Lua s = KeraLua.Lua.FromIntPtr(L);
            s.GetField(LuaRegistry.Index, "xlua_cs");
            s.PushCopy(-5);
            s.SetField(-2, type.FullName);
            s.Pop(5);
        }
    }
}

namespace XLua.LuaDLL
{
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        public static LuaTypes lua_type(IntPtr L, int index) => (LuaTypes)KeraLua.Lua.FromIntPtr(L).Type(index);
        public static long xlua_tointeger(IntPtr L, int index) => KeraLua.Lua.FromIntPtr(L).ToInteger(index);
        public static bool xlua_is_eq_str(IntPtr L, int index, string str) => KeraLua.Lua.FromIntPtr(L).ToString(index, false) == str;
        /// <summary>Raises the error in Lua (a longjmp out of the calling C function); it does not return.</summary>
        public static int luaL_error(IntPtr L, string message)
        {
            KeraLua.Lua s = KeraLua.Lua.FromIntPtr(L);
            s.PushString(message);
            return s.Error();
        }
    }
}
