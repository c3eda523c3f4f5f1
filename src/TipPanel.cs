/*
 * Shows a floating detail panel for a selected Slot and carries out the use, scrap or convert
 * action behind its button. UseTipPanel moves the panel's event listeners to the new slot, and
 * ApplyTipUI fills in name, type, spec, level and progress, deciding from the item id and
 * breakability whether the button is active and what it says. DecompositionItem either acts at
 * once for special id ranges or stores a reward routine in getItem and sets isWait;
 * WaitDecompo(true) then runs it and deletes the item. Level-ups and enchant attempts on the shown
 * slot redraw the panel with a cover bar that LateUpdate fades out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TipPanel : MonoBehaviour
{
    /// <summary>
    /// getItem holds the reward to run once the action is confirmed: GetNone, GetGold, GetResource
    /// or GetCrew.
    /// </summary>
    private delegate void GetItem();
    private GetItem getItem;

    public Inventory inven;

    public MessageTool mTool;
    private bool sMsg;

    public Image img;
    public Image enchantBar;

    public Image decompoBtn;
    public Text decompoTxt;
    public Text itemName;
    public Text itemType;
    public Text itemSpec;
    /// <summary>
    /// isDecompo is set by ApplyTipUI and gates DecompositionItem; isWait marks a pending
    /// confirmation.
    /// </summary>
    private bool isDecompo;

    private bool isWait;

    /// <summary>
    /// Cached in Start so the cover bar can be offset by a fraction of its width to show newly
    /// gained progress.
    /// </summary>
    public Image coverBar;
    private Vector2 coverBarPos;
    private float coverBarWidth;

    /// <summary>
    /// Alpha lost per second by the cover bar, so a fully opaque bar fades out in two seconds.
    /// </summary>
    private float fadeSpeed = 0.5f;

    /// <summary>
    /// When false, ApplyTipUI also animates the latest experience gain; it is set back to true
    /// after the progress redraw.
    /// </summary>
    private bool onlyCheck = true;

    private bool toSkillStones;
    public Text level;
    private bool isTuto;

    private WaitForFixedUpdate fDelay = new WaitForFixedUpdate();

    private Slot targetSlot;

    private Vector3 originPos;

    public ItemParams.ItemType type;

    private bool isPump;

    // Use this for initialization
    void Start()
    {
        // A checkDay of 0 puts the panel in tutorial mode, where DecompositionItem does nothing
        // until TutorialEnd.
        if(ConfigManager.instance.checkDay == 0)
        {
            isTuto = true;
        }
        originPos = transform.position;
        coverBar.enabled = false;
        coverBarWidth = coverBar.rectTransform.sizeDelta.x;
        decompoBtn.color = Color.white;
        decompoTxt.text = TextManager.instance.GetLocalText((int)TextManager.TextGameLocal.ScrapMsg);
        coverBarPos = coverBar.rectTransform.anchoredPosition;
    }

    public void TutorialEnd()
    {
        isTuto = false;
    }

    /// <summary>
    /// Cancels a pending confirmation by resetting the message box and swapping in GetNone,
    /// deselects the slot and moves the panel 1000 units up from originPos.
    /// </summary>
    public void InitTipPanel()
    {
        if(isWait)
        {
            mTool.InitMessageBox();
            getItem = new GetItem(GetNone);
            isWait = false;
        }
        
        if(targetSlot != null)
        {
            targetSlot.ItemSelected(false);
        }
        
        transform.localPosition = originPos + (Vector3.up * 1000);
    }

    /// <summary>
    /// The reward must run before ItemDelete because GetGold, GetResource and GetCrew read the
    /// slot's item and count, which ItemDelete clears; either answer then deselects and closes the
    /// panel.
    /// </summary>
    public void WaitDecompo(bool yes)
    {
        if (isWait)
        {
            if(yes)
            {
                getItem();
                ItemManager.instance.HideLobyInvenSlot(targetSlot);
                targetSlot.ItemDelete();
            }
            targetSlot.ItemSelected(false);
            InitTipPanel();
        }
    }

    public void DecompositionItem()
    {
        if (isTuto)
        {
            return;
        }

        // Acts only when ApplyTipUI enabled the button and the message box reports ready.
        if (isDecompo)
        {
            if (!mTool.GetReady())
            {
                return;
            }

            var tempId = targetSlot.ItemReturn().id;
            if (tempId == 19)  //로비귀환석
            {
                GameManager.instance.ReturnLoby();
            }
            else if (tempId == 91)
            {
                targetSlot.ItemDelete();
                InitTipPanel();
                // 랜덤박스 오픈
                ItemDataManager.instance.LoadRandomBoxItem(targetSlot);
            }
            else if (tempId > 30 && tempId < 41)
            {
                // Ids 31 to 40 pass their price and value to SetBoostItem and then use one item
                // from the stack instead of deleting it.
                GameManager.instance.SetBoostItem(tempId, targetSlot.ItemReturn().price, targetSlot.ItemReturn().value, true);
                targetSlot.ItemUse();
                InitTipPanel();
            }
            else if (tempId == 44)
            {
                // Id 44 is replaced in place by id 45; AddItem runs on the emptied slot, so the
                // new item has count 1.
                targetSlot.ItemDelete();
                InitTipPanel();
                targetSlot.AddItem(45);
            }
            else if (tempId > 4600 && tempId < 4701)
            {
                // For ids 4601 to 4700 toSkillStones, set in ApplyTipUI, picks between turning the whole
                // stack into skill stones one per item and replacing it with the item 100 ids
                // lower.
                if(toSkillStones)
                {
                    // The count is read before ItemDelete zeroes it, so a stack of 7 yields 7
                    // skill stones.
                    var stoneCount = targetSlot.itemCount;
                    targetSlot.ItemDelete();
                    InitTipPanel();
                    ItemManager.instance.AddResource(ItemManager.ResourceType.SkillStone, stoneCount, 0);
                    ShowResult((int)ItemManager.ResourceType.SkillStone, stoneCount, (int)MissionManager.RewardType.Item);
                }
                else
                {
                    targetSlot.ItemDelete();
                    InitTipPanel();
                    targetSlot.AddItem(tempId - 100);
                }
            }
            else if (tempId > 4500 && tempId < 4601)
            {
                // Ids 4501 to 4600 get their reward at once with no confirmation, and the early
                // return leaves isWait false.
                getItem = GetCrew;
                getItem();
                ItemManager.instance.HideLobyInvenSlot(targetSlot);
                targetSlot.ItemDelete();
                targetSlot.ItemSelected(false);
                InitTipPanel();
                return;
            }
            else
            {
                if (targetSlot.ItemReturn().breakable == ItemParams.Breakable.Breakable)
                {
                    getItem = GetResource;
                    // Breakable ids 4401 to 4500 are also converted at once; other breakable items
                    // wait for confirmation with a gem reward, unbreakable ones with gold.
                    if (tempId > 4400 && tempId < 4501)
                    {
                        getItem();
                        ItemManager.instance.HideLobyInvenSlot(targetSlot);
                        targetSlot.ItemDelete();
                        targetSlot.ItemSelected(false);
                        InitTipPanel();
                        return;
                    }
                    mTool.SetSellCheckBox(false);
                }
                else
                {
                    getItem = GetGold;
                    mTool.SetSellCheckBox(true);
                }
            }

            isWait = true;
        }
    }

    private void GetNone()
    {

    }

    private void GetGold()
    {
        // Gold is price times stack size, so price 30 with 4 items gives 120.
        var goldAmount = targetSlot.ItemReturn().price * targetSlot.itemCount;
        ItemManager.instance.AddResource(ItemManager.ResourceType.Gold, goldAmount, 0);
        ShowResult(1, goldAmount, (int)MissionManager.RewardType.Gold);
    }

    private void GetResource()
    {
        // Random.Range(0, 4) gives 0 to 3: even values give red gems and odd values blue, and 2 or
        // 3 multiply the tier by 1.5 rounded up, so tier 3 gives 3 or 5 gems; colour and amount
        // each go one way or the other with even odds.
        var rand = Random.Range(0, 4);
        var gemCount = targetSlot.ItemReturn().tier;
        if (rand % 2 == 0)
        {
            if(rand > 0)
            {
                gemCount = Mathf.CeilToInt((gemCount) * 1.5f);
            }
            ItemManager.instance.AddResource(ItemManager.ResourceType.RedZem, gemCount, 0);
            ShowResult((int)ItemManager.ResourceType.RedZem, gemCount, (int)MissionManager.RewardType.Item);
        }
        else
        {
            if (rand > 1)
            {
                gemCount = Mathf.CeilToInt((gemCount) * 1.5f);
            }
            ItemManager.instance.AddResource(ItemManager.ResourceType.BlueZem, gemCount, 0);
            ShowResult((int)ItemManager.ResourceType.BlueZem, gemCount, (int)MissionManager.RewardType.Item);
        }
    }

    private void GetCrew()
    {
        // The crew number is the icon sprite's name read as an integer; when AddCrews returns
        // false, 10 skill stones are given instead.
        if (!MissionManager.instance.AddCrews(System.Convert.ToInt32(targetSlot.ItemReturn().iconImage.name)))
        {
            ItemManager.instance.AddResource(ItemManager.ResourceType.SkillStone, 10, 0);
            ShowResult((int)ItemManager.ResourceType.SkillStone, 10, (int)MissionManager.RewardType.Item);
        }
        else
        {
            ShowResult((int)ItemManager.ResourceType.Crew, targetSlot.ItemReturn().nameIndex, (int)MissionManager.RewardType.Crew);
        }
        
    }

    private void ShowResult(int reward, int amount, int type)
    {
        UIManager.instance.ShowMessage(reward, amount, type);
        GameManager.instance.PlayItemGetEffect();
    }

    public void UseTipPanel(Slot slot, bool check)
    {
        // A pending confirmation is answered no through mTool before switching slots.
        if(isWait)
        {
            mTool.ButtonNo();
        }
        // The previous slot's listeners are removed before the new slot's are added, so only the
        // shown slot calls ApplyEnhanceTip, once per event.
        if(targetSlot != null)
        {
            targetSlot.levUpEvent.RemoveListener(ApplyEnhanceTip);
            targetSlot.enchantEvent.RemoveListener(ApplyEnhanceTip);
        }
        targetSlot = slot;
        targetSlot.levUpEvent.AddListener(ApplyEnhanceTip);
        targetSlot.enchantEvent.AddListener(ApplyEnhanceTip);

        // check true shows the tip as it is; false also animates the latest experience gain.
        onlyCheck = check;

        ApplyTipUI();
    }

    private void ApplyEnhanceTip()
    {
        // Called by the slot's events after CalExp, so the gain is animated.
        onlyCheck = false;
        ApplyTipUI();
    }

    private void ApplyTipUI()
    {
        var id = targetSlot.ItemReturn().id;

        // Only inventory slots with a message tool get an active red button; equipment slots
        // always get an inactive white one with the scrap text.
        if (targetSlot.equipType == Slot.EquipType.Inven && mTool != null)
        {
            isDecompo = true;
            decompoBtn.color = Color.red;
            if (id == 19)
            {
                //돌아가기
                decompoTxt.text =
                    TextManager.instance.GetLocalText(
                        (int)TextManager.TextGameLocal.UseMsg);
            }
            else if (targetSlot.ItemReturn().breakable == ItemParams.Breakable.Breakable)
            {
                if(id > 4400 && id < 4501)
                {
                    decompoTxt.text =
                    TextManager.instance.GetLocalText(
                        (int)TextManager.TextGameLocal.EnhanceMsg);
                }
                else
                {
                    decompoTxt.text =
                    TextManager.instance.GetLocalText(
                        (int)TextManager.TextGameLocal.ScrapMsg);
                }
            }
            else
            {
                //체력크림
                decompoTxt.text =
                    TextManager.instance.GetLocalText(
                        (int)TextManager.TextGameLocal.EnhanceMsg);

                // For ids 4601 to 4700, 10 or more items keep the button active; under 10 it stays
                // active only when the crew number, the icon name divided by 10 (1234 gives 123),
                // is among MissionManager's crews, and toSkillStones records that.
                if (id > 4600 && id < 4701)
                {
                    toSkillStones = false;
                    if (targetSlot.itemCount < 10)
                    {
                        var ownedCrews = MissionManager.instance.crews;
                        var crewNumber = int.Parse(targetSlot.ItemReturn().iconImage.name) / 10;
                        for (int i = 0; i < ownedCrews.Length; i++)
                        {
                            if (ownedCrews[i] == crewNumber)
                            {
                                toSkillStones = true;
                                break;
                            }
                        }

                        if(!toSkillStones)
                        {
                            isDecompo = false;
                            decompoBtn.color = Color.white;
                        }
                    }
                }

                // Id 63 always leaves the button inactive, and id 44 needs at least 10 in the
                // stack.
                if (id == 63)
                {
                    //고철
                    isDecompo = false;
                    decompoBtn.color = Color.white;
                }
                else if (id == 44 && targetSlot.itemCount < 10)
                {
                    //체력포션
                    isDecompo = false;
                    decompoBtn.color = Color.white;
                }
                else if (id == 45)
                {
                    //강화체력크림
                    decompoTxt.text =
                        TextManager.instance.GetLocalText(
                            (int)TextManager.TextGameLocal.EnhanceMsg2);
                }
            }
        }
        else
        {
            isDecompo = false;
            decompoTxt.text =
                TextManager.instance.GetLocalText(
                    (int)TextManager.TextGameLocal.ScrapMsg);
            decompoBtn.color = Color.white;
        }

        // Ids under 101 show their plain name in white; others take the tier colour, with
        // AwakeAttackCrewMsg appended for ids 4501 to 4600 and AwakeSupportCrewMsg for 4601 to
        // 4700.
        if (targetSlot.ItemReturn().id < 101)
        {
            itemName.text = TextManager.instance.GetLocalText(targetSlot.ItemReturn().nameIndex);
            itemName.color = Color.white;
        }
        else
        {
            if(id > 4500 && id < 4601)
            {
                itemName.text = TextManager.instance.GetLocalText(targetSlot.ItemReturn().nameIndex) + " " + TextManager.instance.GetLocalText((int)TextManager.TextGameLocal.AwakeAttackCrewMsg);
            }
            else if (id > 4600 && id < 4701)
            {
                itemName.text = TextManager.instance.GetLocalText(targetSlot.ItemReturn().nameIndex) + " " + TextManager.instance.GetLocalText((int)TextManager.TextGameLocal.AwakeSupportCrewMsg);
            }
            else
            {
                itemName.text = TextManager.instance.GetLocalItemName(targetSlot.ItemReturn());
            }
            itemName.color = ItemManager.instance.GetTierColor(targetSlot.ItemReturn().tier);
        }

        itemType.text = TextManager.instance.GetLocalItemType(targetSlot.ItemReturn().itemType);
        itemSpec.text = targetSlot.ItemReturn().ReturnSpecTxt(targetSlot.ItemPerformance(), targetSlot.equipStat);

        if (targetSlot.ItemReturn().breakable == ItemParams.Breakable.Breakable)
        {
            // At level 10 the bar is hidden and the panel is placed and returns before any
            // progress logic.
            if (targetSlot.itemLev == 10)
            {
                level.text = "Max";
                enchantBar.transform.localScale = Vector3.zero;
                transform.position = targetSlot.GetComponent<Slot>().selectFrame.transform.position;
                return;
            }
            else if(targetSlot.itemLev > 1)
            {
                level.text = "+" + targetSlot.itemLev;
            }
            else
            {
                level.text = string.Empty;
            }

            // Progress within the tier: curExp 10 of nextExp 40 gives 0.25 as the bar's x scale.
            var curProgress = (float)targetSlot.curExp / targetSlot.nextExp;

            if (!onlyCheck)
            {
                var prevProgress = targetSlot.preProgress;

                // curExp 0 means the total sits on a tier threshold, which 4-point gains from 0
                // and bonuses always reach, since every threshold is a multiple of 4. The icon
                // then pumps and the cover bar spans the full width; otherwise it starts at the
                // old progress and covers only the gain, so preProgress 0.25 and progress 0.5 on a
                // 200-wide bar give offset 50 and scale 0.25.
                if(targetSlot.curExp == 0)
                {
                    isPump = true;
                    StartCoroutine("PumpingImage");
                    coverBar.rectTransform.anchoredPosition = coverBarPos;
                    coverBar.transform.localScale = Vector3.one;
                }
                else
                {
                    coverBar.rectTransform.anchoredPosition = coverBarPos + new Vector2(coverBarWidth * prevProgress, 0);
                    coverBar.transform.localScale = new Vector3(curProgress - prevProgress, 1f, 1f);
                }

                coverBar.color = Color.white;
                coverBar.enabled = true;
            }

            onlyCheck = true;

            enchantBar.transform.localScale = new Vector3(curProgress, 1f, 1f);
        }
        else
        {
            level.text = string.Empty;
            enchantBar.transform.localScale = Vector3.zero;
        }

        transform.position = targetSlot.GetComponent<Slot>().selectFrame.transform.position;
    }

    /// <summary>
    /// Shrinks the icon from 1.2 by 0.025 per fixed update until the scale reaches 1, then snaps it
    /// to exactly 1.
    /// </summary>
    private IEnumerator PumpingImage()
    {
        var tScale = Vector3.one;
        float tRate = 1.2f;
        while (isPump)
        {
            tScale = Vector3.one * tRate;
            tRate -= 0.025f;

            img.transform.localScale = tScale;

            if (tScale.x <= 1f)
            {
                isPump = false;
                img.transform.localScale = Vector3.one;
                StopCoroutine("PumpingImage");
                break;
            }
            yield return fDelay;
        }
    }

    // Update is called once per frame
    void LateUpdate()
    {
        CoverBarDelay();
    }

    /// <summary>
    /// Fades the cover bar each frame until its alpha reaches 0, then disables it; ApplyTipUI makes
    /// it opaque white again.
    /// </summary>
    private void CoverBarDelay()
    {
        if(coverBar.color.a <= 0)
        {
            coverBar.enabled = false;
            return;
        }

        coverBar.color = coverBar.color - new Color(0, 0, 0, Time.deltaTime * fadeSpeed);
    }
}
