/*
 * Loads the item and craft tables from CSV at start and stores each item row in one of four
 * dictionaries, chosen by its id range. Other code then asks it to fill an ItemParams, or for an
 * icon, name index or price. Start must run before any lookup: it builds the dictionaries,
 * craftKeys and firstElements, pads the saved buy options to five entries, and loads the two
 * sprite sheets that the icon lookups scan. The crafting and random-box methods roll with
 * UnityEngine.Random and pick an equip type. They then choose a weapon or costume id with a
 * matching equip type and tier, and pass the result to ItemManager or a Slot. Other scripts reach
 * the object through the static instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDataManager : MonoBehaviour
{
    /// <summary>
    /// One row of item_table with an id of 100 or less. MakeItemCSV fills it and
    /// LoadUseItemFromCSV, GetItemPrice and GetItemMaxCount read it.
    /// </summary>
    struct UseParams
    {
        public int id;
        public int nameIndex;
        public int cmtIndex;
        public int type;
        public int value;
        public int maxCount;
        public string icon;
        public int price;
    }

    /// <summary>
    /// Row for ids 101 to 3000. type and isCompo are the tens and ones digits of the table's type
    /// column, so 41 gives type 4 and isCompo 1. differ is read from the defense column.
    /// </summary>
    struct WeaponParams
    {
        public int id;
        public int nameIndex;
        public int cmtIndex;
        public int maxCap;
        public int type;
        public int isCompo;
        public int minAttack;
        public int maxAttack;
        public int speed;
        public int differ;
        public int statPoint;
        public string icon;
        public int equipType;
        public int tier;
    }

    /// <summary>
    /// Row for ids 3001 to 4500. Only the ones digit of the type column is kept, as isCompo, and
    /// differ is read from the atkSpeed column.
    /// </summary>
    struct CostumeParams
    {
        public int id;
        public int nameIndex;
        public int cmtIndex;
        public int maxCap;
        public int isCompo;
        public int defense;
        public int addHp;
        public int addRegen;
        public int differ;
        public int statPoint;
        public string icon;
        public int equipType;
        public int tier;
    }

    /// <summary>
    /// Row for ids above 4500. Its icon is built from a number in the table rather than read as
    /// text, and it is matched against exSprites.
    /// </summary>
    struct ETCParams
    {
        public int id;
        public int nameIndex;
        public int cmtIndex;
        public int type;
        public int maxCount;
        public string icon;
        public int price;
        public int tier;
    }

    /// <summary>
    /// Slot, tier and id of a weapon or costume row, keyed by that id. The crafting and box rolls
    /// filter on equipType and tier to pick a concrete id.
    /// </summary>
    struct CraftTypeParams
    {
        public int equipType;
        public int index;
        public int tier;
    }

    public static ItemDataManager instance;

    /// <summary>
    /// Sprites from Icons/iconItem and Icons/exIcons, matched by sprite name. They stay null until
    /// Start runs, so icon lookups before then fail.
    /// </summary>
    Sprite[] iconSprites;
    Sprite[] exSprites;

    Dictionary<int, UseParams> dicUseItems = new Dictionary<int, UseParams>();
    Dictionary<int, WeaponParams> dicWeaponItems = new Dictionary<int, WeaponParams>();
    Dictionary<int, CostumeParams> dicCostumeItems = new Dictionary<int, CostumeParams>();
    Dictionary<int, ETCParams> dicETCItems = new Dictionary<int, ETCParams>();

    /// <summary>
    /// firstEl values of craft_table rows 4 to 32 in order. Position i in this list stands for
    /// equip type i + 5, so its 29 entries cover types 5 to 33.
    /// </summary>
    List<int> firstElements = new List<int>();
    Dictionary<int, CraftTypeParams> dicCraftItemTypes = new Dictionary<int, CraftTypeParams>();
    /// <summary>
    /// Every weapon and costume id in table order. The random picks walk this list to look up
    /// dicCraftItemTypes.
    /// </summary>
    List<int> craftKeys = new List<int>();

    /// <summary>
    /// Defaults appended when the saved buyOptions array is shorter than five.
    /// </summary>
    bool[] curOption = new bool[5] { false, false, false, false, false };

    /// <summary>
    /// Equip types for which the crafting and box rolls return a fixed id computed from the rank
    /// instead of searching the table.
    /// </summary>
    int[] unusedEquip = { 5, 6, 7, 8, 9, 10, 11, 13, 16, 19, 21, 22, 23, 24 };
    /// <summary>
    /// Ids the random box can give in its third branch, each equally likely.
    /// </summary>
    int[] useCrew = { 4601, 4602, 4603, 4604, 4605, 4606 };

    /// <summary>
    /// Each get reads the saved array again, and each set writes back the whole array, so a change
    /// to one element only persists through the setter.
    /// </summary>
    public bool[] buyOptions
    {
        get
        {
            return PlayerPrefsX.GetBoolArray("buyOptions");
        }
        set
        {
            PlayerPrefsX.SetBoolArray("buyOptions", value);
        }
    }

    private void Awake()
    {
        // The object survives scene loads. Only the first one becomes instance; later copies are
        // destroyed.
        DontDestroyOnLoad(gameObject);
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The tables are built before the sprites are loaded. Both must finish before any Load or
        // Get method is called.
        MakeItemCSV();
        MakeCraftSeedCSV();

        // Pads the saved options to five. For example, a saved array of length 2 keeps its two
        // values and gets curOption[2..4] appended. An array of five or more is left alone.
        if (buyOptions.Length < curOption.Length)
        {
            List<bool> options = new List<bool>();

            if (buyOptions.Length != 0)
            {
                options.AddRange(buyOptions);
            }

            for (int i = 0; i < curOption.Length; i++)
            {
                // 옵션에 데이터가 있는 경우 패스
                if (buyOptions.Length > i) continue;

                options.Add(curOption[i]);
            }

            // Written back as a whole so later reads, including SetOption, see all five entries.
            buyOptions = options.ToArray();
        }

        iconSprites = Resources.LoadAll<Sprite>("Icons/iconItem");
        exSprites = Resources.LoadAll<Sprite>("Icons/exIcons");
    }

    #region 데이터 생성
    void MakeItemCSV()
    {
        // Each row maps column names to boxed values, which are unboxed with casts. A cell that is
        // not a boxed int where one is cast throws InvalidCastException.
        List<Dictionary<string, object>> bufDatas = CSVReader.Read("tables/item_table");

        // These structs are reused for every row. Storing a struct in a dictionary copies it, so
        // later rows do not change stored entries.
        UseParams useParam = new UseParams();
        WeaponParams weaponParam = new WeaponParams();
        CraftTypeParams craftParam = new CraftTypeParams();
        CostumeParams costumeParam = new CostumeParams();
        ETCParams etcParam = new ETCParams();

        // The four id tests below do not overlap and together cover every int, so each row lands
        // in exactly one dictionary. A repeated id replaces the earlier entry.
        for (int i = 0; i < bufDatas.Count; i++)
        {
            int itemId = (int)bufDatas[i]["id"];

            // 아이템 id 가 100 이하인 경우(비장착)
            if (itemId <= 100)
            {
                useParam.id = (int)bufDatas[i]["id"];
                useParam.nameIndex = (int)bufDatas[i]["nameIndex"];
                useParam.cmtIndex = (int)bufDatas[i]["cmtIndex"];
                useParam.type = (int)bufDatas[i]["type"];
                useParam.value = (int)bufDatas[i]["value"];
                useParam.maxCount = (int)bufDatas[i]["maxCount"];
                useParam.icon = (string)bufDatas[i]["icon"];

                // The price column may be blank. The cast is only tried when its text is
                // non-empty, and otherwise the price is 0.
                if (bufDatas[i]["price"].ToString() != string.Empty)
                {
                    useParam.price = (int)bufDatas[i]["price"];
                }
                else
                {
                    useParam.price = 0;
                }

                dicUseItems[useParam.id] = useParam;
            }

            // 아이템 id 가 100 초과 3000 이하인 경우(무기)
            if (itemId > 100 && itemId <= 3000)
            {
                int bufParam = 0;
                // The row id serves as both the weapon key and the craft index, so dicWeaponItems
                // and dicCraftItemTypes share keys.
                craftParam.index = bufParam = (int)bufDatas[i]["id"];           // 크래프트 인덱스

                weaponParam.id = bufParam;
                craftKeys.Add(weaponParam.id);          // 크래프트 인덱스 리스트

                weaponParam.nameIndex = (int)bufDatas[i]["nameIndex"];
                weaponParam.cmtIndex = (int)bufDatas[i]["cmtIndex"];
                weaponParam.type = (int)bufDatas[i]["type"] / 10;       // 무기 종류
                weaponParam.isCompo = (int)bufDatas[i]["type"] % 10;       // 무기 조합여부
                weaponParam.maxCap = (int)bufDatas[i]["maxCount"];
                weaponParam.minAttack = (int)bufDatas[i]["minAttack"];
                weaponParam.maxAttack = (int)bufDatas[i]["maxAttack"];
                weaponParam.speed = (int)bufDatas[i]["atkSpeed"];
                weaponParam.statPoint = (int)bufDatas[i]["addStat"];
                weaponParam.icon = (string)bufDatas[i]["icon"];

                // A blank defense cell gives differ 0 instead of attempting the cast.
                if (bufDatas[i]["defense"].ToString() != string.Empty)
                {
                    weaponParam.differ = (int)bufDatas[i]["defense"];
                }
                else
                {
                    weaponParam.differ = 0;
                }

                // equipType and tier go into both structs, because the random picks only read the
                // craft copy.
                craftParam.equipType = bufParam = (int)bufDatas[i]["equipType"];
                weaponParam.equipType = bufParam;

                craftParam.tier = bufParam = (int)bufDatas[i]["tier"];
                weaponParam.tier = bufParam;

                dicWeaponItems[weaponParam.id] = weaponParam;
                dicCraftItemTypes[craftParam.index] = craftParam;
            }

            // 아이템 id 가 3000 초과 4500 이하인 경우(방어구)
            if (itemId > 3000 && itemId < 4501)
            {
                int bufParam = 0;
                craftParam.index = bufParam = (int)bufDatas[i]["id"];

                costumeParam.id = bufParam;
                craftKeys.Add(costumeParam.id);

                costumeParam.nameIndex = (int)bufDatas[i]["nameIndex"];
                costumeParam.cmtIndex = (int)bufDatas[i]["cmtIndex"];
                costumeParam.isCompo = (int)bufDatas[i]["type"] % 10;
                costumeParam.maxCap = (int)bufDatas[i]["maxCount"];
                costumeParam.defense = (int)bufDatas[i]["defense"];
                costumeParam.addHp = (int)bufDatas[i]["addHp"];
                costumeParam.addRegen = (int)bufDatas[i]["addRegen"];
                costumeParam.statPoint = (int)bufDatas[i]["addStat"];
                costumeParam.icon = (string)bufDatas[i]["icon"];

                // For costumes differ comes from atkSpeed, the reverse of the weapon branch. A
                // blank cell gives 0.
                if (bufDatas[i]["atkSpeed"].ToString() != string.Empty)
                {
                    costumeParam.differ = (int)bufDatas[i]["atkSpeed"];
                }
                else
                {
                    costumeParam.differ = 0;
                }

                craftParam.equipType = bufParam = (int)bufDatas[i]["equipType"];
                costumeParam.equipType = bufParam;

                craftParam.tier = bufParam = (int)bufDatas[i]["tier"];
                costumeParam.tier = bufParam;

                dicCostumeItems[costumeParam.id] = costumeParam;
                dicCraftItemTypes[craftParam.index] = craftParam;
            }

            // 기타 아이템인 경우(4501 이상)
            if (itemId > 4500)
            {
                etcParam.id = (int)bufDatas[i]["id"];
                etcParam.nameIndex = (int)bufDatas[i]["nameIndex"];
                etcParam.cmtIndex = (int)bufDatas[i]["cmtIndex"];
                etcParam.type = (int)bufDatas[i]["type"];
                etcParam.maxCount = (int)bufDatas[i]["maxCount"];

                // For ids 4601 to 4700 the icon number gets a trailing "0", so 46 becomes "460".
                // Other ids use the number as it is. The result must match a sprite name in
                // exSprites.
                if (itemId > 4600 && itemId < 4701)
                {
                    etcParam.icon = (int)bufDatas[i]["icon"] + "0";
                }
                else
                {
                    etcParam.icon = ((int)bufDatas[i]["icon"]).ToString();
                }

                if (bufDatas[i]["price"].ToString() != string.Empty)
                {
                    etcParam.price = (int)bufDatas[i]["price"];
                }
                else
                {
                    etcParam.price = 0;
                }

                etcParam.tier = (int)bufDatas[i]["tier"];

                dicETCItems[etcParam.id] = etcParam;
            }
        }
    }

    void MakeCraftSeedCSV()
    {
        List<Dictionary<string, object>> bufDatas = CSVReader.Read("tables/craft_table");

        for (int i = 0; i < bufDatas.Count; i++)
        {
            // Keeps only rows 4 to 32, 29 rows in all, so that list position + 5 lines up with
            // equip types 5 to 33 in LoadCraftSeedFromCSV.
            if (i < 4 || i > 32)
            {
                continue;
            }

            firstElements.Add((int)bufDatas[i]["firstEl"]);
        }
    }

    /// <summary>
    /// Copies a weapon row into iparams. An id missing from dicWeaponItems throws
    /// KeyNotFoundException.
    /// </summary>
    public void LoadWeaponFromCSV(int id, ItemParams iparams)
    {
        iparams.breakable = ItemParams.Breakable.Breakable;
        iparams.itemType = FindItemType(dicWeaponItems[id].equipType);

        // Stored weapon type 4, the tens digit of the type column, is the only one that sets
        // meleeType.
        if (dicWeaponItems[id].type == 4)
        {
            iparams.meleeType = true;
        }
        else
        {
            iparams.meleeType = false;
        }

        if(dicWeaponItems[id].isCompo == 1)
        {
            iparams.isCompo = true;
        }
        else
        {
            iparams.isCompo = false;
        }

        iparams.nameIndex = dicWeaponItems[id].nameIndex;
        iparams.cmtIndex = dicWeaponItems[id].cmtIndex;
        iparams.maxCap = dicWeaponItems[id].maxCap;
        iparams.minAttack = dicWeaponItems[id].minAttack;
        iparams.maxAttack = dicWeaponItems[id].maxAttack;
        iparams.speed = dicWeaponItems[id].speed;
        iparams.differ = dicWeaponItems[id].differ;

        // statPoint packs two values. 305 gives statType 3 and statSeed 5.
        iparams.statType = dicWeaponItems[id].statPoint / 100;
        iparams.statSeed = dicWeaponItems[id].statPoint % 100;

        iparams.tier = dicWeaponItems[id].tier;
        iparams.maxCount = 0;

        // An empty icon clears iconImage. A name with no matching sprite leaves iconImage as it
        // was, because the loop only assigns on a match.
        if (dicWeaponItems[id].icon == string.Empty)
        {
            iparams.iconImage = null;
        }
        else
        {
            for (int i = 0; i < iconSprites.Length; i++)
            {
                if (iconSprites[i].name == dicWeaponItems[id].icon)
                {
                    iparams.iconImage = iconSprites[i];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same steps as LoadWeaponFromCSV with the costume fields. It reads dicCostumeItems, so only
    /// ids from 3001 to 4500 work.
    /// </summary>
    public void LoadCostumeFromCSV(int id, ItemParams iparams)
    {
        iparams.breakable = ItemParams.Breakable.Breakable;
        iparams.itemType = FindItemType(dicCostumeItems[id].equipType);

        if (dicCostumeItems[id].isCompo == 1)
        {
            iparams.isCompo = true;
        }
        else
        {
            iparams.isCompo = false;
        }

        iparams.nameIndex = dicCostumeItems[id].nameIndex;
        iparams.cmtIndex = dicCostumeItems[id].cmtIndex;
        iparams.maxCap = dicCostumeItems[id].maxCap;
        iparams.maxCount = 0;
        iparams.defense = dicCostumeItems[id].defense;
        iparams.addHp = dicCostumeItems[id].addHp;
        iparams.addRegen = dicCostumeItems[id].addRegen;
        iparams.differ = dicCostumeItems[id].differ;

        // Split the same way as for weapons: 210 gives statType 2 and statSeed 10.
        iparams.statType = dicCostumeItems[id].statPoint / 100;
        iparams.statSeed = dicCostumeItems[id].statPoint % 100;

        iparams.tier = dicCostumeItems[id].tier;

        // The icon is searched in iconSprites. A name that is not found leaves iconImage
        // unchanged.
        if (dicCostumeItems[id].icon == string.Empty)
        {
            iparams.iconImage = null;
        }
        else
        {
            for (int i = 0; i < iconSprites.Length; i++)
            {
                if (iconSprites[i].name == dicCostumeItems[id].icon)
                {
                    iparams.iconImage = iconSprites[i];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Fills iparams from a row with an id of 100 or less. These items are always Unbreak.
    /// </summary>
    public void LoadUseItemFromCSV(int id, ItemParams iparams)
    {
        iparams.breakable = ItemParams.Breakable.Unbreak;

        // Only the listed type codes set itemType, and only 11 to 16 set elementType. Any other
        // code leaves both as they were in iparams.
        switch (dicUseItems[id].type)
        {
            case 0:
                iparams.itemType = ItemParams.ItemType.Gold;
                break;

            case 2:
                iparams.itemType = ItemParams.ItemType.Use;
                break;

            case 3:
                iparams.itemType = ItemParams.ItemType.Material;
                break;

            case 6:
                iparams.itemType = ItemParams.ItemType.Quest;
                break;

            case 11:
                iparams.itemType = ItemParams.ItemType.Element;
                iparams.elementType = ItemParams.ElementType.Wind;
                break;

            case 12:
                iparams.itemType = ItemParams.ItemType.Element;
                iparams.elementType = ItemParams.ElementType.Fire;
                break;

            case 13:
                iparams.itemType = ItemParams.ItemType.Element;
                iparams.elementType = ItemParams.ElementType.Water;
                break;

            case 14:
                iparams.itemType = ItemParams.ItemType.Element;
                iparams.elementType = ItemParams.ElementType.Land;
                break;

            case 15:
                iparams.itemType = ItemParams.ItemType.Element;
                iparams.elementType = ItemParams.ElementType.Light;
                break;

            case 16:
                iparams.itemType = ItemParams.ItemType.Element;
                iparams.elementType = ItemParams.ElementType.Dark;
                break;
        }

        iparams.nameIndex = dicUseItems[id].nameIndex;
        iparams.cmtIndex = dicUseItems[id].cmtIndex;
        iparams.value = dicUseItems[id].value;
        iparams.maxCount = dicUseItems[id].maxCount;
        iparams.price = dicUseItems[id].price;

        if (dicUseItems[id].icon == string.Empty)
        {
            iparams.iconImage = null;
        }
        else
        {
            for (int i = 0; i < iconSprites.Length; i++)
            {
                if (iconSprites[i].name == dicUseItems[id].icon)
                {
                    iparams.iconImage = iconSprites[i];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Fills iparams from a row with an id above 4500. Only type codes 2 and 3 set itemType, and
    /// its icon is searched in exSprites, not iconSprites.
    /// </summary>
    public void LoadETCItemFromCSV(int id, ItemParams iparams)
    {
        iparams.breakable = ItemParams.Breakable.Unbreak;

        switch (dicETCItems[id].type)
        {
            case 2:
                iparams.itemType = ItemParams.ItemType.Use;
                break;

            case 3:
                iparams.itemType = ItemParams.ItemType.Material;
                break;
        }

        iparams.nameIndex = dicETCItems[id].nameIndex;
        iparams.cmtIndex = dicETCItems[id].cmtIndex;
        iparams.maxCount = dicETCItems[id].maxCount;
        iparams.price = dicETCItems[id].price;

        iparams.tier = dicETCItems[id].tier;

        if (dicETCItems[id].icon == string.Empty)
        {
            iparams.iconImage = null;
        }
        else
        {
            for (int i = 0; i < exSprites.Length; i++)
            {
                if (exSprites[i].name == dicETCItems[id].icon)
                {
                    iparams.iconImage = exSprites[i];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Reads dicUseItems only, so tid must be 100 or less. A blank price column gives 0.
    /// </summary>
    public int GetItemPrice(int tid)
    {
        return dicUseItems[tid].price;
    }

    /// <summary>
    /// Chooses a sprite sheet and a sprite name from the id, then scans that sheet by name. It
    /// returns null when nothing matches.
    /// </summary>
    public Sprite LoadItemIcon(int sid, bool isCrew)
    {
        string bufIcon = string.Empty;
        Sprite bufSprite = null;
        bool isExsprite = false;

        // The crew flag takes priority over the id ranges. The id's own digits are the exSprites
        // name.
        if(isCrew)
        {
            bufIcon = sid.ToString();
            isExsprite = true;
        }
        else if(sid > 4500)
        {
            bufIcon = dicETCItems[sid].icon;
        }
        else if(sid > 3000)
        {
            bufIcon = dicCostumeItems[sid].icon;
        }
        else if(sid > 100)
        {
            bufIcon = dicWeaponItems[sid].icon;
        }
        else if(sid > 20)
        {
            bufIcon = dicUseItems[sid].icon;
        }
        else
        {
            // The sprite name is built from the id, so sid 1 gives "exIcons_0" and sid 20 gives
            // "exIcons_19".
            bufIcon = "exIcons_" + (sid - 1).ToString();
            isExsprite = true;
        }

        // from icon
        if(!isExsprite)
        {
            for(int i = 0; i < iconSprites.Length; i++)
            {
                if(iconSprites[i].name == bufIcon)
                {
                    bufSprite = iconSprites[i];
                    break;
                }
            }
        }
        // from exicon
        else
        {
            for (int i = 0; i < exSprites.Length; i++)
            {
                if (exSprites[i].name == bufIcon)
                {
                    bufSprite = exSprites[i];
                    break;
                }
            }
        }

        return bufSprite;
    }
    #endregion

    #region 게임 플레이중 아이템 다른 곳에서 돌아다니는 부분
    /// <summary>
    /// Picks an equip type whose craft_table firstEl equals fel, rolls for rarity, and sends the
    /// resulting item id to ItemManager.AddCraftItem at slot pos.
    /// </summary>
    public void LoadCraftSeedFromCSV(int fel, int rank, int pos)
    {
        // pick First Element
        List<int> matchingTypes = new List<int>();

        bool isRare = false;

        for (int i = 0; i < firstElements.Count; i++)
        {
            if(firstElements[i] == fel)
            {
                // Converts the list position back to an equip type. Position 0 is type 5 and
                // position 28 is type 33.
                matchingTypes.Add(i + 5);
            }
        }

        int tempRank = rank;    // 품질 보정치

        int equipType = 0;

        if (matchingTypes.Count == 0)
        {
            // if matchingTypes length is 0, pick random element type
            equipType = Random.Range(5, 34);
        }
        else
        {
            equipType = matchingTypes[Random.Range(0, matchingTypes.Count)];
        }

        //rank pick
        if (Random.Range(0, 100) < 6)
        {
            isRare = true;

            tempRank += 2;
        }

        for (int i = 0; i < unusedEquip.Length; i++)
        {
            if (unusedEquip[i] == equipType)
            {
                // 만들어진 아이템이 소모 아이템일경우
                ItemManager.instance.AddCraftItem(pos, 4300 + tempRank, isRare);
                return;
            }
        }

        List<int> candidates = new List<int>();

        // Collects every weapon or costume id whose slot and tier both match, then picks one
        // uniformly.
        for (int i = 0; i < craftKeys.Count; i++)
        {
            if(dicCraftItemTypes[craftKeys[i]].equipType == equipType)
            {
                if(dicCraftItemTypes[craftKeys[i]].tier == tempRank)
                {
                    candidates.Add(dicCraftItemTypes[craftKeys[i]].index);
                }
            }
        }

        int pickedIndex = Random.Range(0, candidates.Count);

        ItemManager.instance.AddCraftItem(pos, candidates[pickedIndex], isRare);
    }

    /// <summary>
    /// Each branch uses a fresh roll, so the chances compound. The first is 3/50, or 6%. The second
    /// is 20% of the remaining 94%, or 18.8%. The third is 10% of the remaining 75.2%, or 7.52%.
    /// The table path gets the remaining 67.68%.
    /// </summary>
    public void LoadRandomBoxItem(Slot tSlot)
    {
        int itemId = 0;

        if (Random.Range(0, 50) < 3)
        {
            itemId = 45;

            // The first three branches go through ItemManager.AddBoxItem and do not touch tSlot or
            // show a message.
            ItemManager.instance.AddBoxItem(itemId);
            return;
        }

        if (Random.Range(0, 100) < 20)
        {
            // The upper bound is exclusive, so this gives 31, 32, 33 or 34.
            itemId = Random.Range(31, 35);

            ItemManager.instance.AddBoxItem(itemId);
            return;
        }

        if (Random.Range(0, 100) < 10)
        {
            itemId = useCrew[Random.Range(0, useCrew.Length)];

            ItemManager.instance.AddBoxItem(itemId);
            return;
        }

        int pick = Random.Range(5, 34);

        bool isRare = false;

        // The base tier comes from ItemManager. A rare roll, 25 in 100, raises it by 1.
        int tRank = ItemManager.instance.GetCraftRank();

        // rank correct
        if (Random.Range(0, 100) < 25)
        {
            isRare = true;
            tRank += 1;
        }

        for (int i = 0; i < unusedEquip.Length; i++)
        {
            if (unusedEquip[i] == pick)
            {
                // 만들어진 아이템이 소모 아이템일경우
                tSlot.AddItem(4400 + tRank);
                UIManager.instance.ShowMessage(4400 + tRank, 1, UIManager.MsgType.Item);
                return;
            }
        }

        List<int> candidates = new List<int>();

        // Same matching as in LoadCraftSeedFromCSV, against the slot picked uniformly from 5 to
        // 33.
        for (int i = 0; i < craftKeys.Count; i++)
        {
            if (dicCraftItemTypes[craftKeys[i]].equipType == pick)
            {
                if (dicCraftItemTypes[craftKeys[i]].tier == tRank)
                {
                    candidates.Add(dicCraftItemTypes[craftKeys[i]].index);
                }
            }
        }

        int pickedIndex = Random.Range(0, candidates.Count);

        itemId = candidates[pickedIndex];

        tSlot.AddItem(itemId);
        UIManager.instance.ShowMessage(itemId, 1, UIManager.MsgType.Item);

        if(isRare)
        {
            Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.3f, 0.3f);
        }
    }

    /// <summary>
    /// Only weapon and costume ids are keys of dicCraftItemTypes.
    /// </summary>
    public ItemParams.ItemType LoadItemTypeCSV(int _id)
    {
        return FindItemType(dicCraftItemTypes[_id].equipType);
    }

    /// <summary>
    /// Reads dicUseItems only, so the id must be 100 or less.
    /// </summary>
    public int GetItemMaxCount(int id)
    {
        return dicUseItems[id].maxCount;
    }

    /// <summary>
    /// Uses the same id ranges as MakeItemCSV. Every id above 4500 goes to dicETCItems, and an id
    /// missing from its range's dictionary throws KeyNotFoundException.
    /// </summary>
    public int GetItemName(int id)
    {
        if (id <= 100)
        {
            return dicUseItems[id].nameIndex;
        }
        else if (id > 100 && id <= 3000)
        {
            return dicWeaponItems[id].nameIndex;
        }
        else if (id > 3000 && id <= 4500)
        {
            return dicCostumeItems[id].nameIndex;
        }
        else
        {
            return dicETCItems[id].nameIndex;
        }
    }

    /// <summary>
    /// Copies the saved array, changes one entry and saves it all back. pos must be below the
    /// stored length, which Start pads to at least five.
    /// </summary>
    public void SetOption(int pos, bool value)
    {
        List<bool> bufList = new List<bool>();
        bufList.AddRange(buyOptions);
        bufList[pos] = value;

        buyOptions = bufList.ToArray();
    }
    #endregion

    /// <summary>
    /// Maps the numeric equip type from the table to ItemParams.ItemType. Types 5 to 33, 35 and 36
    /// have cases. Anything else, 34 included, gives NotEquip.
    /// </summary>
    ItemParams.ItemType FindItemType(int type)
    {
        switch (type)
        {
            case 5:
                return ItemParams.ItemType.Sword;

            case 6:
                return ItemParams.ItemType.TwoSword;

            case 7:
                return ItemParams.ItemType.Dagger;

            case 8:
                return ItemParams.ItemType.DualSword;

            case 9:
                return ItemParams.ItemType.Axe;

            case 10:
                return ItemParams.ItemType.TwoAxe;

            case 11:
                return ItemParams.ItemType.DualAxe;

            case 12:
                return ItemParams.ItemType.Mace;

            case 13:
                return ItemParams.ItemType.TwoMace;

            case 14:
                return ItemParams.ItemType.Shield;

            case 15:
                return ItemParams.ItemType.Spear;

            case 16:
                return ItemParams.ItemType.Claw;

            case 17:
                return ItemParams.ItemType.Wand;

            case 18:
                return ItemParams.ItemType.Staff;

            case 19:
                return ItemParams.ItemType.Book;

            case 20:
                return ItemParams.ItemType.Bow;

            case 21:
                return ItemParams.ItemType.Rifle;

            case 22:
                return ItemParams.ItemType.Handgun;

            case 23:
                return ItemParams.ItemType.Crossbow;

            case 24:
                return ItemParams.ItemType.Shuriken;

            case 25:
                return ItemParams.ItemType.Helm;

            case 26:
                return ItemParams.ItemType.Hat;

            case 27:
                return ItemParams.ItemType.HeavyArmor;

            case 28:
                return ItemParams.ItemType.LightArmor;

            case 29:
                return ItemParams.ItemType.Robe;

            case 30:
                return ItemParams.ItemType.Glove;

            case 31:
                return ItemParams.ItemType.Boots;

            case 32:
                return ItemParams.ItemType.Necklace;

            case 33:
                return ItemParams.ItemType.Ring;

            case 35:
                return ItemParams.ItemType.Legacy;

            case 36:
                return ItemParams.ItemType.Ticket;

            default:
                return ItemParams.ItemType.NotEquip;
        }
    }
}
