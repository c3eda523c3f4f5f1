/*
 * Keeps the player's items and currencies in PlayerPrefs and moves them between storage, the
 * inventory UI and gameplay. In Main mode, Start loads zone and monster drop tables into pooled
 * item objects, and DropItemToPosition activates those objects by random rolls. Pickups then go
 * through AddInven into currencies or inventory slots. In Loby mode it resizes the saved inventory
 * to the upgrade level and builds a per-slot type list that filters equipment choices. It also
 * handles purchases, crafting, enhancement and resource checks. Inventory state lives in four
 * parallel arrays indexed by slot position, and four container lists are shared scratch buffers
 * that each rebuild clears and refills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Reached through the static instance. useType decides which Start path runs and whether later
/// refreshes go through tradeTask or UIManager.
/// </summary>
public class ItemManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first ItemManager to wake. A later one leaves it pointing at the first.
    /// </summary>
    public static ItemManager instance;
    public enum UseType { Main, Loby }
    /// <summary>
    /// Loby or Main. It selects the setup path in Start and gates FindSourceItemLoby,
    /// HideLobyInvenSlot, the UI reload in AddBuyItem and the refresh target in AddResource.
    /// </summary>
    public UseType useType;

    // 구매 및 제작 아이템 결과 패킷용
    public enum ResourceType { Gold, EleWind, EleFire, EleWater, EleLand, RedZem, BlueZem, Portion, SkillStone, RebirthSeed, Crew = 20 }
    /// <summary>
    /// The enum members run 0 to 9, with Crew set apart at 20. This field is skipped by Unity
    /// serialization, so it starts at Gold, the 0 value.
    /// </summary>
    [System.NonSerialized]
    public ResourceType resourceType;

    /// <summary>
    /// Inventory UI component. UpdateInventory saves its slot list AllSlot, and InitInventory and
    /// the Loby filters write back into it.
    /// </summary>
    public Inventory inventory;
    /// <summary>
    /// Slot whose live contents UpdateLobyInventory(true) writes over the saved entry at its
    /// invenPos. UpdateLobyInven(Slot) sets it just before that call reads it.
    /// </summary>
    private Slot orderSlot;
    // 로비제작페이지 아이템 선택 시 슬롯 타입 조사
    public TradeTask tradeTask;
    // equipSlot 장착/해제 시 기존 착용상황 보여주려고.
    public PlayerParams curEquipParam;
    /// <summary>
    /// Loby slot count, (invenUpgrade + 1) * 5. Only LobyInit assigns it, so it stays 0 in Main.
    /// </summary>
    private int invenCount;

    #region Private Variables
    // 파라미터만을 활용하려고
    private ItemParams temParam;
    /// <summary>
    /// Heal amount of the held potion kind, read once in the Main path of Start. UsePortion returns
    /// it.
    /// </summary>
    private int curPortionVal;

    // 제작 관련
    private int sumLev;
    /// <summary>
    /// Crew count from MissionManager. It is the divisor for the level averages in GetCraftRank and
    /// GetLevelValue, next to sumLev, which SetTopLevel accumulates.
    /// </summary>
    private int charNum;

    // 제작등급 확률용 (캐릭터 레벨 상위 3)
    private int maxCraftRank;

    // 아이템 티어 색상 값
    private Color tierColor1;
    /// <summary>
    /// Filled in Start. GetTierColor returns these for tiers 1, 3, 5 and 7 and fixed Unity colors
    /// for the even tiers.
    /// </summary>
    private Color tierColor3;
    private Color tierColor5;
    private Color tierColor7;
    #endregion

    /// <summary>
    /// Template cloned for every pooled drop object, parented under this transform.
    /// </summary>
    public GameObject itemPrefab;
    /// <summary>
    /// Assigned only in Init, which Start calls only in Main. AddGold, AddElement and
    /// AddMaterialItem read its isDead flag.
    /// </summary>
    private PlayerParams playerParams;
    // 헤드업, 몬스터 참조용

    public List<int> items = new List<int>();
    /// <summary>
    /// Both lists are flat (id, rate) pairs filled by ZoneManager. In mItems, each monster's pairs
    /// are preceded by a 0 and then that monster's id.
    /// </summary>
    public List<int> mItems = new List<int>();

    #region Loby
    // Loby 에서 실제 데이터 전송에 사용됨
    private List<int> idContainer = new List<int>();
    /// <summary>
    /// Shared scratch lists. Each rebuild clears them and adds one entry per slot to each, then
    /// writes them out with ToArray, so the saved arrays keep equal lengths.
    /// </summary>
    private List<int> numContainer = new List<int>();
    private List<int> expContainer = new List<int>();
    private List<int> statContainer = new List<int>();

    // 인벤토리 장비 슬롯타입 확인용
    private List<ItemParams.ItemType> inventoryItemTypes = new List<ItemParams.ItemType>();
    #endregion
    #region Field
    // === 아이템 드랍 ===
    public int zoneID;
    // Main 에서만 조사
    List<GameObject> zoneItems = new List<GameObject>();
    /// <summary>
    /// Pools of inactive item objects. Dropping activates one, and an object that is already active
    /// is passed over until something deactivates it.
    /// </summary>
    List<GameObject> monItems = new List<GameObject>();
    List<GameObject> systemItems = new List<GameObject>();
    // 지역, 몬스터, 랜덤드랍 아이템

    List<int> zoneItemRate = new List<int>();
    /// <summary>
    /// Drop thresholds parallel by index to zoneItems and monItems. An item drops when its rate is
    /// greater than the roll.
    /// </summary>
    List<int> monItemRate = new List<int>();
    // 각 아이템 드랍률

    float curBoost;
    /// <summary>
    /// Raw boost and luck from SetDropRate, kept so DropItemToPosition can recompute weaker
    /// multipliers for ranks 3 and 4.
    /// </summary>
    int curLuc;
    /// <summary>
    /// Roll multipliers. At 1 they leave rolls unchanged until SetDropRate lowers them.
    /// </summary>
    float boostDrop = 1f;
    float luckyDrop = 1f;
    #endregion
    #region Data
    #region Inventory
    /// <summary>
    /// Item id per inventory slot, with 0 marking an empty slot. The four inventory arrays are
    /// parallel by slot index. Changes here go through the setters with a whole rebuilt array.
    /// </summary>
    public int[] inventorySlots
    {
        get { return PlayerPrefsX.GetIntArray("inventorySlots", 19, 1); }
        set { PlayerPrefsX.SetIntArray("inventorySlots", value); }
    }
    /// <summary>
    /// Per slot, the stack count for ordinary items, or equipCap for ids 101 to 4500.
    /// </summary>
    public int[] inventoryNums
    {
        get { return PlayerPrefsX.GetIntArray("inventoryNums", 1, 1); }
        set { PlayerPrefsX.SetIntArray("inventoryNums", value); }
    }
    /// <summary>
    /// Per slot, the slot's sumExp.
    /// </summary>
    public int[] inventoryExps
    {
        get { return PlayerPrefsX.GetIntArray("inventoryExps", 0, 1); }
        set { PlayerPrefsX.SetIntArray("inventoryExps", value); }
    }
    /// <summary>
    /// Per slot, equipStat for ids 101 to 4500, and 0 for everything else.
    /// </summary>
    public int[] inventoryStats
    {
        get { return PlayerPrefsX.GetIntArray("inventoryStats", 0, 1); }
        set { PlayerPrefsX.SetIntArray("inventoryStats", value); }
    }
    // 획득한 아이템
    public int[] getItems
    {
        // Acquisition log. getItems holds item ids and getItemNums the running totals at matching
        // indices, both kept by UpdateItemLog.
        get { return PlayerPrefsX.GetIntArray("getItems"); }
        set { PlayerPrefsX.SetIntArray("getItems", value); }
    }
    public int[] getItemNums
    {
        get { return PlayerPrefsX.GetIntArray("getItemNums"); }
        set { PlayerPrefsX.SetIntArray("getItemNums", value); }
    }
    // 인벤토리 슬롯추가옵션
    public bool[] buyOptions
    {
        get { return PlayerPrefsX.GetBoolArray("buyOptions"); }
        set { PlayerPrefsX.SetBoolArray("buyOptions", value); }
    }
    #endregion
    #region Resource
    public int invenUpgrade
    {
        // Defaults to 1, which gives (1 + 1) * 5 = 10 slots. InvenUpgrade stops raising it at 7,
        // which gives 40 slots.
        get { return PlayerPrefs.GetInt("invenUpgrade", 1); }
        set { PlayerPrefs.SetInt("invenUpgrade", value); }
    }
    public int gold
    {
        get { return PlayerPrefs.GetInt("gold", 0); }
        set { PlayerPrefs.SetInt("gold", value); }
    }
    public int windElement
    {
        get { return PlayerPrefs.GetInt("windElement", 0); }
        set { PlayerPrefs.SetInt("windElement", value); }
    }
    public int fireElement
    {
        get { return PlayerPrefs.GetInt("fireElement", 0); }
        set { PlayerPrefs.SetInt("fireElement", value); }
    }
    public int waterElement
    {
        get { return PlayerPrefs.GetInt("waterElement", 0); }
        set { PlayerPrefs.SetInt("waterElement", value); }
    }
    public int landElement
    {
        get { return PlayerPrefs.GetInt("landElement", 0); }
        set { PlayerPrefs.SetInt("landElement", value); }
    }
    public int redZem
    {
        get { return PlayerPrefs.GetInt("redZem", 0); }
        set { PlayerPrefs.SetInt("redZem", value); }
    }
    public int blueZem
    {
        get { return PlayerPrefs.GetInt("blueZem", 0); }
        set { PlayerPrefs.SetInt("blueZem", value); }
    }
    public int healPortion
    {
        // Potion count, 100 when nothing is saved yet. UsePortion and AddResource change it.
        get { return PlayerPrefs.GetInt("healPortion", 100); }
        set { PlayerPrefs.SetInt("healPortion", value); }
    }
    public int portionType
    {
        // Item id of the held potion kind. Start loads its ItemParams value as the heal amount,
        // and AddResource replaces it when a different kind is bought.
        get { return PlayerPrefs.GetInt("portionType", 21); }
        set { PlayerPrefs.SetInt("portionType", value); }
    }
    public int skillStone
    {
        get { return PlayerPrefs.GetInt("skillStone", 0); }
        set { PlayerPrefs.SetInt("skillStone", value); }
    }
    public int rebirthSeed
    {
        get { return PlayerPrefs.GetInt("rebirthSeed", 0); }
        set { PlayerPrefs.SetInt("rebirthSeed", value); }
    }
    public int topLev
    {
        // Highest level ever passed to SetTopLevel. Since it is persisted, it only grows across
        // sessions.
        get { return PlayerPrefs.GetInt("topLev", 0); }
        set { PlayerPrefs.SetInt("topLev", value); }
    }
    #endregion
    #endregion

    void Awake()
    {
        // Only the first instance registers. A duplicate still runs its own Start against its own
        // serialized fields.
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Both branches read MissionManager.instance, so that singleton must be set up before this
    /// Start runs.
    /// </summary>
    void Start()
    {
        tierColor1 = new Color(0.7f, 0.7f, 0.7f);
        tierColor3 = new Color(0.4f, 0.8f, 1.0f);
        tierColor5 = new Color(0.8f, 0.4f, 1.0f);
        tierColor7 = new Color(0.95f, 0.75f, 0.3f);

        // ItemParams on this same GameObject, used as scratch by Start, AddBoxItem and
        // AddCraftItem. Each assigns id and calls Init before reading fields.
        temParam = GetComponent<ItemParams>();
        charNum = MissionManager.instance.crews.Length;

        if (useType == UseType.Loby)
        {
            // Runs first so that the saved arrays already have invenCount entries before
            // FirstStepCheck and the delayed type list read them.
            LobyInit();

            MissionManager.instance.curType = MissionManager.CurType.Loby;
            MissionManager.instance.SetMissionPanel(null);

            // Runs the daily reset and first-visit tutorial checks.
            FirstStepCheck();
            // ItemManager Init 완료 후 콜해야함!!!
            Invoke("MakeItemTypeList", 1f);
        }
        else
        {
            // 포션 정보 로드
            temParam.id = portionType;
            // Init loads the potion's data by id. Its value becomes the amount each UsePortion
            // returns, until the next Start.
            temParam.Init();
            curPortionVal = temParam.value;

            // 현재 존
            MissionManager.instance.curType = MissionManager.CurType.Main;
            // DebugManager에서 이미 Instance 잡혀서
            zoneID = ZoneManager.instance.CurrentZoneID();

            // Requires a GameObject tagged Player. MakeItems builds the drop pools only after
            // playerParams is set.
            Init();
        }
    }

    /// <summary>
    /// Example: invenUpgrade 2 gives invenCount 15. If 10 entries are saved, the arrays are rebuilt
    /// to 15 with five zero slots appended.
    /// </summary>
    void LobyInit()
    {
        // 인벤토리 업그레이드
        invenCount = (invenUpgrade + 1) * 5;
        // 슬롯의 값이 바뀔 때만
        // 최신화된 slot 갯수가 초기화된 개수를 초과
        if (invenCount != inventorySlots.Length)
        {
            // Rewrites the four saved arrays to exactly invenCount entries and then refreshes the
            // slot type list.
            UpdateLobyInven();
        }
    }

    void Init()
    {
        // Equip 장비
        playerParams = GameObject.FindWithTag("Player").GetComponent<PlayerParams>();

        MakeItems();
    }
    #region InvenData
    /// <summary>
    /// Restores the UI from storage slot by slot. Id 0 becomes an empty slot, and any other id is
    /// restored with the count, exp and stat at the same index.
    /// </summary>
    public void InitInventory()
    {
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            if (inventorySlots[i] == 0)
            {
                inventory.InitEmptySlot(i);
            }
            else
            {
                inventory.InitInvenSlot(i, inventorySlots[i], inventoryNums[i], inventoryExps[i], inventoryStats[i]);
            }
        }
    }

    // Main 에서 아이템 변화 발생 시 즉시 저장
    public void UpdateInventory()
    {
        idContainer.Clear();
        numContainer.Clear();
        expContainer.Clear();
        statContainer.Clear();

        // Snapshots the UI slots in order, so the saved arrays end up exactly AllSlot.Count long.
        // An empty slot writes zeros to all four arrays.
        List<GameObject> allSlot = inventory.AllSlot;
        int slotNum = allSlot.Count;
        for (int i = 0; i < slotNum; i++)
        {
            Slot slotParam = allSlot[i].GetComponent<Slot>();
            if (!slotParam.IsSlots())
            {
                idContainer.Add(0);
                numContainer.Add(0);
                expContainer.Add(0);
                statContainer.Add(0);
                continue;
            }
            int tid = slotParam.ItemReturn().id;
            idContainer.Add(tid);

            // Ids 101 to 4500 save equipCap as the count and equipStat as the stat. Any other id
            // saves itemCount and a zero stat.
            if (tid > 100 && tid < 4501)
            {
                numContainer.Add(slotParam.equipCap);
                statContainer.Add(slotParam.equipStat);
            }
            else
            {
                numContainer.Add(slotParam.itemCount);
                statContainer.Add(0);
            }

            expContainer.Add(slotParam.sumExp);
        }

        inventorySlots = idContainer.ToArray();
        inventoryNums = numContainer.ToArray();
        inventoryExps = expContainer.ToArray();
        inventoryStats = statContainer.ToArray();
    }

    public void UpdateLobyInven(Slot slot)
    {
        orderSlot = slot;
        UpdateLobyInventory(true);
    }
    public void UpdateLobyInven()
    {
        UpdateLobyInventory(false);
    }
    // Loby 에서 인벤토리 개수조절 및 저장 (인벤 슬롯 조정의 경우 빈 슬롯도 저장해야)
    public void UpdateLobyInventory(bool order)
    {
        // The result has invenCount entries. Saved entries at or past invenCount are dropped, and
        // indices past the saved length get zeros. With order true, the entry at
        // orderSlot.invenPos takes the slot's live data instead of the saved values.
        idContainer.Clear();
        numContainer.Clear();
        expContainer.Clear();
        statContainer.Clear();
        for (int i = 0; i < invenCount; i++)
        {
            if (inventorySlots.Length > i)
            {
                // orderSlot is only read when order is true, and UpdateLobyInven(Slot) sets it
                // first.
                if (order && i == orderSlot.invenPos)
                {
                    int tid = orderSlot.GetComponent<ItemParams>().id;
                    if (tid > 100 && tid < 4501)
                    {
                        numContainer.Add(orderSlot.equipCap);
                        statContainer.Add(orderSlot.equipStat);
                    }
                    else
                    {
                        numContainer.Add(orderSlot.itemCount);
                        statContainer.Add(0);
                    }
                    idContainer.Add(tid);
                    expContainer.Add(orderSlot.sumExp);
                }
                else if (inventorySlots[i] == 0)
                {
                    idContainer.Add(0);
                    numContainer.Add(0);
                    expContainer.Add(0);
                    statContainer.Add(0);
                }
                else
                {
                    idContainer.Add(inventorySlots[i]);
                    numContainer.Add(inventoryNums[i]);
                    expContainer.Add(inventoryExps[i]);
                    statContainer.Add(inventoryStats[i]);
                }
            }
            else
            {
                idContainer.Add(0);
                numContainer.Add(0);
                expContainer.Add(0);
                statContainer.Add(0);
            }
        }

        inventorySlots = idContainer.ToArray();
        inventoryNums = numContainer.ToArray();
        inventoryExps = expContainer.ToArray();
        inventoryStats = statContainer.ToArray();

        // Rebuilt so that the per-index types used by FindSourceItemLoby match the new layout.
        MakeItemTypeList();
    }

    // 버그픽스
    public void HideWeaponSecond(bool show)
    {
        // Sets the second equip slot's active state to the passed flag, so false hides it.
        inventory.equipSlot[1].SetActive(show);
    }
    #endregion
    #region DropItem
    /// <summary>
    /// Builds every drop object for the zone up front, and DropItemToPosition later only toggles
    /// them on. Example: a monster pair (41, 3500) is cloned 1 + 2 times in each of three passes,
    /// so there are 9 objects.
    /// </summary>
    void MakeItems()
    {
        // 지역드랍 아이템 생성
        int tid = 0;
        // Fills items with pairs: the id at even indices and its rate at the following odd index.
        ZoneManager.instance.LoadZoneDropFromCSV(zoneID, items);
        // z주문서, z카드스탯, z장비
        for (int j = 0; j < 3; j++)
        {
            // Three passes. Ids over 100, 61 and 44 are pooled only in the first pass, and other
            // ids get three copies, so up to three of the same drop can be on the field at once.
            for (int i = 0; i < items.Count; i++)
            {
                if (i % 2 == 0)
                {
                    tid = items[i];
                    if (j > 0 && (tid > 100 || tid == 61 || tid == 44))
                        continue;

                    GameObject gItem = Instantiate(itemPrefab, transform);
                    gItem.GetComponent<ItemParams>().id = tid;
                    gItem.GetComponent<ItemParams>().Init();
                    zoneItems.Add(gItem);
                    zoneItemRate.Add(items[i + 1]);
                }
            }
        }
        // 랜덤 드랍아이템 (빽빽)
        GameObject gSystemItem = Instantiate(itemPrefab, transform);
        // The single object behind DropRandomItem. Calling that again moves this same object
        // rather than adding another.
        gSystemItem.GetComponent<ItemParams>().id = 91;
        gSystemItem.GetComponent<ItemParams>().Init();
        systemItems.Add(gSystemItem);

        // 몬스터 드랍아이템 생성
        ZoneManager.instance.LoadMonDropFromCSV(zoneID, mItems);
        // Same three-pass scheme as the zone items, with ids over 100, 63 and 61 pooled once.
        for (int h = 0; h < 3; h++)
        {
            int mid = 0;
            for (int i = 0; i < mItems.Count; i++)
            {
                // A 0 opens a monster's block: the next value is the monster id and i++ steps past
                // it. Pairs stay on even indices as long as each header also takes exactly two
                // entries.
                if (mItems[i] == 0)
                {
                    mid = mItems[i + 1];
                    i++;
                    continue;
                }
                else if (i % 2 == 0)
                {
                    tid = mItems[i];
                    if (h > 0 && (tid > 100 || tid == 63 || tid == 61))
                        continue;

                    GameObject gItem = Instantiate(itemPrefab, transform);
                    gItem.GetComponent<ItemParams>().id = tid;
                    gItem.GetComponent<ItemParams>().Init();
                    // Tags the clone with its monster so that DropItemToPosition drops it only for
                    // that monster id.
                    gItem.GetComponent<ItemParams>().mon = mid;
                    monItems.Add(gItem);
                    monItemRate.Add(mItems[i + 1]);

                    // 이쪽은 스펙만 크게 오르지 않게 대폭 하향.
                    if (tid == 41 || tid == 42 || tid == 43)
                    {
                        // Extra copies with falling rates. Example: a rate of 3500 gives multiple
                        // 2, adding copies at 2500 and 1500. A rate below 2000 adds none.
                        int multiple = mItems[i + 1] / 1000 - 1;
                        int remainRate = mItems[i + 1];
                        for (int j = 0; j < multiple; j++)
                        {
                            remainRate -= 1000;
                            GameObject gEnhance = Instantiate(itemPrefab, transform);
                            gEnhance.GetComponent<ItemParams>().id = tid;
                            gEnhance.GetComponent<ItemParams>().Init();
                            gEnhance.GetComponent<ItemParams>().mon = mid;
                            monItems.Add(gEnhance);
                            monItemRate.Add(remainRate);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps stats to roll multipliers that Lerp clamps. Example: boost 50 gives 0.625 and luc 100
    /// gives 0.6. Boost of 100 or more bottoms out at 0.25, and luc of 200 or more at 0.2.
    /// </summary>
    public void SetDropRate(float boost, int luc)
    {
        curBoost = boost;
        curLuc = luc;
        boostDrop = Mathf.Lerp(1f, 0.25f, boost * 0.01f);
        luckyDrop = Mathf.Lerp(1f, 0.20f, luc * 0.005f);
    }

    public void DropItemToPosition(Vector3 pos, int mid, int rank, int rLev)
    {
        // 랜덤 드리 o지역 > o몬스터 > 몹덱 > 엘 > 방
        GameObject tItem = null;
        // Rolls come from Random.Range(1, drop), which gives 1 to drop - 1. The product is scaled
        // by dropRatio and truncated. Example: rLev 1, rate 500 and ratio 1 give about a 5 percent
        // chance. A smaller ratio shrinks rolls, so more rates pass.
        int drop = 10000 * rLev;
        float dropRatio = luckyDrop * boostDrop;
        for (int i = 0; i < zoneItems.Count; i++)
        {
            // Each zone item rolls on its own, so one kill can drop several items. When mid is
            // over 30000, zone items with ids over 100 are passed over even if they win the roll.
            int roll = (int)(Random.Range(1, drop) * dropRatio);
            if (zoneItemRate[i] > roll)
            {
                // z101-c, z101-cap 아이템 방지용
                if (mid > 30000 && zoneItems[i].GetComponent<ItemParams>().id > 100)
                    continue;

                // An already active pooled object is not moved.
                if (!zoneItems[i].activeSelf)
                {
                    tItem = zoneItems[i];
                    tItem.SetActive(true);
                    tItem.GetComponent<ItemMove>().SetPosition(pos);
                }
            }
        }

        float boostRatio = 1f;
        float luckRatio = 1f;
        bool isBetter = false;
        // Ranks 3 and 4 use a tenth or a fifth of the stat effect. Example: boost 50 at rank 4
        // gives Lerp(1, 0.25, 0.05) = 0.9625 instead of 0.625.
        if (rank == 4)
        {
            isBetter = true;
            boostRatio = Mathf.Lerp(1f, 0.25f, curBoost * 0.01f * 0.1f);
            luckRatio = Mathf.Lerp(1f, 0.20f, curLuc * 0.005f * 0.1f);
        }
        else if (rank == 3)
        {
            isBetter = true;
            boostRatio = Mathf.Lerp(1f, 0.25f, curBoost * 0.01f * 0.2f);
            luckRatio = Mathf.Lerp(1f, 0.20f, curLuc * 0.005f * 0.2f);
        }

        for (int i = 0; i < monItems.Count; i++)
        {
            // Only items tagged for this monster id roll.
            if (monItems[i].GetComponent<ItemParams>().mon != mid)
                continue;

            int roll = 1;
            if (!isBetter)
            {
                roll = (int)(Random.Range(1, drop) * dropRatio);
            }
            else
            {
                roll = (int)(Random.Range(1, drop) * luckRatio * boostRatio);
            }

            if (monItemRate[i] > roll && !monItems[i].activeSelf)
            {
                tItem = monItems[i];
                tItem.SetActive(true);
                tItem.GetComponent<ItemMove>().SetPosition(pos);
            }
        }
    }

    public void DropRandomItem()
    {
        // 캐릭터 근처에 드랍 & 거리 보장
        Vector3 pPos = GameManager.instance.mainPlayer.transform.position;
        Vector3 itmPos = pPos;

        // Offsets add onto the previous candidate rather than onto the player's position. The loop
        // ends at the first point more than 5 units from the player.
        while (true)
        {
            itmPos.x += Random.Range(-1f, 1f) * 8f;
            itmPos.z += Random.Range(-1f, 1f) * 6f;
            if (Vector3.Distance(pPos, itmPos) > 5f)
            {
                systemItems[0].SetActive(true);
                systemItems[0].GetComponent<ItemMove>().SetPosition(itmPos);
                break;
            }
        }
    }

    // 인게임 아이템 획득
    public void AddInven(ItemParams param)
    {
        // Ids over 100 go straight to the inventory whatever their itemType. Other ids are routed
        // by type.
        if (param.id > 100)
        {
            AddItemToInven(param);
            return;
        }

        switch (param.itemType)
        {
            case ItemParams.ItemType.Gold:
                AddGold(param.value);
                break;
            case ItemParams.ItemType.Element:
                AddElement(param.elementType, param.value);
                break;
            case ItemParams.ItemType.Use:
                AddItemToInven(param);
                break;
            case ItemParams.ItemType.Material:
                AddMaterialItem(param);
                break;
            default:
                AddItemToInven(param);
                break;
        }
    }

    public void AddBoxItem(int tid)
    {
        // Loads the box content into the shared temParam. When it goes to the inventory, that
        // shared object is what AddItemToInven receives.
        temParam.id = tid;
        temParam.Init();
        if (temParam.id > 100)
        {
            AddItemToInven(temParam);
            return;
        }

        switch (temParam.itemType)
        {
            case ItemParams.ItemType.Gold:
                AddGold(temParam.value);
                break;
            case ItemParams.ItemType.Element:
                AddElement(temParam.elementType, temParam.value);
                break;
            case ItemParams.ItemType.Use:
                AddItemToInven(temParam);
                break;
            case ItemParams.ItemType.Material:
                AddMaterialItem(temParam);
                break;
            default:
                AddItemToInven(temParam);
                break;
        }
    }

    // 아이템 획득 프로세스
    private void AddGold(int gold)
    {
        // The headup refresh is skipped while the player is dead. The gold itself is still added.
        this.gold += gold;
        if (!playerParams.isDead)
        {
            // 사용 중 헤드업 갱신
            InitHeadupUI();
        }
    }
    private void AddElement(ItemParams.ElementType elType, int _value)
    {
        // Light and Dark add nothing but still reach the headup refresh below.
        switch (elType)
        {
            case ItemParams.ElementType.Wind:
                this.windElement += _value;
                break;
            case ItemParams.ElementType.Fire:
                this.fireElement += _value;
                break;
            case ItemParams.ElementType.Water:
                this.waterElement += _value;
                break;
            case ItemParams.ElementType.Land:
                this.landElement += _value;
                break;
            // 사용하지 않으나 타입 방어용
            case ItemParams.ElementType.Light:
                break;
            case ItemParams.ElementType.Dark:
                break;
        }
        if (!playerParams.isDead)
        {
            InitHeadupUI();
        }
    }
    private void AddItemToInven(ItemParams param)
    {
        // 인벤토리 갱신 시 모든 값 갱신됨
        if (inventory.AddItem(param))
        {
            if (param.id > 100)
            {
                UIManager.instance.ShowMessage(param);
            }
            else
            {
                UIManager.instance.ShowMessage(param.id, 1, UIManager.MsgType.Item);
            }
        }
        else
        {
            UIManager.instance.ShowMessage(0, 0, 0);
        }
    }

    // 스킬석, 소멸의 씨앗
    private void AddMaterialItem(ItemParams param)
    {
        // Only ids 61 and 62 add resources. Any other material id just refreshes the headup.
        switch (param.id)
        {
            case 61:
                skillStone += param.value;
                break;
            case 62:
                rebirthSeed += param.value;
                break;
        }

        if (!playerParams.isDead)
        {
            InitHeadupUI();
        }
    }

    // 인벤토리 및 포션 사용
    public int UseItem(int id)
    {
        // Returns whatever the inventory component's UseItem reports.
        return inventory.UseItem(id);
    }
    public int UsePortion()
    {
        // Returns 0 when no potions are left, so callers can read 0 as nothing healed. Otherwise
        // it spends one potion and returns the heal amount.
        if (healPortion <= 0)
        {
            return 0;
        }
        else
        {
            healPortion--;
            InitHeadupUI();
            return curPortionVal;
        }
    }
    public void InitHeadupUI()
    {
        UIManager.instance.UpdateHeadupUI(this);
    }
    #endregion
    #region Loby

    public void InvenUpgrade()
    {
        // Each step adds 5 slots, up to invenUpgrade 7. LobyInit then resizes the saved arrays.
        if (invenUpgrade < 7)
        {
            invenUpgrade++;
            LobyInit();
        }
        else
        {
            Debug.Log("inventory is Max!");
        }
    }
    #endregion

    #region Craft
    // 인벤토리의 가용 공간 포지션 찾기 (아이템 제작 시)
    public int CheckItemPosition(int id, int num)
    {
        // Returns the slot index for a crafted item. Ids up to 100 and from 4501 to 5000 first
        // look for a stack of the same id with room for num. Example: a max of 99 with 95 held and
        // num 5 leaves room 4, so the search moves on.
        if (id < 101)
        {
            for (int i = 0; i < inventorySlots.Length; i++)
            {
                if (id == inventorySlots[i])
                {
                    int maxCnt = ItemDataManager.instance.GetItemMaxCount(id);
                    int room = maxCnt - inventoryNums[i];
                    if (room >= num)
                    {
                        return i;
                    }
                }
            }
        }
        else if (id > 4500 && id < 5001)
        {
            for (int i = 0; i < inventorySlots.Length; i++)
            {
                if (id == inventorySlots[i])
                {
                    int maxCnt = ItemDataManager.instance.GetItemMaxCount(id);
                    int room = maxCnt - inventoryNums[i];
                    if (room >= num)
                    {
                        return i;
                    }
                }
            }
        }
        // 가용조건 만족 못할 시 빈 슬롯의 가장 처음 포지션 리턴
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            // With no stack that fits, the first empty slot is used. -1 means the inventory is
            // full.
            if (inventorySlots[i] == 0)
            {
                return i;
            }
        }
        return -1;
    }

    // Loby 슬롯타입 조사용
    private void MakeItemTypeList()
    {
        // One type per saved slot at the same index. Ids up to 100 and from 4501 to 5000 are
        // NotEquip, and the rest are looked up from CSV data.
        inventoryItemTypes = new List<ItemParams.ItemType>();
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            if (inventorySlots[i] < 101)
            {
                inventoryItemTypes.Add(ItemParams.ItemType.NotEquip);
                continue;
            }
            else if (inventorySlots[i] > 4500 && inventorySlots[i] < 5001)
            {
                inventoryItemTypes.Add(ItemParams.ItemType.NotEquip);
                continue;
            }

            inventoryItemTypes.Add(ItemDataManager.instance.LoadItemTypeCSV(inventorySlots[i]));
        }
    }
    #endregion

    /// <summary>
    /// When ConfigManager's dMon flag is set, daily monster data and local missions are reset. A
    /// first lobby visit starts the tutorial and checks system mission 1001.
    /// </summary>
    void FirstStepCheck()
    {
        // 매일 리셋 체크
        DataManager.instance.CheckDailyMonLength();
        if (ConfigManager.instance.dMon)
        {
            DataManager.instance.ResetDailyMon();
            MissionManager.instance.ResetLocalMission();
        }

        // 튜토리얼 체크
        if (ConfigManager.instance.isFirstLoby)
        {
            TutorialLoby.instance.StartTutorial();
            MissionManager.instance.CheckSystemMission(1001, false);
        }
    }

    // Loby 에서 조건에 맞는 아이템만 남기기
    public void FindSourceItemLoby(Slot tSlot)
    {
        // Main mode never filters.
        if (useType == UseType.Main)
            return;

        // An empty target slot is reselected through the inventory before filtering.
        if (!tSlot.IsSlots())
        {
            inventory.ReselectItemSlot(tSlot);
        }

        List<int> itemOrder = new List<int>();
        // Collects the saved indices whose slot type matches what the clicked equip slot accepts.
        for (int i = 0; i < inventoryItemTypes.Count; i++)
        {
            if (FindSlotType(tSlot.equipType) == inventoryItemTypes[i])
            {
                itemOrder.Add(i);
            }
        }

        // Only the first 8 UI slots are reused as the list, so at most 8 matches are shown and the
        // rest are hidden.
        for (int i = 0; i < 8; i++)
        {
            if (itemOrder.Count > i)
            {
                inventory.AllSlot[i].SetActive(true);
                // Passes the saved index itemOrder[i] so that the displayed slot keeps its real
                // storage position.
                inventory.AllSlot[i].GetComponent<Slot>()
                    .AddInitItemLoby(false, inventorySlots[itemOrder[i]], inventoryNums[itemOrder[i]], inventoryExps[itemOrder[i]], itemOrder[i], inventoryStats[itemOrder[i]]);
            }
            else
            {
                inventory.AllSlot[i].SetActive(false);
            }
        }
        inventory.SetLobyInvenPosition(true);
    }

    ItemParams.ItemType FindSlotType(Slot.EquipType eType)
    {
        // Weapons, head and costume take their type from curEquipParam. Accessories map to fixed
        // types, and any other slot maps to NotEquip.
        switch (eType)
        {
            case Slot.EquipType.WeaponFirst:
                return curEquipParam.weaponFirst;
            case Slot.EquipType.WeaponSecond:
                return curEquipParam.weaponSecond;
            case Slot.EquipType.Head:
                return curEquipParam.head;
            case Slot.EquipType.Costume:
                return curEquipParam.costume;
            case Slot.EquipType.Glove:
                return ItemParams.ItemType.Glove;
            case Slot.EquipType.Boots:
                return ItemParams.ItemType.Boots;
            case Slot.EquipType.Necklace:
                return ItemParams.ItemType.Necklace;
            case Slot.EquipType.Ring:
                return ItemParams.ItemType.Ring;
        }
        return ItemParams.ItemType.NotEquip;
    }

    // Loby 에서 인벤토리 슬롯 원위치
    public void HideLobyInvenSlot(Slot slot)
    {
        if (useType == UseType.Main)
            return;

        // Hides the given slot if it is among the first 8 UI slots, the range FindSourceItemLoby
        // uses.
        for (int i = 0; i < 8; i++)
        {
            if (inventory.AllSlot[i].GetComponent<Slot>() == slot)
            {
                inventory.AllSlot[i].SetActive(false);
            }
        }
    }

    // 기본 검사 원소검사
    public bool CheckStoneResource(int _fee)
    {
        // Checks and spends in one call. On a shortfall nothing is spent and false is returned.
        // Refreshes through tradeTask.
        if (skillStone >= _fee)
        {
            skillStone -= _fee;
            UpdateHeadup();
            return true;
        }
        else
        {
            return false;
        }
    }
    // 로비의 경우 TradeTask 내부재화 리셋에서 사용
    public bool CheckDungeonReset(int _fee)
    {
        // Same spend as CheckStoneResource, but refreshes through UIManager.
        if (skillStone >= _fee)
        {
            skillStone -= _fee;
            UIManager.instance.UpdateHeadupUI(this);
            return true;
        }
        else
        {
            return false;
        }
    }
    public bool CheckResurrectionResource(int _fee)
    {
        // Only checks the balance, and shows message 6 when it is short. SendResurrectionResource
        // does the spending afterwards.
        if (rebirthSeed < _fee)
        {
            UIManager.instance.ShowMessage(6);
            return false;
        }
        else
        {
            return true;
        }
    }
    public void SendResurrectionResource(int _fee)
    {
        // Subtracts without checking, so CheckResurrectionResource has to pass first.
        rebirthSeed -= _fee;
        UIManager.instance.UpdateHeadupUI(this);
    }

    /// <summary>
    /// Returns 2 if any element is short, 1 if only gold is short, and 0 after spending. Elements
    /// are checked first, so a shortage of both returns 2. Nothing is spent unless every check
    /// passes.
    /// </summary>
    public int CheckCraftResource(int wind, int fire, int water, int land, int gold)
    {
        // 원소 자원검사
        if (windElement < wind)
        {
            return 2;
        }
        if (fireElement < fire)
        {
            return 2;
        }
        if (waterElement < water)
        {
            return 2;
        }
        if (landElement < land)
        {
            return 2;
        }
        if (this.gold < gold)
        {
            return 1;
        }
        windElement -= wind;
        fireElement -= fire;
        waterElement -= water;
        landElement -= land;
        this.gold -= gold;
        UpdateHeadup();
        return 0;
    }
    public bool CheckPortionMax(int pid)
    {
        // True only for the held potion kind at 950 or more. A different kind returns false
        // because buying it replaces the stock.
        if (pid == portionType)
        {
            if (healPortion > 949)
            {
                return true;
            }
        }
        return false;
    }

    public int CheckEnhanceResource(bool isRed, int num)
    {
        // Returns 1 without spending when the chosen gem is short. Otherwise it spends num gems
        // and returns 0.
        if (isRed)
        {
            if (redZem < num)
            {
                return 1;
            }
        }
        else
        {
            if (blueZem < num)
            {
                return 1;
            }
        }

        if (isRed)
        {
            redZem -= num;
        }
        else
        {
            blueZem -= num;
        }
        UpdateHeadup();
        return 0;
    }

    void UpdateHeadup()
    {
        // Refreshes through the trade page, unlike InitHeadupUI, which goes through UIManager.
        tradeTask.UpdateTradeHeadup();
    }

    // 상점 아이템 구매 성과 업데이트 (미션갱신)
    public void AddBuyItem(int pos, int id, int num)
    {
        // Copies the saved arrays and changes only slot pos. exps and stats are left as they are.
        idContainer.Clear();
        numContainer.Clear();
        idContainer.AddRange(inventorySlots);
        numContainer.AddRange(inventoryNums);
        idContainer[pos] = id;
        // Adds num to the count already at pos, so buying into an existing stack increases it.
        numContainer[pos] = inventoryNums[pos] + num;
        inventorySlots = idContainer.ToArray();
        inventoryNums = numContainer.ToArray();

        // In Main, the UI is reloaded from storage so that it shows the purchase.
        if (useType == UseType.Main)
        {
            InitInventory();
        }

        UpdateItemLog(id, num);
    }
    // 제작 아이템 성과 업데이트
    public void AddCraftItem(int pos, int id, bool isGreat)
    {
        // Loads the crafted item into temParam for its maxCap and stat data.
        temParam.id = id;
        temParam.Init();

        idContainer.Clear();
        numContainer.Clear();
        expContainer.Clear();
        statContainer.Clear();

        idContainer.AddRange(inventorySlots);
        numContainer.AddRange(inventoryNums);
        expContainer.AddRange(inventoryExps);
        statContainer.AddRange(inventoryStats);

        idContainer[pos] = id;
        // A new item starts at maxCap with 0 exp, and any previous contents of slot pos are
        // overwritten.
        numContainer[pos] = temParam.maxCap;
        expContainer[pos] = 0;
        // The rolled stat is both saved and passed to the result display, so the two agree.
        int stat = CalEquipStat(temParam.statType, temParam.statSeed);
        statContainer[pos] = stat;

        inventorySlots = idContainer.ToArray();
        inventoryNums = numContainer.ToArray();
        inventoryExps = expContainer.ToArray();
        // The result display is found as child 1 of tradeTask, so that child order must stay
        // fixed.
        inventoryStats = statContainer.ToArray();

        // 페이지와 별개로 스텟, 획득료에 대한 계산을 해줘야해서.
        // 대성공 잭팟, 일반의 경우 1.white 2~5.green 6.gold
        tradeTask.transform.GetChild(1).GetComponent<CraftItem>().SuccessCraft(temParam, stat, isGreat);
    }

    /// <summary>
    /// sType 9 gives 0 to sSeed - 1, and 8 gives 1 to 59. Types 1 to 7 give a band of ten: sType 3
    /// gives 20 to 29, and sType 1 gives 1 to 9 because 0 is raised to 1. Any other type gives 0.
    /// </summary>
    public int CalEquipStat(int sType, int sSeed)
    {
        int tStatVal = 0;
        // 낮을수록 그라데이션 적용으로 낮은 값을 준다
        if (sType == 9)
        {
            tStatVal = Random.Range(0, sSeed);
        }
        else if (sType == 8)
        {
            tStatVal = Random.Range(1, 60);
        }
        else if (sType > 0 && sType < 8)
        {
            tStatVal = (sType - 1) * 10 + Random.Range(0, 10);
            if (tStatVal == 0)
                tStatVal = 1;
        }
        else
        {
            tStatVal = 0;
        }
        return tStatVal;
    }

    // 아이템 획득 기록 갱신
    void UpdateItemLog(int itemId, int num)
    {
        // Rebuilds the log arrays. A known id gets num added to its total, and an unknown id is
        // appended. Missions are checked with the new cumulative count.
        List<int> newItem = new List<int>();
        List<int> newItemCount = new List<int>();
        bool isNew = true;
        for (int i = 0; i < getItems.Length; i++)
        {
            if (itemId == getItems[i])
            {
                isNew = false;
                newItem.Add(getItems[i]);
                newItemCount.Add(getItemNums[i] + num);
                // Mission Check
                MissionManager.instance.CheckItemMission(itemId, getItemNums[i] + num);
            }
            else
            {
                newItem.Add(getItems[i]);
                newItemCount.Add(getItemNums[i]);
            }
        }
        if (isNew)
        {
            newItem.Add(itemId);
            newItemCount.Add(num);
            // Mission Check
            MissionManager.instance.CheckItemMission(itemId, num);
        }
        getItems = newItem.ToArray();
        getItemNums = newItemCount.ToArray();
    }

    // LobyStore 에서 단기상승 effect 뿌릴 때 사용 (시점은 성공 시)
    public void AddResource(ResourceType _type, int value, int pid = 0)
    {
        // Adds to the matching resource and then refreshes the headup for the current mode. Crew
        // has no case, so it only refreshes.
        switch (_type)
        {
            case ResourceType.Gold:
                gold += value;
                break;
            case ResourceType.EleWind:
                windElement += value;
                break;
            case ResourceType.EleFire:
                fireElement += value;
                break;
            case ResourceType.EleWater:
                waterElement += value;
                break;
            case ResourceType.EleLand:
                landElement += value;
                break;
            case ResourceType.RedZem:
                redZem += value;
                break;
            case ResourceType.BlueZem:
                blueZem += value;
                break;
            case ResourceType.Portion:
                if (portionType == pid)
                {
                    healPortion += value;
                }
                else
                {
                    // Switching potion kind sells the old stock: 30 potions priced at 10 refunds
                    // 300 gold before the new count and kind replace them.
                    RefundGold(healPortion, portionType);
                    healPortion = value;
                    portionType = pid;
                }
                break;
            case ResourceType.SkillStone:
                skillStone += value;
                break;
            case ResourceType.RebirthSeed:
                rebirthSeed += value;
                break;
        }
        if (useType == UseType.Loby)
        {
            tradeTask.UpdateTradeHeadup();
        }
        else
        {
            UIManager.instance.UpdateHeadupUI(this);
        }
    }

    private void RefundGold(int value, int pid)
    {
        // Price comes from the item data table and is multiplied by the count with no discount.
        int fPrice = ItemDataManager.instance.GetItemPrice(pid);
        gold += fPrice * value;
    }

    // 제작 시 등급 판별
    // 존 레벨, 유저 레벨 반비례
    public int GetCraftRank()
    {
        // 유저 레벨 최대가 60
        if (topLev > 59)
            maxCraftRank = 5;
        else
            maxCraftRank = topLev / 15 + 1;

        // maxCraftRank comes from topLev: 0 to 14 gives 1, 15 to 29 gives 2, 30 to 44 gives 3, 45
        // to 59 gives 4, and 60 or more gives 5. At 1 the rank is 1.
        int rank = 1;

        if (maxCraftRank != 1)
        {
            // Chance of the top rank grows with total crew level. Example: 4 crews summing 400
            // give 400 / 2000 = 0.2.
            float levelRatio = (float)sumLev / (charNum * 500f);
            if (levelRatio > Random.Range(0f, 1f))
                rank = maxCraftRank;

            else
            {
                // Example for maxCraftRank 5: roll 0 to 99. Below 5 gives rank 5, 5 to 24 gives
                // rank 4, and the rest gives 1 to 3. For rank 3, rolls from 15 upward leave rank
                // 1.
                int roll = Random.Range(0, maxCraftRank * maxCraftRank * 4);
                if (maxCraftRank > roll)
                {
                    rank = maxCraftRank;
                }
                else if (maxCraftRank > roll / 5)
                {
                    rank = maxCraftRank - 1;
                }

                // 1, 2 성공의 경우 5 이상 특급 제작 시 적용 (티어 걸맞음)
                else if (maxCraftRank > 3)
                {
                    rank = Random.Range(1, maxCraftRank - 1);
                }
            }
        }
        return rank;
    }

    // 최고 레벨 캐릭터 계산 (포션 드랍 확률 계산 요인)
    public void SetTopLevel(int lev)
    {
        // sumLev keeps growing with each call and is not reset here. topLev keeps the maximum.
        sumLev += lev;
        if (topLev < lev)
        {
            topLev = lev;
        }
    }

    // 상점에서 필요
    public float GetLevelValue()
    {
        if (sumLev == 0)
            return 0;

        // Example: topLev 40 and sumLev 120 over 4 crews give (40 + 30) / 200 = 0.35. It returns 0
        // before any level is recorded.
        return (topLev + ((float)sumLev / charNum)) / 200f;
    }

    // 모든 표준장비
    public int FindDefaultEquip(ItemParams.ItemType type)
    {
        // Returns the first id of each equipment type. Unlisted types return 0, which the
        // inventory arrays treat as empty.
        switch (type)
        {
            case ItemParams.ItemType.Sword:
                return 101;
            case ItemParams.ItemType.TwoSword:
                return 201;
            case ItemParams.ItemType.Dagger:
                return 301;
            case ItemParams.ItemType.DualSword:
                return 401;
            case ItemParams.ItemType.Axe:
                return 501;
            case ItemParams.ItemType.TwoAxe:
                return 601;
            case ItemParams.ItemType.DualAxe:
                return 701;
            case ItemParams.ItemType.Mace:
                return 801;
            case ItemParams.ItemType.TwoMace:
                return 901;
            case ItemParams.ItemType.Spear:
                return 1001;
            case ItemParams.ItemType.Claw:
                return 1101;
            case ItemParams.ItemType.Wand:
                return 1201;
            case ItemParams.ItemType.Staff:
                return 1301;
            case ItemParams.ItemType.Bow:
                return 1401;
            case ItemParams.ItemType.Rifle:
                return 1501;
            case ItemParams.ItemType.Handgun:
                return 1601;
            case ItemParams.ItemType.Crossbow:
                return 1701;
            case ItemParams.ItemType.Shuriken:
                return 1801;
            case ItemParams.ItemType.Shield:
                return 3001;
            case ItemParams.ItemType.Book:
                return 3101;
            case ItemParams.ItemType.Helm:
                return 3201;
            case ItemParams.ItemType.Hat:
                return 3301;
            case ItemParams.ItemType.HeavyArmor:
                return 3401;
            case ItemParams.ItemType.LightArmor:
                return 3501;
            case ItemParams.ItemType.Robe:
                return 3601;
            case ItemParams.ItemType.Glove:
                return 3701;
            case ItemParams.ItemType.Boots:
                return 4001;
            case ItemParams.ItemType.Necklace:
                return 4101;
            case ItemParams.ItemType.Ring:
                return 4201;
        }
        return 0;
    }

    public Color GetTierColor(int t)
    {
        // Tiers outside 1 to 7 fall back to white.
        switch (t)
        {
            case 1:
                return tierColor1;
            case 2:
                return Color.white;
            case 3:
                return tierColor3;
            case 4:
                return Color.yellow;
            case 5:
                return tierColor5;
            case 6:
                return Color.red;
            case 7:
                return tierColor7;
        }
        return Color.white;
    }

    // 퀘스트 수주 가능여부 체크
    public bool CheckItemExist(int tid)
    {
        // True if any saved slot holds this id, whatever its count.
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            if (tid == inventorySlots[i])
            {
                return true;
            }
        }
        return false;
    }
}
