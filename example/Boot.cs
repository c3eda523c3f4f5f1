// The host's start: registers the scenes and prefabs that Unity would load from files, then loads the first scene.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Boot
{
    public const string FirstScene = "Patch";

    public static void Setup(bool remotePatch = false)
    {
        Host.Reset();
        BundleSceneLoader.zoneBundle = null;
        PatchScenes.Register(remotePatch);
        LobyScene.Register();
        ZoneScenes.Register();
        Prefabs.Register();
    }

    public static void Start(bool remotePatch = false)
    {
        Setup(remotePatch);
        SceneManager.LoadScene(FirstScene);
        Host.Frame();
    }
}
