/*
 * Singleton HUD controller that holds references to screen widgets and fills them from game data.
 * It draws the player and two companion panels from PlayerParams, and the gold and material counts
 * from ItemManager. It shows toast text through a NoticeControl on txtMessage. Situation messages
 * are throttled by the waitMsg flag plus a three-second Invoke. Awake sets instance and the notch
 * flag from the aspect ratio, and Start uses that flag and caches localized strings, so
 * TextManager.instance must exist by Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    public enum MsgType { Item = 1, Resoruce = 2 }   // ShowMessage의 tType 값(1 아이템, 2 골드)

    public GameObject inventory;
    public GameObject playerPanel;
    public GameObject optionPanel;
    public Transform skillG;
    public Transform actBtn;
    public Image minimap;

    public List<GameObject> companionPanels = new List<GameObject>();


    public Text playerName;
    public Text playerLevel;

    public Text playerGold;
    public Text windEL;
    public Text fireEL;
    public Text waterEL;
    public Text landEL;
    public Text rZem;
    public Text bZem;
    public Text hPortion;
    public Image portionImg;
    public Text sStone;
    public Text rSeed;

    public Image playerHpBar;
    public Image playerExpBar;

    public Text compNameA;
    public Text compLevelA;
    public Image compHpBarA;
    public Image compExpBarA;

    public Text compNameB;
    public Text compLevelB;
    public Image compHpBarB;
    public Image compExpBarB;

    public Text txtWarning;
    public Text txtMessage;

    public GameObject playerSkillA;
    public GameObject playerSkillB;
    public GameObject playerSkillC;

    public MessageTool msgBox;

    /// <summary>
    /// Localized texts for situations 1–3, cached once in Start. They stay empty until Start runs,
    /// so an earlier situation message would show blank text.
    /// </summary>
    string txtNoTarget = string.Empty;
    string txtNoPortion = string.Empty;
    string txtNoAuto = string.Empty;
    /// <summary>
    /// True for three seconds after a situation message. It blocks only ShowMessage(int situation),
    /// not the item or resource overloads.
    /// </summary>
    bool waitMsg;

    //아이폰 노치
    [System.NonSerialized]
    public bool isNotch;
    /// <summary>
    /// The first instance claims the static slot. Later instances are not destroyed, but instance
    /// keeps pointing at the first.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // Example: 2436x1125 gives 2.165, which is over 2, so isNotch is true. 1920x1080 gives
        // 1.78 and stays false. A portrait screen gives a ratio under 1 and never sets the flag.
        float ratio = (float)Screen.width / (float)Screen.height;
        if (ratio > 2f)
        {
            isNotch = true;
        }
    }
    void Start()
    {
        //아이폰노티
        if(isNotch)
        {
            // Moves the skill group 20 local units up on wide screens. This runs once, so calling
            // Start logic again would shift it twice.
            skillG.localPosition += Vector3.up * 20;
        }
        txtWarning.enabled = false;
        txtMessage.enabled = false;

        txtNoTarget = TextManager.instance.GetLocalText(108);
        txtNoPortion = TextManager.instance.GetLocalText(102);
        txtNoAuto = TextManager.instance.GetLocalText(180);
    }
    public void ShowMessage(int nid, int amount, int tType)
    {
        // A zero id ignores amount and tType and shows a fixed local text.
        if (nid == 0)
            txtMessage.text = TextManager.instance.GetLocalText(158);//값이 없으면 출력 텍스트
        else
            txtMessage.text = TextManager.instance.GetItemMessage(nid, amount, tType);

        // Item and resource messages pass false and skip the waitMsg cooldown, so they can replace
        // one another at once.
        txtMessage.GetComponent<NoticeControl>().RunMessageText(false);
    }
    public void ShowMessage(int nid, int amount, MsgType mType) { ShowMessage(nid, amount, (int)mType); }
    public void ShowMessage(ItemParams param)//아이템정보 전송
    {
        txtMessage.text = TextManager.instance.GetItemMessage(param);
        txtMessage.GetComponent<NoticeControl>().RunMessageText(false);
    }
    public void ShowMessage(int situation)//상황에 따라 텍스트 안내 1,2,3,4...
    {
        // During the cooldown the request is dropped, not queued.
        if (waitMsg)
        {
            return;
        }
        // A situation outside 1–8 leaves the previous text in place, yet still shows it and starts
        // a new cooldown.
        switch (situation)
        {
            case 1:
                txtMessage.text = txtNoTarget;//타겟 없음
                break;
            case 2:
                txtMessage.text = txtNoPortion;//물약 없음
                break;
            case 3:
                txtMessage.text = txtNoAuto;
                break;
            case 4:
                txtMessage.text = TextManager.instance.GetLocalText(3047);
                break;
            case 5:
                txtMessage.text = TextManager.instance.GetLocalText(3048);
                break;
            case 6:
                txtMessage.text = TextManager.instance.GetLocalText(3054);
                break;
            case 7:
                txtMessage.text = TextManager.instance.GetLocalText(3057);
                break;
            case 8:
                txtMessage.text = TextManager.instance.GetLocalText(3060);
                break;
        }
        txtMessage.GetComponent<NoticeControl>().RunMessageText(true);
        waitMsg = true;
        // Invoke looks the method up by its string name, so renaming WaitMessage would silently
        // leave waitMsg stuck at true.
        Invoke("WaitMessage", 3f);
    }
    void WaitMessage()
    {
        waitMsg = false;
    }
    #region Operation
    /// <summary>
    /// Both branches zero the HP, but only the player (type 0) starts the camera fade. The
    /// follow-up UpdatePlayerUI passes its guard because 0 is not below 0, so the bar drops to
    /// empty.
    /// </summary>
    public void ShowGameOver(PlayerParams param)
    {
        if (param.type == 0)
        {
            param.curHp = 0;
            Camera.main.GetComponent<FadeInOut>().StartShadow();
        }
        else
        {
            param.curHp = 0;
        }
        UpdatePlayerUI(param);
    }
    public void UpdatePlayerUI(PlayerParams param)
    {
        // Any negative HP returns before touching a single widget.
        if(param.curHp < 0)
        {
            return;//아이템 재 등록시(스킬변경) 작동 방지
        }
        float hpRate = param.GetHpRate();
        // Type 0 is the player, 1 is companion A and 2 is companion B. Any other type changes
        // nothing.
        if (param.type == 0)
        {
            playerName.text = param.playerName;
            playerLevel.text = "Lv. " + param.level;
            // Only the player branch also refreshes the currency and material headup through
            // ItemManager.
            ItemManager.instance.InitHeadupUI();
            playerHpBar.rectTransform.localScale = new Vector3(hpRate, 1, 1);
            // Bars scale on X by a ratio. For example, curExp 30 with expToNextLevel 120 gives a
            // scale of 0.25.
            playerExpBar.rectTransform.localScale = new Vector3((float)param.curExp / (float)param.expToNextLevel, 1, 1);
        }
        else if (param.type == 1)
        {
            compNameA.text = param.playerName;
            compLevelA.text = "Lv. " + param.level;
            compHpBarA.rectTransform.localScale = new Vector3(hpRate, 1, 1);
            compExpBarA.rectTransform.localScale = new Vector3((float)param.curExp / (float)param.expToNextLevel, 1, 1);
        }
        else if (param.type == 2)
        {
            compNameB.text = param.playerName;
            compLevelB.text = "Lv. " + param.level;
            compHpBarB.rectTransform.localScale = new Vector3(hpRate, 1, 1);
            compExpBarB.rectTransform.localScale = new Vector3((float)param.curExp / (float)param.expToNextLevel, 1, 1);
        }
    }
    public void UpdateHeadupUI(ItemManager param)
    {
        playerGold.text = param.gold.ToString();

        windEL.text = param.windElement.ToString();
        fireEL.text = param.fireElement.ToString();
        waterEL.text = param.waterElement.ToString();
        landEL.text = param.landElement.ToString();
        rZem.text = param.redZem.ToString();
        bZem.text = param.blueZem.ToString();
        hPortion.text = param.healPortion.ToString();
        // The potion icon sprite is reloaded on every headup refresh, following portionType.
        portionImg.sprite = ItemDataManager.instance.LoadItemIcon(param.portionType, false);
        sStone.text = param.skillStone.ToString();
        rSeed.text = param.rebirthSeed.ToString();
    }
    /// <summary>
    /// pType 0 updates the three player slots. Otherwise companionPanels is indexed by pType-1, so
    /// pType 1 uses panel 0.
    /// </summary>
    public void CheckAllSkillSlot(int pType)
    {
        if(pType == 0)
        {
            playerSkillA.GetComponent<SkillSlot>().UseSlot(true);
            playerSkillB.GetComponent<SkillSlot>().UseSlot(true);
            playerSkillC.GetComponent<SkillSlot>().UseSlot(true);
        }
        else
        {
            companionPanels[pType-1].GetComponent<MovePanel>().OrderSkillSlot(true);
        }
    }
    /// <summary>
    /// Here num -1 means the player. Any other num indexes companionPanels directly from 0, unlike
    /// CheckAllSkillSlot's pType-1.
    /// </summary>
    public void PlayerSkillSlotControl(int num, PlayerParams _param)
    {
        if(num == -1)
        {
            playerSkillA.GetComponent<SkillParams>().InitParam(_param.skillA, _param.skillALev);
            playerSkillB.GetComponent<SkillParams>().InitParam(_param.skillB, _param.skillBLev);
            playerSkillC.GetComponent<SkillParams>().InitParam(_param.skillC, _param.skillCLev);
        }
        else
        {
            companionPanels[num].GetComponent<MovePanel>().InitSkillSlot(_param);
        }
    }
    public void InitItemPanel()
    {
        // Rebuilds the inventory, equipment, tip and option panels in that order. The tip panel is
        // reached through the Inventory component on the inventory object.
        inventory.GetComponentInParent<ButtonPanel>().InitInventory();
        playerPanel.GetComponent<PlayerPanel>().InitEquipPanel();
        inventory.GetComponent<Inventory>().tipPanel.GetComponent<TipPanel>().InitTipPanel();
        optionPanel.GetComponent<OptionPanel>().InitOptionPanel();
    }
    #endregion
    public void InitMinimap(string name)
    {
        // Loads the minimap sprite from Resources under "UI/map/" plus the name. A missing asset
        // leaves the sprite null.
        minimap.sprite = Resources.Load<Sprite>("UI/map/" + name);
    }
  }
