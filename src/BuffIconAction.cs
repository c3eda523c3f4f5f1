/*
 * Counts down one buff icon's duration once per fixed update, fading its alpha up and down during
 * the last ten seconds and hiding the image when the time runs out. SetIcon restarts the
 * countdown. StopBuff or expiry leaves the image disabled, which ActionSkillIcon reads as a free
 * slot.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BuffIconAction : MonoBehaviour
{
    private bool isShow = false;
    private float duration =0;
    private Image iconBf;
    private WaitForFixedUpdate fDelay = new WaitForFixedUpdate();

    private Color iconC = Color.white;
    private float bAlpha = 1.0f;

    private void Start()
    {
        iconBf = GetComponent<Image>();
        iconBf.enabled = false;
    }

    public void SetIcon(float dTime)
    {
        duration = dTime;
        isShow = true;
        iconBf.enabled = true;
        // Stopping first keeps a reused icon from running two countdowns at once.
        StopCoroutine("SetTime");
        StartCoroutine("SetTime");
    }

    public void StopBuff()
    {
        if (!isShow)
        {
            return;
        }

        isShow = false;
        iconBf.enabled = false;
        StopCoroutine("SetTime");
    }

    private IEnumerator SetTime()
    {
        iconBf.color = Color.white;
        bAlpha = 1.0f;
        bool isUp = false;
        while (isShow)
        {
            if (duration > 0)
            {
                duration -= Time.deltaTime;
                // Alpha steps by 0.05 per fixed update and turns only after passing 0 or 1, so one
                // fade from 1.0 to below 0 takes about 21 steps.
                if(duration < 10.0f)
                {
                    if(bAlpha < 0)
                    {
                        isUp = true;
                    }
                    else if(bAlpha > 1.0f)
                    {
                        isUp = false;
                    }

                    if(!isUp)
                    {
                        bAlpha -= 0.05f;
                    }
                    else
                    {
                        bAlpha += 0.05f;
                    }
                    iconC.a = bAlpha;
                    iconBf.color = iconC;
                }
            }
            else
            {
                isShow = false;
                iconBf.enabled = false;
                StopCoroutine("SetTime");
            }

            yield return fDelay;
        }
    }
}
