/*
 * Drives the lobby's client list and mission detail panel. UpdateNpcs sorts every client slot into
 * a state code kept in runClients and shows a matching tag. A ShowClient handler opens the detail
 * panel, where UpdateSelectInfo picks the buttons for that state and fills in the client's text.
 * Accept, cancel and reward hand the client's missions to MissionManager and then rebuild the
 * list. While the tutorial runs, lock flags let only set steps through, each one advancing
 * TutorialLoby.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Filled in by MissionManager.LoadClientParam. mids holds the client's mission ids, and a null
/// list puts the client in the state that shows the reward button.
/// </summary>
public class ClientParam {
  public Sprite oface;
  public string oName;
  public string oDetail;
  public string oContent;
  public string oRegion;
  public List<int> mids;
}

public class RewardParam {
  public Sprite itemImg;
  public int itemNum;
}

public class MissionControl : MonoBehaviour {
  public GameObject selectClient;
  public Image sFace;
  public Sprite unknownF;
  public Text sName;
  public Text sDetail;
  public Text sContent;
  public GameObject btnAccept;
  public GameObject btnReject;
  public GameObject btnRunning;
  public GameObject btnCancle;
  public GameObject btnReward;

  public GameObject rewardInfo;
  Image rewardItem;
  Text rewardNum;

  public Text sLocal;

  int curClient;
  int curCid;
  Vector3 selectOriPos;
  ClientParam cParam = new ClientParam();
  public Vector3 selectActPos;
  List<int> aClients = new List<int>();
  List<int> runClients = new List<int>();

  bool isTuto;

  public List<GameObject> clients = new List<GameObject>();

  private bool firstLock;
  private bool secondLock;
  private bool cancleLock;
  private bool secondOk;

  void Start() {
    // The tutorial is active when CheckTutorial returns false; it starts with slot 2 and the
    // closing of the panel locked.
    if (!TutorialLoby.instance.CheckTutorial()) {
      isTuto = true;
      cancleLock = true;
      secondLock = true;
    }

    MissionManager.instance.SetMissionControl(this);
    // rewardInfo needs an Image at child 0 and a Text at child 2.
    rewardItem = rewardInfo.transform.GetChild(0).GetComponent<Image>();
    rewardNum = rewardInfo.transform.GetChild(2).GetComponent<Text>();
    rewardInfo.SetActive(false);

    selectOriPos = selectClient.transform.localPosition;

    btnAccept.GetComponentInChildren<Text>().text = TextManager.instance.GetLocalText(160);
    btnReject.GetComponentInChildren<Text>().text = TextManager.instance.GetLocalText(161);
    btnRunning.GetComponentInChildren<Text>().text = TextManager.instance.GetLocalText(162);
    btnReward.GetComponentInChildren<Text>().text = TextManager.instance.GetLocalText(153);
    btnCancle.GetComponentInChildren<Text>().text = TextManager.instance.GetLocalText(2082);

    UpdateNpcs();
  }

  /// <summary>
  /// Codes per slot are as follows. 3 means the client has no mission list. 1 means its first
  /// mission id matches a current mission of 3000 or more. 2 means it is free to accept while
  /// MissionManager lists at most one current client. 0 covers empty slots and cases where more
  /// than one client is current.
  /// </summary>
  void UpdateNpcs() {
    runClients = new List<int>();
    aClients = MissionManager.instance.actClients;
    int[] cMids = MissionManager.instance.curMission;
    ClientParam cp = new ClientParam();
    bool groupMission = false;
    if (MissionManager.instance.curClient.Length > 1) {
      groupMission = true;
    }

    // Slot i shows the i-th active client; slots past the end get the unknown face.
    for (int i = 0; i < clients.Count; i++) {
      if (i < aClients.Count) {
        MissionManager.instance.LoadClientParam(aClients[i], cp);
        clients[i].GetComponent<Image>().sprite = cp.oface;
        bool isDisable = false;

        if (cp.mids == null) {
          SetTag(clients[i], 3);
          runClients.Add(3);
          continue;
        }

        int firstMid = cp.mids[0];

        for (int c = 0; c < cMids.Length; c++) {
          if (cMids[c] < 3000) {
            continue;
          }
          if (firstMid == cMids[c]) {
            SetTag(clients[i], 1);
            runClients.Add(1);
            isDisable = true;
            break;
          }
        }

        if (!isDisable) {
          if (groupMission) {
            runClients.Add(0);
            SetTag(clients[i], 0);
          } else {
            runClients.Add(2);
            SetTag(clients[i], 2);
          }
        }
      } else {
        clients[i].GetComponent<Image>().sprite = unknownF;
        runClients.Add(0);
        SetTag(clients[i], 0);
      }
    }
  }

  /// <summary>
  /// Shows child num−1 of the first three children and hides the rest, so 2 shows child 1 and 0
  /// shows none.
  /// </summary>
  void SetTag(GameObject target, int num) {
    bool isShown = false;
    for (int i = 0; i < 3; i++) {
      if (i == (num - 1)) {
        isShown = true;
      } else {
        isShown = false;
      }
      target.transform.GetChild(i).GetComponent<Image>().enabled = isShown;

    }
  }

  /// <summary>
  /// Closes the detail panel and restores the client colours, unless the tutorial still holds
  /// cancleLock.
  /// </summary>
  public void InitSelectClient() {
    if (isTuto) {
      if (cancleLock) {
        return;
      }
    }

    selectClient.transform.localPosition = selectOriPos;

    DarkClients(false);
  }

  /// <summary>
  /// The state comes from runClients[curClient] and the data from aClients[num]; every caller
  /// passes curClient, so both name the same slot. State 3 also loads the reward item and count,
  /// shown as "x 5" for five items.
  /// </summary>
  void UpdateSelectInfo(int num) {
    switch (runClients[curClient]) {
      case 0:
        btnAccept.SetActive(false);
        btnRunning.SetActive(false);
        btnCancle.SetActive(false);
        btnReject.SetActive(false);
        btnReward.SetActive(false);
        rewardInfo.SetActive(false);
        break;
      case 1:
        btnAccept.SetActive(false);
        btnRunning.SetActive(true);
        btnCancle.SetActive(true);
        btnReject.SetActive(false);
        btnReward.SetActive(false);
        rewardInfo.SetActive(false);
        break;
      case 2:
        btnAccept.SetActive(true);
        btnRunning.SetActive(false);
        btnCancle.SetActive(false);
        btnReject.SetActive(true);
        btnReward.SetActive(false);
        rewardInfo.SetActive(false);
        break;
      case 3:
        btnAccept.SetActive(false);
        btnRunning.SetActive(false);
        btnCancle.SetActive(false);
        btnReject.SetActive(false);
        btnReward.SetActive(true);
        rewardInfo.SetActive(true);
        RewardParam rp = new RewardParam();
        MissionManager.instance.LoadRewardParam(aClients[num], rp);
        rewardNum.text = "x " + rp.itemNum.ToString();
        rewardItem.sprite = rp.itemImg;
        break;
    }

    MissionManager.instance.LoadClientParam(aClients[num], cParam);
    curCid = aClients[num];

    sFace.sprite = cParam.oface;
    sName.text = cParam.oName;
    sDetail.text = cParam.oDetail;
    sContent.text = cParam.oContent;
    sLocal.text = cParam.oRegion;

    selectClient.transform.localPosition = selectActPos;
    DarkClients(true);
  }

  /// <summary>
  /// In the tutorial, slot 1 opens only once and advances the tutorial. With no client in the slot,
  /// the panel closes instead.
  /// </summary>
  public void ShowClient1() {
    if (isTuto) {
      if (firstLock) {
        return;
      }
      TutorialLoby.instance.ProgressNext();
      firstLock = true;
    }
    if (aClients.Count <= 0) {
      InitSelectClient();
      return;
    }
    curClient = 0;
    UpdateSelectInfo(curClient);
  }

  /// <summary>
  /// In the tutorial, slot 2 stays locked until the first accept unlocks it, and it then works once
  /// like slot 1.
  /// </summary>
  public void ShowClient2() {
    if (isTuto) {
      if (secondLock) {
        return;
      }
      TutorialLoby.instance.ProgressNext();
      secondLock = true;
    }
    if (aClients.Count <= 1) {
      InitSelectClient();
      return;
    }
    curClient = 1;
    UpdateSelectInfo(curClient);
  }

  /// <summary>
  /// Slots 3 to 7 do nothing during the tutorial; otherwise each opens client index n−1 when it
  /// exists.
  /// </summary>
  public void ShowClient3() {
    if (isTuto) {
      return;
    }
    if (aClients.Count <= 2) {
      InitSelectClient();
      return;
    }
    curClient = 2;
    UpdateSelectInfo(curClient);
  }

  public void ShowClient4() {
    if (isTuto) {
      return;
    }
    if (aClients.Count <= 3) {
      InitSelectClient();
      return;
    }
    curClient = 3;
    UpdateSelectInfo(curClient);
  }

  public void ShowClient5() {
    if (isTuto) {
      return;
    }
    if (aClients.Count <= 4) {
      InitSelectClient();
      return;
    }
    curClient = 4;
    UpdateSelectInfo(curClient);
  }

  public void ShowClient6() {
    if (isTuto) {
      return;
    }
    if (aClients.Count <= 5) {
      InitSelectClient();
      return;
    }
    curClient = 5;
    UpdateSelectInfo(curClient);
  }

  public void ShowClient7() {
    if (isTuto) {
      return;
    }
    if (aClients.Count <= 6) {
      InitSelectClient();
      return;
    }
    curClient = 6;
    UpdateSelectInfo(curClient);
  }

  /// <summary>
  /// In the tutorial, the first accept unlocks slot 2 and sets secondOk, and the next accept clears
  /// cancleLock so the panel can close. Each accept advances the tutorial.
  /// </summary>
  public void AcceptMissionGroup() {
    if (isTuto) {
      if (secondOk) {
        cancleLock = false;
      }
      if (secondLock && !secondOk) {
        secondLock = false;
        secondOk = true;
      }
      TutorialLoby.instance.ProgressNext();
    }

    // Every mission of the shown client is added first, then the client itself is registered, and
    // then the list is rebuilt.
    List<int> tMids = cParam.mids;

    for (int i = 0; i < tMids.Count; i++) {
      MissionManager.instance.AddMission(tMids[i]);
    }
    MissionManager.instance.AddCurClient(curCid);
    SetTag(clients[curClient], 1);
    runClients[curClient] = 1;

    UpdateSelectInfo(curClient);

    UpdateNpcs();
  }

  /// <summary>
  /// Blocked for the whole tutorial; otherwise it undoes an accept and closes the panel.
  /// </summary>
  public void CancleMissionGroup() {
    if (isTuto) {
      return;
    }
    List<int> tMids = cParam.mids;

    for (int i = 0; i < tMids.Count; i++) {
      MissionManager.instance.CancleMission(tMids[i]);
    }
    MissionManager.instance.RemoveCurClient(curCid);
    SetTag(clients[curClient], 2);

    InitSelectClient();
    UpdateNpcs();
  }

  /// <summary>
  /// Only flags a pending result; WaitResult acts only while isWait is set.
  /// </summary>
  public void RewardMissionGroup() {
    isWait = true;
    MissionManager.instance.CheckSystemMission(curCid, true);
  }

  bool isWait;

  public void WaitResult(bool yes) {
    if (!isWait) {
      return;
    }
    // A yes removes the client; either answer closes the panel, rebuilds the list and clears
    // isWait.
    if (yes) {
      MissionManager.instance.RemoveCurClient(curCid);
    }
    InitSelectClient();

    UpdateNpcs();

    isWait = false;
  }

  /// <summary>
  /// Grays every client while the detail panel is open and turns them white again when it closes.
  /// </summary>
  void DarkClients(bool dark) {
    if (dark) {
      for (int i = 0; i < clients.Count; i++) {
        clients[i].GetComponent<Image>().color = Color.gray;
      }
    } else {
      for (int i = 0; i < clients.Count; i++) {
        clients[i].GetComponent<Image>().color = Color.white;
      }
    }
  }
}
