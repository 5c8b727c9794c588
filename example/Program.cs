// The start: does Unity's part and no more. It stands in for the first scene (what a level designer would
// place), lets GameStart start the game on the Android host stand-in (or the iOS one: `dotnet run -- ios`),
// drags the joystick as a player would and prints, each simulated second, what the screen would show.
using System;
using System.Linq;
using Com.AlnoDex.Hole;
using Com.AlnoDex.Hole.PathTools;
using EvroVio;
using UnityEngine;

bool ios = args.Contains("ios");
var server = new ReportServer();
server.Start();
string gameData = "{\"uid\":\"u1\",\"gameId\":\"g1\",\"gameName\":\"hole\",\"ip\":\"" + server.Url +
    "\",\"userDate\":[{\"uid\":\"u1\",\"name\":\"Player\"},{\"uid\":\"r1\",\"name\":\"Nova\",\"isRobot\":true}]}";
AndroidHost.Settings["GetGameData"] = gameData;
IOSHost.Set("Elravex_GetGameData", gameData);
EngineHost.Platform = ios ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android;

// The first scene. The camera rig and the ground come before GameStart, whose Lua start finds the rig;
// the city comes after it, since the buildings read the score table the Lua start loads.
var rig = new GameObject("FollowCamera");
var camera = new GameObject("Camera");
camera.transform.SetParent(rig.transform);
camera.AddComponent<Camera>();
camera.AddComponent<SCameraTransparent>();
rig.AddComponent<FollowCamera>();
Box(new GameObject("Ground"), new Vector3(250, 1, 250), new Vector3(0, -0.5f, 0));
new GameObject("GameStart").AddComponent<GameStart>();

for (int i = 0; i < 6; i++)
    Building("1000_Bin" + i, 1.5f, 1, new Vector3(4 + 2 * i, 0, 0));
Building("1001_House", 3, 4, new Vector3(18, 0, 0));
Building("1002_Shop", 5, 5, new Vector3(24, 0, 2));
Building("1003_Tower", 7, 10, new Vector3(-20, 0, -20));

var path = new GameObject("Path");
foreach (var at in new[] { new Vector3(-40, 0, 20), new Vector3(40, 0, 20), new Vector3(40, 0, 60), new Vector3(-40, 0, 60) })
{
    var node = new GameObject("Node");
    node.transform.SetParent(path.transform, false);
    node.transform.localPosition = at;
}
PathNodes nodes = path.AddComponent<PathNodes>();
var spawners = new GameObject("Spawners");
spawners.transform.position = nodes.Nodes[0].position;
spawners.AddComponent<CarSpawner>().Path = nodes;
spawners.AddComponent<NpcSpawner>().Path = nodes;

GameObject car = Building("3004_Car", 2, 1.5f, nodes.Nodes[2].position).gameObject;
var mover = car.AddComponent<MoveController>();
mover.Path = nodes;
var carTrigger = new GameObject("Trigger");
carTrigger.transform.SetParent(car.transform, false);
Box(carTrigger, new Vector3(6, 2, 6), new Vector3(0, 1, 0)).isTrigger = true;
carTrigger.AddComponent<CarTrigger>().Controller = mover;

// The player: right through the city and over an AI hole, up onto the road, then waiting for the traffic.
Vector2 centre = new Vector2(540, 400);
for (int second = 1; second <= 16; second++)
{
    Vector2 drag = second <= 6 ? new Vector2(75, 0) : second <= 8 ? new Vector2(0, 150) : new Vector2(0, 0);
    EngineHost.Touch(centre);
    EngineHost.Step(1 / 30f);
    EngineHost.Touch(centre + drag);
    EngineHost.Run(1 - 1 / 30f);
    Print(second);
}
EngineHost.Touch(null);
EngineHost.Step(1 / 30f);

Console.WriteLine("Host calls: " + string.Join(", ", ios ? IOSHost.Calls : AndroidHost.Calls));
Console.WriteLine("Reports received: " + server.Reports.Count);
server.Stop();

static void Print(int second)
{
    var holes = PlayerPool.GetPlayers();
    BaseHole player = holes[0];
    var spawners = GameObject.Find("Spawners");
    var cars = spawners.GetComponent<CarSpawner>().Cars.Append(GameObject.Find("3004_Car")).Where(c => c != null && c.activeSelf).ToList();
    var npcs = spawners.GetComponent<NpcSpawner>().Npcs.Where(n => n.activeSelf).ToList();
    Console.WriteLine($"{second,2}s player {player.UserName} at {player.transform.position} level {player.HoleLevel} radius {player.HoleRadius} score {player.Score}");
    Console.WriteLine("    holes: " + string.Join("; ", holes.Skip(1).Select(h =>
        $"{h.UserName} at {h.transform.position} level {h.HoleLevel}{(h.IsDead ? " (swallowed)" : "")}")));
    Console.WriteLine("    cars: " + string.Join(" ", cars.Select(c => c.transform.position)) + " | pedestrians: " +
        string.Join(" ", npcs.Select(n => n.transform.position)));
}

static BoxCollider Box(GameObject obj, Vector3 size, Vector3 center)
{
    var box = obj.AddComponent<BoxCollider>();
    box.size = size;
    box.center = center;
    return box;
}

static BaseBuilding Building(string name, float width, float height, Vector3 at)
{
    var obj = new GameObject(name);
    obj.transform.position = at;
    Box(obj, new Vector3(width, height, width), new Vector3(0, height / 2, 0));
    return obj.AddComponent<BaseBuilding>();
}
