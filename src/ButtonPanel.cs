/*
 * Drives a UI strip with an inventory toggle, a mission toggle, an auto button and two info
 * panels, which are hidden by moving them 1000 units above their scene position. Start reads the
 * tutorial state, caches the positions of its first two children and of both panels, then asks
 * MissionManager for the local mission step of the current zone. InventoryUse and MissionPanelUse
 * share one isStart flag: opening either one hides the other buttons, and each call passes the new
 * flag to MovePanel.OrderMove. During the tutorial, isHold swallows presses until SetHold or
 * TutorialEnd clears it. StartBlink runs a coroutine that fades the mission button in and out
 * until it is switched off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonPanel : MonoBehaviour
{
    /// <summary>
    /// Single open/closed flag shared by both toggles. It is flipped by InventoryUse and
    /// MissionPanelUse and forced to false by InitInventory.
    /// </summary>
    private bool isStart;
    public GameObject invenBtn;
    public GameObject missionBtn;
    public GameObject autoBtn;

    public Sprite invenOpen;
    public Sprite invenClose;
    public Sprite missionOpen;
    public Sprite missionClose;
    public GameObject tipPanel;

    public GameObject ltPanel;
    /// <summary>
    /// Hidden position, 1000 units above ltAct. Start derives it from the panel's scene position,
    /// which counts as the shown position.
    /// </summary>
    private Vector3 ltOrigin;
    private Vector3 ltAct;
    public GameObject localPanel;
    private Text lcTxt;
    /// <summary>
    /// A value of -1 means no step is shown. Start replaces it with the step that MissionManager
    /// reports.
    /// </summary>
    int curLcStep = -1;
    private Vector3 localOrigin;
    private Vector3 localAct;

    private Transform invenBase;
    private Transform missionBase;
    private Vector3 invenOriPos;
    /// <summary>
    /// Set in the inspector. InventoryUse moves the child-0 base here, and AllButtonActive or
    /// MissionPanelUse moves it back to invenOriPos.
    /// </summary>
    public Vector3 invenActPos;
    private Vector3 missionOriPos;
    public Vector3 missionActPos;
    private bool isInven = true;

    private bool isBlink;
    /// <summary>
    /// Cached so the blink coroutine reuses one wait object. Each alpha step lasts 0.05 s.
    /// </summary>
    private WaitForSeconds blinkDelay = new WaitForSeconds(0.05f);
    private bool isTuto;
    /// <summary>
    /// When true during the tutorial, both toggle methods return at once. This blocks a second
    /// press until SetHold(false) or TutorialEnd.
    /// </summary>
    private bool isHold;
    void Start()
    {
        if(TutorialMain.instance.CheckTutorial())
        {
            isTuto = true;
            // Only the image is disabled, so the object stays active. ShowMissionBtn turns the
            // image back on.
            missionBtn.GetComponent<Image>().enabled = false;
        }
        // Relies on child order: child 0 is the inventory base and child 1 is the mission base.
        invenBase = transform.GetChild(0);
        invenOriPos = invenBase.localPosition;
        missionBase = transform.GetChild(1);
        missionOriPos = missionBase.localPosition;

        ltAct = ltPanel.transform.localPosition;
        localAct = localPanel.transform.localPosition;
        ltOrigin = ltAct + Vector3.up * 1000;
        localOrigin = localAct + Vector3.up*1000;
        ltPanel.transform.GetChild(0).GetComponent<Text>().text = TextManager.instance.GetLocalText(200);
        lcTxt = localPanel.transform.GetChild(0).GetComponent<Text>();

        // The reset runs before the zone step is queried, so the step is read after that reset.
        MissionManager.instance.ResetCurZoneNamed();
        curLcStep = MissionManager.instance.CheckLocalMissionStep(ZoneManager.instance.curZoneID);
        SetLocalMissionPanel(curLcStep);

        MissionManager.instance.CheckCompleteClient();
    }
    /// <summary>
    /// Steps 0 to 3 show the panel with a step-specific text. Steps -1 and 4 hide it by moving it
    /// up. Any other value leaves both position and text unchanged. Showing a step uses lcTxt,
    /// which is cached in Start, so those steps need Start to have run.
    /// </summary>
    public void SetLocalMissionPanel(int step)
    {
        switch(step)
        {
            case -1:
                localPanel.transform.localPosition = localOrigin;
                break;
            case 0:
                localPanel.transform.localPosition = localAct;
                lcTxt.text = TextManager.instance.GetLocalText(3086);
                break;
            case 1:
                localPanel.transform.localPosition = localAct;
                lcTxt.text = TextManager.instance.GetLocalText(3087);
                break;
            case 2:
                localPanel.transform.localPosition = localAct;
                lcTxt.text = TextManager.instance.GetLocalText(3088);
                break;
            case 3:
                localPanel.transform.localPosition = localAct;
                lcTxt.text = TextManager.instance.GetLocalText(3089);
                break;
            case 4:
                localPanel.transform.localPosition = localOrigin;
                break;
        }
    }
    /// <summary>
    /// Shows or hides ltPanel only by position. This works apart from the SetActive calls in
    /// MissionPanelUse and AllButtonActive.
    /// </summary>
    public void SetCompleteClient(bool result)
    {
        if(!result)
        {
            ltPanel.transform.localPosition = ltOrigin;
        }
        else
        {
            ltPanel.transform.localPosition = ltAct;
        }
    }
    public void SetHold(bool hold)
    {
        isHold = hold;
    }
    /// <summary>
    /// With raycastTarget false, the image no longer receives clicks.
    /// </summary>
    public void UnHoldInvenBtn(bool run)
    {
        invenBtn.GetComponent<Image>().raycastTarget = run;
    }
    /// <summary>
    /// Clears both tutorial flags, restores clicks on the inventory button and resets the toggle
    /// through InitInventory.
    /// </summary>
    public void TutorialEnd()
    {
        isTuto = false;
        isHold = false;
        UnHoldInvenBtn(true);
        InitInventory();
    }
    public void ShowMissionBtn()
    {
        missionBtn.GetComponent<Image>().enabled = true;
    }
    /// <summary>
    /// Resets the flag and both sprites without reactivating hidden buttons. Only AllButtonActive
    /// brings those back.
    /// </summary>
    public void InitInventory()
    {
        isStart = false;
        GetComponent<MovePanel>().InitMove();
        invenBtn.GetComponent<Image>().sprite = invenOpen;
        missionBtn.GetComponent<Image>().sprite = missionOpen;
    }
    public void InventoryUse()
    {
        // The first press in the tutorial sets isHold and closes the tutorial prompt. Later
        // presses are ignored until the hold is cleared.
        if(isTuto)
        {
            if (isHold)
            {
                return;
            }
            isHold = true;
            TutorialMain.instance.CloseBtn();
        }
        tipPanel.GetComponent<TipPanel>().InitTipPanel();
        invenBase.localPosition = invenActPos;
        missionBase.localPosition = missionOriPos;

        // Example: when the flag goes from false to true, the mission and auto buttons are hidden
        // and the close sprite is shown. A second press sets it back to false and restores the
        // open sprite, but the hidden buttons stay hidden.
        isStart = !isStart;
        if (isStart)
        {
            missionBtn.SetActive(false);
            autoBtn.SetActive(false);
            invenBtn.GetComponent<Image>().sprite = invenClose;
            isInven = true;
        }
        else
        {
            invenBtn.GetComponent<Image>().sprite = invenOpen;
        }
        // The second argument is 1 for the inventory. MissionPanelUse passes 2.
        GetComponent<MovePanel>().OrderMove(isStart, 1, false);
    }
    public void MissionPanelUse()
    {
        if(isTuto)
        {
            if (isHold)
            {
                return;
            }
            isHold = true;
            TutorialMain.instance.CloseBtn();
        }
        tipPanel.GetComponent<TipPanel>().InitTipPanel();
        // Both info panels are deactivated here, and only AllButtonActive reactivates them.
        ltPanel.SetActive(false);
        localPanel.SetActive(false);

        missionBase.localPosition = missionActPos;
        invenBase.localPosition = invenOriPos;

        // The same flag as InventoryUse, so pressing one toggle and then the other flips the one
        // shared state.
        isStart = !isStart;
        if (isStart)
        {
            invenBtn.SetActive(false);
            autoBtn.SetActive(false);
            missionBtn.GetComponent<Image>().sprite = missionClose;
            isInven = false;
        }
        else
        {
            missionBtn.GetComponent<Image>().sprite = missionOpen;
        }
        GetComponent<MovePanel>().OrderMove(isStart, 2, false);
    }
    public void AllButtonActive()
    {
        invenBtn.SetActive(true);
        missionBtn.SetActive(true);
        ltPanel.SetActive(true);
        localPanel.SetActive(true);
        autoBtn.SetActive(true);
        missionBase.localPosition = missionOriPos;
        invenBase.localPosition = invenOriPos;
    }
    /// <summary>
    /// The early return keeps a repeated request from restarting the fade. Passing false just
    /// clears isBlink, and the running coroutine then exits on its next step.
    /// </summary>
    public void StartBlink(bool run)
    {
        if(isBlink == run)
        {
            return;
        }
        isBlink = run;
        if(isBlink)
        {
            // The coroutine is started by its string name, which StopCoroutine needs in order to
            // stop it by name. Stopping before starting keeps only one fade running.
            StopCoroutine("MissionBtnBlink");
            StartCoroutine("MissionBtnBlink");
        }
    }
    /// <summary>
    /// Alpha starts from the button's current colour and changes by 0.1 every 0.05 s. Starting at
    /// 1, it falls for about 11 steps until it drops below 0, then rises until it passes 1. This
    /// means it can briefly sit slightly outside the 0 to 1 range.
    /// </summary>
    IEnumerator MissionBtnBlink()
    {
        Color bColor = missionBtn.GetComponent<Image>().color;
        Image mBtn = missionBtn.GetComponent<Image>();

        bool isDown = true;
        while(isBlink)
        {
            if(isDown)
            {
                bColor.a -= 0.1f;
            }
            else
            {
                bColor.a += 0.1f;
            }
            mBtn.color = bColor;
            if(isDown)
            {
                if(bColor.a < 0f)
                {
                    isDown = false;
                }
            }
            else
            {
                if(bColor.a > 1f)
                {
                    isDown = true;
                }
            }
            yield return blinkDelay;
        }
        // On exit, the button is restored to full opacity.
        bColor.a = 1f;
        mBtn.color = bColor;

    }
}
