/*
 * Scripted lobby tutorial driven by a single progress counter. StartTutorial plays three intro
 * messages, focuses fPos[0] and arms the script. After that, CheckPause lets through only the
 * lobby or portal button the current step expects. SelectCrew accepts crew IDs 1002 and then 1003,
 * and ProgressNext advances the steps between them. Each step moves FocusTool to the next target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialLoby : MonoBehaviour {

    public static TutorialLoby instance;

    public List<Transform> fPos;
    public FocusTool fTool;

    public List<LobyButton> panelBtns = new List<LobyButton>();
    public List<PortalButton> portalBtns = new List<PortalButton>();

    MessageTool mTool;

    bool startTuto;

    WaitForSeconds firstDelay = new WaitForSeconds(4f);
    WaitForSeconds loadDelay = new WaitForSeconds(0.5f);

    /// <summary>
    /// Step order: -2 waits for panelBtns[2]; -1 through 2 advance via ProgressNext; 3 waits for
    /// panelBtns[1]; 4 and 5 wait for SelectCrew; 6 waits for portalBtns[0], ending at 7.
    /// </summary>
    int progress = -2;

    /// <summary>
    /// True means no tutorial is running, and every CheckPause call then allows the click.
    /// </summary>
    bool isLive = true;

    private void Awake()
    {
        // The first instance to wake keeps the static; later ones leave it untouched.
        if (instance == null)
        {
            instance = this;
        }
    }
    
    public void StartTutorial()
    {
        mTool = LobyPanel.instance.msgBox.GetComponent<MessageTool>();

        isLive = false;
        StartCoroutine(IntroNpc(1));
    }

    // 첫 UI 연출
    IEnumerator IntroNpc(int sNum)
    {
        yield return loadDelay;

        mTool.SetMessageBoxTuto(sNum);

        yield return firstDelay;

        IntroNpcCheck(sNum);
    }

    void IntroNpcCheck(int sNum)
    {
        // Trace: IntroNpc(1) shows message 1 and then IntroNpc(2) runs. With 3, message 3 is shown
        // directly here, which ends the loop.
        sNum++;

        if (sNum < 3)
        {
            StartCoroutine(IntroNpc(sNum));
        }
        else
        {
            mTool.SetMessageBoxTuto(sNum);
            // 장비 UI 포커싱 시작
            fTool.DelayMoveFocus(1f, 1.5f, fPos[0], 0.5f, 1, 100);
            // Until startTuto is set 0.6 s later, every lobby button is refused.
            Invoke("StartDelayed", 0.6f);
        }
    }

    void StartDelayed()
    {
        startTuto = true;
    }
    
    public bool CheckPause(LobyButton btn)
    {
        if (isLive)
        {
            return true;
        }
        if (startTuto == false)
        {
            return false;
        }

        // 장비 UI 포인팅 완료, 다음 툴팁
        if (progress == -2)
        {
            if (panelBtns[2] == btn)
            {
                fTool.DelayMoveFocus(1f, 1.5f, fPos[1], 1.5f, 1, 101);
                progress++;
                return true;
            }
        }

        // 장비 UI 열림, 다음 툴팁
        if (progress == 3)
        {
            if (panelBtns[1] == btn)
            {
                fTool.DelayMoveFocus(1.7f, 1.5f, fPos[4], 1.5f, 1, 104);
                progress++;
                return true;
            }
        }
        
        return false;
    }

    public bool CheckPause(PortalButton btn)
    {
        if (isLive)
        {
            return true;
        }

        // Unlike the lobby overload, this one does not wait for startTuto; only step 6 with the
        // first portal button passes.
        if (progress == 6)
        {
            if (portalBtns[0] == btn)
            {
                fTool.DelayMoveFocus(1f, 1.2f, fPos[7], 2.2f, 3, 107);
                progress++;
                ConfigManager.instance.isFirstLoby = false;
                panelBtns[3].TutorialSurpport();
                return true;
            }
        }
        
        return false;
    }
    
    public bool CheckTutorial()
    {
        // 튜토리얼 체크, 모든 UI 컨트롤
        return isLive;
    }

    public bool SelectCrew(int id)
    {
        if (progress == 4)
        {
            if (id == 1002)
            {
                fTool.DelayMoveFocus(1.7f, 1.5f, fPos[5], 0.2f, 1, 105);
                progress++;

                return true;
            }
        }

        if (progress == 5)
        {
            if (id == 1003)
            {
                fTool.DelayMoveFocus(1f, 1.4f, fPos[6], 0.5f, 3, 106);
                progress++;

                return true;
            }
        }

        return false;
    }

    public void ProgressNext()
    {
        if (progress == -1)
        {
            fTool.DelayMoveFocus(1f, 1.5f, fPos[2], 0.2f, 3, 102);
        }
        else if (progress == 0)
        {
            fTool.DelayMoveFocus(1f, 1.5f, fPos[8], 0.2f, 1, 119);
        }
        else if (progress == 1)
        {
            fTool.DelayMoveFocus(1f, 1.5f, fPos[2], 0.2f, 3, 120);
        }
        else if (progress == 2)
        {
            fTool.DelayMoveFocus(1f, 1.4f, fPos[3], 0.5f, 1, 103);
        }
        // Increments whatever the current value, even when no branch above matched.
        progress++;
    }
}
