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
