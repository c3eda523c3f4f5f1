/*
 * Lets an item slot be dragged. Down shows a floating icon copied from the slot's item and blanks
 * the slot, Drag moves that icon with the pointer, DragEnd hands the drop point to the inventory's
 * Swap, and Up decides whether to open the item tip before hiding the icon and redrawing the slot.
 * Inventory slots place the icon at the raw mouse position, while other slots convert the mouse
 * position to a world point 10 units in front of the main camera. The isDrag flag links the calls:
 * Drag sets it, Down and DragEnd clear it, and Up reads it to tell a tap from a drag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemDrag : MonoBehaviour
{
    public Transform img;
    

    private Image emptyImg;
    private Slot slot;
    /// <summary>
    /// True once Drag has run since the last Down or DragEnd; Up shows the tip and reselects the
    /// slot only while it is false.
    /// </summary>
    private bool isDrag;

    void Start()
    {
        slot = GetComponent<Slot>();
        emptyImg = img.GetComponent<Image>();
    }

    public void Down()
    {
        isDrag = false;
        if (!slot.IsSlots()) return;
        img.gameObject.SetActive(true);
        
        // The slot's width is used for both axes, so the icon is square and as wide as the slot.
        float slotSize = slot.transform.GetComponent<RectTransform>().sizeDelta.x;
        
        // set icon ui size
        emptyImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, slotSize);
        emptyImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, slotSize);
        emptyImg.sprite = slot.ItemReturn().iconImage;

        if(slot.useType == Slot.UseType.Inventory)
        {
            img.transform.position = Input.mousePosition;
        }
        else // equipEnhance
        {
            Vector3 mousePoint = Input.mousePosition;
            mousePoint.z = 10f;
            img.transform.position = Camera.main.ScreenToWorldPoint(mousePoint);
        }

        // Blanks the slot while its item rides on the icon; Up puts the item's icon back with
        // UpdateInfo.
        slot.UpdateInfoSimple(true, slot.defaultImg);
        slot.itemSum.text = string.Empty;
        slot.levText.text = string.Empty;
    }

    // slot is dragged
    public void Drag()
    {
        // ItemSlot selected to use, not empty ?
        if (!slot.IsSlots()) return;

        isDrag = true; // drag !!!

        // Starting a drag clears any selected equip slot and resets the tip panel before the icon
        // follows the pointer.
        ItemManager.instance.inventory.DeselectEquipSlot();
        ItemManager.instance.inventory.tipPanel.GetComponent<TipPanel>().InitTipPanel();
        if(slot.useType == Slot.UseType.Inventory)
        {
            img.transform.position = Input.mousePosition;
        }
        else // equipEnhance
        {
            Vector3 mousePoint = Input.mousePosition;
            mousePoint.z = 10f;
            img.transform.position = Camera.main.ScreenToWorldPoint(mousePoint);
        }
    }

    // swap another empty slot
    public void DragEnd()
    {
        // ItemSlot selected to use, not empty ?
        if (!slot.IsSlots()) return;

        // drag end
        isDrag = false;
        
        if(slot.useType == Slot.UseType.Inventory)
        {
            // For inventory slots the icon already sits at the pointer in screen terms, so its own
            // position is passed as the drop point.
            ItemManager.instance.inventory.Swap(slot, img.transform.position);
        }
        else // equipEnhance
        {
            Vector3 mousePoint = Input.mousePosition;
            mousePoint.z = 10f;
            ItemManager.instance.inventory.Swap(slot, Camera.main.ScreenToWorldPoint(mousePoint));
        }
    }

    public void Up()
    {
        if(slot.equipType != Slot.EquipType.NotUse && !isDrag)
        {
            // For slots with an equip type, a release without a drag also calls
            // FindSourceItemLoby, and it does so before the empty-slot check below.
            ItemManager.instance.FindSourceItemLoby(slot);
        }       

        // ItemSlot selected to use, not empty ?
        if (!slot.IsSlots())
        {
            ItemManager.instance.inventory.InitTip();
            return;
        }
        // if not swap, invoke tip panel
        if (!isDrag)
        {
            ItemManager.instance.inventory.UseTip(img, slot);
            ItemManager.instance.inventory.ReselectItemSlot(slot);
        }

        // when up, init icon position
        img.gameObject.SetActive(false);
        slot.UpdateInfo(true, slot.ItemReturn().iconImage);
    }
}
