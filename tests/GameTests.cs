/*
 * Drives the hole game end to end and checks the results. Each test builds a scene, either starts
 * a match through the Lua entry script (Match) or lays a path by hand (Road), then advances
 * simulated time with EngineHost.Step or EngineHost.Run. It then checks scores, layers, levels,
 * the camera, spawners and respawns. The tests share global state such as SceneMgr.IsCanMove,
 * PlayerPool and the singletons, so most of them reset it through Scene.Fresh, either directly or
 * through Match or Road. Match has to run before PlayerPool is read, because the holes exist only
 * after the entry script has run and one frame has passed.
 */
using System.Linq;
using Com.AlnoDex.Hole;
using Com.AlnoDex.Hole.PathTools;
using EvroVio;
using EvroVio.Lua;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    /// <summary>The scene, then the game's Lua entry script: config and match start.</summary>
    private static Player Match()
    {
        // Scene.Fresh comes first so that nothing from an earlier test is left in the pool or in
        // the static flags when the match starts.
        Scene.Fresh();
        Scene.CameraRig();
        Scene.Ground();
        UnitySingleton<LuaManager>.Instance.DoString("Main");
        // One fixed step lets the started match create its holes; PlayerPool is read only after
        // this.
        EngineHost.Step(0.02f);
        // The cast needs the local Player to be first in the pool; the other tests treat indices 1
        // and 2 as opponents.
        return (Player)PlayerPool.GetPlayers()[0];
    }

    [Fact]
    public void ConfigLoadsTheFourTablesAndTheNames()
    {
        ConfigMgr.Init();
        // The config tables are keyed by string id and each row is a string array, so the expected
        // value "2" is column 3 of row "3004", still held as text.
        Assert.Equal("2", ConfigMgr.ScoreConfig["3004"][3]);
        Assert.Equal("5", ConfigMgr.HoleLevelConfig["1"][1]);
        Assert.Equal(20, ConfigMgr.HoleLevelConfig.Count);
        Assert.Equal("Skin_1", ConfigMgr.SkinConfig["2"][1]);
        Assert.Equal(3, ConfigMgr.AiConfig.Count);
        Assert.Equal("Player", ConfigMgr.Names[0]);
    }

    [Fact]
    public void CsvSkipsTwoHeadersAndBlankLinesAndKeepsTheFirstOfARepeatedKey()
    {
        // The fixture has two header lines, blank lines and a repeated key "a"; only "a" and "b"
        // survive, in file order, and the first row for "a" wins.
        var table = CSVHelper.Read("Config/repeated");
        Assert.Equal(new[] { "a", "b" }, table.Keys);
        Assert.Equal("first", table["a"][1]);
    }

    [Fact]
    public void MatchStartMakesEachHoleOnItsOwnLayerWithItsSkinNameAndTheCameraOnThePlayer()
    {
        Player player = Match();
        var holes = PlayerPool.GetPlayers();
        Assert.Equal(4, holes.Count);
        Assert.Equal(4, CommonData.MatchData.List.Count);
        // Layers 10 to 13 are given out one per hole, in pool order.
        Assert.Equal(new[] { 10, 11, 12, 13 }, holes.Select(h => h.gameObject.layer));
        // Layer 11 ignores Unity's layer 0, so whatever sits on a hole's layer falls through
        // objects on the default layer.
        Assert.True(Physics.GetIgnoreLayerCollision(11, 0));
        Assert.Equal("Nova", holes[1].PlayerNameLab.text);
        Assert.Equal(new Vector3(30, 0, 0), holes[1].transform.position);
        Assert.Equal(player.transform, SceneMgr.Instance.FollowCamera.transform.parent);
        Assert.True(SceneMgr.IsCanMove);

        // Keeps the first holes so the test can check that starting a match again replaces them
        // rather than adding more.
        var first = holes.ToList();
        UnitySingleton<LuaManager>.Instance.DoString("Main");
        EngineHost.Step(0.02f);
        // Unity's overloaded == reports destroyed objects as null, which shows that every earlier
        // hole was destroyed.
        Assert.All(first, hole => Assert.True(hole == null));
        Assert.Equal(4, PlayerPool.GetPlayers().Count);
    }

    [Fact]
    public void BuildingTakesItsSizeAndScoreFallsAndPaysTheHoleThatTouchedIt()
    {
        Player player = Match();
        // The second and third arguments become EatedSize and High, and the score comes from the
        // id prefix: "1001" gives 3, while the unknown "9999" falls back to 1.
        BaseBuilding house = Scene.Building("1001_House", 3, 4, new Vector3(60, 0, 60));
        BaseBuilding unknown = Scene.Building("9999", 1, 1, new Vector3(70, 0, 60));
        Assert.Equal((3, 3f, 4f, LayerMgr.Building), (house.Score, house.EatedSize, house.High, house.gameObject.layer));
        Assert.True(house.Rigbody.isKinematic);
        Assert.Equal(1, unknown.Score);

        // These three steps stand in for a capture: the building gets an owner, becomes dynamic
        // and moves onto the hole's layer, so it drops through the ground.
        house.Hole = player;
        house.Rigbody.isKinematic = false;
        house.gameObject.layer = player.Layer;
        EngineHost.Run(2);
        // After falling for 2 seconds the building is deactivated and its score of 3 is paid to
        // the hole stored in its Hole field.
        Assert.False(house.gameObject.activeSelf);
        Assert.Equal(3, player.Score);
    }

    [Fact]
    public void HoleSwallowsWhatFitsAndOnlyTipsWhatDoesNot()
    {
        Player player = Match();
        // The 1.5-wide bin, placed inside the starting hole, is swallowed. The 7-wide tower
        // overlaps the hole's edge and is not.
        BaseBuilding bin = Scene.Building("1000_Bin", 1.5f, 1, new Vector3(0.5f, 0, 0));
        BaseBuilding tower = Scene.Building("1003_Tower", 7, 10, new Vector3(-4, 0, 0));
        EngineHost.Run(1);
        Assert.False(bin.gameObject.activeSelf);
        Assert.Equal(1, player.Score);
        Assert.True(tower.gameObject.activeSelf);
        // The tower stays on the Building layer but is no longer kinematic, so it can tip, yet it
        // never sinks below y = -0.1.
        Assert.Equal(LayerMgr.Building, tower.gameObject.layer);
        Assert.False(tower.Rigbody.isKinematic);
        Assert.True(tower.transform.position.y > -0.1f);
    }

    [Fact]
    public void HoleReleasesWhatLeavesItAndADeadHoleHandsObjectsBack()
    {
        Player player = Match();
        // A cart whose mover started, away from the hole, before it was made swallowable, so the
        // mover added the Rigidbody.
        player.transform.position = new Vector3(20, 0, 0);
        // A one-node path at (-1,0,0), well away from the hole, which has been moved to x = 20.
        var stop = new GameObject("Stop");
        stop.transform.position = new Vector3(-1, 0, 0);
        new GameObject("Node").transform.SetParent(stop.transform, false);
        var cart = new GameObject("Cart");
        cart.transform.position = stop.transform.position;
        cart.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        var mover = cart.AddComponent<MoveController>();
        mover.Path = stop.AddComponent<PathNodes>();
        // This step runs the mover's start-up while no BaseBuilding exists; the component is only
        // added afterwards.
        EngineHost.Step(0.01f);
        cart.AddComponent<BaseBuilding>();
        player.transform.position = Vector3.zero;
        BaseBuilding bin = Scene.Building("1000_Bin", 1.5f, 1, new Vector3(0.5f, 0, 0));
        // Two steps are needed before both objects near the hole have been moved onto the hole's
        // layer.
        EngineHost.Step(0.01f);
        EngineHost.Step(0.01f);
        Assert.Equal((player.Layer, player.Layer), (bin.gameObject.layer, cart.layer));
        player.transform.position = new Vector3(20, 0, 0);
        // Once the hole moves away, each object is returned to the Building layer, and the mover's
        // Rigidbody is made kinematic again.
        EngineHost.Step(0.01f);
        Assert.Equal((LayerMgr.Building, LayerMgr.Building), (bin.gameObject.layer, cart.layer));
        Assert.True(mover.Rigidbody.isKinematic);

        player.transform.position = Vector3.zero;
        // A dead hole must hand objects back. The bin is forced onto its layer, and after two
        // steps it is back on Building.
        player.IsDead = true;
        bin.gameObject.layer = player.Layer;
        EngineHost.Step(0.01f);
        EngineHost.Step(0.01f);
        Assert.Equal(LayerMgr.Building, bin.gameObject.layer);
    }

    [Fact]
    public void ScoreFillsTheBarAndLevelsUpRadiusSpeedModelAndCamera()
    {
        Player player = Match();
        int levelUps = 0, added = 0;
        player.UpLevelAction = () => levelUps++;
        player.AddScoreAction = s => added += s;
        // The shop's 5 points raise the hole from level 1 to level 2 in a single call. Level 2
        // gives radius 4, speed 10.5 and a model scale of 4, and the experience bar is reset to 0.
        player.AddScore(Scene.Building("1002_Shop", 5, 5, new Vector3(80, 0, 80)));
        // Half a second lets the camera tween finish, in the same way as the ChangeScale(16) check
        // in CameraRigSettingsAndTheMobileShader.
        EngineHost.Run(0.5f);
        Assert.Equal((2, 4f, 10.5f, 1, 5), (player.HoleLevel, player.HoleRadius, player.MoveSpeed, levelUps, added));
        Assert.Equal(Vector3.one * 4, player.ModeObj.transform.localScale);
        Assert.Equal(0, player.HoleSkin.CurExpImage.fillAmount);
        Assert.Equal(33, SceneMgr.Instance.FollowCamera.SceneCamera.fieldOfView);
        // Same form as ChangeScale(16) giving 4/1.5+0.1, so this level's value takes the square
        // root of 2: about 1.043.
        Assert.Equal(Vector3.one * (float)(System.Math.Sqrt(2) / 1.5 + 0.1), SceneMgr.Instance.FollowCamera.transform.localScale);

        player.AddScore(Scene.Building("1001_House", 3, 3, new Vector3(90, 0, 80)));
        // The bar restarted at 0 after the level-up, and 3 more points fill three tenths of the
        // level-2 bar.
        Assert.Equal(0.3f, player.HoleSkin.CurExpImage.fillAmount, 3);
    }

    [Fact]
    public void PlayerDoesNotLevelUpWhileMovementIsBlocked()
    {
        Player player = Match();
        // While movement is blocked, points do not lead to a level-up.
        SceneMgr.IsCanMove = false;
        player.AddScore(Scene.Building("1002_Shop", 5, 5, new Vector3(80, 0, 80)));
        Assert.Equal(1, player.HoleLevel);
    }

    [Fact]
    public void BiggerHoleSwallowsASmallerOneWhichComesBackAfterFiveSeconds()
    {
        Player player = Match();
        BaseHole ai = PlayerPool.GetPlayers()[1];
        int kills = 0;
        player.KillAction = () => kills++;
        // Two holes of equal level at the same spot do not swallow each other.
        player.transform.position = ai.transform.position;
        EngineHost.Step(0.1f);
        Assert.False(ai.IsDead);

        // At level 3 the player swallows the opponent on the next step. The player is then moved
        // away so the opponent is not swallowed again when it comes back.
        player.SetHole(3);
        EngineHost.Step(0.1f);
        player.transform.position = new Vector3(80, 0, 80);
        Assert.True(ai.IsDead);
        // One kill pays 10 points and is counted both through KillAction and in KillCount.
        Assert.Equal((1, 1, 10), (kills, player.KillCount, player.Score));
        Assert.Equal(player, ai.AttackPlayer);
        Assert.False(ai.HoleSkin.SkinObj.activeSelf);
        // 5.2 seconds covers the five-second respawn, and after it the black hole is shown again.
        EngineHost.Run(5.2f);
        Assert.False(ai.IsDead);
        Assert.True(ai.BlackHole.activeSelf);
    }

    [Fact]
    public void KilledPlayerSeesTheCountdownUntilItComesBack()
    {
        Player player = Match();
        BaseHole ai = PlayerPool.GetPlayers()[1];
        ai.SetHole(3);
        player.transform.position = ai.transform.position;
        EngineHost.Step(0.1f);
        player.transform.position = new Vector3(80, 0, 80);
        // This child overlay carries the countdown while the player is dead.
        Transform overlay = player.transform.GetChildByName("Resurrection");
        Assert.True(player.IsDead);
        Assert.True(overlay.gameObject.activeSelf);
        EngineHost.Run(0.35f, 0.05f);
        // After 0.35 seconds the label still reads 5 and the fill has only just started; the fill
        // is compared to two decimals.
        Assert.Equal("5", overlay.GetTextByName("DownTimeLabel").text);
        Assert.Equal(0.06f, overlay.GetImageByName("DownTime").fillAmount, 2);
        EngineHost.Run(5, 0.05f);
        Assert.False(overlay.gameObject.activeSelf);
        Assert.False(player.IsDead);
    }

    [Fact]
    public void JoystickTurnsTheArrowAlwaysAndMovesThePlayerWhenAllowed()
    {
        Player player = Match();
        SceneMgr.IsCanMove = false;
        // The first touch sets the joystick origin, and the drag to (500, 800) points up the
        // screen.
        EngineHost.Touch(new Vector2(500, 500));
        EngineHost.Step(0.1f);
        EngineHost.Touch(new Vector2(500, 800));
        EngineHost.Step(0.1f);
        Assert.True(player.HoleSkin.TrJiantou.gameObject.activeSelf);
        // The arrow turns even though movement is blocked, and the player stays at the origin.
        Assert.Equal(270, player.HoleSkin.TrRotate.localEulerAngles.y, 2);
        Assert.Equal(Vector3.zero, player.transform.position);

        SceneMgr.IsCanMove = true;
        EngineHost.Run(1, 0.1f);
        // Up the screen maps to +z; one second at the level-1 speed moves the player 10 units.
        Assert.Equal(new Vector3(0, 0, 10), player.transform.position);
        // The camera rig sits exactly on the player's position.
        Assert.Equal(player.transform.position, SceneMgr.Instance.FollowCamera.transform.position);
    }

    [Fact]
    public void EveryHoleIsKeptInsideTheBoundary()
    {
        Match();
        BaseHole ai = PlayerPool.GetPlayers()[2];
        ai.transform.position = new Vector3(-300, 0, 500);
        EngineHost.Step(0.1f);
        // Each axis is clamped on its own to ±123.45, so (-300, 500) becomes (-123.45, 123.45).
        Assert.Equal(new Vector3(-123.45f, 0, 123.45f), ai.transform.position);
    }

    [Fact]
    public void HoleWearsItsSkinColourNameAndCrown()
    {
        Match();
        BaseHole ai = PlayerPool.GetPlayers()[1];
        Assert.Equal("Skin_1(Clone)", ai.HoleSkin.SkinObj.name);
        Assert.Equal(ai.ModeObj.transform, ai.HoleSkin.SkinObj.transform.parent);
        // The colour works out to (255, 64, 64) out of 255, and the name label uses the same
        // colour.
        Assert.Equal((1f, 64 / 255f, 64 / 255f, 1f), (ai.SkinColor.r, ai.SkinColor.g, ai.SkinColor.b, ai.SkinColor.a));
        Assert.Equal(ai.SkinColor, ai.PlayerNameLab.color);
        ai.ActiveHuangguan(true);
        Assert.True(ai.HuangguanObj.activeSelf);
        ai.ActiveHuangguan(false);
        Assert.False(ai.HuangguanObj.activeSelf);
    }

    [Fact]
    public void CameraRigSettingsAndTheMobileShader()
    {
        // On Android the camera's transparency component uses the mobile shader.
        Scene.Fresh(RuntimePlatform.Android);
        FollowCamera rig = Scene.CameraRig();
        Assert.Equal("Mobile-Diffuse-Alpha", rig.SceneCamera.GetComponent<SCameraTransparent>().TranShader.name);
        rig.DefaultSetting();
        Assert.Equal((new Vector3(55, 0, 39), 60f), (rig.transform.position, rig.SceneCamera.fieldOfView));
        rig.PlaySetting();
        Assert.Equal((Vector3.one * 0.75f, 30f), (rig.transform.localScale, rig.SceneCamera.fieldOfView));
        // ChangeScale(16) leads to a scale of √16/1.5+0.1 ≈ 2.767, plus FOV 54 and a shadow
        // distance of 188 once the half-second tween ends.
        rig.ChangeScale(16);
        EngineHost.Run(0.5f);
        Assert.Equal(Vector3.one * (4 / 1.5f + 0.1f), rig.transform.localScale);
        Assert.Equal((54f, 188f), (rig.SceneCamera.fieldOfView, QualitySettings.shadowDistance));
        var target = new GameObject("Target").transform;
        target.position = new Vector3(5, 0, 5);
        // Set moves the rig onto the target at once, with no tween.
        rig.Set(target);
        Assert.Equal(target.position, rig.transform.position);
    }

    [Fact]
    public void CarsSpawnEverySixSecondsUpToTenAndDriveThePath()
    {
        PathNodes path = Road();
        var spawner = path.gameObject.AddComponent<CarSpawner>();
        spawner.Path = path;
        // 6.5 seconds produce two cars, one at the start and one at 6 seconds. The first car has
        // already driven from x = -40 past x = 20.
        EngineHost.Run(6.5f, 0.1f);
        Assert.Equal(2, spawner.Cars.Count);
        GameObject car = spawner.Cars[0];
        Assert.NotNull(car.GetComponent<BaseBuilding>());
        Assert.True(car.transform.position.x > 20);
        EngineHost.Run(60, 0.5f);
        Assert.Equal(10, spawner.Cars.Count);
        // Cars that are switched off, as when eaten, are made up again within 12 seconds, so the
        // active count returns to the cap of 10.
        spawner.Cars[0].SetActive(false);
        spawner.Cars[1].SetActive(false);
        EngineHost.Run(12, 0.5f);
        Assert.Equal(10, spawner.Cars.Count(spawned => spawned.activeSelf));
    }

    [Fact]
    public void PedestriansWalkOrRunThePath()
    {
        PathNodes path = Road();
        var spawner = path.gameObject.AddComponent<NpcSpawner>();
        spawner.Path = path;
        EngineHost.Run(8, 0.1f);
        NPCController npc = spawner.Npcs[0].GetComponent<NPCController>();
        var state = npc.Animator.GetCurrentAnimatorStateInfo(0);
        // A running pedestrian moves at 4 and plays "run"; a walking one moves at 2 and plays
        // "walk".
        Assert.True(npc.State == NPCController.ActionState.run ? npc.Speed == 4 && state.IsName("run") : npc.Speed == 2 && state.IsName("walk"));
        Assert.NotEqual(Vector3.zero, npc.transform.localPosition);
        EngineHost.Run(210, 0.5f);
        // After 218 seconds in all, the list holds the cap of 30, and one that is switched off is
        // made up again.
        Assert.Equal(30, spawner.Npcs.Count);
        spawner.Npcs[0].SetActive(false);
        EngineHost.Run(8, 0.5f);
        Assert.Equal(30, spawner.Npcs.Count(spawned => spawned.activeSelf));
    }

    [Fact]
    public void CarTriggerStopsTheCarAndLetsItGoWhenSomethingComesIn()
    {
        PathNodes path = Road();
        // Car id "3004" is placed on the first node, whose world position is (-40, 0, 20).
        BaseBuilding car = Scene.Building("3004", 2, 1.5f, path.Nodes[0].position);
        var mover = car.gameObject.AddComponent<MoveController>();
        mover.Path = path;
        var trigger = new GameObject("Trigger");
        trigger.transform.SetParent(car.transform, false);
        var box = trigger.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // A 4×2×4 trigger parented to the car; after the first second the car stops and stays
        // still for the next one.
        box.size = new Vector3(4, 2, 4);
        trigger.AddComponent<CarTrigger>().Controller = mover;
        EngineHost.Run(1, 0.1f);
        Vector3 stopped = car.transform.position;
        EngineHost.Run(1, 0.1f);
        Assert.Equal(stopped, car.transform.position);

        // A bin placed at the stop point enters the trigger, and the car moves on.
        Scene.Building("1000_Bin", 1, 1, stopped);
        EngineHost.Run(0.5f, 0.1f);
        Assert.NotEqual(stopped, car.transform.position);
    }

    [Fact]
    public void SpaceScriptsMakeTheTestObjectAndColourTheParticles()
    {
        Scene.Fresh();
        var obj = new GameObject("Space");
        obj.AddComponent<space.NewBehaviourScript>();
        var particles = obj.AddComponent<ParticleSystem>();
        obj.AddComponent<space.TestPS>();
        EngineHost.Step(0.1f);
        // The script creates an object named "test" at (1,1,1), and TestPS sets the particles'
        // start colour to red.
        Assert.Equal(Vector3.one, GameObject.Find("test").transform.position);
        Assert.Equal(Color.red, particles.main.startColor.color);
    }

    /// <summary>A fresh scene with the config loaded and a three-node path.</summary>
    private static PathNodes Road()
    {
        Scene.Fresh();
        // These tests skip Match, so the config is loaded here.
        ConfigMgr.Init();
        var path = new GameObject("Path");
        path.transform.position = new Vector3(0, 0, 20);
        // The node positions are local to the path at z = 20, so in world space they are
        // (-40,0,20), (40,0,20) and (40,0,60).
        foreach (var at in new[] { new Vector3(-40, 0, 0), new Vector3(40, 0, 0), new Vector3(40, 0, 40) })
        {
            var node = new GameObject("Node");
            node.transform.SetParent(path.transform, false);
            node.transform.localPosition = at;
        }
        // PathNodes is added last, after its node children exist.
        return path.AddComponent<PathNodes>();
    }
}
