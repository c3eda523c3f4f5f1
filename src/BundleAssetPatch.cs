/*
 * Keeps the locally stored asset bundles in step with their remote copies, then loads them all and
 * waits for a touch to start. Start fixes the bundle list and storage folder, GetNewManifest reads
 * the remote manifest's hashes, LoadAssetManifest compares them with the stored manifest to fill
 * bundleReady, and Init downloads and saves flagged bundles and loads every bundle from disk. Each
 * step starts the next coroutine, so a failed manifest fetch or bundle download stops the chain
 * before isReady is set, and StartGame then does nothing. bundleName, bundleNewHash, bundleReady
 * and Init's URL list are matched by index.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BundleAssetPatch : MonoBehaviour
{
    [SerializeField]
    private Slider progressBar;
    [SerializeField]
    private Text loadingMessage;

    // 에셋번들을 저장할 경로
    private string filePath;
    /// <summary>
    /// Set only at the end of Init; StartGame does nothing while it is false.
    /// </summary>
    private bool isReady;
    /// <summary>
    /// Lerp factor for the progress bar, grown once per bundle in Init and set back to zero at the
    /// end.
    /// </summary>
    private float timer;
    /// <summary>
    /// Bundle file names in processing order; the manifest bundle must stay last, because
    /// bundleNewHash and Init's URLs are indexed by the same positions.
    /// </summary>
    private List<string> bundleName = new List<string>();
    /// <summary>
    /// Remote hashes of the non-manifest bundles, so index i matches bundleName[i] only while the
    /// manifest entry is last.
    /// </summary>
    private List<Hash128> bundleNewHash = new List<Hash128>();
    /// <summary>
    /// One flag per bundle, 1 to download and 0 to load the stored file as it is; filled by
    /// LoadAssetManifest and read by Init.
    /// </summary>
    private List<int> bundleReady = new List<int>();

    /// <summary>
    /// Base URL of the remote folder; Init appends a bundle name and its query string.
    /// </summary>
    private string url_fb = "https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/BundleAssets%2F";
    private string manifestBundle = "StreamingAssets";      //원격 매니패스트 이름
    /// <summary>
    /// Used both to read the remote hashes and, in Init, to download the manifest bundle that is
    /// then saved under manifestBundle's name.
    /// </summary>
    private string maniUrl = "https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/BundleAssets%2FStreamingAssets?alt=media&token=YOUR_MANIFEST_TOKEN"; //원격 매니패스트 주소

    private void Start()
    {
        // 번들에셋 저장경로 얻어옴
        filePath = Path.Combine(Application.persistentDataPath, "AssetData");
        if (!Directory.Exists(filePath))          //형식의 폴더가 없으면 폴더 생성
        {
            Directory.CreateDirectory(filePath);
        }
        loadingMessage.text = "데이타를 체크합니다.";

        // Order matters: Init builds its URL list by these positions, so a new bundle needs its
        // URL at the same index.
        bundleName.Add("zones");
        bundleName.Add("effects");
        bundleName.Add("animations");
        bundleName.Add("environment");
        bundleName.Add("materials");
        bundleName.Add("monsters");
        bundleName.Add("prefabs");
        bundleName.Add("textures");
        // Added last, so the loops that skip it keep the hash indices aligned with the bundle
        // names.
        bundleName.Add(manifestBundle);

        StartCoroutine(GetNewManifest());
    }

    private IEnumerator GetNewManifest()
    {
        // Fetches the remote manifest bundle into memory only; nothing is written to disk here.
        UnityWebRequest www = UnityWebRequestAssetBundle.GetAssetBundle(maniUrl);

        yield return www.SendWebRequest();

        // No later step is started on failure, so the patch ends here with the check message still
        // shown.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            www.Dispose();
            yield break;
        }
        else
        {
            AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(www);

            // A manifest bundle holds its manifest object under the fixed name
            // AssetBundleManifest.
            AssetBundleRequest newAsset = bundle.LoadAssetAsync<AssetBundleManifest>("AssetBundleManifest");
            yield return newAsset;

            AssetBundleManifest loadedAssetMf = newAsset.asset as AssetBundleManifest;

            for (int i = 0; i < bundleName.Count; i++)
            {
                if (bundleName[i] != manifestBundle)
                {
                    Hash128 tempHash = loadedAssetMf.GetAssetBundleHash(bundleName[i]);
                    bundleNewHash.Add(tempHash);
                    Debug.Log(bundleNewHash.Count  + " : " + tempHash);
                }
            }
            // Released before the stored manifest, a bundle of the same name, is opened from disk;
            // Unity does not hold two loaded bundles with the same name.
            bundle.Unload(false);
            www.Dispose();

            StartCoroutine(LoadAssetManifest(manifestBundle, "AssetBundleManifest"));
        }
    }

    /// <summary>
    /// Compares the stored manifest with bundleNewHash, adds one flag per bundleName entry to
    /// bundleReady, then starts Init.
    /// </summary>
    private IEnumerator LoadAssetManifest(string assetBundleName, string assetManifestName)
    {
        var tempPath = Path.Combine(filePath, assetBundleName);     //기기 번들 주소
        // No stored manifest, as on a first run: every bundle, the manifest included, is flagged,
        // giving nine 1s.
        if (File.Exists(tempPath) == false)
        {
            for (int i = 0; i < bundleName.Count; i++)
            {
                bundleReady.Add(1);
                Debug.Log("ready f : " + bundleName[i]);
            }
        }
        else
        {
            AssetBundleCreateRequest assetBundleCreateRequest = AssetBundle.LoadFromFileAsync(tempPath);
            yield return assetBundleCreateRequest;

            AssetBundle asseBundle = assetBundleCreateRequest.assetBundle;
            // A stored manifest that does not load (corrupt or partly written) is dropped, and the
            // check starts again as on a first run.
            if (asseBundle == null)
            {
                File.Delete(tempPath);
                StartCoroutine(LoadAssetManifest(assetBundleName, assetManifestName));
                yield break;
            }

            AssetBundleRequest asset = asseBundle.LoadAssetAsync<AssetBundleManifest>(assetManifestName);
            yield return asset;

            AssetBundleManifest loadedAssetMf = asset.asset as AssetBundleManifest;

            for (int i = 0; i < bundleName.Count; i++)
            {
                if (bundleName[i] != manifestBundle)
                {
                    // A bundle file missing from the folder is fetched whatever the hashes say.
                    if (File.Exists(Path.Combine(filePath, bundleName[i])) == false)        //기기 번들 유무 체크
                    {
                        bundleReady.Add(1);
                        Debug.Log("ready file loss : " + i + " : " + bundleName[i]);
                    }
                    else
                    {

                        Hash128 curHash = loadedAssetMf.GetAssetBundleHash(bundleName[i]);
                        // bundleNewHash[i] lines up with bundleName[i] because the only skipped
                        // entry, the manifest, comes last. Example: a changed textures hash at i =
                        // 7 adds 1, a matching one adds 0.
                        if (bundleNewHash[i] != curHash)
                        {
                            Debug.Log("ready : " + curHash);
                            bundleReady.Add(1);
                        }
                        else
                        {
                            bundleReady.Add(0);
                        }
                    }
                }
                // True only on the manifest entry at the last index, after the eight bundle flags
                // are in, so the stored manifest is always marked for download again and
                // bundleReady ends with nine entries, as Init expects.
                if (bundleReady.Count != 0 && i == bundleName.Count - 1)       //매니패스트 번들 다운로드용
                {
                    bundleReady.Add(1);
                    Debug.Log("ready : manifest");
                }
            }
            // Released before Init opens the freshly saved manifest bundle, which has the same
            // name.
            asseBundle.Unload(false);
        }
        // Reached from both branches, so Init always follows the comparison.
        StartCoroutine(Init());
    }

    /// <summary>
    /// Walks the bundles in order: flagged ones are downloaded, saved over the stored file and
    /// opened from disk; the rest are opened from disk as stored.
    /// </summary>
    private IEnumerator Init()
    {
        List<string> urls = new List<string>();
        List<AssetBundle> bundles = new List<AssetBundle>();

        // URL order must match bundleName, since urls[i], bundleReady[i] and bundleName[i] are
        // read together.
        urls.Add(url_fb + bundleName[0] + "?alt=media&token=YOUR_ZONES_TOKEN");
        urls.Add(url_fb + bundleName[1] + "?alt=media&token=YOUR_EFFECTS_TOKEN");
        urls.Add(url_fb + bundleName[2] + "?alt=media&token=YOUR_ANIMATIONS_TOKEN");
        urls.Add(url_fb + bundleName[3] + "?alt=media&token=YOUR_ENVIRONMENT_TOKEN");
        urls.Add(url_fb + bundleName[4] + "?alt=media&token=YOUR_MATERIALS_TOKEN");
        urls.Add(url_fb + bundleName[5] + "?alt=media&token=YOUR_MONSTERS_TOKEN");
        urls.Add(url_fb + bundleName[6] + "?alt=media&token=YOUR_PREFABS_TOKEN");
        urls.Add(url_fb + bundleName[7] + "?alt=media&token=YOUR_TEXTURES_TOKEN");
        urls.Add(maniUrl);
        // Kept as float so (i + 1) / patchNum divides in floating point; with nine entries, i = 2
        // aims the bar at 3/9, about 0.33.
        float patchNum = bundleReady.Count; 

        //에셋번들 다운로드 및 저장!
        if (bundleReady.Count != 0)
        {
            for (int i = 0; i < urls.Count; i++)
            {
                // Grows once per bundle, not per frame; Mathf.Lerp clamps it at 1, so later
                // bundles move the bar faster toward their target.
                timer += Time.deltaTime;

                if (bundleReady[i] == 1)
                {
                    using (UnityWebRequest uwr = UnityWebRequest.Get(urls[i]))
                    {
                        DownloadHandler handler = uwr.downloadHandler;
                        UnityWebRequestAsyncOperation asycOp = uwr.SendWebRequest();

                        while (!asycOp.isDone)
                        {
                            // Each frame closes the fraction timer of the gap to this bundle's
                            // share, e.g. 0.11 toward 0.22 with timer 0.1 gives 0.121.
                            progressBar.value = Mathf.Lerp(progressBar.value, ((i + 1) / patchNum), timer);
                            yield return null;
                        }

                        // A failed download is neither saved nor loaded, and the patch stops there,
                        // before the manifest (last) is saved, so the next run fetches it again.
                        if (uwr.isNetworkError || uwr.isHttpError)
                        {
                            Debug.Log(uwr.error);
                            yield break;
                        }
                        else
                        {
                            var tempPath = Path.Combine(filePath, bundleName[i]);         //다운로드 받은 번들 주소

                            // handler.data is the whole response body; it is written first so the
                            // saved file is what gets opened next.
                            SaveBundle(handler.data, tempPath);    //저장

                            // Awaited, so the zones bundle is handed on before the touch is taken.
                            yield return StartCoroutine(LoadObject(tempPath));
                        }
                    }
                }
                else
                {
                    var tempPath = Path.Combine(filePath, bundleName[i]);           //변경 없는 번들 주소

                    // Unflagged bundles are opened from the stored file without contacting the
                    // server.
                    yield return StartCoroutine(LoadObject(tempPath));
                }

                // Shows the name of the bundle just handled.
                loadingMessage.text = bundleName[i];
            }
        }
        else
        {
            // Without flags only the eight content bundles are opened; the manifest at the last
            // index is skipped.
            for (int i = 0; i < urls.Count - 1; i++)
            {
                var tempPath = Path.Combine(filePath, bundleName[i]);           //변경 없는 번들 주소

                yield return StartCoroutine(LoadObject(tempPath));

                loadingMessage.text = bundleName[i];
            }
        }

        // Timer is reset and the bar snapped full, whatever value the lerp had reached.
        timer = 0f;
        progressBar.value = 1f;

        loadingMessage.text = "화면을 터치하면 모험이 시작됩니다.";

        Debug.Log("Down load end");
        // Set last, so StartGame waits until every bundle has been handled.
        isReady = true;
    }

    /// <summary>
    /// Loads the Loby scene only after Init has finished; earlier calls are ignored.
    /// </summary>
    public void StartGame()
    {
        if (isReady)
        {
            SceneManager.LoadScene("Loby");
        }
    }

    /// <summary>
    /// Overwrites any file at path. A write failure is logged and thrown on, which stops the patch
    /// before the manifest is saved.
    /// </summary>
    private void SaveBundle(byte[] data, string path)
    {
        // 해당 패스에 존재하는 디렉토리 경로 가져옴
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }

        try
        {
            File.WriteAllBytes(path, data);
            Debug.Log("Saved Data to: " + path.Replace("/", "\\"));
        }
        catch (System.Exception e)
        {
            Debug.Log("Failed To Save Data to: " + path.Replace("/", "\\"));
            Debug.Log("Error: " + e.Message);
            throw;
        }
    }

    /// <summary>
    /// Opens a bundle file; one that fails to open is logged and skipped, and Init carries on with
    /// the next. Only a bundle named zones is kept, in BundleSceneLoader.zoneBundle, for scene
    /// lookup.
    /// </summary>
    private IEnumerator LoadObject(string path)
    {
        AssetBundleCreateRequest bundle = AssetBundle.LoadFromFileAsync(path);

        yield return bundle;

        AssetBundle myLoadedAssetbundle = bundle.assetBundle;
        Debug.Log(path);

        if (myLoadedAssetbundle == null)
        {
            Debug.Log("Fail to load AssetBundle");
            yield break;
        }

        if(myLoadedAssetbundle.name == "zones")
        {
            BundleSceneLoader.zoneBundle = myLoadedAssetbundle;
        }
    }
}
