/*
 * Turns lobby pointer input into map panning, crew-list scrolling and click actions. Each frame
 * Update passes a tutorial gate, then CheckClick reads the first touch on Android and iOS or the
 * left mouse button elsewhere. On press it calls RunClick, which raycasts into the scene and
 * decides whether a swipe may start; while the pointer is held, movement past a distance threshold
 * goes to OnSwipeDetected. Map swipes move the target object directly, clamped by CheckBoundary,
 * while crew swipes only set curCrewSwipeTarget, which MoveToCrewSwipe approaches every frame.
 * swipeBtnGuard stays true briefly after a swipe ends, so callers of CheckIsSwipe can tell a swipe
 * release from a tap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClickLobyManager : MonoBehaviour
{
    public GameObject target;
    public float heightTop;
    public float heightBottom;
    public float widthLeft;
    public float widthRight;
    Vector3 pos;

    #region 터치 계열
    float swipeSensitivity = 2.0f;

    float minSwipeDist;

    Vector2 touchDownPos;
    Vector2 swipeDirection;

    Vector3 mouseDownPos;

    bool checkSwipe;
    bool isPortal;

    public Transform crewSwipe;
    bool isCrewSwipe;

    Vector3 curCrewSwipeTarget;
    float heightTopCrew;
    float heightBottomCrew;

    bool swipeBtnGuard;
    WaitForSeconds swipeDelay = new WaitForSeconds(0.1f);

    [System.NonSerialized]
    public bool selectMoveEnd = true;
    #endregion

    void Awake()
    {
        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        // The threshold is the longer screen side divided by 14, so a 1920x1080 screen needs about
        // 137 pixels of travel per swipe step.
        minSwipeDist = Mathf.Max(screenSize.x, screenSize.y) / 14;

        // The crew list may move in local y from heightBottomCrew, which is never assigned and
        // stays 0, up to half the collider height; a collider 10 units tall gives the range 0 to
        // 5.
        float crewHeight = crewSwipe.gameObject.GetComponent<BoxCollider>().size.y;
        heightTopCrew = crewHeight * 0.5f;

        // Starting the target at the current position keeps MoveToCrewSwipe from moving the list
        // before any swipe.
        curCrewSwipeTarget = crewSwipe.localPosition;
    }

    void CheckClick()
    {
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 0)
            {
                var touch = Input.GetTouch(0);

                // 모바일 입력은 터치 기반으로
                //터치가 닿는 시점에 실행
                if (touch.phase == TouchPhase.Began)
                {
                    touchDownPos.x = touch.position.x;
                    touchDownPos.y = touch.position.y;

                    // RunClick raycasts from Input.mousePosition, not from the touch position
                    // stored above.
                    RunClick();
                }

                // checkSwipe is only set by RunClick, after a hit on a crew-mode UI, Terrain or
                // Portal collider.
                if(checkSwipe)
                {
                    //터치 가능한 조건일 때
                    //터치 시작 저장
                    if (touch.phase == TouchPhase.Stationary)
                    {
                        // Holding still resets the reference point, so distance is measured again
                        // from where the finger paused.
                        touchDownPos.x = touch.position.x;
                        touchDownPos.y = touch.position.y;
                    }
                    //터치 중이면 실행
                    else if (touch.phase == TouchPhase.Moved)
                    {
                        Vector2 currentPos;
                        currentPos.x = touch.position.x;
                        currentPos.y = touch.position.y;

                        if (CheckSwipe(touchDownPos, currentPos))
                        {
                            // Normalizing makes each step the same size however fast the finger
                            // moves; only the direction matters.
                            swipeDirection = (currentPos - touchDownPos).normalized * swipeSensitivity;
                            OnSwipeDetected(swipeDirection);

                            // Moving the reference forward means the next step needs another full
                            // minSwipeDist of travel.
                            touchDownPos = currentPos;
                        }
                    }
                    //터치가 떠지면 종료하고 다시 터치 가능하게
                    else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        checkSwipe = false;
                        isCrewSwipe = false;

                        // The guard is cleared 0.1 seconds after release, not at once, so a button
                        // reacting to this same release still sees it as a swipe.
                        if(swipeBtnGuard)
                            StartCoroutine(SwipeBtnGuardEnd());
                    } 
                }

            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                //마우스 입력은 클릭 기반으로
                //클릭이 된 시점에 실행
                mouseDownPos = Input.mousePosition;

                RunClick();
            }

            if(checkSwipe)
            {
                //클릭이 된 상태 일때 실행
                if (Input.GetMouseButton(0))
                {
                    if (CheckSwipe(mouseDownPos, Input.mousePosition))
                    {
                        swipeDirection = (Input.mousePosition - mouseDownPos).normalized * swipeSensitivity;
                        OnSwipeDetected(swipeDirection);

                        mouseDownPos = Input.mousePosition;
                    }
                }
                //클릭이 떼진 상태일 때는 종료
                else if (Input.GetMouseButtonUp(0))
                {
                    checkSwipe = false;
                    isCrewSwipe = false;

                    if (swipeBtnGuard)
                        StartCoroutine(SwipeBtnGuardEnd());
                }
            }
        }
    }

    /// <summary>
    /// Only x and y count toward the distance. Passing the threshold also raises swipeBtnGuard as a
    /// side effect.
    /// </summary>
    bool CheckSwipe(Vector3 downPos, Vector3 curPos)
    {
        var swipeDist = ((Vector2)(curPos - downPos)).magnitude;
        if (swipeDist > minSwipeDist)
        {            
            swipeBtnGuard = true;
            return true;
        }
        return false;
    }

    void OnSwipeDetected(Vector2 swipeDir)
    {
        //무전이 스와이프 중이면 이동 값 조정
        if(isCrewSwipe)
        {
            var crewControl = crewSwipe.parent.GetComponent<CrewControl>();
            // While the crew spec view is open, crew swipes are ignored.
            if (crewControl.isSpec)
                return;

            Vector3 tempPos = crewSwipe.localPosition;
            // A straight upward swipe gives y = 2, moving the target 160 local units up; the
            // result is then clamped to the crew range.
            tempPos.y += swipeDir.y * 80;

            curCrewSwipeTarget = CheckCrewHeight(tempPos);
        }
        //그외는 맵 이동
        else
        {
            Vector3 tempPos = target.transform.position;
            // The sign is flipped so the map follows the finger; one step moves the target at most
            // 2 × 1.7 = 3.4 units.
            tempPos.x += -swipeDir.x * 1.7f;
            tempPos.y += -swipeDir.y * 1.7f;

            target.transform.position = CheckBoundary(tempPos);
        }
    }

    void MoveToCrewSwipe()
    {
        // Exact equality works because MoveTowards lands exactly on the target once it is within
        // the step size.
        if (crewSwipe.localPosition == curCrewSwipeTarget)
        {
            // When a move started with selectMoveEnd false finishes, the spec view opens once and
            // the flag is set back.
            if (!selectMoveEnd)
            {
                var crewControl = crewSwipe.parent.GetComponent<CrewControl>();
                crewControl.ShowSpec(true);
                selectMoveEnd = true;
            }
                
            return;
        }

        // Up to 30 units per frame, so the speed depends on frame rate.
        crewSwipe.localPosition = Vector3.MoveTowards(crewSwipe.localPosition, curCrewSwipeTarget, 30f);
    }

    public void SetCurSwipeTarget(float posY)
    {
        // Only y changes, and the value is not clamped to the crew range.
        curCrewSwipeTarget.y = posY;
    }

    IEnumerator SwipeBtnGuardEnd()
    {
        yield return swipeDelay;

        swipeBtnGuard = false;
    }

    public bool CheckIsSwipe()
    {
        return swipeBtnGuard;
    }

    void RunClick()
    {
        //체크하려는 좌표
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;
        // The return value is ignored; with no hit, hit.collider is null and nothing happens.
        Physics.Raycast(ray, out hit);

        if (hit.collider != null)
        {
            //터치한게 UI 라면
            if (hit.collider.gameObject.tag == "UI")
            {
                //포탈 맵이면 되돌리고
                if (isPortal)
                {
                    LobyPanel.instance.SetPortalPanel();
                    isPortal = false;
                }

                //크루 창이면 
                if (!LobyPanel.instance.GetIsRun()
                    && LobyPanel.instance.oldUI == LobyPanel.LobyUI.Crew)
                {
                    checkSwipe = true;
                    isCrewSwipe = true;
                }
            }
            //터치한게 land라면
            else if (hit.collider.gameObject.tag == "Terrain")
            {
                //포탈 맵이면 되돌리고
                if (isPortal)
                {
                    LobyPanel.instance.SetPortalPanel();
                    isPortal = false;
                }

                PanelDefault();

                checkSwipe = true;
            }
            //터치한게 전경이면
            else if (hit.collider.gameObject.tag == "Portal")
            {
                //포탈 페이드 + 포탈 미션 텍스트 UI
                PortalDefault(hit.collider.transform.position);

                checkSwipe = true;
            }
        }
    }

    public void MoveButtonTarget(Vector3 _target)
    {
        pos = CheckBoundary(_target); 
        // The shift of 2 units left comes after clamping, so the final x can lie left of
        // widthLeft.
        target.transform.position = pos + Vector3.left * 2;
    }

    Vector3 CheckBoundary(Vector3 pos)
    {
        // Top is checked after bottom, so if heightBottom were above heightTop, y would end at
        // heightTop.
        if (heightBottom > pos.y)
            pos.y = heightBottom;

        if (heightTop < pos.y)
            pos.y = heightTop;

        if (widthLeft > pos.x)
            pos.x = widthLeft;

        if (widthRight < pos.x)
            pos.x = widthRight;

        return pos;
    }

    Vector3 CheckCrewHeight(Vector3 pos)
    {
        if (heightBottomCrew > pos.y)
            pos.y = heightBottomCrew;

        if (heightTopCrew < pos.y)
            pos.y = heightTopCrew;

        return pos;
    }

    void PanelDefault()
    {
        LobyPanel.instance.ClickButton(LobyPanel.LobyUI.Default);

        crewSwipe.parent.GetComponent<CrewControl>().InitCrewSpec();
        LobyPanel.instance.missionPanel.GetComponent<MissionControl>().InitSelectClient();
        LobyPanel.instance.msgBox.GetComponent<MessageTool>().InitLobyTrade();
        ItemManager.instance.tradeTask.transform.GetChild(1).GetComponent<CraftItem>().UseCraftResult(false);

        Debug.Log("map click.");
    }

    void PortalDefault(Vector3 pPos)
    {
        // Same reset as PanelDefault, except ClickButton also gets the portal position.
        LobyPanel.instance.ClickButton(LobyPanel.LobyUI.Default, pPos);

        crewSwipe.parent.GetComponent<CrewControl>().InitCrewSpec();
        LobyPanel.instance.missionPanel.GetComponent<MissionControl>().InitSelectClient();
        LobyPanel.instance.msgBox.GetComponent<MessageTool>().InitLobyTrade();
        ItemManager.instance.tradeTask.transform.GetChild(1).GetComponent<CraftItem>().UseCraftResult(false);

        Debug.Log("map click.");
    }

    public void SetIsPortal()
    {
        isPortal = true;
    }

    private void Update()
    {
        // Escape is handled before the tutorial gate, so it works during the tutorial as well.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            LobyPanel.instance.msgBox.GetComponent<MessageTool>().SetTurnOffBox(false);
        }

        if (!GetComponent<TutorialLoby>().CheckTutorial())
            return;

        CheckClick();
        // Running after CheckClick lets a target set this frame start moving in the same frame.
        MoveToCrewSwipe();
    }
}
