/*
 * Holds the loaded zones bundle in a static field and checks whether a scene is packed inside it.
 */
using UnityEngine;

public class BundleSceneLoader
{
    public static AssetBundle zoneBundle = null;       //씬이 들어갈 에셋번들

    [SerializeField]
    private string[] assetBundleNames;

    [SerializeField]
    private string assetBundleDirectory = "AssetBundles";

    public static void LoadAllBundleAsset()
    {
    }

    /// <summary>
    /// Needs zoneBundle set first. Matches by substring, so Town finds a path ending Town.unity but
    /// also one ending OldTown.unity; returns the name, or empty when nothing matches.
    /// </summary>
    public static string LoadSceneFromAssetBundle(string sceneName)        //씬이 번들에 있으면 씬 이름 반환
    {
        string[] scenePath = zoneBundle.GetAllScenePaths();

        string fullPath = null;

        for(int i = 0; i < scenePath.Length; i++)
        {
            if(scenePath[i].Contains(sceneName + ".unity"))
            {
                fullPath = scenePath[i];
            }
        }

        if(fullPath == null)
            return string.Empty;

        return sceneName;
    }
}
