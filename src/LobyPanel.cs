/*
 * Controls the lobby's sliding panels as a small state machine driven from Update. A request
 * records the wanted panel in orderUI and enters Init, which slides the previous panel (oldUI) to
 * its hidden position. Once that panel arrives, the state switches to the ordered panel, which
 * slides in to where it stood in the scene. When it arrives, isRun clears, oldUI takes the ordered
 * value and the state becomes Wait. LobyButton reads isRun to ignore clicks during a slide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LobyPanel : MonoBehaviour {
  /// <summary>
  /// Set by the first instance to wake; later instances leave it unchanged.
  /// </summary>
  public static LobyPanel instance;
  public enum LobyUI { Default, Crew, Trade, Init, Wait, Mission }
  public LobyUI currentUI = LobyUI.Wait;
  public LobyUI oldUI = LobyUI.Wait;
  public ClickLobyManager checkClick;
  public Transform originTarget;

  public GameObject crewBtn;
  public GameObject shopBtn;
  public GameObject missionBtn;

  public GameObject defaultPanel;
  public GameObject crewPanel;
  public GameObject tradePanel;
  public GameObject tradeTaskPanel;
  public GameObject missionPanel;
  public List<Transform> mapPointers;

  public GameObject portalPanel;
  public GameObject msgBox;
  public Text tradeTxt;
  public Text crewTxt;
  public Text missionTxt;
  public Text lastplayTxt;

  Vector3 defaultOriginPos;
  Vector3 defaultActivePos;

  Vector3 crewOriginPos;
  Vector3 crewActivePos;

  Vector3 tradeOriginPos;
  Vector3 tradeActivePos;

  Vector3 tradeTaskOriginPos;
  Vector3 tradeTaskActivePos;

  Vector3 missionOriginPos;
  Vector3 missionActivePos;

  float moveSpeed = 950f;
  LobyUI orderUI;
  bool isRun;
  [System.NonSerialized]
  public bool isNotch = false;

  private void Awake() {
    if (instance == null) {
      instance = this;
    }
  }

  void Start() {
    // Aspects above 2 set isNotch; 2340 × 1080, for example, gives about 2.17.
    float screenRatio = Screen.width / (float)Screen.height;
    if(screenRatio > 2f) {
      isNotch = true;
    }

    // Each panel's scene position is its active position. Its hidden position is 660 units to the
    // left, except for the trade task panel, which hides 770 units to the right. Every panel but
    // the default one starts hidden.
    Vector3 vTemp = defaultPanel.transform.localPosition;
    defaultActivePos = vTemp;
    vTemp.x -= 660f;
    defaultOriginPos = vTemp;

    vTemp = crewPanel.transform.localPosition;
    crewActivePos = vTemp;
    vTemp.x -= 660f;
    crewOriginPos = vTemp;

    vTemp = tradePanel.transform.localPosition;
    tradeActivePos = vTemp;
    vTemp.x -= 660f;
    tradeOriginPos = vTemp;

    vTemp = tradeTaskPanel.transform.localPosition;
    tradeTaskActivePos = vTemp;
    vTemp.x += 770f;
    tradeTaskOriginPos = vTemp;

    vTemp = missionPanel.transform.localPosition;
    missionActivePos = vTemp;
    vTemp.x -= 660f;
    missionOriginPos = vTemp;

    defaultPanel.transform.localPosition = defaultActivePos;
    crewPanel.transform.localPosition = crewOriginPos;
    tradePanel.transform.localPosition = tradeOriginPos;
    tradeTaskPanel.transform.localPosition = tradeTaskOriginPos;
    missionPanel.transform.localPosition = missionOriginPos;

    tradeTxt.text = TextManager.instance.GetLocalText(183);
    crewTxt.text = TextManager.instance.GetLocalText(184);
    missionTxt.text = TextManager.instance.GetLocalText(185);
    lastplayTxt.text = TextManager.instance.GetLocalText(186);
    // oldUI starts as Wait, so Init hands over to Default at once; Default is already in place and
    // finishes on the first check.
    ChangeUI(LobyUI.Default);
  }

  public bool GetIsRun() {
    return isRun;
  }
  public void ClickButton(LobyUI uiPanel, Vector3 _target) {
    // The shop and mission buttons are shown again even when the click is then ignored because a
    // slide is running.
    ReactionCrewExpand(true);

    if (isRun) {
      return;
    }

    checkClick.MoveButtonTarget(_target);
    ChangeUI(uiPanel);
  }

  public void ClickButton(LobyUI uiPanel) {

    ReactionCrewExpand(true);


    if (isRun) {
      return;
    }

    ChangeUI(uiPanel);
  }

  void UpdateLobyUI() {
    switch (currentUI) {
      case LobyUI.Default:
        DefaultPanel();
        break;
      case LobyUI.Crew:
        CrewPanel();
        break;
      case LobyUI.Trade:
        TradePanel();
        break;
      case LobyUI.Init:
        InitPanel();
        break;
      case LobyUI.Wait:
        WaitPanel();
        break;
      case LobyUI.Mission:
        MissionPanel();
        break;
      default:
        break;
    }
  }

  /// <summary>
  /// Wait is never accepted as a request, and asking for the panel already shown does nothing.
  /// While running, this only moves currentUI from Init on to the ordered panel.
  /// </summary>
  void ChangeUI(LobyUI newUI) {
    if (newUI == LobyUI.Wait) {
      return;
    }
    if (!isRun) {
      if (oldUI == newUI) {
        return;
      }
      orderUI = newUI;
      currentUI = LobyUI.Init;
      isRun = true;
    } else {
      currentUI = newUI;
    }
  }

  public LobyUI GetOrderUI() {
    return orderUI;
  }

  void DefaultPanel() {
    MoveTo(defaultPanel, defaultActivePos);
  }

  void CrewPanel() {
    MoveTo(crewPanel, crewActivePos);
  }

  void TradePanel() {
    MoveTo(tradePanel, tradeActivePos);
    MoveToOption(tradeTaskPanel, tradeTaskActivePos);
  }

  void MissionPanel() {
    MoveTo(missionPanel, missionActivePos);
  }

  void InitPanel() {
    InitCheckUI();
  }

  void WaitPanel() {
  }

  /// <summary>
  /// Reaching the target ends the slide when the state already is the ordered panel, and reaching
  /// it during Init moves on to the ordered panel. For example, going from Default to Crew, Init
  /// slides Default out, Crew then slides in, and the state ends as Wait with oldUI Crew.
  /// </summary>
  void MoveTo(GameObject target, Vector3 targetPos) {
    target.transform.localPosition = Vector3.MoveTowards(target.transform.localPosition, targetPos, Time.deltaTime * moveSpeed);

    if (target.transform.localPosition == targetPos) {
      if (orderUI == currentUI) {
        isRun = false;
        oldUI = orderUI;
        currentUI = LobyUI.Wait;
        Debug.Log("UI ready.");
      } else {
        ChangeUI(orderUI);
      }
    }
  }

  void MoveToOption(GameObject target, Vector3 targetPos) {
    // Moves the trade task panel 1.2 times faster and never changes state, so it only moves while
    // the Trade state or Init calls it. Its 770-unit trip takes about 0.68 s at 1140 units/s,
    // against about 0.69 s for a 660-unit main slide.
    target.transform.localPosition = Vector3.MoveTowards(target.transform.localPosition, targetPos, Time.deltaTime * moveSpeed * 1.2f);
  }

  void InitCheckUI() {
    switch (oldUI) {
      case LobyUI.Default:
        MoveTo(defaultPanel, defaultOriginPos);
        break;
      case LobyUI.Crew:
        MoveTo(crewPanel, crewOriginPos);
        break;
      case LobyUI.Trade:
        MoveTo(tradePanel, tradeOriginPos);
        MoveToOption(tradeTaskPanel, tradeTaskOriginPos);
        break;
      // With no panel to hide after Init or Wait, the ordered panel starts at once.
      case LobyUI.Init:
        ChangeUI(orderUI);
        break;
      case LobyUI.Wait:
        ChangeUI(orderUI);
        break;
      case LobyUI.Mission:
        MoveTo(missionPanel, missionOriginPos);
        break;
      default:
        break;
    }

  }

  /// <summary>
  /// Returns the map pointer whose first child's PortalButton zone matches ZoneManager's current
  /// zone. With no match it falls back to index 9, so mapPointers then needs at least ten entries.
  /// </summary>
  public Transform GetSavePosition() {
    int curZone = ZoneManager.instance.curZoneID;

    for (int i = 0; i < mapPointers.Count; i++) {
      if (curZone == mapPointers[i].GetChild(0).GetComponent<PortalButton>().addZoneID) {
        return mapPointers[i].transform;
      }
    }

    return mapPointers[9].transform;
  }

  public void SetPortalPanel(Vector3 pPos, GameObject pBtn) {
    PortalPanel pScript = portalPanel.GetComponent<PortalPanel>();
    pScript.SetPortal(pBtn);
    pScript.Init(pBtn.GetComponent<PortalButton>().addZoneID);

    Vector3 panelPos = pPos;
    // A pointer above y = 1 puts the panel 1.5 units below it with the up guide, otherwise 1.5
    // above it with the down guide; y = 2.3 gives 0.8.
    if (panelPos.y > 1f) {
      pScript.upGuide.enabled = true;
      pScript.downGuide.enabled = false;
      panelPos.y -= 1.5f;
    } else {
      pScript.upGuide.enabled = false;
      pScript.downGuide.enabled = true;
      panelPos.y += 1.5f;
    }
    portalPanel.transform.position = panelPos;
    checkClick.SetIsPortal();
  }

  public void SetPortalPanel() {
    ReactionCrewExpand(true);
    portalPanel.GetComponent<PortalPanel>().InitPosition();
  }

  public void AddCrew(int cid) {
    crewPanel.GetComponent<CrewControl>().AddCrew(cid);
  }

  private void Update() {
    UpdateLobyUI();
  }

  /// <summary>
  /// 상점/미션 버튼을 띄울지 말지 결정
  /// </summary>
  /// <param name="show">true 면 보여주고 false면 감춤</param>
  public void ReactionCrewExpand(bool show) {
    shopBtn.SetActive(show);
    missionBtn.SetActive(show);
  }
}
