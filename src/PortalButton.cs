/*
 * Lobby map button for one zone. On Start it compares addZoneID with ZoneManager's open-zone list
 * and with the zone's neighbours, then colours its parent frame as open, ready (an open zone is a
 * neighbour) or rejected. It blinks the frame if this is the current zone. A click, when the lobby
 * panel, tutorial and swipe checks allow it, hands this object to LobyPanel.SetPortalPanel.
 * MoveScene loads this portal's ZoneParam from the CSV and asks ZoneManager to change scene; Save
 * portals reload the current zone and entrance instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PortalButton : MonoBehaviour {

    public enum PortalType
    {
        Normal,
        Save
    }

    public PortalType portalType;

    ClickLobyManager cLobyManager;

    public string mainScene;

    public int addZoneID;

    public int entrance;

    bool opened;
    bool isReady;

    bool isPlaying;

    /// <summary>
    /// The SpriteRenderer on the parent object; Start requires the parent to have one.
    /// </summary>
    SpriteRenderer sectionFrame;
    Color sectionColor;

    public List<SpriteRenderer> dirTags = new List<SpriteRenderer>();

    public SpriteRenderer rejectTag;

    ZoneParam zParam;

    WaitForSeconds blinkDelay = new WaitForSeconds(0.05f);

    private void Start()
    {
        cLobyManager = GameObject.Find("ClickLobyManager").GetComponent<ClickLobyManager>();

        // 셀렉트, 준비중, 승인 불가
        Color main = new Color(0.66f, 1f, 1f);
        Color ready = new Color(1f, 0.92f, 0.18f);
        Color reject = new Color(1f, 0.3f, 0f);

        // 섹션 프레임칼라
        sectionFrame = transform.parent.GetComponent<SpriteRenderer>();
        
        // 현재 존
        int curZone = ZoneManager.instance.curZoneID;
        if (addZoneID == curZone)
        {
            isPlaying = true;
            // StartCoroutine runs the coroutine up to its first yield at once, before sectionColor
            // is chosen below. That first step works on the default clear colour and leaves it
            // fading up. The colour set below then overshoots to alpha 1.1 on the next step and
            // fades back down.
            StartCoroutine("BlinkButton");
        }

        // 오픈 리스트 + 인접 리스트
        int[] openList = ZoneManager.instance.openZone;
        List<int> neighberList = ZoneManager.instance.LoadNeighberZones(addZoneID);

        for (int i = 0; i < openList.Length; i++)
        {
            // Finding the zone itself ends the scan, so neighbour matches are collected only from
            // open entries before it. The ready state is used only while the zone is closed.
            if (addZoneID == openList[i])
            {
                opened = true;
                rejectTag.enabled = false;
                break;
            }
            for (int j = 0; j < neighberList.Count; j++)
            {
                if (openList[i] == neighberList[j])
                {
                    isReady = true;
                }
            }
        }

        if (!opened)
        {
            if (isReady)
            {
                sectionColor = ready;
            }
            else
            {
                sectionColor = reject;
            }
        }
        else
        {
            sectionColor = main;
        }
        
        sectionFrame.color = sectionColor;

        // 방향 표식
        for (int i = 0; i < dirTags.Count; i++)
        {
            if (dirTags[i].gameObject.activeSelf)
            {
                // Only active direction tags are touched: a closed zone hides their renderers, and
                // an open zone tints them to the frame colour.
                if (!opened)
                {
                    dirTags[i].enabled = false;
                    continue;
                }

                dirTags[i].color = sectionColor;
            }
        }
        
        // 거부 태그
        if (!opened)
        {
            rejectTag.color = sectionColor;
        }

        // 포탈 파라미터
        zParam = GetComponent<ZoneParam>();
    }

    public bool GetOpened()
    {
        return opened;
    }
    
    public bool GetReady()
    {
        return isReady;
    }

    public void MoveScene()
    {
        if (portalType == PortalType.Save)
        {
            MoveSave();
            return;
        }
        if (mainScene == string.Empty)
        {
            return;
        }
        if (addZoneID.ToString() == string.Empty)
        {
            return;
        }
        // A closed zone only logs a message and does not change scene.
        if (!opened)
        {
            RejectMessage();
            return;
        }

        // Fills zParam first, because its nextScene is read on the next line.
        ZoneManager.instance.LoadPortalParamsFromCSV(addZoneID, zParam, true);
        ZoneManager.instance.MoveScene(mainScene, zParam.nextScene, entrance, addZoneID);
    }

    void RejectMessage()
    {
        Debug.Log("reject zone move");
    }

    void MoveSave()
    {
        // Save portals ignore addZoneID and entrance, and re-enter the zone and entrance stored as
        // current.
        int curID = ZoneManager.instance.curZoneID;
        int curEntrance = ZoneManager.instance.curEntrance;

        ZoneManager.instance.LoadPortalParamsFromCSV(curID, zParam, true);
        ZoneManager.instance.MoveScene(mainScene, zParam.nextScene, curEntrance, curID);
    }

    private void OnMouseUp()
    {
        // 튜토리얼, 포탈 패널 가동, 스왑에 대한 조건
        // While the lobby panel is open, only the Crew view lets portals be selected.
        if (LobyPanel.instance.GetIsRun() && LobyPanel.instance.GetOrderUI() != LobyPanel.LobyUI.Crew)
        {
            return;
        }
        if (TutorialLoby.instance.CheckPause(this) == false)
        {
            return;
        }
        if (cLobyManager.CheckIsSwipe())
        {
            return;
        }

        LobyPanel.instance.SetPortalPanel(transform.position + Vector3.back, gameObject);
    }

    IEnumerator BlinkButton()
    {
        bool isDown = true;

        while (isPlaying)
        {
            if (isDown)
            {
                // Alpha changes by 0.1 every 0.05 s. Each direction flips only after overshooting
                // past 0 or 1, so one full pulse takes roughly a second.
                sectionColor.a -= 0.1f;
            }
            else
            {
                sectionColor.a += 0.1f;
            }
            sectionFrame.color = sectionColor;

            if (isDown)
            {
                if (sectionColor.a < 0f)
                {
                    isDown = false;
                }
            }
            else
            {
                if (sectionColor.a > 1f)
                {
                    isDown = true;
                }
            }
            yield return blinkDelay;
        }
    }
}
