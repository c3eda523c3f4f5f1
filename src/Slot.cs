/*
 * Holds one inventory, lobby or equipment cell: a stack of ItemParams references, an item count,
 * an equip capacity and stat, and an enhancement level derived from accumulated experience. Items
 * enter through AddItem, the AddInit loaders or InitEquipItem and leave through ItemUse or
 * ItemDelete. Each change refreshes the base sprite, icon and text through UpdateInfo or
 * SetSlotTxt, and UpdateInfo also tells ItemManager to refresh the lobby or main inventory and any
 * current equipment view. AddExpCal spends one point of equipCap for 4 experience, and CalExp maps
 * the total onto a cubic tier curve with a random chance of jumping to the next tier, raising
 * levUpEvent or enchantEvent for listeners such as TipPanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Slot : MonoBehaviour
{
    /// <summary>
    /// Inventory is an alias of Main, so the two compare equal; only Loby makes UpdateInfo refresh
    /// the lobby inventory instead of the main one.
    /// </summary>
    public enum UseType
    {
        Main = 0,
        Loby = 1,
        Inventory = Main,   // 화면(스크린) 캔버스 슬롯 = Main
    }

    /// <summary>
    /// Inven and its alias NotUse mark a plain inventory slot; any other value is an equipment
    /// cell, which shows emptyBase when empty.
    /// </summary>
    public enum EquipType
    {
        Inven = 0,
        WeaponFirst,
        WeaponSecond,
        Head,
        Costume,
        Boots,
        Glove,
        Necklace,
        Ring,
        NotUse = Inven,     // 장비칸이 아닌 인벤 슬롯
    }

    public UseType useType;

    public EquipType equipType;

    /// <summary>
    /// Each Push in this class stores the same ItemParams component of this GameObject, so Peek
    /// returns it at any depth and the stack's count does not track the number of items; itemCount
    /// does.
    /// </summary>
    public Stack<ItemParams> slot;
    private ItemParams slotParam;

    public Text itemSum;
    public Text levText;

    public Sprite defaultImg;

    private Image slotBase;
    public Sprite emptyBase;
    private Sprite fillBase;

    public Image selectFrame;

    public bool isSelected;

    [System.NonSerialized]
    public int invenPos;

    private Image itemImg;
    [System.NonSerialized]
    public int itemCount;
    [System.NonSerialized]
    public int equipCap;
    [System.NonSerialized]
    public int equipStat;
    [System.NonSerialized]
    public int itemLev;

    /// <summary>
    /// sumExp is the running total, curExp and nextExp the progress within the current tier, and
    /// preProgress the curExp/nextExp ratio from before the last CalExp, which TipPanel uses to
    /// draw the gain.
    /// </summary>
    public float preProgress;
    public int curExp;
    public int nextExp;
    public int sumExp;

    private bool slotFilled;

    /// <summary>
    /// CalExp raises levUpEvent when a gain lifts itemLev and enchantEvent when it does not.
    /// </summary>
    [System.NonSerialized]
    public UnityEvent levUpEvent = new UnityEvent();
    [System.NonSerialized]
    public UnityEvent enchantEvent = new UnityEvent();

    public ItemParams ItemReturn()
    {
        return slot.Peek();
    }

    public bool HasRoom()
    {
        // True while the stack has room for another item; needs a non-empty
        // stack or Peek throws.
        return ItemReturn().maxCount > itemCount;
    }

    public bool IsSlots()
    {
        return slotFilled;
    }

    public void SetSlots(bool slotFilled)
    {
        this.slotFilled = slotFilled;
    }

    // Use this for initialization
    void Start()
    {
        invenPos = -1;   //로비에 있는 슬롯들만, 순서를 저장하고 있다.

        slot = new Stack<ItemParams>();
        slotParam = GetComponent<ItemParams>();

        slotFilled = false;
        selectFrame.enabled = false;
        isSelected = false;
        itemSum.text = string.Empty;
        levText.text = string.Empty;
        itemCount = 0;
        equipCap = 0;
        itemLev = 0;
        // The count text is sized to half the parent's width, so an 80-wide slot gets font size
        // 40.
        float slotSize = itemSum.transform.parent.GetComponent<RectTransform>().sizeDelta.x;
        itemSum.fontSize = (int)(slotSize * 0.5f);

        slotBase = GetComponent<Image>();
        fillBase = slotBase.sprite;
        // The icon is the first child's Image; slotBase is this object's own Image, whose starting
        // sprite is kept as fillBase.
        itemImg = transform.GetChild(0).GetComponent<Image>();
    }

    /// <summary>
    /// Adds one item: it re-initializes the shared ItemParams, increments itemCount, takes equipCap
    /// from maxCap and gets equipStat from ItemManager. Stackable items (maxCount above zero) have
    /// no level; others start from 0 experience, which CalExp places at tier 1.
    /// </summary>
    public void AddItem(int _id)
    {
        slotParam.id = _id;
        slotParam.Init();
        slot.Push(slotParam);
        
        itemCount += 1;
        equipCap = slotParam.maxCap;
        equipStat = ItemManager.instance.CalEquipStat(slotParam.statType, slotParam.statSeed);
        if (slotParam.maxCount > 0)
        {
            itemLev = 0;
        }
        else
        {
            InitLevelCal(0);
        }

        UpdateInfo(true, slotParam.iconImage);
    }

    public void AddInitItem(bool isLast, int id, int count, int exp, int stat)
    {
        if (id != 0)
        {
            slotParam.id = id;
            slotParam.Init();
            slot.Push(slotParam);

            // Ids 101 to 4500 hold a single item and the count argument becomes equipCap; other
            // ids use count as the stack size with no cap or stat.
            if(id > 100 && id < 4501)
            {
                equipCap = count;
                equipStat = stat;
                itemCount = 1;
            }
            else
            {
                itemCount = count;
                equipCap = 0;
                equipStat = 0;
            }
            if (slotParam.maxCount > 0)
            {
                itemLev = 0;
            }
            else
            {
                InitLevelCal(exp);
            }

            slotFilled = true;

            itemImg.sprite = ItemReturn().iconImage;

            SetSlotTxt();
        }

        // UpdateInventory runs only on the last slot of a batch load, so the inventory refreshes
        // once per load.
        if (isLast)
        {
            ItemManager.instance.UpdateInventory();
        }
    }

    public void AddInitItemLoby(bool isLast, int id, int count, int exp, int pos, int stat)
    {
        // invenPos is recorded even when id is 0, so empty lobby slots keep their position too.
        invenPos = pos;
        if (id != 0)
        {   
            slotParam.id = id;
            slotParam.Init();
            slot.Push(slotParam);

            if (id > 100 && id < 4501)
            {
                itemCount = 1;
                equipCap = count;
                equipStat = stat;
            }
            else
            {
                itemCount = count;
                equipCap = 0;
                equipStat = 0;
            }
            if (slotParam.maxCount > 0)
            {
                itemLev = 0;
            }
            else
            {
                InitLevelCal(exp);
            }

            slotFilled = true;

            itemImg.sprite = ItemReturn().iconImage;

            SetSlotTxt();
        }

        if (isLast)
        {
            ItemManager.instance.UpdateInventory();
        }
    }

    public void InitNewSlot(int id)
    {
        slotParam.id = id;
        slotParam.Init();
        slot.Push(slotParam);
    }

    public void AddCount()
    {
        itemCount += 1;
        UpdateInfo(true, ItemReturn().iconImage);
    }

    /// <summary>
    /// A nonzero id clears the stack first, so it holds one entry; id 0 empties the slot and shows
    /// emptyBase and defaultImg. Unlike UpdateInfo, this path refreshes only the current equipment
    /// view, and only on the last slot.
    /// </summary>
    public void InitEquipItem(bool isLast, int id, int exp, int cap, int stat)
    {
        if (id != 0)
        {
            slot.Clear();
            slotParam.id = id;
            slotParam.Init();
            slot.Push(slotParam);

            itemCount = 1;
            equipCap = cap;
            equipStat = stat;

            slotFilled = true;

            itemImg.sprite = ItemReturn().iconImage;
            InitLevelCal(exp);

            SetSlotTxt();
        }
        else
        {
            itemCount = 0;
            equipCap = 0;
            equipStat = 0;

            if(slot.Count != 0)
                slot.Pop();

            slotFilled = false;
            slotBase.sprite = emptyBase;
            itemImg.sprite = defaultImg;
            levText.text = string.Empty;
        }

        itemSum.text = string.Empty;

        if (isLast)
        {
            if(ItemManager.instance.curEquipParam != null)
                ItemManager.instance.curEquipParam.UpdateEquipment();
        }
    }

    private void SetSlotTxt()
    {
        // The count shows only above 1 and the level only from 2 up, so a single level-1 item
        // shows no text; level 10 reads Max and level 5 reads +5.
        if (itemCount > 1)
        {
            itemSum.text = itemCount.ToString();
        }
        else
        {
            itemSum.text = string.Empty;
        }

        if (itemLev == 10)
        {
            levText.text = "Max";
        }
        else if (itemLev > 1)
        {
            levText.text = "+" + itemLev;
        }
        else
        {
            levText.text = string.Empty;
        }
    }

    /// <summary>
    /// When the count reaches zero the top stack entry is popped and the slot is redrawn empty with
    /// defaultImg.
    /// </summary>
    public void ItemUse()
    {
        if(!slotFilled)
        {
            return;
        }

        itemCount -= 1;

        if (itemCount > 0)
        {
            UpdateInfo(true, ItemReturn().iconImage);
        }
        else
        {
            slot.Pop();
            UpdateInfo(false, defaultImg);
        }
    }
    
    public void ItemSelected(bool select)
    {
        selectFrame.enabled = select;
        isSelected = select;
    }

    /// <summary>
    /// After this the stack is empty, so ItemReturn must not be called until an item is added
    /// again, since Peek on an empty stack throws.
    /// </summary>
    public void ItemDelete()
    {
        itemCount = 0;
        equipCap = 0;
        equipStat = 0;
        itemLev = 0;
        slot.Clear();
        slotParam.id = 0;
        UpdateInfo(false, defaultImg);
    }

    /// <summary>
    /// Lobby slots update their own lobby entry and others the whole inventory; the equipment view
    /// is redrawn whenever one is current.
    /// </summary>
    public void UpdateInfo(bool slotFilled, Sprite sprite)
    {
        this.slotFilled = slotFilled;

        // Only equipment cells switch to emptyBase when empty; inventory cells keep fillBase
        // either way.
        if(equipType != EquipType.Inven && !slotFilled)
        {
            slotBase.sprite = emptyBase;
        }
        else
        {
            slotBase.sprite = fillBase;
        }
        itemImg.sprite = sprite;

        SetSlotTxt();

        if (useType == UseType.Loby)
        {
            ItemManager.instance.UpdateLobyInven(this);
        }
        else
        {
            ItemManager.instance.UpdateInventory();
        }

        if (ItemManager.instance.curEquipParam != null)
        {
            ItemManager.instance.curEquipParam.UpdateEquipment();
        }
    }

    /// <summary>
    /// Same visual refresh as UpdateInfo, without any ItemManager notification.
    /// </summary>
    public void UpdateInfoSimple(bool slotFilled, Sprite sprite)
    {
        this.slotFilled = slotFilled;

        if (equipType != EquipType.Inven && !slotFilled)
        {
            slotBase.sprite = emptyBase;
        }
        else
        {
            slotBase.sprite = fillBase;
        }
        itemImg.sprite = sprite;

        SetSlotTxt();
    }

    /// <summary>
    /// Rebuilds the tier, curExp and nextExp from a stored total, with no random bonus and no
    /// events.
    /// </summary>
    public void InitLevelCal(int exp)
    {
        sumExp = CalExp(exp, false);
    }

    public void AddExpCal()
    {
        // With equipCap at 0 nothing changes.
        if (equipCap < 1)
        {
            return;
        }

        equipCap -= 1;
        sumExp += 4;

        sumExp = CalExp(sumExp, true);
    }

    /// <summary>
    /// Tier thresholds are 2(i³ − i)/3: 0, 4, 16, 40, 80, 140, 224, 336, 480, 660 and 880 for i = 1
    /// to 11, and the tier is one less than the first threshold above exp. For exp 50 that
    /// threshold is 80 at i = 5, giving tier 4, curExp 10 and nextExp 40.
    /// </summary>
    private int CalExp(int exp, bool add)
    {
        preProgress = (float)curExp / nextExp;
        var tierLev = 10;
        for (int i = 1; i < 12; i++)
        {
            var requiredExp = (2 * (Mathf.Pow(i, 3) - i) / 3);

            // With exp at or above the i = 11 threshold (880), which a bonus roll at tier 10 reaches,
            // no break happens, so the tier stays at the top (10, "Max") and curExp and nextExp
            // keep their old values.
            if (requiredExp > exp)
            {
                tierLev = i - 1;
                var currentExp = (2 * (Mathf.Pow(i-1, 3) - (i-1)) / 3);
                curExp = exp - (int)currentExp;
                nextExp = (int)requiredExp - (int)currentExp;
                break;
            }
        }

        if(add)
        {
            // The chance is 54 − 4·tier out of 200: 50 (25%) at tier 1 down to 14 (7%) at tier 10.
            // A hit adds the rest of the tier, so exp lands on the next threshold and the loop
            // below starts the next tier with curExp 0.
            var bonusChance = 50 - (tierLev * 5) + tierLev + 4;
            var luckyNum = Random.Range(1, 201);
            if (bonusChance >= luckyNum)
            {
                exp += nextExp - curExp;
                sumExp = exp;

                for (int i = 1; i < 12; i++)
                {
                    var requiredExp = (2 * (Mathf.Pow(i, 3) - i) / 3);
                    if (requiredExp > exp)
                    {
                        tierLev = i - 1;
                        var currentExp = (2 * (Mathf.Pow(i - 1, 3) - (i - 1)) / 3);
                        curExp = exp - (int)currentExp;
                        nextExp = (int)requiredExp - (int)currentExp;
                        break;
                    }
                }
            }

            if (tierLev > itemLev)
            {
                itemLev = tierLev;
                levUpEvent.Invoke();
                // The level-up shake needs a CameraControl component on the main camera.
                Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.2f, 0.2f);
            }
            else
            {
                enchantEvent.Invoke();
            }
            
            UpdateInfo(true, ItemReturn().iconImage);
        }
        else
        {
            itemLev = tierLev;
        }
        // AddExpCal stores this total, bonus included, as sumExp.
        return exp;
    }

    /// <summary>
    /// Level 1 returns 1 and other levels ceil(lev^2.1 + 8·lev + 100)/100, so level 2 gives 1.21,
    /// level 10 gives 3.06 and level 0 gives 1.
    /// </summary>
    public float ItemPerformance()
    {
        if(itemLev == 1)
        {
            return 1f;
        }
        else
        {
            return Mathf.Ceil(Mathf.Pow(itemLev, 2.1f) + (itemLev * 8) + 100) * 0.01f;
        }
    }
}
