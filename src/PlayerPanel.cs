/*
 * Opens and closes a shared equipment panel for the leader and two companions, and places an extra
 * panel (panelAdd) beside the chosen one. Awake records the equipment panel's closed spot and
 * works out panelAdd's height for each player from posLeader and the activePos of child panels 1
 * and 2. UsePanel toggles: choosing the player already shown closes the panel, and choosing
 * another opens it or retargets it. During a tutorial the hold flag blocks it until SetHold or
 * TutorialEnd clears it.
 */
using UnityEngine;
using UnityEngine.UI;

// 3 sub panel except leader, resurrection
public class PlayerPanel : MonoBehaviour
{
    public GameObject panelBase;
    private Vector3 equipOrigin;
    public Vector3 equipActive;
    /// <summary>
    /// True while the equipment panel is open; together with curType it lets UsePanel tell a repeat
    /// press from a switch to another player.
    /// </summary>
    private bool isStart;

    public Transform panelAdd;
    public Vector3 posLeader;
    Vector3 addLeaderPos;
    Vector3 addCompanionAPos;
    Vector3 addCompanionBPos;

    Vector3 flipScale = Vector3.one;

    PlayerTab.PlayerType curType;

    private bool isTuto;
    private bool isHold;

    private void Awake()
    {
        // flipScale is (1,-1,1), so the add panel is drawn flipped upside down for companion B.
        flipScale.y *= -1f;
        equipOrigin = panelBase.transform.localPosition;
        InitEquipPanel();

        // The children's activePos is read once here, so later changes by MovePanel.OrderMove do
        // not move these spots.
        Vector3 activeA = transform.GetChild(1).GetComponent<MovePanel>().activePos;
        Vector3 activeB = transform.GetChild(2).GetComponent<MovePanel>().activePos;

        // Each spot keeps panelAdd's current x and sets y 40 above the leader spot, 20 below
        // companion A's open spot or 60 above companion B's.
        addLeaderPos = new Vector3(panelAdd.transform.localPosition.x, posLeader.y + 40f, 0f);
        addCompanionAPos = new Vector3(panelAdd.transform.localPosition.x, activeA.y - 20f, 0f);
        addCompanionBPos = new Vector3(panelAdd.transform.localPosition.x, activeB.y + 60f, 0f);
    }

    // Start is called before the first frame update
    void Start()
    {
        isTuto = isHold = TutorialMain.instance.CheckTutorial();
    }

    public void SetHold(bool hold)
    {
        isHold = hold;
    }
    public void InitEquipPanel()
    {
        panelBase.GetComponent<EquipPanel>().tipPanel.GetComponent<TipPanel>().InitTipPanel();
        panelBase.transform.localPosition = equipOrigin;
        isStart = false;
    }

    public void UsePanel(PlayerTab.PlayerType type)
    {
        if (isTuto)
        {
            // While held, presses are ignored; after the hold is lifted each press also advances
            // the tutorial, even when playerLoaded stops it below.
            if (isHold)
                return;
            else
                TutorialMain.instance.EquipCommentEx();
        }

        if (!GameManager.instance.playerLoaded)
        {
            return;
        }

        switch (type)
        {
            case PlayerTab.PlayerType.Leader:
                panelAdd.localPosition = addLeaderPos;
                panelAdd.localScale = Vector3.one;
                break;
            case PlayerTab.PlayerType.CompanionA:
                panelAdd.localPosition = addCompanionAPos;
                panelAdd.localScale = Vector3.one;
                break;
            case PlayerTab.PlayerType.CompanionB:
                panelAdd.localPosition = addCompanionBPos;
                panelAdd.localScale = flipScale;
                break;
        }

        // Example: Leader opens the panel and Leader again closes it, while Leader then CompanionA
        // keeps it open and retargets it.
        if (isStart && curType == type)
        {
            panelBase.GetComponent<EquipPanel>().tipPanel.GetComponent<TipPanel>().InitTipPanel();
            panelBase.transform.localPosition = equipOrigin;
            isStart = false;
        }
        else
        {
            panelBase.transform.localPosition = equipActive;
            panelBase.gameObject.GetComponent<EquipPanel>().ChangeTargetPlayer(type);
            curType = type;
            isStart = true;
        }
        UIManager.instance.optionPanel.GetComponent<OptionPanel>().InitOptionPanel();
    }

    /// <summary>
    /// Same steps as InitEquipPanel: resets the tip panel, returns the equipment panel to its
    /// closed spot and clears isStart.
    /// </summary>
    public void TutoSurpport()
    {
        panelBase.GetComponent<EquipPanel>().tipPanel.GetComponent<TipPanel>().InitTipPanel();
        panelBase.transform.localPosition = equipOrigin;
        isStart = false;
    }

    public void TutorialEnd()
    {
        isHold = false;
        isTuto = false;
    }
}
