/*
 * A shop entry component that fills in its price and amount label one second after it starts, with
 * the product kind choosing the pricing rule. Start sets an optional localized tag, then schedules
 * UpdatePrice by name through Invoke, so renaming that method breaks the call without a compile
 * error. UpdatePrice reads shared singletons for item prices, the inventory upgrade level, a level
 * value, purchase flags and remaining auto time. It may also clear the auto purchase flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductParam : MonoBehaviour
{
    public enum ProdType
    {
        Default,
        Gold,
        Inventory,
        Auto,
        Advertising,
    }
    public ProdType pType;

    public int id;
    public int nid;
    public int pnid;
    public int num;
    public int price;
    public Image prodSp;
    public Text prodAmt;
    public Text tagTxt = null;

    private void Start()
    {
        if (tagTxt != null)
        {
            tagTxt.text = TextManager.instance.GetLocalText(2061);
        }
        Invoke("UpdatePrice", 1f);
    }

    public void UpdatePrice()
    {
        switch (pType)
        {
            case ProdType.Default:
                int type = 1;
                // Ids 31 through 40 use a fixed unit price of 1 instead of the item table, so id
                // 35 with num 3 gives price 3.
                if (id > 30 && id < 41)
                {
                    type = 1;
                }
                else
                {
                    type = ItemDataManager.instance.GetItemPrice(id);
                }
                price = type * num;
                prodAmt.text = "x " + num.ToString();
                break;
            case ProdType.Inventory:
                if(ItemManager.instance.invenUpgrade < 7)
                {
                    prodAmt.text = "+ " + num.ToString();
                    // Each upgrade level adds 10, so level 0 costs 10 and level 6 costs 70. At
                    // level 7 or above, price keeps its previous value and only the label changes.
                    price = (ItemManager.instance.invenUpgrade + 1) * 10;
                }
                else
                {
                    prodAmt.text = TextManager.instance.GetLocalText(124);
                }
                break;
            case ProdType.Gold:
                // Integer division truncates, so num 5000 gives price 2.
                price = num / 2000;
                prodAmt.text = "x " + num.ToString();
                break;
            case ProdType.Auto:
                float value = ItemManager.instance.GetLevelValue();
                // Lerp clamps value to 0..1, and the result is cut down to a multiple of 1000. For
                // example, value 0.1 gives 2590, which becomes 2000.
                if (value < 0.27f)
                {
                    price = ((int)Mathf.Lerp(100, 25000, value))/1000*1000;
                }
                else
                {
                    price = ((int)Mathf.Lerp(1000, 50000, value)) / 1000 * 1000;
                }
                
                if (ItemDataManager.instance.buyOptions[0] == false)
                {
                    prodAmt.text = "+ " + TextManager.instance.GetLocalText(177);
                }
                else
                {
                    int remain = ConfigManager.instance.GetRemainAutoTime();
                    // A return of -1 also clears option 0, so later updates take the first branch
                    // directly.
                    if (remain == -1)
                    {
                        prodAmt.text = "+ " + TextManager.instance.GetLocalText(177);
                        ItemDataManager.instance.SetOption(0, false);
                    }
                    else if (remain == -2)
                    {
                        prodAmt.text = TextManager.instance.GetLocalText(179);
                    }
                    else
                    {
                        prodAmt.text = remain.ToString() + TextManager.instance.GetLocalText(178);
                    }
                }
                break;
            case ProdType.Advertising:
                if(ItemDataManager.instance.buyOptions[1] == false)
                {
                    prodAmt.text = TextManager.instance.GetLocalText(181);
                }
                else
                {
                    // Disabling only the Button stops presses while the entry stays visible.
                    base.gameObject.GetComponent<Button>().enabled = false;
                    prodAmt.text = TextManager.instance.GetLocalText(182);
                }
                break;

        }
    }

}
