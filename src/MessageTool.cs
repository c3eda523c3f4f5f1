using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 메시지 / 확인 창. 메시지는 확인 버튼만, 확인 창(구매, 판매/분해, 던전 리셋, 종료)은 예/아니오.
/// 예는 물어본 쪽에 true 로, 아니오(또는 닫기)는 false 로 답한다.
/// 텍스트는 TextManager (4001~4013 은 이 창 전용 줄).
/// </summary>
public class MessageTool : MonoBehaviour {

    public GameObject box;          // 창 본체 (켜고 끔)
    public Text msgTxt;
    public GameObject btnYes;       // 자식 0 에 Text, onClick -> ButtonYes
    public GameObject btnNo;        // 자식 0 에 Text, onClick -> ButtonNo

    /// <summary>
    /// SetMessageBox 의 0 과 음수 id 의 텍스트 (index = -id): 0 인벤 가득, -1 골드 부족, -2 인벤 확장,
    /// -3 재료(스킬석/보석) 부족, -4 파티 가득, -5 강화 불가, -6 물약 한도, -8 없는 상품, -9 스킬석 부족.
    /// </summary>
    readonly int[] msgIds = { 158, 3030, 4001, 4002, 4003, 4004, 4005, 0, 4006, 3048 };
    const int txtBuy = 4007, txtSell = 4008, txtScrap = 4009, txtDungeon = 4010, txtTurnOff = 4011;
    const int txtGold = 2001, txtClose = 167, txtYes = 4012, txtNo = 4013;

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
        if (id > 0)
            ShowBox(TextManager.instance.GetItemMessage(id, num, type), null);
        else
            ShowBox(TextManager.instance.GetLocalText(msgIds[-id]), null);
    }

    /// <summary>
    /// 로비 튜토리얼 NPC 대사 (tutorial_comment 의 num 줄).
    /// </summary>
    public void SetMessageBoxTuto(int num)
    {
        ShowBox(TextManager.instance.GetLocalTutoText(num), null);
    }

    public void SetBuyCheckBox(ProductParam param, TradeTask.MoneyType mType)
    {
        TextManager tm = TextManager.instance;
        // Stones are priced in skill stones, item 61.
        string money = tm.GetLocalText(mType == TradeTask.MoneyType.Gold ? txtGold : ItemDataManager.instance.GetItemName(61));
        // nid is the product's name text, e.g. "Potion x 10\n100 Gold\nBuy it?"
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
    /// 다른 질문이 떠 있으면 그 질문과 멈춘 시간을 그대로 둔다.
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
        if (answer != null && box.activeSelf)
        {
            GameManager.instance.PauseTime();   // 다른 질문(던전 리셋, 구매, 판매)은 그대로, 시간도 되돌림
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
        btnYes.transform.GetChild(0).GetComponent<Text>().text = tm.GetLocalText(asker == null ? txtClose : txtYes);
        btnNo.transform.GetChild(0).GetComponent<Text>().text = tm.GetLocalText(txtNo);
        btnNo.SetActive(asker != null);
        box.SetActive(true);
    }
}
