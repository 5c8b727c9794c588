/*
 * Tests the bridge between Unity and Lua. It covers components that pass engine events into Lua
 * tables, UI panels driven by Lua, the LuaTool helpers, the enum wrappers' __CastFrom, and how C#
 * exceptions reach pcall and the log. Scripts such as "Probe" add each event name to a "log"
 * field, and AssertLog compares that field with the expected words as an unordered multiset, so
 * the order of events is not checked. Logs hooks Application.logMessageReceived and records each
 * later message as "Type message".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvroVio;
using EvroVio.Lua;
using EvroVio.UI;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.UI;
using XLua;
using Xunit;

public class LuaTests
{
    private static void AssertLog(string expected, LuaTable script)
    {
        script.Get("log", out string log);
        // Both sides are sorted before comparing. Empty entries are dropped from the log only,
        // since stray separators there would otherwise add empty words.
        Assert.Equal(expected.Split(' ').OrderBy(e => e), log.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).OrderBy(e => e));
    }

    private static List<string> Logs()
    {
        var logs = new List<string>();
        // Captures every message logged after the call, for example "Error lua script no table
        // callback....NoTable".
        Application.logMessageReceived += (message, stack, type) => logs.Add(type + " " + message);
        return logs;
    }

    [Fact]
    public void LuaBehaviourGetsEngineEvents()
    {
        Scene.Fresh();
        // The ground box at the origin has its top at y = 0.5. The box at 0.9 has a Rigidbody, so
        // it falls onto the ground and also starts inside the zone trigger at y = 1.
        new GameObject("Ground").AddComponent<BoxCollider>();
        var zone = new GameObject("Zone");
        zone.transform.position = Vector3.up;
        zone.AddComponent<BoxCollider>().isTrigger = true;
        var box = new GameObject("Box");
        box.transform.position = new Vector3(0, 0.9f, 0);
        box.AddComponent<BoxCollider>();
        box.AddComponent<Rigidbody>();
        var lua = box.AddComponent<LuaBehaviour>();
        lua.LuaScriptName = "Probe";
        EngineHost.Mouse(box, true);
        EngineHost.Step(0.1f);
        EngineHost.Mouse(box, false);
        EngineHost.Step(0.1f);
        // Switching off and on, then destroying, produces OnDisable, OnEnable and, after the next
        // step, OnDestroy.
        box.SetActive(false);
        box.SetActive(true);
        Object.Destroy(box);
        EngineHost.Step(0.1f);
        AssertLog("Awake Start Update OnCollisionEnter:Ground OnTriggerEnter:Zone OnMouseDown OnMouseUp OnDisable OnEnable OnDestroy", lua.LuaScript);
    }

    [Fact]
    public void LuaTriggerGetsTriggers()
    {
        Scene.Fresh();
        var zone = new GameObject("Zone");
        zone.AddComponent<BoxCollider>().isTrigger = true;
        LuaTable script = zone.AddLuaTrigger("Probe");
        var body = new GameObject("Body");
        body.AddComponent<BoxCollider>();
        // The kinematic body starts inside the zone, then moves to (5,5,5), which gives one enter
        // and one exit.
        body.AddComponent<Rigidbody>().isKinematic = true;
        EngineHost.Step(0.1f);
        body.transform.position = Vector3.one * 5;
        EngineHost.Step(0.1f);
        AssertLog("Awake Start Update OnTriggerEnter:Body OnTriggerExit:Body", script);
    }

    [Fact]
    public void PanelOpensChildAndMediatorFromLua()
    {
        Scene.Fresh();
        var menu = (LuaUiPanel)UiPanel.NewPanel("Menu", null);
        // The Menu script opens the child "Probe" with the argument "hi" and passes itself as the
        // parent.
        var child = (LuaUiPanel)menu.GetChildPanel("Probe");
        child.LuaScript.Get("Args", out object[] args);
        child.LuaScript.Get("ParentPanel", out UiPanel parent);
        Assert.Equal("hi", args[0]);
        Assert.Same(menu, parent);
        EngineHost.Step(0.1f);
        Assert.Equal("Menu", menu.GetComponent<LuaUiMeditor>().LuaScript["panelName"]);
        // The click reaches Lua as BtnClick:Ok, and HideAllChildPanel calls the child's Hide.
        child.UIComponents["Ok"].GetComponent<Button>().onClick.Invoke();
        menu.HideAllChildPanel();
        Assert.False(child.gameObject.activeSelf);
        child.Show();
        child.Close();
        EngineHost.Step(0.1f);
        // Close destroys the panel after the step. Unity's == then reports null, but the Lua table
        // can still be read.
        Assert.True(child == null);
        AssertLog("Awake Start Update BtnClick:Ok Hide Show Close OnDestroy", child.LuaScript);
    }

    [Fact]
    public void LuaToolFindsComponentsByNameAndRunsExScripts()
    {
        Scene.Fresh();
        var go = new GameObject("Go");
        LuaTable probe = go.AddLuaComponent("Probe");
        LuaTable med = go.AddLuaCollision("Med");
        Assert.Same(probe, go.GetLuaScript("Probe"));
        Assert.Same(med, go.GetLuaCollision("Med"));
        // Components added with the Ex calls are kept apart from the others, so GetLuaComponent
        // does not find "Ex".
        Assert.Null(go.GetLuaComponent("Ex"));
        LuaTable ex = go.AddLuaComponentEx("Ex");
        Assert.Same(ex, go.GetLuaComponentEx("Ex"));
        EngineHost.Step(0.1f);
        go.RemoveLuaComponentEx("Ex");
        EngineHost.Step(0.1f);
        Assert.Null(go.GetLuaComponentEx("Ex"));
        ex.Get("n", out int n);
        ex.Get("made", out GameObject made);
        Assert.Equal(2, n);
        Assert.Equal("GoChild", made.name);
        Assert.Equal(true, ex["gone"]);
        // The global n is nil, so the Ex script kept n in its own table rather than in globals.
        Assert.Null(LuaManager.Instance.GetLuaEnv().DoString("return n")[0]);
    }

    [Fact]
    public void LuaToolTablesIdsAndMeshes()
    {
        Scene.Fresh();
        LuaTable list = new List<string> { "a", "b" }.ToLuaTable();
        new Dictionary<string, int> { ["k"] = 3 }.ToLuaTable().Get("k", out int k);
        var count = (LuaFunction)LuaManager.Instance.GetLuaEnv().DoString(@"return function(t)
    local n = 0
    for _ in ipairs(t) do n = n + 1 end
    return #t, n
end")[0];
        // ToLuaTable produces a 1-based sequence, so # and ipairs both count 2, and Lua integers
        // come back as long.
        Assert.Equal(new object[] { 2L, 2L }, count.Call(list));
        Assert.Equal("b", list[2]);
        Assert.Equal(3, k);
        var parent = new GameObject("Parent");
        parent.transform.position = new Vector3(1, 0, 0);
        var go = new GameObject("Go");
        go.transform.SetParent(parent.transform, false);
        int id = LuaTool.Add(go);
        LuaTool.SetPos(id, 1, 2, 3);
        Assert.Equal(new Vector3(1, 2, 3), go.transform.position);
        // SetPos sets the world position, while SetLocalPos works relative to the parent at
        // (1,0,0), which gives (1,1,0).
        LuaTool.SetLocalPos(id, 0, 1, 0);
        Assert.Equal(new Vector3(1, 1, 0), go.transform.position);
        Assert.Null(go.GetComponentEx(typeof(BoxCollider)));
        // AddComponentEx hands back the existing component instead of adding a second one.
        Assert.Same(go.AddComponentEx(typeof(BoxCollider)), go.AddComponentEx(typeof(BoxCollider)));
        Assert.Same(go.GetComponent<BoxCollider>(), go.GetComponentEx(typeof(BoxCollider)));

        SkinnedMeshRenderer Part(int vertices)
        {
            var part = new GameObject("Part").AddComponent<SkinnedMeshRenderer>();
            part.sharedMesh = new Mesh { vertices = new Vector3[vertices] };
            part.bones = new[] { new GameObject("Bone").transform };
            part.sharedMaterials = new[] { new Material() };
            return part;
        }
        SkinnedMeshRenderer a = Part(3), b = Part(4), body = go.AddComponent<SkinnedMeshRenderer>();
        // Vertices are joined as 3+4 = 7; bones and materials follow the input order, and the root
        // bone becomes the given transform.
        LuaTool.CombineSkinnedMesh(body, new[] { a, b }, parent.transform);
        Assert.Equal(7, body.sharedMesh.vertices.Length);
        Assert.Equal(a.bones.Concat(b.bones), body.bones);
        Assert.Equal(a.sharedMaterials.Concat(b.sharedMaterials), body.sharedMaterials);
        Assert.Same(parent.transform, body.rootBone);
    }

    [Fact]
    public void WrapsGiveValuesAndCastFrom()
    {
        Scene.Fresh();
        // __CastFrom accepts a number or a string and reports any other type as an error. pcall
        // turns each error into its message, and the final GameObject call shows the environment
        // still works afterwards.
        object[] r = LuaManager.Instance.GetLuaEnv().DoString(@"local L, H = CS.EvroVio.LoadType, CS.MoreMountains.NiceVibrations.HapticTypes
local function err(t, v) return select(2, pcall(t.__CastFrom, v)) end
return L.AssetBundle, L.__CastFrom(0), L.__CastFrom('AssetBundle'), H.HeavyImpact, H.__CastFrom(3), H.__CastFrom('Success'),
    err(L, 'x'), err(L, {}), err(H, 'x'), err(H, true), CS.UnityEngine.GameObject('After').name");
        Assert.Equal(new object[]
        {
            LoadType.AssetBundle, LoadType.Resources, LoadType.AssetBundle, HapticTypes.HeavyImpact, HapticTypes.Failure, HapticTypes.Success,
            "invalid string for EvroVio.LoadType!",
            "invalid lua type for EvroVio.LoadType! Expect number or string, got + LUA_TTABLE",
            "invalid string for MoreMountains.NiceVibrations.HapticTypes!",
            "invalid lua type for MoreMountains.NiceVibrations.HapticTypes! Expect number or string, got + LUA_TBOOLEAN",
            "After",
        }, r);
    }

    [Fact]
    public void LuaTablesReachCSharpAsTablesAndArrays()
    {
        Scene.Fresh();
        var go = new GameObject("Go");
        // The function checks that AddTableComponentEx returns the same table, and that
        // RunLuaTable binds to the given behaviour. It also checks that a Lua list passed to
        // NewPanel arrives as object[] Args.
        var run = (LuaFunction)LuaManager.Instance.GetLuaEnv().DoString(@"return function(go, other)
    local t = {speed = 2}
    function t.Update() t.n = (t.n or 0) + t.speed end
    return CS.EvroVio.Lua.LuaTool.AddTableComponentEx(go, 'Mover', t) == t, t, other:RunLuaTable('Other', {}), CS.EvroVio.UI.UiPanel.NewPanel('Menu', {'hi'})
end")[0];
        object[] r = run.Call(go, go.AddComponent<LuaScriptBehaviour>());
        EngineHost.Step(0.1f);
        Assert.Equal(true, r[0]);
        // The bound table gets gameObject set, and one Update at speed 2 makes n equal 2.
        Assert.Equal((go, 2L), (((LuaTable)r[1])["gameObject"], ((LuaTable)r[1])["n"]));
        Assert.Same(go, ((LuaTable)r[2])["gameObject"]);
        Assert.Equal(new object[] { "hi" }, ((UiPanel)r[3]).Args);
    }

    [Fact]
    public void CSharpErrorsComeBackToPcallAndTheScriptGoesOn()
    {
        Scene.Fresh();
        LuaTable t = LuaTool.CreateLuaTable();
        t.Set("Boom", new System.Action(() => throw new System.InvalidOperationException("boom")));
        var run = (LuaFunction)LuaManager.Instance.GetLuaEnv().DoString(@"return function(t)
    local _, boom = pcall(t.Boom)
    local _, missing = pcall(CS.EvroVio.Lua.LuaTool.AddLuaComponent, CS.UnityEngine.GameObject('Go'), 'Spiner')
    return boom, missing, CS.UnityEngine.GameObject('After').name
end")[0];
        // A C# exception becomes a pcall message of the form "Type: message". A missing script
        // reports its path, and the script carries on.
        Assert.Equal(new object[] { "InvalidOperationException: boom", "FileNotFoundException: no lua script Lua/Spiner.lua", "After" }, run.Call(t));
    }

    [Fact]
    public void CSharpFaultUnderLuaIsLoggedWithItsOwnTypeAndMessage()
    {
        Scene.Fresh();
        List<string> logs = Logs();
        var spin = (LuaTable)LuaManager.Instance.GetLuaEnv().DoString("return {Update = function() CS.EvroVio.Lua.LuaTool.AddLuaComponent(CS.UnityEngine.GameObject('Go'), 'Spiner') end}")[0];
        new GameObject("Spin").AddComponent<LuaScriptBehaviour>().RunLuaTable("Spin", spin);
        EngineHost.Step(0.1f);
        // A fault inside Update is logged exactly once per frame, as a LuaException that keeps the
        // inner type and message.
        Assert.Equal(new[] { "Exception LuaException: FileNotFoundException: no lua script Lua/Spiner.lua" }, logs);
    }

    [Fact]
    public void ScriptWithoutTableLogsAndBindsNothing()
    {
        Scene.Fresh();
        List<string> logs = Logs();
        var go = new GameObject("Go");
        // A script that returns no table gives null and a single error log.
        Assert.Null(go.AddLuaTrigger("NoTable"));
        EngineHost.Step(0.1f);
        Assert.Equal(new[] { "Error lua script no table callback....NoTable" }, logs);
    }

    [Fact]
    public void LuaErrorIsLoggedEachFrameAndMissingScriptThrows()
    {
        Scene.Fresh();
        List<string> logs = Logs();
        var go = new GameObject("Go");
        go.AddLuaComponent("Bad");
        EngineHost.Step(0.1f);
        EngineHost.Step(0.1f);
        // The "Bad" script fails on each frame, so two steps give two exception logs, while a
        // missing file throws straight back into C#.
        Assert.Equal(2, logs.Count(l => l.StartsWith("Exception") && l.Contains("bad")));
        Assert.Throws<FileNotFoundException>(() => go.AddLuaComponent("Missing"));
    }
}
