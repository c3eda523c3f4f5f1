/*
 * Shows a short status message by fading the Text on this object, through coroutines that share
 * one run flag: each loop keeps going while run is true and stops once it is false. RunMessageText
 * plays a message that fades in, drifts up and fades out in the normal or warning color. If one is
 * already running, it clears run, and StopRun waits 0.1 seconds so the old loop sees the flag and
 * exits before a new one starts. RunFadeIn and RunFadeOut fade the text in or out in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// for pPanel, get item, exp message
public class NoticeControl : MonoBehaviour
{
    Text txtMessage;
    bool run;

    Vector3 originPos;
    WaitForSeconds wTextDelay = new WaitForSeconds(0.1f);
    WaitForSeconds mTextDelay = new WaitForSeconds(0.05f);

    // Start is called before the first frame update
    void Start()
    {
        originPos = transform.localPosition;
        txtMessage = GetComponent<Text>();
        normalC = new Color(0.3f, 1f, 0.85f);
        warningC = new Color(0.95f, 0.3f, 0.2f);
    }

    public void RunMessageText(bool warn)
    {
        if (run)
        {
            run = false;
            isWarn = warn;
            // The 0.1-second wait is longer than the message loop's 0.05-second step, so the old
            // loop has checked run before it is set true again.
            StartCoroutine("StopRun");
        }
        else
        {
            run = true;
            isWarn = warn;

            if (isWarn)
                txtMessage.color = warningC;
            else
                txtMessage.color = normalC;

            StopCoroutine("FadeInMessageText");
            StartCoroutine("FadeInMessageText");
        }
    }
    IEnumerator StopRun()
    {
        yield return wTextDelay;
        run = true;
        if (isWarn)
            txtMessage.color = warningC;
        else
            txtMessage.color = normalC;

        StopCoroutine("FadeInMessageText");
        StartCoroutine("FadeInMessageText");
    }

    public void RunFadeIn()
    {
        run = true;
        StartCoroutine("FadeInText");
    }
    public void RunFadeOut()
    {
        run = true;
        StartCoroutine("FadeOutText");
    }

    Color normalC;
    Color warningC;
    bool isWarn;
    IEnumerator FadeInText()
    {
        Color wTxtColor = txtMessage.color;
        wTxtColor.a = 0f;
        txtMessage.color = wTxtColor;
        txtMessage.enabled = true;

        while (run)
        {
            txtMessage.color = wTxtColor;

            // Alpha climbs 0.1 every 0.1 seconds and is clamped to 1 once it passes 1, about
            // eleven steps or 1.1 seconds in all.
            wTxtColor.a += 0.1f;

            if (wTxtColor.a > 1f)
            {
                wTxtColor.a = 1f;
                txtMessage.color = wTxtColor;
                run = false;
                break;
            }

            yield return wTextDelay;
        }
    }

    // must invisible, then set color full
    IEnumerator FadeOutText()
    {
        Color wTxtColor = txtMessage.color;
        while (run)
        {
            txtMessage.color = wTxtColor;

            wTxtColor.a -= 0.1f;

            // The text is disabled once alpha drops below zero; the line after the loop then puts
            // the stored alpha back to 1.
            if (wTxtColor.a < 0f)
            {
                txtMessage.enabled = false;
                run = false;
                break;
            }

            yield return wTextDelay;
        }
        wTxtColor.a = 1f;
        txtMessage.color = wTxtColor;
    }

    IEnumerator FadeInMessageText()
    {
        txtMessage.enabled = true;

        Color mTxtColor = txtMessage.color;
        mTxtColor.a = 0f;
        txtMessage.color = mTxtColor;
        // Each message restarts from the resting position and zero alpha, so an interrupted
        // message does not leave the text shifted or half faded.
        txtMessage.transform.localPosition = originPos;
        bool isUp = true;

        while (run)
        {
            if (isUp)
                mTxtColor.a += 0.1f;
            else
                mTxtColor.a -= 0.1f;

            txtMessage.transform.localPosition += Vector3.up;
            txtMessage.color = mTxtColor;

            if (isUp)
            {
                // Alpha keeps rising past 1 up to 1.8, about 19 steps, so the text stays fully
                // visible for a while. It then falls 0.1 per step until below zero, about 20 more
                // steps, for roughly 2 seconds and 39 units of upward drift in all.
                if (mTxtColor.a > 1.8f)
                    isUp = false;
            }
            else
            {
                if (mTxtColor.a < 0f)
                {
                    txtMessage.enabled = false;
                    run = false;
                    break;
                }
            }

            if (!run)
            {
                StopCoroutine("FadeInMessageText");
                break;
            }

            yield return mTextDelay;
        }

        mTxtColor.a = 1f;
        txtMessage.color = mTxtColor;
    }
}
