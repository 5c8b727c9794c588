using Com.AlnoDex.Hole;
using EvroVio;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What a level designer would place, for the tests: a fresh engine and the camera rig.</summary>
public static class Scene
{
    public static void Fresh(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        EngineHost.Reset();
        EngineHost.Platform = platform;
        PlayerPool.Clear();
    }

    public static GameObject Ground()
    {
        var ground = new GameObject("Ground");
        var box = ground.AddComponent<BoxCollider>();
        box.size = new Vector3(250, 1, 250);
        box.center = new Vector3(0, -0.5f, 0);
        return ground;
    }

    /// <summary>A swallowable object standing on the ground; the first four letters of its name are its score key.</summary>
    public static BaseBuilding Building(string name, float width, float height, Vector3 at)
    {
        var obj = new GameObject(name);
        obj.transform.position = at;
        var box = obj.AddComponent<BoxCollider>();
        box.size = new Vector3(width, height, width);
        box.center = new Vector3(0, height / 2, 0);
        return obj.AddComponent<BaseBuilding>();
    }

    public static FollowCamera CameraRig()
    {
        var rig = new GameObject("FollowCamera");
        var camera = new GameObject("Camera");
        camera.transform.SetParent(rig.transform);
        camera.AddComponent<Camera>();
        camera.AddComponent<SCameraTransparent>();
        return rig.AddComponent<FollowCamera>();
    }
}
