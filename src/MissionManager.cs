/*
 * Tracks missions and the clients who give them, keeps their progress in PlayerPrefsX int arrays,
 * and pays out rewards. On Start the mission table is read into dicMissions and dicClients.
 * Missions that are neither cleared nor already taken are appended to the saved current list.
 * Gameplay hooks such as CheckItemMission, CheckMonsterMission, CheckLevelMission and
 * CheckZoneOpen match an event against the saved content of each current mission, then lower or
 * zero its amount and put it on the ready list mReady. RewardMission grants the reward, and
 * CloseMission moves the mission to the cleared list and updates the client who gave it; a
 * separate per-zone step counter tracks local missions.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionManager : MonoBehaviour
{
    /// <summary>
    /// The singleton kept by Awake.
    /// </summary>
    public static MissionManager instance;

    /// <summary>
    /// Chooses the main or lobby path in ShowResult and CloseMission.
    /// </summary>
    [System.NonSerialized]
    public CurType curType;

    /// <summary>
    /// Mission table rows by mission id, filled on Start; the lookups below index it directly, so
    /// an unknown id throws.
    /// </summary>
    Dictionary<int, MParam> dicMissions = new Dictionary<int, MParam>();
    /// <summary>
    /// Client entries by client id: active clients built from the table and finished clients
    /// rebuilt from rClients2.
    /// </summary>
    Dictionary<int, CParam> dicClients = new Dictionary<int, CParam>();
    /// <summary>
    /// Ids of clients counted as active, seeded from rClients before the table is read.
    /// </summary>
    public List<int> actClients = new List<int>();

    Sprite[] faceSprites;
    Sprite[] loadImgs;

    MissionPanel mPanel;
    MissionControl mControl;

    WaitForSeconds rDelay = new WaitForSeconds(1.0f);

    /// <summary>
    /// Zone ids that have local missions; index i matches index i of localMisStep.
    /// </summary>
    int[] localMisBase = {1004, 1005, 1006, 1007, 1008, 1009, 1010, 1011};
    List<int> localmisCon = new List<int>();
    List<int> curZNamed = new List<int>();

    /// <summary>
    /// Ids of the taken missions. curMission, mAmount and mContent are parallel: index i of each
    /// describes the same mission, so every method that adds or removes an entry rewrites all three
    /// together. Each get reads the saved array again and each set saves it, so loops that test
    /// these properties read storage on every pass.
    /// </summary>
    public int[] curMission
    {
        get
        {
            return PlayerPrefsX.GetIntArray("curMission");
        }
        set
        {
            PlayerPrefsX.SetIntArray("curMission", value);
        }
    }

    /// <summary>
    /// What each current mission watches, as the Check methods compare it: an item id, a monster
    /// id, a zone id, 10 for a level mission or 1 for the timed gift mission.
    /// </summary>
    public int[] mContent
    {
        get
        {
            return PlayerPrefsX.GetIntArray("mContent");
        }
        set
        {
            PlayerPrefsX.SetIntArray("mContent", value);
        }
    }

    /// <summary>
    /// Remaining amount per current mission; item, level and zone checks set it to 0, while monster
    /// and system checks lower it by one.
    /// </summary>
    public int[] mAmount
    {
        get
        {
            return PlayerPrefsX.GetIntArray("mAmount");
        }
        set
        {
            PlayerPrefsX.SetIntArray("mAmount", value);
        }
    }

    /// <summary>
    /// Ids of missions whose goal is met and that can be claimed; ListUpMission keeps it free of
    /// duplicates.
    /// </summary>
    public int[] mReady
    {
        get
        {
            return PlayerPrefsX.GetIntArray("mReady");
        }
        set
        {
            PlayerPrefsX.SetIntArray("mReady", value);
        }
    }

    /// <summary>
    /// Ids of closed missions; any id here is skipped when the table is read on Start.
    /// </summary>
    public int[] clrMission
    {
        get
        {
            return PlayerPrefsX.GetIntArray("clrMission");
        }
        set
        {
            PlayerPrefsX.SetIntArray("clrMission", value);
        }
    }

    /// <summary>
    /// Client ids whose missions are all done, parallel with rClients2, which holds the mission
    /// closed last for that client; any entry turns on the completed-client mark.
    /// </summary>
    public int[] rClients
    {
        get
        {
            return PlayerPrefsX.GetIntArray("rClients");
        }
        set
        {
            PlayerPrefsX.SetIntArray("rClients", value);
        }
    }

    public int[] rClients2
    {
        get
        {
            return PlayerPrefsX.GetIntArray("rClients2");
        }
        set
        {
            PlayerPrefsX.SetIntArray("rClients2", value);
        }
    }

    public int[] curClient
    {
        get
        {
            return PlayerPrefsX.GetIntArray("curClient");
        }
        set
        {
            PlayerPrefsX.SetIntArray("curClient", value);
        }
    }

    /// <summary>
    /// Owned crew ids; a crew reward for an id already here is swapped for skill stones.
    /// </summary>
    public int[] crews
    {
        get
        {
            return PlayerPrefsX.GetIntArray("crews");
        }
        set
        {
            PlayerPrefsX.SetIntArray("crews", value);
        }
    }

    /// <summary>
    /// Step of each local mission, parallel with localMisBase; the read passes 0 and 8, and 8
    /// matches the eight zone ids in localMisBase.
    /// </summary>
    public int[] localMisStep
    {
        get
        {
            return PlayerPrefsX.GetIntArray("localMisStep", 0, 8);
        }
        set
        {
            PlayerPrefsX.SetIntArray("localMisStep", value);
        }
    }

    /// <summary>
    /// Keeps the first instance as the singleton and destroys the game object of any later copy.
    /// </summary>
    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // Faces load first because MakeMissionCSV and UpdateDicClient look up client faces by
        // sprite name.
        faceSprites = Resources.LoadAll<Sprite>("UI/npcCard");
        loadImgs = Resources.LoadAll<Sprite>("UI/loading/");
        // Padding the step array runs before anything reads localMisStep by index.
        CheckLocalMissionLength();
        MakeMissionCSV();
    }

    /// <summary>
    /// Reads every row of the mission table into dicMissions. A row with no client is a plain
    /// mission and is appended to the current lists when CheckNewMission passes. A row with a
    /// client either starts a new CParam or, through CheckActiveClients, joins an existing one. The
    /// saved lists are copied first so rows only add to them, and they are written back once after
    /// the loop.
    /// </summary>
    void MakeMissionCSV()
    {
        List<Dictionary<string, object>> temList;
        temList = CSVReader.Read("tables/mission_table");
        
        // param is one struct reused for every row; storing it in dicMissions stores a copy, so
        // earlier rows keep their values. Blank cells become 0 or an empty string.
        MParam param;
        param = new MParam();
        CParam cparam;
        cparam = new CParam();

        List<int> missionIds = new List<int>();
        List<int> amounts = new List<int>();
        List<int> contents = new List<int>();
        missionIds.AddRange(curMission);
        amounts.AddRange(mAmount);
        contents.AddRange(mContent);
        // Finished clients are marked active first, so CheckActiveClients never starts a new
        // client entry for them.
        if(rClients.Length > 0)
        {
            for(int j = 0; j < rClients.Length; j++)
            {
                actClients.Add(rClients[j]);
            }
        }
        for(int i = 0; i < temList.Count; i++)
        {
            param.id = (int)temList[i]["id"];
            if(temList[i]["nameIndex"].ToString() != string.Empty)
            {
                param.nameIndex = (int)temList[i]["nameIndex"];
            }
            else
            {
                param.nameIndex = 0;
            }
            if(temList[i]["content"].ToString() != string.Empty)
            {
                param.content = (int)temList[i]["content"];
            }
            else
            {
                param.content = 0;
            }
            param.amount = (int)temList[i]["amount"];
            param.rType = (int)temList[i]["rType"];
            param.rAmount = (int)temList[i]["rAmount"];
            // The comment and reward comment are read only when a client is set.
            if(temList[i]["client"].ToString() != string.Empty)
            {
                param.client = (int)temList[i]["client"];
                param.comment = (int)temList[i]["comment"];
                param.rCmt = (int)temList[i]["rCmt"];
            }
            else
            {
                param.client = 0;
                param.comment = 0;
                param.rCmt = 0;
            }
            if(temList[i]["face"].ToString() != string.Empty)
            {
                param.face = (string)temList[i]["face"];
            }
            else
            {
                param.face = string.Empty;
            }
            if(temList[i]["region"].ToString() != string.Empty)
            {
                param.region = temList[i]["region"].ToString();
            }
            else
            {
                param.region = string.Empty;
            }

            // Client 0 means the mission has no client.
            if(param.client == 0)
            {
                if(CheckNewMission(param.id))
                {
                    missionIds.Add(param.id);
                    amounts.Add(param.amount);
                    contents.Add(param.content);
                }
            }
            else
            {
                if(CheckActiveClients(param.client, param.id, param.nameIndex))
                {
                    // Each client gets new lists because cparam is reused and dicClients keeps a
                    // copy of the struct whose list fields still refer to these lists; later rows
                    // for the same client add to them through CheckActiveClients. works and mids
                    // stay parallel: works[i] is the name index of mission mids[i].
                    cparam.region = new List<int>();
                    actClients.Add(param.client);
                    cparam.cid = param.client;
                    cparam.cmt = param.comment;
                    cparam.works = new List<int>();
                    cparam.works.Add(param.nameIndex);
                    cparam.mids = new List<int>();
                    cparam.mids.Add(param.id);
                    string[] regionIds;
                    // Region lists zone ids joined by '&'. For example "3&5" gives [3, 5], and a blank
                    // region none. Each part must parse as an int, or int.Parse throws.
                    regionIds = param.region.Split(new char[] { '&' }, System.StringSplitOptions.RemoveEmptyEntries);
                    for(int y=0; y<regionIds.Length; y++)
                    {
                        cparam.region.Add(int.Parse(regionIds[y]));
                    }
                    cparam.face = null;
                    // There is no break, so when several sprites share the name the last one wins;
                    // with no match face stays null.
                    for(int fi = 0; fi<faceSprites.Length; fi++)
                    {
                        if(faceSprites[fi].name == param.face)
                        {
                            cparam.face = faceSprites[fi];
                        }
                    }
                    dicClients[cparam.cid] = cparam;
                }
            }
            // Every row is stored, with or without a client, so later lookups by mission id work
            // for both kinds.
            dicMissions[param.id] = param;
        }

        curMission = missionIds.ToArray();
        mAmount = amounts.ToArray();
        mContent = contents.ToArray();

        // Runs after the loop because UpdateDicClient reads dicMissions; each finished client gets
        // an entry built from its mission saved in rClients2.
        for(int i = 0; i < rClients2.Length; i++)
        {
            UpdateDicClient(rClients2[i]);
        }
    }

    /// <summary>
    /// Builds the entry for the client of mission mid once its missions are done, replacing any
    /// entry for that client. It carries the reward comment rCmt and no missions, works or regions,
    /// so LoadClientParam gives empty content and region text for it.
    /// </summary>
    public void UpdateDicClient(int mid)
    {
        CParam cparam;
        cparam = new CParam();
        cparam.cid = dicMissions[mid].client;
        cparam.cmt = dicMissions[mid].rCmt;
        cparam.mids = null;
        cparam.works = null;
        string faceName = dicMissions[mid].face;
        for(int fi = 0; fi<faceSprites.Length; fi++)
        {
            if(faceSprites[fi].name == faceName)
            {
                cparam.face = faceSprites[fi];
            }
        }
        dicClients[cparam.cid] = cparam;
    }

    /// <summary>
    /// Removes a closed client mission from its client's parallel mids and works at the same index.
    /// mid must be in that client's mids, otherwise IndexOf gives -1 and RemoveAt throws. When the
    /// last mission goes, the client is dropped and, if not yet in rClients, the pair is saved and
    /// re-entered through UpdateDicClient. For example, mids [3001, 3002] closing 3002 leaves
    /// [3001]; closing 3001 then empties it and saves the pair (client, 3001).
    /// </summary>
    void UpdateClientParam(int mid)
    {
        int cid = dicMissions[mid].client;
        int mix = dicClients[cid].mids.IndexOf(mid);
        dicClients[cid].mids.RemoveAt(mix);
        dicClients[cid].works.RemoveAt(mix);
        if(dicClients[cid].mids.Count == 0)
        {
            dicClients.Remove(cid);
            bool isNewClient = true;
            for(int i = 0; i < rClients.Length; i++)
            {
                if(rClients[i] == cid)
                {
                    isNewClient = false;
                    break;
                }
            }
            if(isNewClient)
            {
                // Both arrays grow by one so index i of clientIds and missionIds stays paired.
                int[] clientIds = new int[rClients.Length + 1];
                int[] missionIds = new int[rClients.Length + 1];
                for(int i = 0; i < rClients.Length; i++)
                {
                    clientIds[i] = rClients[i];
                    missionIds[i] = rClients2[i];
                }
                clientIds[rClients.Length] = cid;
                missionIds[rClients.Length] = mid;
                rClients = clientIds;
                rClients2 = missionIds;
                UpdateDicClient(mid);
            }
        }
    }

    /// <summary>
    /// Drops every rClients pair for cid and removes cid from both in-memory collections;
    /// actClients loses only its first matching entry.
    /// </summary>
    public void ClearClient(int cid)
    {
        List<int> clientIds = new List<int>();
        List<int> missionIds = new List<int>();
        for(int i = 0; i < rClients.Length; i++)
        {
            if(rClients[i] == cid)
            {
                continue;
            }
            clientIds.Add(rClients[i]);
            missionIds.Add(rClients2[i]);
        }
        rClients = clientIds.ToArray();
        rClients2 = missionIds.ToArray();
        actClients.Remove(cid);
        dicClients.Remove(cid);
    }

    /// <summary>
    /// True only when mid is neither cleared nor already current.
    /// </summary>
    bool CheckNewMission(int mid)
    {
        for(int i = 0; i < clrMission.Length; i++)
        {
            if(clrMission[i] == mid)
            {
                return false;
            }
        }
        for(int i = 0; i < curMission.Length; i++)
        {
            if(curMission[i] == mid)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true only for a client row whose mission is not cleared and whose client is not yet
    /// active. For a known client it appends the work and mission to the existing entry; the
    /// struct's lists are shared references, so the add reaches the stored entry. That branch needs
    /// dicClients to hold cid already.
    /// </summary>
    bool CheckActiveClients(int cid, int mid, int nid)
    {
        for(int i = 0; i < clrMission.Length; i++)
        {
            if(clrMission[i] == mid)
            {
                return false;
            }
        }
        for(int i = 0; i < actClients.Count; i++)
        {
            if(actClients[i] == cid)
            {
                dicClients[cid].works.Add(nid);
                dicClients[cid].mids.Add(mid);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Fills param for display with the name text, the table amount as maxAmount, the table content
    /// and the saved remaining amount at the mission's index. If mid is not current, param.amount
    /// keeps whatever it held.
    /// </summary>
    public void LoadParam(int mid, MissionParam param)
    {
        param.mName = TextManager.instance.GetLocalText(dicMissions[mid].nameIndex);
        param.maxAmount = dicMissions[mid].amount;
        for(int i = 0; i < curMission.Length; i++)
        {
            if(curMission[i] == mid)
            {
                param.amount = mAmount[i];
                break;
            }
        }
        param.content = dicMissions[mid].content;
    }

    /// <summary>
    /// Builds the display text for a client. Works become one line each with a leading dash, so
    /// works [a, b] give "-" plus a's text, a newline, then "-" plus b's text.
    /// </summary>
    public void LoadClientParam(int cid, ClientParam param)
    {
        param.oface = dicClients[cid].face;
        param.oName = TextManager.instance.GetLocalText(cid);
        param.oDetail = TextManager.instance.GetLocalText(dicClients[cid].cmt);
        List<int> works = dicClients[cid].works;
        string ts = string.Empty;
        if(works != null)
        {
            for(int i=0; i<works.Count; i++)
            {
                if(i == 0)
                {
                    ts = ts + "-" + TextManager.instance.GetLocalText(works[i]);
                }
                else
                {
                    ts = ts + "\n-" + TextManager.instance.GetLocalText(works[i]);
                }
            }
        }
        param.oContent = ts;
        param.mids = dicClients[cid].mids;

        // Regions start with the local text at index 2083, then zone names separated by commas.
        // Regions [3, 5] give that text, a space, zone 3's name, ", " and zone 5's name; with no
        // regions the text is empty.
        string regs = string.Empty;
        if(dicClients[cid].region != null)
        {
            for(int i=0; i<dicClients[cid].region.Count; i++)
            {
                if(i == 0)
                {
                    regs = TextManager.instance.GetLocalText(2083) + " " + 
                    TextManager.instance.GetLocalText(ZoneManager.instance.LoadZoneNameIndex(dicClients[cid].region[i]));
                }
                else
                {
                    regs = regs + ", " + TextManager.instance.GetLocalText(ZoneManager.instance.LoadZoneNameIndex(dicClients[cid].region[i]));
                }
            }
        }
        param.oRegion = regs;
    }

    /// <summary>
    /// Reward type 20 is a crew: the count is 1 and rAmount is the crew id whose icon is loaded
    /// with the flag true. Any other type shows rAmount of the icon for rType.
    /// </summary>
    public void LoadRewardParam(int mid, RewardParam param)
    {
        int rtype = dicMissions[mid].rType;
        if(rtype == 20)
        {
            param.itemNum = 1;
            param.itemImg = ItemDataManager.instance.LoadItemIcon(dicMissions[mid].rAmount, true);
        }
        else
        {
            param.itemNum = dicMissions[mid].rAmount;
            param.itemImg = ItemDataManager.instance.LoadItemIcon(rtype, false);
        }
    }

    /// <summary>
    /// Runs only while the gift flag in ConfigManager is set. The first current mission with
    /// content 1 that is not yet ready is listed up, the panel refreshed and the flag cleared, so
    /// at most one mission is readied per call; if none qualifies the flag stays set.
    /// </summary>
    public void CheckTimeMission()
    {
        if(!ConfigManager.instance.dGift)
        {
            return;
        }
        for(int i = 0; i < mContent.Length; i++)
        {
            if(mContent[i] == 1)
            {
                if(ListCheck(curMission[i]))
                {
                    ListUpMission(curMission[i]);
                    if(mPanel != null)
                    {
                        mPanel.UpdateMissionList();
                    }
                    ConfigManager.instance.dGift = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only missions with ids from 2000 to 2999 whose content is itemId count. The mission is
    /// readied and its amount set to 0 once num is at least the saved amount, for example amount 5
    /// with num 5 or more.
    /// </summary>
    public void CheckItemMission(int itemId, int num)
    {
        for(int i = 0; i < mContent.Length; i++)
        {
            if(mContent[i] == itemId)
            {
                if(curMission[i] < 2000 || curMission[i] >= 3000)
                {
                    continue;
                }
                else if(mAmount[i] <= num)
                {
                    ListUpMission(curMission[i]);
                    ApplyAmountZero(i);
                }
            }
        }
    }

    /// <summary>
    /// Lowers by one the amount of every current mission whose content is the monster id, stopping
    /// at 0; it never readies a mission.
    /// </summary>
    public void CheckMonsterMission(int mon)
    {
        for(int i = 0; i < mContent.Length; i++)
        {
            if(mContent[i] == mon)
            {
                ApplyAmountOneMinus(i);
            }
        }
    }

    /// <summary>
    /// Content 10 marks level missions, whose amount is the level needed; lev at or above it
    /// readies the mission.
    /// </summary>
    public void CheckLevelMission(int lev)
    {
        for(int i = 0; i < mContent.Length; i++)
        {
            if(mContent[i] == 10)
            {
                if(mAmount[i] <= lev)
                {
                    ListUpMission(curMission[i]);
                    ApplyAmountZero(i);
                }
            }
        }
    }

    /// <summary>
    /// Only ids from 1200 to 1299 are zone missions; their content is the zone id that readies
    /// them.
    /// </summary>
    public void CheckZoneOpen(int zid)
    {
        for(int i = 0; i < mContent.Length; i++)
        {
            if(curMission[i] < 1200 || curMission[i] >= 1300)
            {
                continue;
            }
            if(mContent[i] == zid)
            {
                ListUpMission(curMission[i]);
                ApplyAmountZero(i);
            }
        }
    }

    /// <summary>
    /// With autoR false, every current entry for mid is readied and lowered by one. With autoR true
    /// the reward is paid at once and mControl, which must have been set through SetMissionControl,
    /// is told whether that worked.
    /// </summary>
    public void CheckSystemMission(int mid, bool autoR)
    {
        if(!autoR)
        {
            for(int i = 0; i < curMission.Length; i++)
            {
                if(curMission[i] == mid)
                {
                    ListUpMission(curMission[i]);
                    ApplyAmountOneMinus(i);
                }
            }
        }
        else
        {
            if(RewardMission(mid))
            {
                mControl.WaitResult(true);
            }
            else
            {
                mControl.WaitResult(false);
            }
        }
    }

    /// <summary>
    /// Appends mid to mReady; if it is already there, returns before anything is saved.
    /// </summary>
    void ListUpMission(int mid)
    {
        List<int> mlist = new List<int>();
        for(int i = 0; i < mReady.Length; i++)
        {
            if(mid == mReady[i])
            {
                return;
            }
            mlist.Add(mReady[i]);
        }
        mlist.Add(mid);
        mReady = mlist.ToArray();
    }

    /// <summary>
    /// Removes every occurrence of mid from mReady.
    /// </summary>
    void ListDownMission(int mid)
    {
        List<int> mlist = new List<int>();
        for(int i = 0; i < mReady.Length; i++)
        {
            if(mid == mReady[i])
            {
                continue;
            }
            mlist.Add(mReady[i]);
        }
        mReady = mlist.ToArray();
    }

    /// <summary>
    /// True when mid is not yet in mReady.
    /// </summary>
    bool ListCheck(int mid)
    {
        for(int i = 0; i < mReady.Length; i++)
        {
            if(mReady[i] == mid)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Grants the reward of mission mid by its rType, closes the mission, shows the result and
    /// returns true. The types are: 1 gold; 20 the crew with id rAmount; 61 to 70 and 71 to 80
    /// resources; any other type of 21 or more an item of id rType and count rAmount. It returns
    /// false and leaves the mission open when no slot is free for the item or when a type below 21
    /// is neither 1 nor 20.
    /// </summary>
    public bool RewardMission(int mid)
    {
        MParam param = dicMissions[mid];
        if(param.rType < 21)
        {
            switch(param.rType)
            {
                case 1:
                    ItemManager.instance.AddResource(ItemManager.ResourceType.Gold, param.rAmount);
                    CloseMission(param.id);
                    ShowResult(param.rType, param.rAmount, (int)RewardType.Gold);
                    return true;
                case 20:
                    // A crew already owned is replaced by 10 skill stones, shown as type 61 items,
                    // and the mission still closes.
                    if(!AddCrews(param.rAmount))
                    {
                        ItemManager.instance.AddResource(ItemManager.ResourceType.SkillStone, 10);
                        CloseMission(param.id);
                        ShowResult(61, 10, (int)RewardType.Item);
                        return true;
                    }
                    LobyPanel.instance.AddCrew(param.rAmount);
                    CloseMission(param.id);
                    ShowResult(param.rType, param.rAmount, (int)RewardType.Crew);
                    return true;
            }
        }
        else
        {
            if(param.rType > 60 && param.rType < 71)
            {
                // Only 61 and 62 add a resource; every type in this range closes the mission and
                // shows the result.
                switch(param.rType)
                {
                    case 61:
                        ItemManager.instance.AddResource(ItemManager.ResourceType.SkillStone, param.rAmount);
                        break;
                    case 62:
                        ItemManager.instance.AddResource(ItemManager.ResourceType.RebirthSeed, param.rAmount);
                        break;
                }
                CloseMission(param.id);
                ShowResult(param.rType, param.rAmount, (int)RewardType.Item);
                return true;
            }
            else if(param.rType > 70 && param.rType < 81)
            {
                switch(param.rType)
                {
                    case 71:
                        ItemManager.instance.AddResource(ItemManager.ResourceType.EleWind, param.rAmount);
                        break;
                    case 72:
                        ItemManager.instance.AddResource(ItemManager.ResourceType.EleFire, param.rAmount);
                        break;
                    case 73:
                        ItemManager.instance.AddResource(ItemManager.ResourceType.EleWater, param.rAmount);
                        break;
                    case 74:
                        ItemManager.instance.AddResource(ItemManager.ResourceType.EleLand, param.rAmount);
                        break;
                }
                CloseMission(param.id);
                ShowResult(param.rType, param.rAmount, (int)RewardType.Item);
                return true;
            }
            // -1 means no free slot; ShowResult(0,0,0) reports the failure and nothing is closed.
            int slotPos = ItemManager.instance.CheckItemPosition(param.rType, param.rAmount);
            if(slotPos != -1)
            {
                ItemManager.instance.AddBuyItem(slotPos, param.rType, param.rAmount);
                CloseMission(param.id);
                ShowResult(param.rType, param.rAmount, (int)RewardType.Item);
                return true;
            }
            else
            {
                ShowResult(0,0,0);
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// In the main scene the UI message and the pickup effect show; in the lobby the message box
    /// shows the same values.
    /// </summary>
    void ShowResult(int reward, int amount, int type)
    {
        if(curType == CurType.Main)
        {
            UIManager.instance.ShowMessage(reward, amount, type);
            GameManager.instance.PlayItemGetEffect();
        }
        else
        {
            LobyPanel.instance.msgBox.GetComponent<MessageTool>().SetMessageBox(reward, amount, type);
        }
    }

    /// <summary>
    /// Appends a table mission to the three parallel lists with its table amount and content,
    /// unless it is already current, and marks it ready at once.
    /// </summary>
    public void AddMission(int mid)
    {
        for(int i = 0; i < curMission.Length; i++)
        {
            if(curMission[i] == mid)
            {
                return;
            }
        }
        MParam param = dicMissions[mid];
        List<int> missionIds = new List<int>();
        List<int> amounts = new List<int>();
        List<int> contents = new List<int>();
        for(int i = 0; i < curMission.Length; i++)
        {
            missionIds.Add(curMission[i]);
            amounts.Add(mAmount[i]);
            contents.Add(mContent[i]);
        }
        missionIds.Add(mid);
        amounts.Add(param.amount);
        contents.Add(param.content);
        curMission = missionIds.ToArray();
        mAmount = amounts.ToArray();
        mContent = contents.ToArray();
        ListUpMission(param.id);
    }

    /// <summary>
    /// Removes mid at its first index from the three parallel lists and from mReady; an id that is
    /// not current changes nothing.
    /// </summary>
    public void CancleMission(int mid)
    {
        int mix = -1;
        for(int i = 0; i < curMission.Length; i++)
        {
            if(curMission[i] == mid)
            {
                mix = i;
                break;
            }
        }
        if(mix == -1)
        {
            return;
        }
        List<int> missionIds = new List<int>();
        List<int> amounts = new List<int>();
        List<int> contents = new List<int>();
        missionIds.AddRange(curMission);
        amounts.AddRange(mAmount);
        contents.AddRange(mContent);
        missionIds.RemoveAt(mix);
        amounts.RemoveAt(mix);
        contents.RemoveAt(mix);
        curMission = missionIds.ToArray();
        mAmount = amounts.ToArray();
        mContent = contents.ToArray();
        ListDownMission(mid);
    }

    /// <summary>
    /// Drops every entry of mid from the parallel lists and appends mid to clrMission, even when it
    /// is already there. In the main scene it then unreadies the mission, updates its client for
    /// ids of 3000 or more, refreshes the panel and updates the completed-client mark, all after
    /// clrMission is saved. In the lobby it calls ClearClient with the mission id.
    /// </summary>
    void CloseMission(int mid)
    {
        List<int> missionIds = new List<int>();
        List<int> amounts = new List<int>();
        List<int> contents = new List<int>();
        List<int> clearedIds = new List<int>();
        for(int i = 0; i < curMission.Length; i++)
        {
            if(curMission[i] == mid)
            {
                continue;
            }
            missionIds.Add(curMission[i]);
            amounts.Add(mAmount[i]);
            contents.Add(mContent[i]);
        }
        clearedIds.AddRange(clrMission);
        clearedIds.Add(mid);
        curMission = missionIds.ToArray();
        mAmount = amounts.ToArray();
        mContent = contents.ToArray();
        clrMission = clearedIds.ToArray();
        if(curType == CurType.Main)
        {
            ListDownMission(mid);
            if(mid >= 3000)
            {
                UpdateClientParam(mid);
            }
            if(mPanel != null)
            {
                mPanel.UpdateMissionList();
            }
            CheckCompleteClient();
        }
        else
        {
            ClearClient(mid);
        }
    }

    /// <summary>
    /// The array is written back through the setter, since that is what saves the change. An amount
    /// already at 0 stays 0 and the panel is not refreshed.
    /// </summary>
    void ApplyAmountOneMinus(int pos)
    {
        if(mAmount[pos] == 0)
        {
            return;
        }
        int[] amounts = mAmount;
        amounts[pos] = amounts[pos] - 1;
        mAmount = amounts;
        if(mPanel != null)
        {
            mPanel.UpdateMissionList();
        }
    }

    /// <summary>
    /// Works like ApplyAmountOneMinus but sets the amount straight to 0.
    /// </summary>
    void ApplyAmountZero(int pos)
    {
        if(mAmount[pos] == 0)
        {
            return;
        }
        int[] amounts = mAmount;
        amounts[pos] = 0;
        mAmount = amounts;
        if(mPanel != null)
        {
            mPanel.UpdateMissionList();
        }
    }

        // 미션 - 의뢰인 조정
    public void AddCurClient(int cid)
    {
        // curClient is kept free of duplicates: an id already present returns before anything is
        // written.
        for(int i = 0; i < curClient.Length; i++)
        {
            if(curClient[i] == cid)
            {
                return;
            }
        }
        int[] clients = new int[curClient.Length + 1];
        for(int i = 0; i < curClient.Length; i++)
        {
            clients[i] = curClient[i];
        }
        clients[curClient.Length] = cid;
        curClient = clients;
    }

    /// <summary>
    /// List.Remove drops only the first match; an absent id leaves the list as it was but still
    /// saves it.
    /// </summary>
    public void RemoveCurClient(int cid)
    {
        List<int> clients = new List<int>();
        clients.AddRange(curClient);
        clients.Remove(cid);
        curClient = clients.ToArray();
    }

    /// <summary>
    /// Returns true only when cid is not an active client and the crew given by mission cid is not
    /// owned. cid is also used as a key into dicMissions, so it must be a table mission id.
    /// </summary>
    public bool CheckLostCrew(int cid)
    {
        for(int i = 0; i < actClients.Count; i++)
        {
            if(actClients[i] == cid)
            {
                return false;
            }
        }
        for(int i = 0; i < crews.Length; i++)
        {
            if(crews[i] == dicMissions[cid].rAmount)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The completed-client mark shows whenever rClients holds any entry.
    /// </summary>
    public void CheckCompleteClient()
    {
        bool hasCompleted = false;
        if(rClients.Length > 0)
        {
            hasCompleted = true;
        }
        else
        {
            hasCompleted = false;
        }
        UIManager.instance.inventory.transform.parent.GetComponent<ButtonPanel>().SetCompleteClient(hasCompleted);
    }

    /// <summary>
    /// While no panel is set, the refresh calls in this class are skipped.
    /// </summary>
    public void SetMissionPanel(MissionPanel panel)
    {
        mPanel = panel;
    }

    public void SetMissionControl(MissionControl cont)
    {
        mControl = cont;
    }

    /// <summary>
    /// Resets the owned crews to the three starting ids.
    /// </summary>
    public void InitCrews()
    {
        crews = new int[] {1001, 1002, 1003};
    }

    /// <summary>
    /// Returns false without saving when id is already owned; otherwise appends it and returns
    /// true.
    /// </summary>
    public bool AddCrews(int id)
    {
        for(int i = 0; i < crews.Length; i++)
        {
            if(crews[i] == id)
            {
                return false;
            }
        }
        int[] newCrews = new int[crews.Length + 1];
        for(int i = 0; i < crews.Length; i++)
        {
            newCrews[i] = crews[i];
        }
        newCrews[crews.Length] = id;
        crews = newCrews;
        return true;
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so any index of loadImgs can be picked.
    /// </summary>
    public Sprite SelectRandomLoadingImg()
    {
        return loadImgs[Random.Range(0, loadImgs.Length)];
    }

    /// <summary>
    /// Returns the first sprite with exactly this name, or null.
    /// </summary>
    public Sprite SelectNpcFace(string npc)
    {
        for(int i = 0; i < faceSprites.Length; i++)
        {
            if(faceSprites[i].name == npc)
            {
                return faceSprites[i];
            }
        }
        return null;
    }

//로컬 미션 - 메인 미션 진행 상황에 따른 진행보상 획득 여부
    public void AddAllCrew()
    {
        // Overwrites the owned crews with seven fixed ids, dropping any other saved crew id.
        crews = new int[] {1001, 1002, 1003, 1004, 1005, 1006, 1007};
    }

    /// <summary>
    /// Pads the saved steps with zeros so there is one per zone in localMisBase; 6 saved steps get
    /// 2 zeros. Existing steps keep their values, and a longer array is left as is.
    /// </summary>
    void CheckLocalMissionLength()
    {
        if(localMisBase.Length > localMisStep.Length)
        {
            int length = localMisBase.Length - localMisStep.Length;
            localmisCon.Clear();
            localmisCon.AddRange(localMisStep);
            for(int i = 0; i < length; i++)
            {
                localmisCon.Add(0);
            }
            localMisStep = localmisCon.ToArray();
        }
    }

    /// <summary>
    /// Adds one to the step of zone zid; for a zone not in localMisBase the array is saved
    /// unchanged. localmisCon is scratch storage shared by the step methods.
    /// </summary>
    public void SetLocalMissionNext(int zid)
    {
        localmisCon.Clear();
        localmisCon.AddRange(localMisStep);
        for(int i = 0; i < localMisBase.Length; i++)
        {
            if(localMisBase[i] == zid)
            {
                localmisCon[i] = localmisCon[i] + 1;
                break;
            }
        }
        localMisStep = localmisCon.ToArray();
    }

    /// <summary>
    /// Returns -1 for a zone with no local mission.
    /// </summary>
    public int CheckLocalMissionStep(int zid)
    {
        for(int i = 0; i < localMisBase.Length; i++)
        {
            if(localMisBase[i] == zid)
            {
                return localMisStep[i];
            }
        }
        return -1;
    }

    /// <summary>
    /// Sets every step to 0 and keeps the array length.
    /// </summary>
    public void ResetLocalMission()
    {
        localmisCon.Clear();
        for(int i = 0; i < localMisStep.Length; i++)
        {
            localmisCon.Add(0);
        }
        localMisStep = localmisCon.ToArray();
    }


// -- 로컬 미션 -- 네임드 사냥 미션 상황
    public void ResetCurZoneNamed()
    {
        // curZNamed lives only in memory; SetCurZoneNamed adds without checking for duplicates.
        curZNamed.Clear();
    }

    public void SetCurZoneNamed(int mid)
    {
        curZNamed.Add(mid);
    }

    /// <summary>
    /// Advances the local mission only when DataManager reports every monster in curZNamed; an
    /// empty list passes at once. Step 0 moves to 1 with 2 skill stones, panel state 1 and a night
    /// portal check. Step 2 moves to 3 with 3 skill stones and panel state 3. Any other step,
    /// including 1 and -1, changes nothing.
    /// </summary>
    public void CheckLocalNamedClear()
    {
        for(int i =0; i < curZNamed.Count; i++)
        {
            if(!DataManager.instance.CheckDailyMonster(curZNamed[i]))
            {
                return;
            }
        }
        int zid = ZoneManager.instance.curZoneID;
        if(CheckLocalMissionStep(zid) == 0)
        {
            SetLocalMissionNext(zid);
            UIManager.instance.inventory.transform.parent.GetComponent<ButtonPanel>().SetLocalMissionPanel(1);
            GameManager.instance.FindZoneBase().CheckNightPortal();
            ItemManager.instance.AddResource(ItemManager.ResourceType.SkillStone, 2);
            UIManager.instance.ShowMessage(61, 2, UIManager.MsgType.Item);
        }
        else if(CheckLocalMissionStep(zid) == 2)
        {
            SetLocalMissionNext(zid);
            UIManager.instance.inventory.transform.parent.GetComponent<ButtonPanel>().SetLocalMissionPanel(3);
            ItemManager.instance.AddResource(ItemManager.ResourceType.SkillStone, 3);
            UIManager.instance.ShowMessage(61, 3, UIManager.MsgType.Item);
        }
    }

    /// <summary>
    /// One mission table row. client 0 means no client. comment and rCmt are the client text
    /// indexes used while the client is active and after its missions are done, and region is the
    /// '&amp;' joined zone list.
    /// </summary>
    struct MParam
    {
        public int id;
        public int nameIndex;
        public int content;
        public int amount;
        public int rType;
        public int rAmount;
        public int client;
        public int comment;
        public int rCmt;
        public string face;
        public string region;
    }

    /// <summary>
    /// A client as shown. mids and works are parallel; for a finished client built by
    /// UpdateDicClient they are null, as is region.
    /// </summary>
    struct CParam
    {
        public List<int> mids;
        public int cid;
        public int cmt;
        public Sprite face;
        public List<int> works;
        public List<int> region;
    }

    /// <summary>
    /// Main or lobby scene; it decides how ShowResult reports and what CloseMission does after
    /// closing.
    /// </summary>
    public enum CurType
    {
        Main,
        Loby
    }
    public enum RewardType { Item = 1, Gold = 2, Crew = 4 }    // ShowResult의 type 값
}

/// <summary>
/// Display data filled by LoadParam; amount is left as it was for a mission that is not current.
/// </summary>
public class MissionParam
{
    public string mName;
    public int maxAmount;
    public int amount;
    public int content;

    public MissionParam()
    {}
}
