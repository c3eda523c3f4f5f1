/*
 * In-zone tutorial sequencer, active when ConfigManager.checkDay is 0. ZoneInit hands it the
 * zone's tutorial objects. External calls and Invoke timers then step through movement, the first
 * battle, a skill, inventory, equipment, missions and the minimap. Each step moves FocusTool and
 * holds or releases input on the click manager, panels and skill slots. CompleteTutorial, reached
 * by timer after the minimap guide, clears the flag and calls TutorialEnd on each listed part.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMain : MonoBehaviour {

    public static TutorialMain instance;
    
    public MovePanel mPanel;
    public OptionPanel oPanel;
    public OptionPanel autoPanel;
    public PlayerPanel pPanel;
    public Joystick jStick;

    public List<Transform> fPos;
    public FocusTool fTool;

    WaitForFixedUpdate fDelay = new WaitForFixedUpdate();

    /// <summary>
    /// Fixed world point whose screen position ChaseTMon copies into fPos[1].
    /// </summary>
    Vector3 tMonPos = new Vector3(23.56f, 0f, 134.79f);

    bool isTuto;

    GameObject tutoObj;
    GameObject block;

    /// <summary>
    /// Counts CloseBtn calls; each value selects the next inventory, equipment or mission step.
    /// </summary>
    int invenStep = 0;

    ZoneInit zoneInit;
    
    public Image missionSlot;
    public Text textSlot;
    public TipPanel tips;
    
    public List<SkillSlot> skills = new List<SkillSlot>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (ConfigManager.instance.checkDay == 0)
        {
            isTuto = true;
        }
    }

    private void Start()
    {
        if (isTuto)
        {
            fTool.DelayMoveFocus(1f, 1.5f, fPos[0], 2.5f, 2, 108);
        }
    }

    public void ChaseTMon()
    {
        // Re-projects on each call, so the focus target tracks the point as the camera moves.
        fPos[1].position = Camera.main.WorldToScreenPoint(tMonPos);
    }

    public void SetTutorialObj(ZoneInit init)
    {
        // Also stores zoneInit, which CompleteTutorial needs; until this runs, FirstMove and
        // CompleteTutorial have no block or tutoObj to use.
        tutoObj = init.tutoObj;
        block = init.tutoBlock;
        tutoObj.SetActive(true);

        zoneInit = init;
        // The mission slot and its text ignore clicks until UnlockMissionSlot runs at the last
        // CloseBtn step.
        missionSlot.raycastTarget = false;
        textSlot.raycastTarget = false;
    }

    public void CheckLoaded()
    {
        if (isTuto)
        {
            GetComponent<ClickManager>().SetHold(false);
        }
    }

    public void FirstMove()
    {
        fTool.DelayMoveFocus(1.5f, 1.5f, fPos[1], 3f, 2, 109);
        block.SetActive(true);
        // Clicks are held during the 3.5 s focus, and then StartBattle releases them.
        GetComponent<ClickManager>().SetHold(true);
        Invoke("StartBattle", 3.5f);
    }

    void StartBattle()
    {
        GetComponent<ClickManager>().SetHold(false);
    }

    public void FirstBattle()
    {
        fTool.OffFocus();
    }

    public void GuideSkill()
    {
        fTool.DelayMoveFocus(1f, 1.5f, fPos[2], 0.1f, 4, 110);
        Invoke("WaitForSkill", 0.2f);
    }

    void WaitForSkill()
    {
        // Skill slot 6 is released 0.2 s after the focus starts, with PauseTime called at the same
        // moment.
        skills[6].SetHold(false);
        GameManager.instance.PauseTime();
    }

    public void SetRunSkill()
    {
        // PauseTime is called again here, skill 6 is held again and the focus is removed.
        GameManager.instance.PauseTime();
        Camera.main.GetComponent<CameraControl>().SetHold(false);
        skills[6].SetHold(true);
        fTool.OffFocus();
    }

    public void SetInventory()
    {
        Invoke("ShowInvenButton", 1.7f);
    }

    void ShowInvenButton()
    {
        mPanel.SetHold(false);
        mPanel.InitMove();
        fTool.DelayMoveFocus(0.8f, 1f, fPos[3], 0.5f, 3, 111);
        GetComponent<ClickManager>().SetHold(true);
        mPanel.SetHold(true);
        Invoke("InvenBtnUnlock", 1f);
    }

    void InvenBtnUnlock()
    {
        mPanel.SetHold(false);
    }

    void EquipBtnSet()
    {
        pPanel.SetHold(false);
    }

    public void CloseBtn()
    {
        // Trace: the first call holds ButtonPanel and releases it 2.5 s later. The second focuses
        // fPos[7] and releases pPanel after 1 s. The third releases ButtonPanel and shows the
        // mission button 1 s later. Any later call unlocks the mission slot after 2.1 s.
        invenStep++;
        if (invenStep == 1)
        {
            fTool.DelayMoveFocus(0.8f, 1f, fPos[3], 2f, 3, 112);
            mPanel.GetComponent<ButtonPanel>().SetHold(true);
            Invoke("InvenBtnSet", 2.5f);
        }
        else if (invenStep == 2)
        {
            fTool.DelayMoveFocus(0.8f, 1f, fPos[7], 1f, 1, 117);
            mPanel.GetComponent<ButtonPanel>().SetHold(true);
            Invoke("EquipBtnSet", 1f);
        }
        else if (invenStep == 3)
        {
            fTool.DelayMoveFocus(0.8f, 1f, fPos[4], 1f, 3, 113);
            Invoke("MissionBtnSet", 1f);
        }
        else
        {
            fTool.DelayMoveFocus(2f, 0.8f, fPos[5], 2f, 3, 114);
            Invoke("UnlockMissionSlot", 2.1f);
        }
    }

    void UnlockMissionSlot()
    {
        missionSlot.raycastTarget = true;
        textSlot.raycastTarget = true;
    }

    void InvenBtnSet()
    {
        mPanel.GetComponent<ButtonPanel>().SetHold(false);
    }

    public void EquipCommentEx()
    {
        fTool.DelayMoveFocus(0.8f, 1f, fPos[8], 0.5f, 2, 118);
        pPanel.SetHold(true);
        // Calls CloseBtn itself after 5 s, which advances invenStep without a close click.
        Invoke("CloseBtn", 5f);
    }

    void MissionBtnSet()
    {
        mPanel.GetComponent<ButtonPanel>().SetHold(false);
        mPanel.GetComponent<ButtonPanel>().UnHoldInvenBtn(false);
        mPanel.GetComponent<ButtonPanel>().ShowMissionBtn();
    }

    public void SetMissionGuide2()
    {
        mPanel.GetComponent<ButtonPanel>().SetHold(true);
        MissionGuide2();
    }

    void MissionGuide2()
    {
        fTool.DelayMoveFocus(2f, 0.8f, fPos[5], 0.5f, 3, 115);
        // Chain: MinimapGuide runs 5 s later, and CompleteTutorial runs 7 s after that.
        Invoke("MinimapGuide", 5f);
    }

    void MinimapGuide()
    {
        fTool.OffFocus();
        MinimapGuide2();
    }

    void MinimapGuide2()
    {
        fTool.DelayMoveFocus(0.6f, 0.8f, fPos[6], 0.5f, 5, 116);
        pPanel.TutoSurpport();
        mPanel.gameObject.GetComponent<ButtonPanel>().InitInventory();
        Invoke("CompleteTutorial", 7f);
    }

    void CompleteTutorial()
    {
        isTuto = false;
        zoneInit.LateShowNameTag();

        for (int i = 0; i < skills.Count; i++)
        {
            skills[i].TutorialEnd();
        }
        // Assumes skills has at least one entry whose parent carries a SkillGroup.
        skills[0].transform.parent.GetComponent<SkillGroup>().TutorialEnd();
        mPanel.TutorialEnd();
        oPanel.TutorialEnd();
        autoPanel.TutorialEnd();
        jStick.TutorialEnd();
        pPanel.TutorialEnd();
        mPanel.gameObject.GetComponent<ButtonPanel>().TutorialEnd();
        GetComponent<ClickManager>().TutorialEnd();
        GameManager.instance.mainPlayer.GetComponent<PlayerFSM>().TutorialEnd();
        tutoObj.SetActive(false);
        fTool.OffFocus();
        tips.TutorialEnd();
        ConfigManager.instance.TutorialEnd();
    }

    public bool CheckTutorial()
    {
        return isTuto;
    }
}
