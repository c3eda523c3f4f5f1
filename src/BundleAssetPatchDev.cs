/*
 * Opens the bundles placed in StreamingAssets instead of downloading them, driving the same
 * progress bar and touch-to-start flow as the patching loader. Init opens each listed bundle in
 * order, hands the zones bundle to BundleSceneLoader, then waits a second, shows the start prompt
 * and sets isReady. StartGame sends a player who has not finished the tutorial to the Prologue
 * scene and everyone else to Loby.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BundleAssetPatchDev : MonoBehaviour
{
    [SerializeField]
    private Slider progressBar;
    [SerializeField]
    private Text loadingMessage;
    public Text verTxt;
    public Text notice;

    /// <summary>
    /// Float so (i + 1) / patchNum gives fractions; with eight bundles the fourth aims the bar at
    /// 0.5.
    /// </summary>
    private float patchNum;
    private bool isReady;
    private float timer;

    //일단 로컬 에셋번들로 구성.
    private List<string> bundleName = new List<string>();

    private void Start()
    {
        verTxt.text = "ver. " + Application.version;

        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        loadingMessage.text = "Loading Data...";

        bundleName.Add("zones");
        bundleName.Add("effects");
        bundleName.Add("environment");
        bundleName.Add("monsters");
        bundleName.Add("prefabs");
        bundleName.Add("characters");
        bundleName.Add("ui");
        bundleName.Add("bgm");
        List<AssetBundle> bundles = new List<AssetBundle>();
        patchNum = bundleName.Count;

        for (int i = 0; i < bundleName.Count; i++)
        {
            loadingMessage.text = bundleName[i];
            timer += Time.deltaTime;
            //다중 번들 형태.
            AssetBundleCreateRequest localBundle = AssetBundle.LoadFromFileAsync(Application.streamingAssetsPath + "/" + bundleName[i]);
            AssetBundleCreateRequest asycOp = localBundle;      //변수를 이용해서 과정을 보여줄 수 있음

            while (!asycOp.isDone)
            {
                progressBar.value = Mathf.Lerp(progressBar.value, ((i + 1) / patchNum), timer);
                yield return null;
            }

            AssetBundle myLoadedAssetbundle = localBundle.assetBundle;

            Debug.Log(bundleName[i]);
            // A bundle that fails to open stops Init, leaving isReady false so StartGame ignores
            // touches.
            if (myLoadedAssetbundle == null)
            {
                Debug.Log("Fail to load AssetBundle");
                yield break;
            }

            if (myLoadedAssetbundle.name == "zones")
            {
                BundleSceneLoader.zoneBundle = myLoadedAssetbundle;
            }
        }

        yield return new WaitForSeconds(1f);
        timer = 0f;
        progressBar.value = 1f;

        loadingMessage.text = "Touch to Start.";

        // The message object must carry a SimpleBlink component.
        loadingMessage.GetComponent<SimpleBlink>().BlinkStart(true);

        isReady = true;
    }

    /// <summary>
    /// 1, 2 and 3 pick Korean, English and Japanese wording of one notice; any other value leaves
    /// the text as it was.
    /// </summary>
    public void SetNotice(int nation)       //국가별 공지 출력
    {
        switch (nation)
        {
            case 1:
                notice.text = "<주의> 앱삭제시 세이브데이타는 삭제됩니다.";
                break;
            case 2:
                notice.text = "<Note> The save data will be deleted when the app is deleted.";
                break;
            case 3:
                notice.text = "<注意>アプリの削除時セーブデータは削除されます。";
                break;
        }
    }

    public void StartGame()
    {
        if (isReady)
        {
            // checkDay stays 0 until ConfigManager.TutorialEnd runs.
            if(ConfigManager.instance.checkDay == 0)
            {
                SceneManager.LoadScene("Prologue");
            }
            else
            {
                SceneManager.LoadScene("Loby");
            }
        }
    }
}
