/*
 * Holds one lobby skill slot's UI references and tracks whether it is selected, showing the
 * selection frame exactly while selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobySkillSlot : MonoBehaviour {
  public enum ButtonType {
    First, Second, Third
  }

  public ButtonType buttonType;
  public Image skillImg;
  public Image selectFrame;
  public Text skillName;
  public Text skillComment;
  public Image skillUpBtn;
  public Text skillUpTxt;
  public Text skillGold;

  bool isSelect;

  [System.NonSerialized]
  public bool isLock;

  public bool GetSelected() {
    return isSelect;
  }

  public void SetSelect(bool select) {
    isSelect = select;

    selectFrame.enabled = select;
  }
}
