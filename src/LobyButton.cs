/*
 * Drives one lobby menu button. Clicking it asks LobyPanel to switch panels, and each frame the
 * button slides toward a position chosen from LobyPanel's current state. Clicks are ignored during
 * the first second, while LobyPanel is mid-transition, or when TutorialLoby rejects them. After a
 * click, the panels this button does not lead to are reset.
 */
using UnityEngine;

public class LobyButton : MonoBehaviour {
  public enum ButtonUI { Trade = 0, Crew, Mission, Save, Home }
  public ButtonUI myType;

  public Transform originPointer;
  Transform savePointer;

  public Transform originPos;

  public Transform defaultPos;
  public Transform defaultPanel;

  public Transform crewPos;
  public Transform crewPanel;

  public Transform tradePos;
  public Transform tradePanel;

  public Transform missionPos;
  public Transform missionPanel;

  public float limitH = 100f;

  float moveSpeed = 1000f;
  Vector3 shopPos;
  Vector3 optionPos;
  Vector3 targetPos;
  bool isMove;
  bool isReady;
  float screenWidth;

  private void Start() {
    transform.localPosition = defaultPos.localPosition;
    isMove = true;
    // Requires a LobyPanel on the parent; the returned map pointer anchors the Save button's click
    // and its portal panel.
    savePointer = transform.parent.GetComponent<LobyPanel>().GetSavePosition();
    Invoke("ButtonReady", 1f);
  }

  void ButtonReady() {
    isReady = true;
  }

  public void TutorialSurpport() {
    LobyPanel.instance.ClickButton(LobyPanel.LobyUI.Default, savePointer.position);
  }

  /// <summary>
  /// OnMouseDown needs a collider on this object. The reset calls after the switch also run for
  /// Home, which changes no panel.
  /// </summary>
  private void OnMouseDown() {
    if (!TutorialLoby.instance.CheckPause(this)) {
      return;
    }
    if (LobyPanel.instance.GetIsRun() || !isReady) {
      return;
    }

    switch (myType) {
      case ButtonUI.Trade:
        LobyPanel.instance.ClickButton(LobyPanel.LobyUI.Trade, originPointer.position);
        Debug.Log("trade button click.");
        break;
      case ButtonUI.Crew:
        LobyPanel.instance.ClickButton(LobyPanel.LobyUI.Crew, originPointer.position);
        Debug.Log("crew button click.");
        break;
      case ButtonUI.Mission:
        LobyPanel.instance.ClickButton(LobyPanel.LobyUI.Mission, originPointer.position);
        Debug.Log("crew button click.");
        break;
      case ButtonUI.Save:
        LobyPanel.instance.ClickButton(LobyPanel.LobyUI.Default, savePointer.position);
        Debug.Log("save button click.");
        Invoke("SetSavePanel", 0.5f);
        break;
      case ButtonUI.Home:
        break;
      default:
        break;
    }

    if (myType != ButtonUI.Crew) {
      ItemManager.instance.inventory.crewControl.GetComponent<CrewControl>().InitCrewSpec();
    }
    if (myType != ButtonUI.Trade) {
      LobyPanel.instance.msgBox.GetComponent<MessageTool>().InitLobyTrade();
      (ItemManager.instance.tradeTask.transform.GetChild(1)).GetComponent<CraftItem>().UseCraftResult(false);
    }
    if (myType != ButtonUI.Mission) {
      LobyPanel.instance.missionPanel.GetComponent<MissionControl>().InitSelectClient();
    }
  }

  /// <summary>
  /// Runs 0.5 s after a Save click and opens the portal panel at the save pointer, nudged one unit
  /// along Vector3.back, for the pointer's first child.
  /// </summary>
  void SetSavePanel() {
    LobyPanel.instance.SetPortalPanel(savePointer.position + Vector3.back, savePointer.GetChild(0).gameObject);
  }

  void MoveTo() {
    transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPos, Time.deltaTime * moveSpeed);

    // isMove is only cleared once the button has arrived and LobyPanel is idle; CheckMove sets it
    // back to true on every call, so Update calls MoveTo each frame.
    if (transform.localPosition == targetPos) {
      if (!(LobyPanel.instance.GetIsRun())) {
        isMove = false;
      }
    }
  }

  private void Update() {
    CheckMove();
    if (isMove) {
      MoveTo();
    }
  }

  /// <summary>
  /// The target is only recomputed while LobyPanel is running, and Wait keeps the last target. The
  /// button whose own panel is opening returns to originPos while the others line up beside that
  /// panel. In Crew state, for example, the Crew button goes to originPos and the Trade button to
  /// crewPos plus crewPanel's local position; in Init every button goes to originPos.
  /// </summary>
  void CheckMove() {
    if (LobyPanel.instance.GetIsRun()) {
      switch (LobyPanel.instance.currentUI) {
        case LobyPanel.LobyUI.Default:
          targetPos = defaultPos.localPosition + defaultPanel.localPosition;
          break;
        case LobyPanel.LobyUI.Init:
          targetPos = originPos.localPosition;
          break;
        case LobyPanel.LobyUI.Crew:
          targetPos = crewPos.localPosition + crewPanel.localPosition;
          if (myType == ButtonUI.Crew) {
            targetPos = originPos.localPosition;
          }
          break;
        case LobyPanel.LobyUI.Trade:
          targetPos = tradePos.localPosition + tradePanel.localPosition;
          if (myType == ButtonUI.Trade) {
            targetPos = originPos.localPosition;
          }
          break;
        case LobyPanel.LobyUI.Mission:
          targetPos = missionPos.localPosition + missionPanel.localPosition;
          if (myType == ButtonUI.Mission) {
            targetPos = originPos.localPosition;
          }
          break;
      }
    }
    isMove = true;
  }
}
