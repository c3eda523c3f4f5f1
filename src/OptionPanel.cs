/*
 * Serves one of two UI roles, chosen by optionUse. In Option mode it slides a separate options
 * panel between its resting position and activatePos. In Auto mode it places itself as the
 * auto-play control and blinks playBlink while auto play is on. Tutorial state, read from
 * TutorialMain in Start, blocks the options toggle and keeps the auto control parked until
 * TutorialEnd. Closing the options panel by either path resets sound options through SoundManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionPanel : MonoBehaviour {

    public enum OptionUse
    {
        Option,
        Auto
    }

    public OptionUse optionUse;

    public GameObject optionPanel;
    public Vector3 activatePos;
    Vector3 runAutoPos;
    /// <summary>
    /// In Auto mode this is the parked spot 200 units right of runAutoPos; in Option mode it is the
    /// options panel's resting position.
    /// </summary>
    Vector3 originPos;
    bool isRun;

    public Text rTime;

    public Image playBlink;

    Color autoFrame = Color.white;

    public Text autoTxt;

    bool isAuto;

    public GameObject autoLock;

    /// <summary>
    /// Blink countdown: it runs from 1 down past 0, is then reset to 1, and so gives one blink per
    /// second.
    /// </summary>
    float autoTimer;

    public Text btnA;
    public Text btnB;
    public Text btnC;
    public Text btnD;
    public Text btnE;

    bool isTuto;

    private void Start()
    {
        // TutorialMain sets its flag in Awake, which Unity runs before any Start, so the value is
        // ready here.
        if (TutorialMain.instance.CheckTutorial())
        {
            isTuto = true;
        }
        if (optionUse == OptionUse.Option)
        {
            originPos = optionPanel.transform.localPosition;
        }
        else if (optionUse == OptionUse.Auto)
        {
            // The auto control is shifted 35 left, and 20 up on notched screens, before both
            // stored positions are derived from it.
            transform.localPosition += Vector3.left * 35;
            if (UIManager.instance.isNotch)
            {
                transform.localPosition += Vector3.up * 20;
            }

            originPos = transform.localPosition + Vector3.right * 200;
            runAutoPos = transform.localPosition;

            if (isTuto)
            {
                transform.localPosition = originPos;
            }

            // Zone IDs above 2000 show autoLock and blank both the timer text and the auto text.
            if (ZoneManager.instance.curZoneID > 2000)
            {
                autoLock.SetActive(true);
                rTime.text = string.Empty;
                autoTxt.enabled = false;
            }
            else
            {
                autoLock.SetActive(false);
            }
        }
    }

    public void TutorialEnd()
    {
        isTuto = false;
        if (optionUse == OptionUse.Auto)
        {
            transform.localPosition = runAutoPos;
        }
    }
    
    public void SetOptionPanel()
    {
        if (isTuto)
        {
            return;
        }
        if (isRun)
        {
            optionPanel.transform.localPosition = originPos;
            isRun = false;
            SoundManager.instance.InitSndOption();
        }
        else
        {
            isRun = true;
            optionPanel.transform.localPosition = activatePos;
        }
    }

    public void InitOptionPanel()
    {
        // Closes only when the panel is open, so repeated calls don't re-run InitSndOption.
        if (isRun == false)
        {
            return;
        }

        optionPanel.transform.localPosition = originPos;
        isRun = false;
        SoundManager.instance.InitSndOption();
    }

    public void UpdateAutoTime(int t)
    {
    }

    public void TimeoutAuto()
    {
    }

    public void SetAutoPlay(bool auto)
    {
        isAuto = auto;
        // Zero, not negative, makes the next Update draw full alpha before the countdown resets to
        // 1.
        autoTimer = 0f;
        if (!auto)
        {
            autoFrame.a = 0f;
            autoTxt.enabled = true;
        }
        else
        {
            autoFrame.a = 1f;
            autoTxt.enabled = false;
        }
        playBlink.color = autoFrame;
    }

    void SetAutoSelect()
    {
        if (isAuto == false)
        {
            return;
        }

        // A negative timer restarts the cycle, and that frame leaves the color unchanged.
        if (autoTimer < 0f)
        {
            autoTimer = 1f;
        }
        else
        {
            // Alpha falls and then rises once per second: timer 1 gives 2, so alpha 1; 0.75 gives
            // 0.5; 0.5 gives 0; 0.25 gives 0.5; 0 gives 1.
            float alpha = autoTimer * 2f;
            if (alpha > 1f)
            {
                autoFrame.a = alpha - 1f;
            }
            else
            {
                autoFrame.a = 1f - alpha;
            }
            playBlink.color = autoFrame;
            autoTimer -= Time.deltaTime;
        }
    }

    private void Update()
    {
        SetAutoSelect();
    }
}
