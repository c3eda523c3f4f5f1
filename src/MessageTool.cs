using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 메시지 / 확인 창. 메시지는 확인 버튼만, 확인 창(구매, 판매/분해, 던전 리셋, 종료)은 예/아니오.
/// 예는 물어본 쪽에 true 로, 아니오(또는 닫기)는 false 로 답한다.
/// 텍스트는 TextManager (9011~9033 은 이 창 전용 줄).
/// </summary>
public class MessageTool : MonoBehaviour {

    public GameObject box;          // 창 본체 (켜고 끔)
    public Text msgTxt;
    public GameObject btnYes;       // 자식 0 에 Text, onClick -> ButtonYes
    public GameObject btnNo;        // 자식 0 에 Text, onClick -> ButtonNo

    const int msgBase = 9010;       // SetMessageBox 의 음수 id: 9010 - id (-1 골드 부족 ... -9 스톤 부족)
    const int txtBuy = 9021, txtGold = 9022, txtStone = 9023, txtSell = 9024, txtScrap = 9025;
    const int txtDungeon = 9026, txtTurnOff = 9027, txtOk = 9028, txtYes = 9029, txtNo = 9030;
    const int tutoBase = 9030;      // SetMessageBoxTuto(n): 9030 + n

    /// <summary>
    /// 확인 창의 답을 받을 곳. null 이면 답할 곳 없음.
    /// </summary>
    System.Action<bool> answer;
    bool isTurnOff;

    void Awake()
    {
        box.SetActive(false);
    }

    /// <summary>
    /// id 0 인벤 가득, 음수는 상황 메시지, 양수는 아이템/보상 획득 (num 개수, type 1 아이템 2 골드 4 크루).
    /// </summary>
    public void SetMessageBox(int id, int num, int type)
    {
        string msg;
        if (id == 0)
            msg = TextManager.instance.GetLocalText(158);
        else if (id < 0)
            msg = TextManager.instance.GetLocalText(msgBase - id);
        else
            msg = TextManager.instance.GetItemMessage(id, num, type);

        ShowBox(msg, null);
    }

    public void SetMessageBoxTuto(int num)
    {
        ShowBox(TextManager.instance.GetLocalText(tutoBase + num), null);
    }

    public void SetBuyCheckBox(ProductParam param, TradeTask.MoneyType mType)
    {
        TextManager tm = TextManager.instance;
        string money = tm.GetLocalText(mType == TradeTask.MoneyType.Gold ? txtGold : txtStone);
        // e.g. "Potion x 10\n100 Gold\nBuy?"
        ShowBox(tm.GetLocalText(param.nid) + " " + param.prodAmt.text + "\n" + param.price + " " + money + "\n" + tm.GetLocalText(txtBuy),
            ItemManager.instance.tradeTask.WaitComfirm);
    }

    /// <summary>
    /// true 판매(골드), false 분해(젬). 답은 팁 패널로.
    /// </summary>
    public void SetSellCheckBox(bool sell)
    {
        ShowBox(TextManager.instance.GetLocalText(sell ? txtSell : txtScrap),
            ItemManager.instance.inventory.tipPanel.GetComponent<TipPanel>().WaitDecompo);
    }

    public void SetDungeonBox()
    {
        ShowBox(TextManager.instance.GetLocalText(txtDungeon), GameManager.instance.CheckDungeonReset);
    }

    /// <summary>
    /// true: 게임 종료 확인 창. 이미 떠 있으면 닫기만 (뒤로가기 두 번, 시간은 GameManager 가 되돌림).
    /// false: 떠 있는 창을 닫는다 (아니오).
    /// </summary>
    public void SetTurnOffBox(bool show)
    {
        if (!show)
        {
            ButtonNo();
            return;
        }
        if (isTurnOff && box.activeSelf)
        {
            InitMessageBox();
            return;
        }
        ShowBox(TextManager.instance.GetLocalText(txtTurnOff), TurnOffAnswer);
        isTurnOff = true;
    }

    void TurnOffAnswer(bool yes)
    {
        if (yes)
            Application.Quit();
        else
            GameManager.instance.PauseTime();   // SetTurnOffGameBox 에서 멈춘 시간 되돌림
    }

    /// <summary>
    /// 창이 비어 있어 새 요청을 받을 수 있는지.
    /// </summary>
    public bool GetReady()
    {
        return !box.activeSelf;
    }

    /// <summary>
    /// 답하지 않고 닫는다.
    /// </summary>
    public void InitMessageBox()
    {
        answer = null;
        isTurnOff = false;
        box.SetActive(false);
    }

    /// <summary>
    /// 로비: 떠 있는 창을 닫고 대기 중인 확인(구매)에는 아니오로 답한다.
    /// </summary>
    public void InitLobyTrade()
    {
        ButtonNo();
    }

    public void ButtonYes()
    {
        Answer(true);
    }

    public void ButtonNo()
    {
        Answer(false);
    }

    void Answer(bool yes)
    {
        // 닫은 뒤에 답한다: 답을 받은 쪽이 바로 새 메시지를 띄울 수 있다.
        System.Action<bool> asker = answer;
        InitMessageBox();
        if (asker != null)
        {
            asker(yes);
        }
    }

    void ShowBox(string msg, System.Action<bool> asker)
    {
        TextManager tm = TextManager.instance;
        answer = asker;
        isTurnOff = false;
        msgTxt.text = msg;
        btnYes.transform.GetChild(0).GetComponent<Text>().text = tm.GetLocalText(asker == null ? txtOk : txtYes);
        btnNo.transform.GetChild(0).GetComponent<Text>().text = tm.GetLocalText(txtNo);
        btnNo.SetActive(asker != null);
        box.SetActive(true);
    }
}
