/*
 * Shows the equipment slots and stat sheet of one selected character. ChangeTargetPlayer chooses
 * the PlayerParams of the leader or of companion 0 or 1 from GameManager, and publishes it as
 * ItemManager.curEquipParam. It then fills the slots through SetEquipment. SetEquipment fills
 * default items when the character has no stored equipment IDs. Otherwise it loads each slot from
 * parallel arrays of IDs, exps, caps and stats. UpdatePanelInfo redraws the stat texts, but only
 * for the character that is currently selected.
 */
using static PlayerTab;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipPanel : MonoBehaviour
{
    public PlayerEquip playerEquip;
    public PlayerParams myParam;
    public GameObject tipPanel;
    /// <summary>
    /// Enabled when the character's second weapon type is NotEquip, and disabled otherwise.
    /// </summary>
    public Image temLock;
    /// <summary>
    /// Indexed by position: index 1 is the second-weapon slot, and index 7 gets true as the first
    /// argument of InitEquipItem.
    /// </summary>
    public List<GameObject> AllSlot = new List<GameObject>();
    public Text jobClass;
    public Image element;
    public Text lev;

    public Text attack;
    public Text atkSpeed;
    public Text defense;
    public Text maxHp;
    public Text criRate;
    public Text fleeRate;
    public Text sttStr;
    public Text sttAgi;
    public Text sttCon;
    public Text sttInt;
    public Text sttDex;
    public Text sttLuc;

    PlayerType playerType;

    public enum PlayerEquip
    {
        WeaponFirst,
        WeaponSecond,
        Head,
        Costume,
        Boots,
        Glove,
        Necklace,
        Ring
    }
    public void ChangeTargetPlayer(PlayerType type)
    {
        // The tip and all equip selections are cleared first, so no selection made for the
        // previous character stays visible.
        tipPanel.GetComponent<TipPanel>().InitTipPanel();
        ItemManager.instance.inventory.DeselectEquipSlot();
        playerType = type;
        // A PlayerType outside these three cases keeps the previously selected myParam.
        switch (playerType)
        {
            case PlayerType.Leader:
                myParam = GameManager.instance.mainPlayer.GetComponent<PlayerParams>();
                break;
            case PlayerType.CompanionA:
                myParam = GameManager.instance.companions[0].GetComponent<PlayerParams>();
                break;
            case PlayerType.CompanionB:
                myParam = GameManager.instance.companions[1].GetComponent<PlayerParams>();
                break;
        }
        ItemManager.instance.curEquipParam = myParam;
        SetEquipment(myParam);
    }
    /// <summary>
    /// Slot i is filled from index i of every array. The three other arrays must therefore be at
    /// least as long as EquipmentID.
    /// </summary>
    public void SetEquipment(PlayerParams param)
    {
        myParam = param;
        int[] paramIDs = myParam.EquipmentID;
        int[] paramExps = myParam.EquipmentExps;
        int[] paramsCaps = myParam.EquipmentCaps;
        int[] paramStats = param.EquipmentStats;
        // An empty ID array means nothing is stored, so each slot gets its type's default item
        // with the fixed trailing arguments 0, 10 and 0.
        if (paramIDs.Length == 0)
        {
            for (int i = 0; i < AllSlot.Count; i++)
            {
                Slot thisSlot = AllSlot[i].GetComponent<Slot>();
                switch (i)
                {
                    case 0:
                        thisSlot.InitEquipItem(false, ItemManager.instance.FindDefaultEquip(myParam.weaponFirst), 0,10,0);
                        break;
                    case 1:
                        // When the character cannot use a second weapon, that slot is not
                        // initialised and keeps its earlier content, and the lock image is shown.
                        if (myParam.weaponSecond == ItemParams.ItemType.NotEquip)
                        {
                            ItemManager.instance.HideWeaponSecond(false);
                            temLock.enabled = true;
                        }
                        else
                        {
                            ItemManager.instance.HideWeaponSecond(true);
                            temLock.enabled = false;
                            thisSlot.InitEquipItem(false, ItemManager.instance.FindDefaultEquip(myParam.weaponSecond), 0, 10, 0);
                        }
                        break;
                    case 2:
                        thisSlot.InitEquipItem(false, ItemManager.instance.FindDefaultEquip(myParam.head), 0, 10, 0);
                        break;
                    case 3:
                        thisSlot.InitEquipItem(false, ItemManager.instance.FindDefaultEquip(myParam.costume), 0, 10, 0);
                        break;
                    case 4:
                        thisSlot.InitEquipItem(false, ItemManager.instance.FindDefaultEquip(ItemParams.ItemType.Glove), 0, 10, 0);
                        break;
                    case 5:
                        thisSlot.InitEquipItem(false, ItemManager.instance.FindDefaultEquip(ItemParams.ItemType.Boots), 0, 10, 0);
                        break;
                    case 6:

                        thisSlot.InitEquipItem(false, ItemManager.instance.FindDefaultEquip(ItemParams.ItemType.Necklace), 0, 10, 0);
                        break;
                    case 7:
                        thisSlot.InitEquipItem(true, ItemManager.instance.FindDefaultEquip(ItemParams.ItemType.Ring), 0, 10, 0);
                        break;
                }
            }
        }
        else
        {
            // Loops over the stored IDs rather than the slots. Fewer IDs than slots leaves the
            // remaining slots untouched, and more IDs than slots throws an IndexOutOfRange
            // exception.
            for (int i = 0; i < paramIDs.Length; i++)
            {
                if (i == 1)
                {
                    if (myParam.weaponSecond == ItemParams.ItemType.NotEquip)
                    {
                        // Here the second-weapon slot is deactivated instead of being filled. The
                        // continue skips its stored data.
                        AllSlot[1].SetActive(false);
                        temLock.enabled = true;
                        continue;
                    }
                    else
                    {
                        AllSlot[1].SetActive(true);
                        temLock.enabled = false;
                    }
                }
                Slot thisSlot = AllSlot[i].GetComponent<Slot>();
                // Only the last slot, index 7, passes true.
                if (i == 7)
                {
                    thisSlot.InitEquipItem(true, paramIDs[i], paramExps[i],paramsCaps[i],paramStats[i]);
                }
                else
                {
                    thisSlot.InitEquipItem(false, paramIDs[i], paramExps[i], paramsCaps[i], paramStats[i]);
                }
            }
        }
    }
    public void UpdatePanelInfo(PlayerParams param)
    {
        // Updates coming from another character's params are ignored. A null param passes this
        // check only when myParam is also null, and the next check then returns.
        if (myParam != param)
        {
            return;
        }
        if (myParam == null)
        {
            return;
        }
        jobClass.text = param.aliasName;
        // The icon name comes from GetElementString, for example element 3 at level 2 gives
        // "water2".
        element.sprite = DataManager.instance.LoadElementIcon(GetElementString(param.element, param.elementLev));
        lev.text = "Lv. " + myParam.level;
        // Three cases. In the first, atkType 1 with a prefab shows the range "power plus minimum
        // to power plus maximum" and a speed of 100 divided by atkSpeed, truncated, so atkSpeed
        // 0.8 gives 125. In the second, atkType 1 without a prefab halves both ends of the range
        // and uses 200, so 0.8 gives 250. In the third, any other atkType uses another label with
        // the first formula.
        if (param.atkType == 1 && param.sPrefab != string.Empty)
        {
            string atk = (param.atkPower + param.GetWeaponPerformance(false)).ToString() + "~" + (param.atkPower + param.GetWeaponPerformance(true)).ToString();
            attack.text = TextManager.instance.GetLocalText(109) + ": " + atk;
            atkSpeed.text = TextManager.instance.GetLocalText(111) + ": " + ((int)((100) / param.atkSpeed)).ToString();
        }
        else if (param.atkType == 1)
        {
            string atk = (((param.atkPower + param.GetWeaponPerformance(false))/2)).ToString() + "~" + (((param.atkPower + param.GetWeaponPerformance(true)))/2).ToString();
            attack.text = TextManager.instance.GetLocalText(109) + ": " + atk;
            atkSpeed.text = TextManager.instance.GetLocalText(111) + ": " + ((int)((200) / param.atkSpeed)).ToString();
        }
        else
        {
            string atk = (param.atkPower + param.GetWeaponPerformance(false)).ToString() + "~" + (param.atkPower + param.GetWeaponPerformance(true)).ToString();
            attack.text = TextManager.instance.GetLocalText(110) + ": " + atk;
            atkSpeed.text = TextManager.instance.GetLocalText(111) + ": " + ((int)((100) / param.atkSpeed)).ToString();
        }
        criRate.text = TextManager.instance.GetLocalText(187) + ": " + ((int)myParam.atkCriRate).ToString();

        // Defense is armor performance plus ten times defense, for example 35 + 4 × 10 = 75. Only
        // the label key depends on atkType.
        string shd = (param.GetArmorPerformance() + (param.defense * 10)).ToString();
        string maxh = (param.maxHp).ToString();
        if (param.atkType == 1)
        {
            defense.text = TextManager.instance.GetLocalText(112) + ": " + shd;
            maxHp.text = TextManager.instance.GetLocalText(114) + ": " + maxh;
        }
        else
        {
            defense.text = TextManager.instance.GetLocalText(113) + ": " + shd;
            maxHp.text = TextManager.instance.GetLocalText(114) + ": " + maxh;
        }
        fleeRate.text = TextManager.instance.GetLocalText(188) + ": " + myParam.fleeRate.ToString();

        sttStr.text = TextManager.instance.GetLocalText(115) + ": " + ((param.sttSTR).ToString());
        sttCon.text = TextManager.instance.GetLocalText(116) + ": " + ((param.sttCON).ToString());
        sttAgi.text = TextManager.instance.GetLocalText(117) + ": " + ((param.sttAGI).ToString());
        sttInt.text = TextManager.instance.GetLocalText(118) + ": " + ((param.sttINT).ToString());
        sttDex.text = TextManager.instance.GetLocalText(119) + ": " + ((param.sttDex).ToString());
        sttLuc.text = TextManager.instance.GetLocalText(120) + ": " + ((param.sttLUC).ToString());
    }
    /// <summary>
    /// Elements 1 to 4 become a base name followed by the level, so (2, 3) gives "fire3". Any other
    /// element returns "fire1" and ignores the level.
    /// </summary>
    string GetElementString(int el, int lev)
    {
        switch (el)
        {
            case 1:
                return "wind" + lev.ToString();
            case 2:
                return "fire" + lev.ToString();
            case 3:
                return "water" + lev.ToString();
            case 4:
                return "land" + lev.ToString();
            default:
                return "fire1";
        }
    }


}
