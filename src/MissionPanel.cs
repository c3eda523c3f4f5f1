/*
 * Shows the missions MissionManager reports as ready on a fixed row of buttons, marking each as
 * claimable or showing its progress, and makes the parent ButtonPanel blink while anything can be
 * claimed. Start registers the panel with MissionManager, builds the list and, two seconds later,
 * runs SendLostCrew. UpdateMissionList fills mList and amountList by button index, and each
 * GetRewardN reads those two lists at its own index, so the list has to be built before a reward
 * button is pressed. A reward is requested only for an entry with an id below 3000 or with nothing
 * left to do.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionPanel : MonoBehaviour {
  public List<GameObject> mButtons = new List<GameObject>();
  string completeT;
  string noWorkT;
  int[] mList;
  List<int> amountList;
  Color rTxtC = new Color(1, 0.7f, 0.4f);
  bool isReady;
  /// <summary>
  /// Set once in Start when the tutorial check passes; while true, only GetReward1 acts, and its
  /// first press clears the flag.
  /// </summary>
  bool isTuto;

  void Start() {
    if (TutorialMain.instance.CheckTutorial()) {
      isTuto = true;
    }
    completeT = TextManager.instance.GetLocalText(153);
    noWorkT = TextManager.instance.GetLocalText(159);
    InitMissionPanel();
    UpdateMissionList();
    // Invoked by name, so the string has to match the method name exactly.
    Invoke("SendLostCrew", 2.0f);
  }
  void SendLostCrew() {
    // 잃어버린 대원찾기 확인
    if (MissionManager.instance.CheckLostCrew(255)) {
      // The box is added only when that item is absent, so a repeated check does not add a second
      // one.
      if (!ItemManager.instance.CheckItemExist(4505)) {
        ItemManager.instance.AddBoxItem(4505);
      }
    }
    if (MissionManager.instance.CheckLostCrew(261)) {
      if (!ItemManager.instance.CheckItemExist(4506)) {
        ItemManager.instance.AddBoxItem(4506);
      }
    }
  }
  void InitMissionPanel() {
    MissionManager.instance.SetMissionPanel(this);
  }
  public void UpdateMissionList() {
    // Cleared first so that a true left from an earlier build cannot keep the blink on.
    isReady = false;
    // 완료 여부 조사 후, '미션 리스트' 생성
    mList = MissionManager.instance.mReady; // 완료된 미션리스트를 반환

    if (mList.Length == 0) {
      // 완료된 미션이 없음
      for (int i = 0; i < mButtons.Count; i++) {
        // With no ready missions, only the second button stays visible, and it carries the no-work
        // text.
        if (i != 1) {
          mButtons[i].SetActive(false);
        } else {
          mButtons[i].SetActive(true);
          mButtons[i].GetComponentInChildren<Text>().color = Color.white;
          mButtons[i].GetComponentInChildren<Text>().text = noWorkT;
        }
      }
      transform.parent.GetComponent<ButtonPanel>().StartBlink(false);
    } else {
      // 완료된 미션이 있음
      amountList = new List<int>();
      // One MissionParam is reused for every id; its amount is copied into amountList right after
      // loading, so amountList[i] pairs with mList[i] for each shown button.
      MissionParam mParam = new MissionParam();
      for (int i = 0; i < mButtons.Count; i++) {
        if (i < mList.Length) {
          mButtons[i].SetActive(true);
          MissionManager.instance.LoadParam(mList[i], mParam);
          amountList.Add(mParam.amount);
          // Ids below 3000 are item rewards and always shown as complete; the rest are missions
          // counted down by amount.
          if (mList[i] < 3000) {
            // 아이템 획득
            mButtons[i].GetComponentInChildren<Text>().color = rTxtC;
            if (mParam.content == 1) {
              mButtons[i].GetComponentInChildren<Text>().text = mParam.amount + mParam.mName + " (" + completeT + ")";
            } else {
              mButtons[i].GetComponentInChildren<Text>().text = mParam.mName + " (" + completeT + ")";
            }
            isReady = true;
          } else {
            // 미션
            if (mParam.amount == 0) {
              mButtons[i].GetComponentInChildren<Text>().color = rTxtC;
              mButtons[i].GetComponentInChildren<Text>().text = mParam.mName + " (" + completeT + ")";
              isReady = true;
            } else {
              // amount is what is still left, so with maxAmount 10 and amount 4 the label reads
              // the name followed by (6/10).
              int doneAmount = mParam.maxAmount - mParam.amount;
              mButtons[i].GetComponentInChildren<Text>().color = Color.white;
              mButtons[i].GetComponentInChildren<Text>().text = mParam.mName + " (" + doneAmount + "/" + mParam.maxAmount + ")";
            }
          }
        } else {
          mButtons[i].SetActive(false);
        }
      }
      if (isReady) {
        transform.parent.GetComponent<ButtonPanel>().StartBlink(true);
      } else {
        transform.parent.GetComponent<ButtonPanel>().StartBlink(false);
      }
    }
  }

  public void GetReward1() {
    if (isTuto) {
      isTuto = false;
      TutorialMain.instance.SetMissionGuide2();
    }
    // Ids below 3000 are item rewards, as UpdateMissionList splits them.
    if (mList[0] < 3000 || amountList[0] == 0) {
      MissionManager.instance.RewardMission(mList[0]);
    }
  }
  public void GetReward2() {
    if (isTuto)
      return;

    // An empty list leaves the second button showing the no-work text, so pressing it does
    // nothing.
    if (mList.Length == 0)
      return;
    if (mList[1] < 3000 || amountList[1] == 0) {
      MissionManager.instance.RewardMission(mList[1]);
    }
  }
  public void GetReward3() {
    if (isTuto)
      return;

    if (mList[2] < 3000 || amountList[2] == 0) {
      MissionManager.instance.RewardMission(mList[2]);
    }
  }
  public void GetReward4() {
    if (isTuto)
      return;

    if (mList[3] < 3000 || amountList[3] == 0) {
      MissionManager.instance.RewardMission(mList[3]);
    }
  }
  public void GetReward5() {
    if (isTuto)
      return;

    if (mList[4] < 3000 || amountList[4] == 0) {
      MissionManager.instance.RewardMission(mList[4]);
    }
  }
  public void GetReward6() {
    if (isTuto)
      return;

    if (mList[5] < 3000 || amountList[5] == 0) {
      MissionManager.instance.RewardMission(mList[5]);
    }
  }
  public void GetReward7() {
    if (isTuto)
      return;

    if (mList[6] < 3000 || amountList[6] == 0) {
      MissionManager.instance.RewardMission(mList[6]);
    }
  }
  public void GetReward8() {
    if (isTuto)
      return;

    if (mList[7] < 3000 || amountList[7] == 0) {
      MissionManager.instance.RewardMission(mList[7]);
    }
  }
}
