/*
 * Loads localized text tables from CSV into dictionaries keyed by id, picks Korean, Japanese or
 * English from the system language, and builds display strings such as item names, equipment lists
 * and purchase messages. One instance persists across scenes, and later copies destroy themselves.
 * Lookups work only after Start has filled the main table and the prefixes; the tutorial table is
 * filled only when MakeTutorialComment is called. Lookups use dictionary indexers, so an id
 * missing from a table throws KeyNotFoundException, while GetLocalText and GetLocalTutoText return
 * an empty string for id 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextManager : MonoBehaviour {

    public static TextManager instance;

    /// <summary>
    /// The main table is keyed by id; the second maps English text back to the same entry and holds
    /// only ids up to 2000.
    /// </summary>
    Dictionary<int, LocalTexts> dicTexts = new Dictionary<int, LocalTexts>();
    Dictionary<string, LocalTexts> dicTextIndexs = new Dictionary<string, LocalTexts>();
    Dictionary<int, TutoText> dicTutoTs = new Dictionary<int, TutoText>();

    /// <summary>
    /// Three prefix words in the active language, each ending with a space, filled by
    /// PrefixCollect.
    /// </summary>
    List<string> monPrefixs = new List<string>();
    public enum LocalSelect { International, Korea, Japan }
    /// <summary>
    /// These values are ids in the local text table, used by the message builders below.
    /// </summary>
    public enum TextGameLocal { ScrapMsg = 2084, UseMsg = 2085, EnhanceMsg = 2086, EnhanceMsg2 = 2087, AwakeAttackCrewMsg = 2076, AwakeSupportCrewMsg = 2081 }

    LocalSelect localSelect;

    public BundleAssetPatchDev titleTxt;

    struct LocalTexts
    {
        public int index;       public string eng;      public string kor;      public string jpn;
    }

    struct TutoText
    {
        public int index;       public string eng;      public string kor;      public string jpn;
    }

    void Awake()
    {
        // This runs before the duplicate check, so a second copy is also marked persistent just
        // before it is destroyed.
        DontDestroyOnLoad(gameObject);

        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);
    }

    void Start()
    {
        // The notice codes passed here (Korean 1, English 2, Japanese 3) differ from
        // GetLocalNation's codes (Korean 1, Japanese 2, other 3).
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            localSelect = LocalSelect.Korea;
            titleTxt.SetNotice(1);
        }
        else if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            localSelect = LocalSelect.Japan;
            titleTxt.SetNotice(3);
        }
        else
        {
            localSelect = LocalSelect.International;
            titleTxt.SetNotice(2);
        }

        // The table must be loaded before PrefixCollect, which reads ids 103 to 105 from it.
        MakeLocalTextCSV();
        PrefixCollect();
    }

    /// <summary>
    /// 로컬 텍스트 만들기.
    /// </summary>
    void MakeLocalTextCSV()
    {
        List<Dictionary<string, object>> data = CSVReader.Read("tables/localText_table");

        // One struct value is reused for every row; because it is a struct, each dictionary
        // assignment stores its own copy, so entries never share fields.
        LocalTexts lt;
        lt = new LocalTexts();

        for (int i = 0; i < data.Count; i++)
        {
            // The casts unbox the parsed cells, so the reader must supply index as an int and the
            // language cells as strings.
            lt.index = (int)data[i]["index"];

            // An empty cell becomes "??", so a missing translation shows as that placeholder
            // rather than as blank text.
            if ((string)data[i]["eng"] == string.Empty)
            {
                lt.eng = "??";
            }
            else
            {
                lt.eng = (string)data[i]["eng"];
            }


            if ((string)data[i]["kor"] == string.Empty)
            {
                lt.kor = "??";
            }
            else
            {
                lt.kor = (string)data[i]["kor"];
            }


            if ((string)data[i]["jpn"] == string.Empty)
            {
                lt.jpn = "??";
            }
            else
            {
                lt.jpn = (string)data[i]["jpn"];
            }

            // A repeated index replaces the earlier row.
            dicTexts[lt.index] = lt;

            // Ids above 2000, such as the item-type and message ids used below, stay out of the
            // reverse table; 2004, for example, can only be reached by id.
            if (lt.index > 2000)
            {
                continue;
            }

            // Keyed by the English text, so a later row with the same English text replaces the
            // earlier one.
            dicTextIndexs[lt.eng] = lt;
        }
    }

    ///<summary>
    /// 튜토리얼 코멘트.
    /// </summary>
    public void MakeTutorialComment()
    {
        // Same empty-cell handling as the main table, but ids come from the "id" column and there
        // is no reverse table; GetLocalTutoText throws until this has run.
        List<Dictionary<string, object>> data = CSVReader.Read("tables/tutorial_comment");

        TutoText lt;
        lt = new TutoText();

        for (int i = 0; i < data.Count; i++)
        {
            lt.index = (int)data[i]["id"];

            if ((string)data[i]["eng"] == string.Empty)
            {
                lt.eng = "??";
            }
            else
            {
                lt.eng = (string)data[i]["eng"];
            }


            if ((string)data[i]["kor"] == string.Empty)
            {
                lt.kor = "??";
            }
            else
            {
                lt.kor = (string)data[i]["kor"];
            }


            if ((string)data[i]["jpn"] == string.Empty)
            {
                lt.jpn = "??";
            }
            else
            {
                lt.jpn = (string)data[i]["jpn"];
            }

            dicTutoTs[lt.index] = lt;
        }
    }

    /// <summary>
    /// txt에 따라 id값을 읽어옵니다.
    /// </summary>
    public int LoadTextIndexCSV(string txt)
    {
        // Reverse lookup from exact English text to id; only ids up to 2000 are present, and
        // unknown text throws KeyNotFoundException.
        return dicTextIndexs[txt].index;
    }

    /// <summary>
    /// index값에 따라 txt를 읽어옵니다.
    /// </summary>
    string LoadLocalTextInterCSV(int id)
    {
        return dicTexts[id].eng;
    }

    string LoadLocalTextKorCSV(int id)
    {
        return dicTexts[id].kor;
    }

    string LoadLocalTextJpnCSV(int id)
    {
        return dicTexts[id].jpn;
    }

    void PrefixCollect()
    {
        // Text ids of the three prefixes; each call appends to the list, so a second call would
        // add the three prefixes again.
        int[] indexs = new int[3] { 103, 104, 105 };

        if (localSelect == LocalSelect.Korea)
        {
            for (int i = 0; i < indexs.Length; i++)
            {
                monPrefixs.Add(LoadLocalTextKorCSV(indexs[i]) + " ");
            }
        }
        else if (localSelect == LocalSelect.Japan)
        {
            for (int i = 0; i < indexs.Length; i++)
            {
                monPrefixs.Add(LoadLocalTextJpnCSV(indexs[i]) + " ");
            }
        }
        else
        {
            for (int i = 0; i < indexs.Length; i++)
            {
                monPrefixs.Add(LoadLocalTextInterCSV(indexs[i]) + " ");
            }
        }
    }

    public List<string> GetPrefixs()
    {
        return monPrefixs;
    }

    public string GetLocalText(int id)
    {
        // Id 0 means no text; GetLocalItemType relies on this for types it does not list.
        if (id == 0)
            return string.Empty;

        // International, and any other value, falls through to the English column.
        switch (localSelect)
        {
            case LocalSelect.Korea:
                return LoadLocalTextKorCSV(id);
            case LocalSelect.Japan:
                return LoadLocalTextJpnCSV(id);
            default:
                return LoadLocalTextInterCSV(id);
        }
    }

    public string GetLocalTutoText(int id)
    {
        if (id == 0)
            return string.Empty;

        // Same language choice as GetLocalText, but it reads the tutorial table filled by
        // MakeTutorialComment.
        switch (localSelect)
        {
            case LocalSelect.Korea:
                {
                    return dicTutoTs[id].kor;
                }
            case LocalSelect.Japan:
                {
                    return dicTutoTs[id].jpn;
                }
            default:
                return dicTutoTs[id].eng;
        }
    }

    /// <summary>
    /// 국적.
    /// </summary>
    public int GetLocalNation()
    {
        // Korea gives 1, Japan gives 2, anything else gives 3.
        if (localSelect == LocalSelect.Korea)
            return 1;
        else if (localSelect == LocalSelect.Japan)
            return 2;
        else
            return 3;
    }

    public string GetLocalItemType(ItemParams.ItemType _type)
    {
        // A type without a case, such as NotEquip, leaves index 0, so GetLocalText returns empty
        // and the result is "()"; Sword maps to 2004 and gives that text in parentheses.
        int index = 0;
        switch (_type)
        {
            case ItemParams.ItemType.Sword:
                index = 2004; break;
            case ItemParams.ItemType.TwoSword:
                index = 2005; break;
            case ItemParams.ItemType.Dagger:
                index = 2006; break;
            case ItemParams.ItemType.DualSword:
                index = 2007; break;
            case ItemParams.ItemType.Axe:
                index = 2008; break;
            case ItemParams.ItemType.TwoAxe:
                index = 2009; break;
            case ItemParams.ItemType.DualAxe:
                index = 2010; break;
            case ItemParams.ItemType.Mace:
                index = 2011; break;
            case ItemParams.ItemType.TwoMace:
                index = 2012; break;
            case ItemParams.ItemType.Shield:
                index = 2013; break;
            case ItemParams.ItemType.Spear:
                index = 2014; break;
            case ItemParams.ItemType.Claw:
                index = 2015; break;
            case ItemParams.ItemType.Wand:
                index = 2016; break;
            case ItemParams.ItemType.Staff:
                index = 2017; break;
            case ItemParams.ItemType.Book:
                index = 2018; break;
            case ItemParams.ItemType.Bow:
                index = 2019; break;
            case ItemParams.ItemType.Rifle:
                index = 2020; break;
            case ItemParams.ItemType.Handgun:
                index = 2021; break;
            case ItemParams.ItemType.Crossbow:
                index = 2022; break;
            case ItemParams.ItemType.Shuriken:
                index = 2023; break;
            case ItemParams.ItemType.Helm:
                index = 2024; break;
            case ItemParams.ItemType.Hat:
                index = 2025; break;
            case ItemParams.ItemType.HeavyArmor:
                index = 2026; break;
            case ItemParams.ItemType.LightArmor:
                index = 2027; break;
            case ItemParams.ItemType.Robe:
                index = 2028; break;
            case ItemParams.ItemType.Glove:
                index = 2029; break;
            case ItemParams.ItemType.Boots:
                index = 2030; break;
            case ItemParams.ItemType.Necklace:
                index = 2031; break;
            case ItemParams.ItemType.Ring:
                index = 2032; break;
            case ItemParams.ItemType.Gold:
                index = 2001; break;
            case ItemParams.ItemType.Material:
                index = 2080; break;
            case ItemParams.ItemType.Use:
                index = 2033; break;
            case ItemParams.ItemType.Quest:
                index = 2063; break;
            case ItemParams.ItemType.Legacy:
                index = 2070; break;
            case ItemParams.ItemType.Ticket:
                index = 2075; break;
        }

        return "(" + GetLocalText(index) + ")";
    }

    public string GetLocalItemName(ItemParams param)
    {
        // Tiers 1 to 7 map to ids 129 to 135; any other tier keeps id 1.
        int qStr = 1;

        switch (param.tier)
        {
            case 1:
                qStr = 129; break;
            case 2:
                qStr = 130; break;
            case 3:
                qStr = 131; break;
            case 4:
                qStr = 132; break;
            case 5:
                qStr = 133; break;
            case 6:
                qStr = 134; break;
            case 7:
                qStr = 135; break;
        }

        // 합성 아이템.
        if (!param.isCompo)
        {
            // Only composite items get the tier word; a tier 3 composite, for example, gives text
            // 131, a space, then the name.
            return GetLocalText(param.nameIndex);
        }
        else
        {
            return GetLocalText(qStr) + " " + GetLocalText(param.nameIndex);
        }
    }

    public string GetEquipInfo(ItemParams.ItemType wFirst, ItemParams.ItemType wSecond, ItemParams.ItemType head, ItemParams.ItemType costum)
    {
        string info = string.Empty;

        // Text 196 heads the list. The second weapon slot is left out when it holds NotEquip, so
        // the list has three or four types in parentheses, joined by commas.
        if (wSecond == ItemParams.ItemType.NotEquip)
        {
            info = GetLocalText(196) + GetLocalItemType(wFirst) + ", " + GetLocalItemType(head) + ", " + GetLocalItemType(costum);
        }
        else
        {
            info = GetLocalText(196) + GetLocalItemType(wFirst) + ", " + GetLocalItemType(wSecond) + ", " + GetLocalItemType(head) + ", " + GetLocalItemType(costum);
        }
        return info;
    }

    /// <summary>
    /// 아이텀 아이디에 대한 설명.
    /// </summary>
    public string GetItemMessage(ItemParams param)
    {
        string itemName = string.Empty;

        // 펫 패치.
        int itemId = param.id;

        // Ids 4501 to 4600 and 4601 to 4700 add the attack or support crew text (2076 or 2081)
        // after the name instead of using tier-based naming.
        if (itemId > 4500 && itemId < 4601)
        {
            itemName = GetLocalText(param.nameIndex) + " " + GetLocalText((int)TextGameLocal.AwakeAttackCrewMsg);

        }
        else if (itemId > 4600 && itemId < 4701)
        {
            itemName = GetLocalText(param.nameIndex) + " " + GetLocalText((int)TextGameLocal.AwakeSupportCrewMsg);
        }
        else
        {
            itemName = GetLocalItemName(param);
        }

        string counterWord = string.Empty;

        // Counter word 157 is used only for Korean and Japanese; English leaves it empty.
        if (localSelect == LocalSelect.Korea)
        {
            counterWord = LoadLocalTextKorCSV(157);
        }
        else if (localSelect == LocalSelect.Japan)
        {
            counterWord = LoadLocalTextJpnCSV(157);
        }

        string tBuy = GetLocalText(154);

        string message = string.Empty;
        // Korean and Japanese put the name before the buy text (154); English puts the buy text
        // first, as "<buy> <name>".
        switch (localSelect)
        {
            case LocalSelect.Korea:
                message = itemName + counterWord + " " + tBuy;
                break;
            case LocalSelect.Japan:
                message = itemName + counterWord + " " + tBuy;
                break;
            default:
                message = tBuy + " " + itemName;
                break;
        }

        return message;
    }

    public string GetItemMessage(int tid, int amount, int tType)
    {
        string message = string.Empty;

        // A tid of 0 means there is nothing to describe.
        if (tid == 0)
            return message;

        string counterWord = string.Empty;

        // tType 1 to 3 picks counter words 155 to 157 for Korean and Japanese only; 4 uses text
        // 166 in every language; any other value leaves the counter word empty.
        switch (tType)
        {
            case 1:
                if (localSelect == LocalSelect.Korea)
                {
                    counterWord = LoadLocalTextKorCSV(155);
                }
                else if (localSelect == LocalSelect.Japan)
                {
                    counterWord = LoadLocalTextJpnCSV(155);
                }
                break;
            case 2:
                if (localSelect == LocalSelect.Korea)
                {
                    counterWord = LoadLocalTextKorCSV(156);
                }
                else if (localSelect == LocalSelect.Japan)
                {
                    counterWord = LoadLocalTextJpnCSV(156);
                }
                break;
            case 3:
                if (localSelect == LocalSelect.Korea)
                {
                    counterWord = LoadLocalTextKorCSV(157);
                }
                else if (localSelect == LocalSelect.Japan)
                {
                    counterWord = LoadLocalTextJpnCSV(157);
                }
                break;

            case 4:
                counterWord = GetLocalText(166);
                break;
        }

        string itemName = string.Empty;

        switch (tid)
        {
            // tid 1 gets a name (text 2001) only in English; in Korean and Japanese itemName stays
            // empty, so the message starts with a space.
            case 1:
                if (localSelect == LocalSelect.International)
                {
                    itemName = LoadLocalTextInterCSV(2001);
                }
                break;
            case 20:
                // For tid 20, CrewControl turns amount into a text id when the lobby panel exists;
                // otherwise amount is used as the text id directly, and 0 leaves the name empty.
                int itemIndex = 0;
                if (LobyPanel.instance != null)
                    itemIndex = LobyPanel.instance.crewPanel.GetComponent<CrewControl>().GetCrewName(amount);
                else
                    itemIndex = amount;

                if (itemIndex == 0)
                {
                    break;
                }

                itemName = GetLocalText(itemIndex);
                break;
            default:
                // Any other tid is looked up as an item, with the same crew-awakening suffixes as
                // the other overload for ids 4501 to 4700.
                int index = ItemDataManager.instance.GetItemName(tid);
                // 펫 패치.
                if (tid > 4500 && tid < 4601)
                {
                    itemName = GetLocalText(index) + " " + GetLocalText((int)TextGameLocal.AwakeAttackCrewMsg);

                }
                else if (tid > 4600 && tid < 4701)
                {
                    itemName = GetLocalText(index) + " " + GetLocalText((int)TextGameLocal.AwakeSupportCrewMsg);
                }
                else
                {
                    itemName = GetLocalText(index);
                }
                break;
        }


        string tBuy = string.Empty;
        // Crew messages are the name, a space and the counter word in all three languages, with no
        // amount and no buy text.
        if (tid == 20)
        {
            switch (localSelect)
            {
                case LocalSelect.Korea:
                    message = itemName + " " + counterWord;
                    break;
                case LocalSelect.Japan:
                    message = itemName + " " + counterWord;
                    break;
                default:
                    message = itemName + " " + counterWord;
                    break;
            }
        }
        else
        {
            tBuy = GetLocalText(154);
            // Example with amount 3: Korean or Japanese give "<name> 3<counter> <buy>", and
            // English gives "<buy> 3 <name>".
            switch (localSelect)
            {
                case LocalSelect.Korea:
                    message = itemName + " " + amount.ToString() + counterWord + " " + tBuy;
                    break;
                case LocalSelect.Japan:
                    message = itemName + " " + amount.ToString() + counterWord + " " + tBuy;
                    break;
                default:
                    message = tBuy + " " + amount.ToString() + " " + itemName;
                    break;
            }
        }

        return message;
    }
}
