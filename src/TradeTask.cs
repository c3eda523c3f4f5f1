/*
 * Drives a shop screen: slot buttons pick a product from prodSlots, ask for confirmation through
 * MessageTool, and park the matching purchase in buyItem until WaitComfirm delivers the answer.
 * Slot purchases check gold or stone through ItemManager, then grant items, resources, an
 * inventory upgrade or an option, and report each result as a SetMessageBox code. Store purchases
 * arrive separately through BuyIAPResource and grant without price checks. dParam and isWait are
 * shared state, so a slot method must run before its confirmation, and a newer slot choice
 * replaces the pending one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TradeTask : MonoBehaviour
{
    /// <summary>
    /// Tells SetBuyCheckBox and AddBuyItem which currency to check; AddBuyItem grants nothing for
    /// IAP.
    /// </summary>
    public enum MoneyType { Gold = 0, Stone = 1, IAP = 2 };
    private delegate void BuyItem();
    /// <summary>
    /// The purchase to run once the player confirms; armed by the slot methods and reset to GetNone
    /// after each confirmation.
    /// </summary>
    private BuyItem buyItem;
    private bool	isRestore = false;

    public GameObject restoreBtn;

    private TradeTask.MoneyType moneyType;

    //AmountList
    public UnityEngine.UI.Text windEl;
    public UnityEngine.UI.Text fireEl;
    public UnityEngine.UI.Text waterEl;
    public UnityEngine.UI.Text landEl;
    public UnityEngine.UI.Text gold;
    public UnityEngine.UI.Text rZem;
    public UnityEngine.UI.Text bZem;
    public UnityEngine.UI.Text hPortion;
    public UnityEngine.UI.Image portionImg;
    public UnityEngine.UI.Text sStone;
    public UnityEngine.UI.Text rSeed;

    public List<GameObject> prodSlots;

    private List<int> priceList;
    public MessageTool mTool;
    /// <summary>
    /// True only between a slot method and the next WaitComfirm, so buyItem is never invoked before
    /// a slot has been chosen.
    /// </summary>
    private bool isWait = false;

    /// <summary>
    /// Product of the most recently opened slot; the purchase methods read its id, num and price.
    /// </summary>
    private ProductParam dParam;

    // Use this for initialization
    void Start ()
	{
		// The restore button label is localized text 198.
		restoreBtn.transform.GetChild (0).GetComponent<Text> ().text = TextManager.instance.GetLocalText (198);
		// On every platform except the iPhone and macOS players, the restore button is shifted
		// 1000 units up while staying active.
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.OSXPlayer) {
			restoreBtn.transform.localPosition += Vector3.up * 1000;
		}
        UpdateTradeHeadup();
        
    }
    /// <summary>
    /// Runs the stored purchase only if a slot is pending and the answer is yes. Either answer
    /// clears the pending state, so a repeated call does nothing.
    /// </summary>
    public void WaitComfirm(bool yes)
    {
        if (!isWait)
            return;

        if (yes)
            buyItem();
        isRestore = false;
        isWait = false;
        buyItem = new BuyItem(GetNone);
    }

    /// <summary>
    /// Each slot method resets the trade message tool, shows a confirm box for its prodSlots entry
    /// (slot A is index 0) with the currency to charge, and arms buyItem.
    /// </summary>
    public void RunSlotA()
    {
        mTool.InitLobyTrade();

        dParam = prodSlots[0].GetComponent<ProductParam>();
        mTool.SetBuyCheckBox(dParam, MoneyType.Gold);

        buyItem = new BuyItem(GetGoldItem);

        isWait = true;
    }
    public void RunSlotB()
    {
        mTool.InitLobyTrade();

        dParam = prodSlots[1].GetComponent<ProductParam>();
        mTool.SetBuyCheckBox(dParam, MoneyType.Gold);

        buyItem = new BuyItem(GetGoldItem);

        isWait = true;
    }
    public void RunSlotC()
    {
        mTool.InitLobyTrade();

        dParam = prodSlots[2].GetComponent<ProductParam>();
        mTool.SetBuyCheckBox(dParam, MoneyType.Gold);

        buyItem = new BuyItem(GetGoldItem);

        isWait = true;
    }
    public void RunSlotD()
    {
        mTool.InitLobyTrade();

        dParam = prodSlots[3].GetComponent<ProductParam>();
        mTool.SetBuyCheckBox(dParam, MoneyType.Gold);

        // Slot D is priced in gold but runs the auto-control purchase instead of a resource grant.
        buyItem = new BuyItem(GetAutoControl);

        isWait = true;
    }

    public void RunSlotF()
    {
        mTool.InitLobyTrade();

        dParam = prodSlots[5].GetComponent<ProductParam>();
        mTool.SetBuyCheckBox(dParam, MoneyType.Stone);

        // Slot F trades skill stone for gold through ShowMeTheMoney.
        buyItem = new BuyItem(ShowMeTheMoney);

        isWait = true;
    }
    public void RunSlotG()
    {
        // Once the inventory upgrade level is above 6, for example 7, this slot opens no dialog at
        // all.
        if (ItemManager.instance.invenUpgrade > 6)
            return;

        mTool.InitLobyTrade();

        dParam = prodSlots[6].GetComponent<ProductParam>();
        mTool.SetBuyCheckBox(dParam, MoneyType.Stone);

        buyItem = new BuyItem(GetInventory);

        isWait = true;
    }
    public void RunSlotH()
    {
        mTool.InitLobyTrade();

        dParam = prodSlots[7].GetComponent<ProductParam>();
        mTool.SetBuyCheckBox(dParam, MoneyType.Stone);

        // Slot H buys rebirth seeds with stone through AddSeedItem.
        buyItem = new BuyItem(GetZemItem);

        isWait = true;
    }
    public void RunSlotJ()
    {
        mTool.InitLobyTrade();

        dParam = prodSlots[9].GetComponent<ProductParam>();
        mTool.SetBuyCheckBox(dParam, MoneyType.Stone);

        buyItem = new BuyItem(GetFoodItem);

        isWait = true;
    }
    /// <summary>
    /// Gold slots grant the slot's own product id and count through AddBuyResouce with the price
    /// checks on.
    /// </summary>
    private void GetGoldItem() { AddBuyResouce(dParam.id, dParam.num, false); }
    private void GetZemItem() {AddSeedItem(); }
    private void GetFoodItem() { AddFoodItem(); }
    private void GetMoney() { ShowMeTheMoney(); }
    private void GetInventory() { AddBuyInventory(); }
    private void GetAutoControl() { AddBuyAutoControl(); }
    private void GetADSkip() { AddADSkip(); }

    #region Buy checker for IAP
    /// <summary>
    /// Index 1 unlocks ad skip, 2 and 3 give 20 or 100 skill stone (id 61), -1 shows message -8,
    /// and any other index does nothing.
    /// </summary>
    public void BuyIAPResource(int index)
    {
        switch (index)
        {
            case 1:AddADSkip();
                break;
            case 2:AddBuyResouce(61, 20, true);
                break;
            case 3:AddBuyResouce(61, 100, true);
                break;
            case -1:
                mTool.SetMessageBox(-8, 0, 0);//need item not exist
                break;
            default:
                break;
        }
    }
    private void GetNone() { }
    #endregion
    #region Buy Checker for Stone and gold
    /// <summary>
    /// Inventory space is checked first, so a full inventory shows message 0 before any price
    /// check. Stone uses CheckStoneResource with dParam.price, gold uses CheckCraftResource where a
    /// result of 1 means too little gold, and IAP returns without adding the item.
    /// </summary>
    private void AddBuyItem(int id, int num, MoneyType pType)
    {
        int empty = ItemManager.instance.CheckItemPosition(id, num);
        if (empty == -1)
        {
            mTool.SetMessageBox(0, 0, 0);//inven full
            return;
        }
        if (pType == MoneyType.Stone)
        {
            if (!ItemManager.instance.CheckStoneResource(dParam.price))
            {
                mTool.SetMessageBox(-9, 0, 0);//need more stone
                return;
            }
        }
        else if (pType == MoneyType.Gold)
        {
            int needType = ItemManager.instance.CheckCraftResource(0, 0, 0, 0, dParam.price);
            if (needType == 1)//need more gold
            {
                mTool.SetMessageBox(-1, 0, 0);
                return;
            }
        }
        else
        {
            return;
        }
        // Places num of id at the slot index that CheckItemPosition returned.
        ItemManager.instance.AddBuyItem(empty, id, num);
        mTool.SetMessageBox(id, num, 1);//from shop
    }

    private void AddBuyResouce(int id, int num, bool iap)
    {
        if (!iap)
        {
            int needType = ItemManager.instance.CheckCraftResource(0, 0, 0, 0, dParam.price);
            if (needType == 1)
            {
                mTool.SetMessageBox(-1, 0, 0);//need more gold
                return;
            }
            else if (dParam.id>20 && dParam.id<31)
            {
                bool check = ItemManager.instance.CheckPortionMax(dParam.id);
                if (check)
                {
                    ItemManager.instance.AddResource(ItemManager.ResourceType.Gold, dParam.price);
                    mTool.SetMessageBox(-6, 0, 0);                    
                    return;
                }
            }
        }
        ItemManager.ResourceType rType;
        int pType=0;
        // Potions 21, 22 and 23 pass their own id as the potion type, while 31 is a potion with
        // type 0. 61 is skill stone, 62 rebirth seed, and 71 to 74 the wind, fire, water and land
        // elements; any other id is gold. Example: BuyIAPResource(3) arrives here with id 61 and
        // adds 100 skill stone.
        switch (id)
        {
            case 21:rType = ItemManager.ResourceType.Portion;
                pType = 21;
                break;
            case 22:rType = ItemManager.ResourceType.Portion;
                pType = 22;
                break;
            case 23:rType = ItemManager.ResourceType.Portion;
                pType = 23;
                break;
            case 31:
                rType = ItemManager.ResourceType.Portion;
                break;
            case 61:rType = ItemManager.ResourceType.SkillStone;
                break;
            case 62:rType = ItemManager.ResourceType.RebirthSeed;
                break;
			case 71 : rType = ItemManager.ResourceType.EleWind;
				break;
			case 72 : rType = ItemManager.ResourceType.EleFire;
				break;
			case 73 : rType = ItemManager.ResourceType.EleWater;
				break;
			case 74 : rType = ItemManager.ResourceType.EleLand;
				break;
			default : rType = ItemManager.ResourceType.Gold;
                break;
        }
        ItemManager.instance.AddResource(rType, num, pType);
		// The resource is already granted at this point; only the message is skipped during the
		// first lobby visit or a restore.
		if (ConfigManager.instance.isFirstLoby)
			return;

		if (isRestore)
			return;
		
        // Gold is reported with message mode 2, every other resource with mode 1.
        if (rType == ItemManager.ResourceType.Gold)
        {
            mTool.SetMessageBox(id, num, 2);//from gold
        }
        else
        {
            mTool.SetMessageBox(id, num,1);//from item
        }
    }
    /// <summary>
    /// Grants dParam.num rebirth seeds for stone and reports them under id 62, the id AddBuyResouce
    /// maps to RebirthSeed.
    /// </summary>
    private void AddSeedItem()
    {
        if(!ItemManager.instance.CheckStoneResource(dParam.price))
        {
            mTool.SetMessageBox(-9, 0, 0);//show need stone
        }
        else
        {
            ItemManager.instance.AddResource(ItemManager.ResourceType.RebirthSeed, dParam.num, 0);
            mTool.SetMessageBox(62, dParam.num, 1);
        }
    }
    
    /// <summary>
    /// Food goes through AddBuyItem, so it needs a free inventory position and enough stone.
    /// </summary>
    private void AddFoodItem()
    {
        AddBuyItem(dParam.id, dParam.num, MoneyType.Stone);
    }
    private void ShowMeTheMoney()
    {
        if (!ItemManager.instance.CheckStoneResource(dParam.price))
        {
            mTool.SetMessageBox(-9, 0, 0);//show need stone
        }
        else
        {
            ItemManager.instance.AddResource(ItemManager.ResourceType.Gold, dParam.num, 0);
            mTool.SetMessageBox(1, dParam.num,2);
        }
    }

    /// <summary>
    /// After the upgrade every slot recalculates its price through RecalculratePrice.
    /// </summary>
    private void AddBuyInventory()
    {
        if (!ItemManager.instance.CheckStoneResource(dParam.price))
        {
            mTool.SetMessageBox(-9, 0, 0);//show need stone
        }
        else
        {
            ItemManager.instance.InvenUpgrade();
            mTool.SetMessageBox(-2, 0, 0);//show invenUp
            RecalculratePrice();
        }
    }

    /// <summary>
    /// On success records the current time as buyAutoTime and turns on option 0; no success message
    /// is shown here.
    /// </summary>
    private void AddBuyAutoControl()
    {
        int needType = ItemManager.instance.CheckCraftResource(0, 0, 0, 0, dParam.price);
        if (needType == 1)
        {
            mTool.SetMessageBox(-1, 0, 0);//show need gold
            return;
        }
        ConfigManager.instance.buyAutoTime = ConfigManager.instance.GetCurTime();
        ItemDataManager.instance.SetOption(0, true);
        RecalculratePrice();
    }

    /// <summary>
    /// Turns on option 1 without any price check; in this class it is reached from BuyIAPResource
    /// index 1.
    /// </summary>
    private void AddADSkip()
    {
        ItemDataManager.instance.SetOption(1, true);
        RecalculratePrice();
    }

    private void RecalculratePrice()
    {
        for (int i = 0; i < prodSlots.Count; i++)
        {
            prodSlots[i].GetComponent<ProductParam>().UpdatePrice();
        }
    }

    private void TempUpdate() { RecalculratePrice(); }
    #region UpdateTradeImage
    /// <summary>
    /// Copies ItemManager's counts into the header texts and sets the potion icon from the current
    /// portionType. In this class only Start calls it.
    /// </summary>
    public void UpdateTradeHeadup()
    {
        ItemManager iManager = ItemManager.instance;
        gold.text = iManager.gold.ToString();
        windEl.text = iManager.windElement.ToString();
        fireEl.text = iManager.fireElement.ToString();
        waterEl.text = iManager.waterElement.ToString();
        landEl.text = iManager.landElement.ToString();
        rZem.text = iManager.redZem.ToString();
        bZem.text = iManager.blueZem.ToString();
        hPortion.text = iManager.healPortion.ToString();
        portionImg.sprite = ItemDataManager.instance.LoadItemIcon(iManager.portionType, false);
        sStone.text = iManager.skillStone.ToString();
        rSeed.text = iManager.rebirthSeed.ToString();
    }
    #endregion
    #endregion
}
