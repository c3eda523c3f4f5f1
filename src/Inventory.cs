/*
 * Builds a grid of inventory slots at runtime and moves items between it and a list of equip
 * slots, which come from EquipPanel in Main mode or CrewControl in Loby mode. Awake sizes the grid
 * from useType and ItemManager.invenUpgrade, clones OriginSlot for every cell and links equipSlot;
 * in Main mode it also schedules ItemManager.InitInventory. The public Swap finds the drop target
 * with NearDisSlot, then merges stacks, exchanges items, or moves an item into an equip slot after
 * checking its type against curEquipParam. The private Swap copies one slot's item data into
 * another and clears the source. Selection highlighting is kept across both lists, and in Loby
 * mode it is mirrored into CrewControl.curEquipSlot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Inventory : MonoBehaviour
{
    public UseType useType;
    public Transform activePos;
    private Vector3 originPos;
    public enum UseType
    {
        Main,
        Loby
    };
    /// <summary>
    /// Filled by Awake in row-major order, so index = row × columns + column.
    /// </summary>
    public List<GameObject> AllSlot;
    public GameObject equipBase;
    public GameObject crewControl;
    /// <summary>
    /// Holds the same list object as EquipPanel.AllSlot or CrewControl.AllSlot, not a copy.
    /// </summary>
    [HideInInspector] public List<GameObject> equipSlot;
    public RectTransform InvenRect;
    public GameObject OriginSlot;
    public GameObject OriginShortCut;
    public GameObject tipPanel;
    /// <summary>
    /// Also serves as the largest drop distance that NearDisSlot accepts.
    /// </summary>
    public float slotSize;
    public float slotGap;
    private int slotCountX;
    private int slotCountY = 5;
    float InvenWidth;
    float InvenHeight;
    float EmptySlot;

    void Awake()
    {
        if (useType == UseType.Loby)
        {
            slotCountX = 2;
            slotCountY = 4;
            originPos = this.transform.position;
        }
        else
        {
            // Main mode uses 5 rows and 2 to 8 columns: for example, an invenUpgrade of 3 gives 4
            // columns and 20 slots. Values above 7 still give 8 columns.
            slotCountX = Mathf.Clamp(ItemManager.instance.invenUpgrade, 1, 7) + 1;
        }
        // The capacity is fixed here, before the notch reshaping, so the slot count does not
        // change.
        int slotCapacity = slotCountX * slotCountY;

        //-------notch 이슈당
        if(useType == UseType.Main && UIManager.instance.isNotch)
        {
            // Example: a capacity of 20 becomes 4 rows of 6 columns. Creation stops at 20, so the
            // last row holds only 2 slots.
            slotCountY = 4;
            slotCountX = slotCapacity / 4 + 1;
        }

        // Each axis is cells × (size + gap) plus one extra gap, for example 4 × (100 + 10) + 10 =
        // 450.
        InvenWidth = slotCountX * slotSize + slotCountX * slotGap + slotGap;
        InvenHeight = slotCountY * slotSize + slotCountY * slotGap + slotGap;
        InvenRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, InvenWidth);
        InvenRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, InvenHeight);
        if (useType == UseType.Main)
        {
            this.GetComponentInParent<MovePanel>().invenWidth = InvenWidth;
        }

        int count = 0;
        for (int i = 0; i < slotCountY; i++)
        {
            for (int j = 0; j < slotCountX; j++)
            {
                // Count is raised before the test, so creation stops at the cell after the
                // capacity. The break leaves only the inner loop, so every later row also stops at
                // its first cell.
                count++;
                if (slotCapacity < count)
                {
                    break;
                }
                GameObject slot = Instantiate(OriginSlot, transform);
                RectTransform rt = slot.GetComponent<RectTransform>();
                slot.name = "slot_" + i.ToString() + "_" + j.ToString();
                // Cell (i, j) sits at x = size × j + gap × (j + 1) and goes downward by the same
                // rule for y. For example, with size 100 and gap 10, j = 1 gives x = 120.
                rt.localPosition = new Vector3(slotSize * j + slotGap * (j + 1), -(slotSize * i + slotGap * (i + 1)));
                rt.localScale = Vector3.one;
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, slotSize);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, slotSize);
                slot.GetComponent<Slot>().equipType = Slot.EquipType.Inven;
                AllSlot.Add(slot);
            }
        }

        EmptySlot = AllSlot.Count;
        if (useType == UseType.Loby)
        {
            equipSlot = crewControl.GetComponent<CrewControl>().AllSlot;
        }
        else
        {
            equipSlot = equipBase.GetComponent<EquipPanel>().AllSlot;
            // Invoke calls Init by its string name 0.1 s later, after the grid above already
            // exists. Renaming Init would stop this call without a compile error.
            Invoke("Init", 0.1f);
        }
    }
    void Init()
    {
        ItemManager.instance.InitInventory();
    }
    /// <summary>
    /// Two passes. First it adds one to an occupied slot that has the same ID and room, but only
    /// for IDs below 101 or above 4500; IDs 101 to 4500 always take a new slot. Then it uses the
    /// first empty slot, or returns false when every slot is occupied.
    /// </summary>
    public bool AddItem(ItemParams item)
    {
        int count = AllSlot.Count;
        for (int i = 0; i < count; i++)
        {
            Slot thisSlot = AllSlot[i].GetComponent<Slot>();
            if (!thisSlot.IsSlots())
            {
                continue;
            }
            if (thisSlot.ItemReturn().id == item.id)
            {
                if(thisSlot.HasRoom())
                {
                    if (item.id < 101 || item.id > 4500)
                    {
                        thisSlot.AddCount();
                        return true;
                    }
                }
            }
        }
        for (int i = 0; i < count; i++)
        {
            Slot thisSlot = AllSlot[i].GetComponent<Slot>();
            if (thisSlot.IsSlots())
            {
                continue;
            }
            thisSlot.AddItem(item.id);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Only the last index, for example 19 out of 20, passes true. The call throws when num is
    /// outside the grid.
    /// </summary>
    public void InitInvenSlot(int num, int id, int count, int exp, int stat)
    {
        Slot slot = AllSlot[num].GetComponent<Slot>();
        if (AllSlot.Count == num + 1)
        {
            slot.AddInitItem(true, id, count, exp, stat);
        }
        else
        {
            slot.AddInitItem(false, id, count, exp, stat);
        }
    }
    public void InitEmptySlot(int num)
    {
        Slot slot = AllSlot[num].GetComponent<Slot>();
        if (AllSlot.Count == num + 1)
        {
            slot.AddInitItem(true, 0,0,0,0);
        }
        else
        {
            slot.AddInitItem(false, 0, 0,0,0);
        }
    }


    /// <summary>
    /// Consumes from the first occupied slot with this ID and returns the item's value, which is
    /// read before ItemUse changes the slot. It returns 0 when no slot matches, which cannot be
    /// told apart from an item whose value is 0.
    /// </summary>
    public int UseItem(int id)
    {
        int count = AllSlot.Count;
        for (int i = 0; i < count; i++)
        {
            Slot thisSlot = AllSlot[i].GetComponent<Slot>();
            if (!thisSlot.IsSlots())
            {
                continue;
            }
            if (thisSlot.ItemReturn().id == id)
            {
                int value = thisSlot.ItemReturn().value;
                thisSlot.ItemUse();
                return value;
            }
        }
        return 0;
    }
    /// <summary>
    /// Measures from each slot's first child on the x and y axes only. An equip slot wins only when
    /// it is strictly closer than the best inventory slot, so a tie keeps the inventory slot.
    /// </summary>
    public Slot NearDisSlot(Vector3 Pos)
    {
        float min = 10000.0f;
        int index = -1;
        bool isEquip = false;
        int myCount = AllSlot.Count;
        int eqCount = equipSlot.Count;
        for (int i = 0; i < myCount; i++)
        {
            Vector2 slotPos = AllSlot[i].transform.GetChild(0).position;
            float dis = Vector2.Distance(slotPos, Pos);
            if (dis < min)
            {
                min = dis;
                index = i;
            }
        }
        for (int i = 0; i < eqCount; i++)
        {
            Vector2 slotPos = equipSlot[i].transform.GetChild(0).position;
            float dis = Vector2.Distance(slotPos, Pos);
            if (dis < min)
            {
                min = dis;
                index = i;
                isEquip = true;

            }
        }
        // Example: with a slotSize of 100, a nearest slot at distance 80 is returned, while one at
        // 120 yields null and the drop is rejected.
        if (min > slotSize)
        {
            return null;
        }
        if (!isEquip)
        {
            return AllSlot[index].GetComponent<Slot>();
        }
        else
        {
            return equipSlot[index].GetComponent<Slot>();
        }
    }
    public void Swap(Slot slot, Vector3 Pos)
    {
        Slot willFill = NearDisSlot(Pos);
        PlayerParams param = ItemManager.instance.curEquipParam;
        if (willFill == null)
        {
            ReselectItemSlot(slot);
            return;
        }
        // A drop back onto the same slot, or onto an inactive one such as a hidden second-weapon
        // slot, is treated as cancelled and the icon is refreshed.
        if (slot == willFill || !willFill.gameObject.activeSelf)
        {
            ReselectItemSlot(slot);
            Debug.Log("=====check same");
            slot.UpdateInfoSimple(true, slot.ItemReturn().iconImage);//remove a item from tool slot, refresh
            return;
        }

        Slot.EquipType slotType = slot.GetComponent<Slot>().equipType;

        Slot.EquipType fillType = willFill.GetComponent<Slot>().equipType;

        if (slotType == Slot.EquipType.Inven && fillType == Slot.EquipType.Inven)
        {
            //------------inven -> inven

            if (!willFill.IsSlots() )
            {
                Swap(willFill, slot);
                ReselectItemSlot(willFill);
                return;
            }
            else 
            {

                // Stacking follows the same ID ranges as AddItem. Example with a maximum of 99: 60
                // + 30 fits, so the target becomes 90 and the source is deleted. For 60 + 50, the
                // target is filled to 99 and the source keeps 50 − 39 = 11.
                if (willFill.ItemReturn().id < 101 || willFill.ItemReturn().id > 4500)
                {

                    if (willFill.ItemReturn().id == slot.ItemReturn().id)
                    {
                        int max = willFill.ItemReturn().maxCount;
                        // A target that is already full falls through to a plain exchange below.
                        if (max != willFill.itemCount)
                        {
                            if (willFill.itemCount + slot.itemCount <= max)
                            {
                                willFill.itemCount = willFill.itemCount + slot.itemCount;
                                willFill.UpdateInfo(true, willFill.ItemReturn().iconImage);
                                slot.ItemDelete();
                                return;
                            }
                            slot.itemCount -= max - willFill.itemCount;
                            slot.UpdateInfo(true, slot.ItemReturn().iconImage);
                            willFill.itemCount = max;
                            willFill.UpdateInfo(true, willFill.ItemReturn().iconImage);
                            ReselectItemSlot(willFill);
                            return;
                        }
                    }
                }
                // Exchange: the source data is saved, the target's item is moved into the source
                // (which clears the target), and then the saved data is written into the target.
                // Without the saved copy, the source's item would be lost.
                int count = slot.itemCount;
                int cap = slot.equipCap;
                int stat = slot.equipStat;
                int exp = slot.sumExp;
                int id = slot.ItemReturn().id;
                Swap(slot, willFill);
                willFill.itemCount = count;
                willFill.equipCap = cap;
                willFill.equipStat = stat;
                willFill.sumExp = exp;
                willFill.InitNewSlot(id);
                willFill.InitLevelCal(exp);
                willFill.UpdateInfo(true, willFill.ItemReturn().iconImage);
                ReselectItemSlot(willFill);
                return;
            }
        }
        else
        {
            //----------fill is equip
            if (!willFill.IsSlots())
            {
                bool isCorrectParam = false;
                if (fillType == Slot.EquipType.Inven)
                {
                    // When the first weapon leaves and the character has no second-weapon type,
                    // the second-weapon slot is hidden.
                    if(slot.equipType == Slot.EquipType.WeaponFirst && param.weaponSecond == ItemParams.ItemType.NotEquip)
                    {
                        equipSlot[1].SetActive(false);
                    }
                    Swap(willFill, slot);
                    isCorrectParam = true;
                }
                else //======check param
                {
                    // Weapon, head and costume slots must match the current character's allowed
                    // item types. Glove, boots, necklace and ring slots accept only their own
                    // fixed type.
                    switch (fillType)
                    {
                        case Slot.EquipType.WeaponFirst:
                            if (param.weaponFirst == slot.ItemReturn().itemType)
                            {
                                if (param.weaponSecond == ItemParams.ItemType.NotEquip)
                                {
                                    equipSlot[1].SetActive(false);
                                }
                                Swap(willFill, slot);
                                isCorrectParam = true;
                            }
                            break;
                        case Slot.EquipType.WeaponSecond:
                            if (param.weaponSecond == slot.ItemReturn().itemType)
                            {
                                Swap(willFill, slot);
                                isCorrectParam = true;
                            }
                            break;
                        case Slot.EquipType.Head:
                            if (param.head == slot.ItemReturn().itemType)
                            {
                                Swap(willFill, slot);
                                isCorrectParam = true;
                            }
                            break;
                        case Slot.EquipType.Costume:
                            if (param.costume == slot.ItemReturn().itemType)
                            {
                                Swap(willFill, slot);
                                isCorrectParam = true;
                            }
                            break;
                        case Slot.EquipType.Glove:
                            if (slot.ItemReturn().itemType == ItemParams.ItemType.Glove)
                            {
                                Swap(willFill, slot);
                                isCorrectParam = true;
                            }
                            break;
                        case Slot.EquipType.Boots:
                            if (slot.ItemReturn().itemType == ItemParams.ItemType.Boots)
                            {
                                Swap(willFill, slot);
                                isCorrectParam = true;
                            }
                            break;
                        case Slot.EquipType.Necklace:
                            if (slot.ItemReturn().itemType == ItemParams.ItemType.Necklace)
                            {
                                Swap(willFill, slot);
                                isCorrectParam = true;
                            }
                            break;
                        case Slot.EquipType.Ring:
                            if (slot.ItemReturn().itemType == ItemParams.ItemType.Ring)
                            {
                                Swap(willFill, slot);
                                isCorrectParam = true;
                            }
                            break;
                    }
                }

                // On a rejected drop, the source keeps its item and its icon is redrawn. The
                // message is shown only in Main mode.
                if (!isCorrectParam)
                {
                    slot.UpdateInfo(true, slot.ItemReturn().iconImage);
                    if (useType == UseType.Main)
                    {
                        UIManager.instance.ShowMessage(7);
                    }
                }
                else
                {

                    
                    ReselectItemSlot(willFill);

                }
                return;
            }
            else //--------there is a equip
            {
                //----------compare param
                if (slot.ItemReturn().itemType != willFill.ItemReturn().itemType)
                {
                    slot.UpdateInfo(true, slot.ItemReturn().iconImage);

                    if (useType == UseType.Main)
                    {
                        UIManager.instance.ShowMessage(7);
                    }
                    return;
                }
                int count = slot.itemCount;
                int cap= slot.equipCap;
                int stat = slot.equipStat;
                int exp = slot.sumExp;
                int id = slot.ItemReturn().id;
                Swap(slot, willFill);
                willFill.itemCount = count;
                willFill.equipCap =cap;
                willFill.equipStat = stat;
                willFill.sumExp =exp;
                willFill.InitNewSlot(id);
                willFill.InitLevelCal(exp);
                willFill.UpdateInfo(true, willFill.slot.Peek().iconImage);
                ReselectItemSlot(willFill);
            }

        }
    }
    /// <summary>
    /// Every field of willEmpty is read before anything is cleared, and willFill's icon is taken
    /// from willEmpty while it still holds the item. A null willFill only clears willEmpty, leaving
    /// ID 0, zero counters and the default image.
    /// </summary>
    void Swap(Slot willFill, Slot willEmpty)
    {

        int count = willEmpty.itemCount;
        int emCap = willEmpty.equipCap;
        int emStat = willEmpty.equipStat;
        int emExp = willEmpty.sumExp;
        int id = willEmpty.ItemReturn().id;
        if (willFill != null)
        {
            willFill.slot.Clear();
            willFill.itemCount = count;
            willFill.equipCap = emCap;
            willFill.equipStat = emStat;
            willFill.sumExp = emExp;
            willFill.InitNewSlot(id);
            willFill.InitLevelCal(emExp);
            willFill.UpdateInfo(true, willEmpty.ItemReturn().iconImage);
        }
        willEmpty.slot.Clear();
        willEmpty.itemCount = 0;
        willEmpty.equipCap = 0;
        willEmpty.equipStat = 0;
        willEmpty.sumExp = 0;
        willEmpty.GetComponent<ItemParams>().id = 0;
        willEmpty.InitLevelCal(0);
        willEmpty.UpdateInfo(false, willEmpty.defaultImg);
    }

    /// <summary>
    /// In Loby mode, the crew's current equip slot is cleared unless the tipped slot is one of the
    /// equip slots.
    /// </summary>
    public void UseTip(Transform img, Slot slot)
    {
        tipPanel.GetComponent<TipPanel>().img.sprite = img.GetComponent<Image>().sprite;
        tipPanel.GetComponent<TipPanel>().type = slot.ItemReturn().itemType;
        tipPanel.GetComponent<TipPanel>().UseTipPanel(slot, true);
        if (useType == UseType.Loby)
        {
            bool isEquipSlot = false;
            for (int i = 0; i < equipSlot.Count; i++)
            {
                if (equipSlot[i].GetComponent<Slot>() == slot)
                {
                    isEquipSlot = true;
                    break;
                }
            }
            if (!isEquipSlot)
            {
                crewControl.GetComponent<CrewControl>().curEquipSlot = null;
            }
        }

    }
    public void InitTip()
    {
        tipPanel.GetComponent<TipPanel>().InitTipPanel();
        if (useType == UseType.Loby)
        {
            crewControl.GetComponent<CrewControl>().curEquipSlot = null;
            crewControl.GetComponent<CrewControl>().UpdateSpecInfo(true);
        }
    }
    /// <summary>
    /// Clears the highlight in both the inventory and the equip lists, then resets the tip.
    /// </summary>
    public void DeselectEquipSlot()
    {
        for (int i = 0; i < AllSlot.Count; i++)
        {
            AllSlot[i].GetComponent<Slot>().ItemSelected(false);
        }
        for(int i =0;i< equipSlot.Count;i++)
        {
            equipSlot[i].GetComponent<Slot>().ItemSelected(false);
        }

        if (useType == UseType.Loby)
        {
            crewControl.GetComponent<CrewControl>().curEquipSlot = null;
            crewControl.GetComponent<CrewControl>().UpdateSpecInfo(true);
        }
        tipPanel.GetComponent<TipPanel>().InitTipPanel();
    }
    /// <summary>
    /// Exactly the given slot stays highlighted. A slot found in neither list leaves every slot
    /// unhighlighted.
    /// </summary>
    public void ReselectItemSlot(Slot slot)
    {
        for (int i = 0; i < AllSlot.Count; i++)
        {
            if (AllSlot[i].GetComponent<Slot>() == slot)
            {
                slot.ItemSelected(true);
            }
            else
            {
                AllSlot[i].GetComponent<Slot>().ItemSelected(false);
            }
        }
        for (int i = 0; i < equipSlot.Count; i++)
        {
            if (equipSlot[i].GetComponent<Slot>() == slot)
            {
                slot.ItemSelected(true);
                if (useType == UseType.Loby)
                {
                    crewControl.GetComponent<CrewControl>().curEquipSlot = slot;
                }
            }
            else
            {
                equipSlot[i].GetComponent<Slot>().ItemSelected(false);
            }
        }
    }
    /// <summary>
    /// Highlights every other occupied inventory slot whose type matches, skipping mySlot. It does
    /// not clear earlier highlights and does not scan the equip slots.
    /// </summary>
    public bool FindSourceItem(ItemParams.ItemType type, Slot mySlot)
    {
        bool isExist = false;
        for (int i = 0; i < AllSlot.Count; i++)
        {
            Slot slot = AllSlot[i].GetComponent<Slot>();
            if (!slot.IsSlots())
            {
                continue;
            }
            if (slot.ItemReturn().itemType == type)
            {
                if (slot == mySlot)
                {
                    continue;
                }
                slot.ItemSelected(true);
                isExist = true;
            }
        }
        return isExist;
    }
    /// <summary>
    /// Switches between activePos and the world position recorded in Awake in Loby mode.
    /// </summary>
    public void SetLobyInvenPosition(bool isRun)
    {
        if(isRun)
        {
            transform.position = activePos.position;
        }
        else
        {
            transform.position = originPos;
        }
    }

    public void EnchantItem(int exp, int lev)
    {

    }

}
