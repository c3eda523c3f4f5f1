/*
 * Runs a repeating rewarded-ad cycle. The ad button stays hidden for three minutes, then appears
 * and pulses its alpha until the player uses it. ShowReward either plays a rewarded video with
 * ResultAds as its callback or, when buyOptions[1] is set, skips the video and grants the reward
 * directly. ResultAds always hides the button again, which restarts the three-minute wait, so
 * every outcome loops back to the start.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ADManager : MonoBehaviour
{
    public GameObject adBtn;

    private bool isBlink = false;
    /// <summary>
    /// 3 * 60 gives a 180-second wait before the button reappears.
    /// </summary>
    private WaitForSeconds waitAD = new WaitForSeconds(3 * 60);
    private WaitForSeconds blinkDelay = new WaitForSeconds(0.05f);

    private void Start()
    {
        ShowADButton(false);
    }

    private System.Collections.IEnumerator WaitShowButton()
    {
        yield return waitAD;
        ShowADButton(true);
    }

    private void ShowADButton(bool show)
    {
        adBtn.SetActive(show);
        // Hiding clears isBlink, so a running ADBtnBlink loop exits on its next step and restores
        // full alpha.
        if (!show)
        {
            isBlink = false;
            StartCoroutine("WaitShowButton");
        }
        else
        {
            isBlink = true;
            StartCoroutine("ADBtnBlink");
        }
    }

    public void ShowAD()
    {
        if (Advertisement.IsReady())
        {
            Advertisement.Show();
        }
    }

    public void ShowReward()
    {
        if (ItemDataManager.instance.buyOptions[1])
        {
            // A result of -1 from CheckItemPosition blocks the direct reward and shows message 0
            // instead of dropping an item.
            if (ItemManager.instance.CheckItemPosition(101, 1) == -1)
            {
                UIManager.instance.ShowMessage(0, 0, 0);
            }
            else
            {
                ResultAds(ShowResult.Finished);
            }
        }
        else
        {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                ShowOptions options = new ShowOptions();
                options.resultCallback = ResultAds;
                Advertisement.Show("rewardedVideo", options);
            }
        }
    }

    private void ResultAds(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                Debug.LogError("the ad failed to be shown");
                break;
            case ShowResult.Skipped:
                Debug.Log("the ad was skipped before reaching the end");
                break;
            case ShowResult.Finished:
                ItemManager.instance.DropRandomItem();
                Debug.Log("the ad was successfully shown");
                break;
        }
        ShowADButton(false);
    }

    private System.Collections.IEnumerator ADBtnBlink()
    {
        Color bColor = adBtn.GetComponent<Image>().color;
        Image mBtn = adBtn.GetComponent<Image>();
        bool isDown = true;
        // Alpha moves by 0.1 every 0.05 seconds and turns only after passing 0 or 1, so one fade
        // from 1.0 takes about eleven steps.
        while (isBlink)
        {
            if (isDown)
            {
                bColor.a -= 0.1f;
            }
            else
            {
                bColor.a += 0.1f;
            }
            mBtn.color = bColor;
            if (isDown)
            {
                if (bColor.a < 0.0f)
                {
                    isDown = false;
                }
            }
            else
            {
                if (bColor.a > 1.0f)
                {
                    isDown = true;
                }
            }

            yield return blinkDelay;
        }
        bColor.a = 1.0f;
        mBtn.color = bColor;
    }
}
