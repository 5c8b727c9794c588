// Stand-in for XLua (Tencent's Lua binding for Unity), handed on to NLua/KeraLua (real Lua 5.4): LuaEnv,
// LuaTable, LuaFunction, LuaException, the CS namespace, and the registration and raw calls the generated wraps use.
// Its own C functions never raise (a longjmp across .NET frames, which .NET on Linux does not survive): they
// answer true and the results, or false and the error, and a Lua guard raises it. NLua's method calls go
// through the same guard, and a Lua table given to a method arrives as XLua does it (LuaTable, or an array).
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
local reg, asm, call, load = {}, xlua_asm, xlua_call, load
xlua_asm, xlua_call = nil, nil
local registry = debug.getregistry()
registry.xlua_cs = reg
local function raise(ok, ...)
    if ok then return ... end
    error((...), 0)
end
local function guard(f) return function(...) return raise(f(...)) end end
registry.xlua_guard = guard
registry.luaNet_function.__call = guard(call)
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
            KeraLua.LuaFunction call = CallMethod;
            Keep(lua, call);
            lua.State.PushCFunction(call);
            lua.State.SetGlobal("xlua_call");
            run = (NLua.LuaFunction)lua.DoString(Init, "xlua")[0];
            ObjectTranslatorPool.Instance.map[L] = new ObjectTranslator(lua);
        }

        private static string AssemblyOf(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetType(name) != null)?.GetName().Name;

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null) =>
            Run(() => run.Call(chunk, chunkName, env)?.Select(v => Wrap(v, lua)).ToArray());

        /// <summary>A Lua error comes out as XLua's LuaException, a C# exception's named by its type and message.</summary>
        internal static T Run<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (NLua.Exceptions.LuaScriptException e)
            {
                throw new LuaException(Describe(e));
            }
        }

        private static string Describe(Exception e) => e switch
        {
            NLua.Exceptions.LuaScriptException s => s.IsNetException ? Describe(s.InnerException) : s.Message,
            TargetInvocationException t => Describe(t.InnerException),
            _ => e.GetType().Name + ": " + e.Message,
        };

        /// <summary>
        /// A Lua value as a C# value of type t: tables and functions wrapped, a table as an array of its items,
        /// numbers converted.
        /// </summary>
        internal static object Cast(object v, Type t, NLua.Lua lua)
        {
            v = Wrap(v, lua);
            if (v is LuaTable table && t.IsArray)
            {
                var items = new List<object>();
                for (long i = 1; table[i] != null; i++)
                    items.Add(Cast(table[i], t.GetElementType(), lua));
                Array array = Array.CreateInstance(t.GetElementType(), items.Count);
                Array.Copy(items.ToArray(), array, items.Count);
                return array;
            }
            return v is IConvertible && !(v is string) && t.IsPrimitive ? Convert.ChangeType(v, t) : v;
        }

        /// <summary>Pushes d as a Lua function; a C# exception becomes a Lua error.</summary>
        internal static void PushDelegate(NLua.Lua lua, Delegate d)
        {
            MethodInfo invoke = d.GetType().GetMethod("Invoke");
            ParameterInfo[] ps = invoke.GetParameters();
            KeraLua.LuaFunction f = L =>
            {
                KeraLua.Lua s = KeraLua.Lua.FromIntPtr(L);
                int n;
                try
                {
                    object[] args = ps.Select((p, i) => Cast(Arg(lua, s, i + 1), p.ParameterType, lua)).ToArray();
                    object result = d.DynamicInvoke(args);
                    n = invoke.ReturnType == typeof(void) ? 0 : Push(lua, s, result);
                }
                catch (Exception e)
                {
                    n = LuaDLL.Lua.luaL_error(L, Describe(e));
                }
                return Answer(s, n);
            };
            PushGuarded(lua, lua.State, f);
        }

        /// <summary>Pushes f behind the Lua guard that raises the errors it hands back.</summary>
        internal static void PushGuarded(NLua.Lua lua, KeraLua.Lua s, KeraLua.LuaFunction f)
        {
            Keep(lua, f);
            s.GetField(LuaRegistry.Index, "xlua_guard");
            s.PushCFunction(f);
            s.Call(1, 1);
        }

        /// <summary>Puts true below a C function's n results; luaL_error's -2 has left false and the error instead.</summary>
        internal static int Answer(KeraLua.Lua s, int n)
        {
            if (n < 0)
                return -n;
            s.PushBoolean(true);
            s.Insert(-n - 1);
            return n + 1;
        }

        private static object Arg(NLua.Lua lua, KeraLua.Lua s, int index)
        {
            s.PushCopy(index);
            if (s.Handle != lua.State.Handle)
                s.XMove(lua.State, 1);
            return Wrap(lua.Pop(), lua);
        }

        private static int Push(NLua.Lua lua, KeraLua.Lua s, object value)
        {
            lua.Push(value);
            if (s.Handle != lua.State.Handle)
                lua.State.XMove(s, 1);
            return 1;
        }

        private static readonly Type MethodWrapper = typeof(NLua.Lua).Assembly.GetType("NLua.Method.LuaMethodWrapper");

        private static T Field<T>(object wrapper, string name) =>
            (T)MethodWrapper.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wrapper);

        /// <summary>
        /// The __call of NLua's method objects: (method, args...). With a Lua table among the arguments, the first
        /// overload that takes them as XLua would is called here; else NLua calls it.
        /// </summary>
        private int CallMethod(IntPtr L)
        {
            KeraLua.Lua s = KeraLua.Lua.FromIntPtr(L);
            int n;
            try
            {
                var nlua = (KeraLua.LuaFunction)Arg(lua, s, 1);
                s.Remove(1);
                bool table = Enumerable.Range(1, s.GetTop()).Any(i => s.Type(i) == LuaType.Table);
                n = (table ? TableCall(s, nlua.Target) : null) ?? nlua(L);
                // NLua answers a failed call with its exception object, a userdata; other results are not read back.
                if (n == 1 && s.Type(-1) == LuaType.UserData && Arg(lua, s, -1) is Exception e)
                    n = LuaDLL.Lua.luaL_error(L, Describe(e));
            }
            catch (Exception e)
            {
                n = LuaDLL.Lua.luaL_error(L, Describe(e));
            }
            return Answer(s, n);
        }

        private int? TableCall(KeraLua.Lua s, object wrapper)
        {
            object self = Field<object>(wrapper, "_target");
            int first = 1;
            if (self == null && !Field<bool>(wrapper, "_isStatic"))
                self = Arg(lua, s, first++);
            object[] given = Enumerable.Range(first, s.GetTop() - first + 1).Select(i => Arg(lua, s, i)).ToArray();
            MethodBase one = Field<MethodBase>(wrapper, "_method");
            foreach (MethodInfo method in one != null ? new[] { one } : Field<MethodInfo[]>(wrapper, "_members"))
            {
                ParameterInfo[] ps = method.GetParameters();
                if (method.ContainsGenericParameters || ps.Length != given.Length)
                    continue;
                object[] args = ps.Select((p, i) => Cast(given[i], p.ParameterType, lua)).ToArray();
                if (ps.Where((p, i) => args[i] == null ? p.ParameterType.IsValueType : !p.ParameterType.IsInstanceOfType(args[i])).Any())
                    continue;
                object result = method.Invoke(self, args);
                return method.ReturnType == typeof(void) ? 0 : Push(lua, s, result);
            }
            return null;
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
            TryGet(out NLua.Lua lua) ? LuaEnv.Run(() => base.Call(args)?.Select(v => LuaEnv.Wrap(v, lua)).ToArray()) : null;
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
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
            NLua.Lua lua = ObjectTranslatorPool.Instance.Find(L).lua;
            KeraLua.Lua s = KeraLua.Lua.FromIntPtr(L);
            LuaEnv.PushGuarded(lua, s, l => LuaEnv.Answer(KeraLua.Lua.FromIntPtr(l), func(l)));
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
        /// <summary>
        /// Hands the error back instead of raising it here: leaves false and the message as the only values and
        /// returns -2, which the function's guard turns into a Lua error.
        /// </summary>
        public static int luaL_error(IntPtr L, string message)
        {
            KeraLua.Lua s = KeraLua.Lua.FromIntPtr(L);
            s.SetTop(0);
            s.PushBoolean(false);
            s.PushString(message);
            return -2;
        }
    }
}
