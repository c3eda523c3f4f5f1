/*
 * Persistent singleton that loads three CSV tables in Start into lookup dictionaries. Zone rows go
 * into dicZones. Zone drop rows and monster drop-pack rows share the single dicDrops dictionary,
 * so a pack id equal to a zone id overwrites that zone's entry, since packs load second. Portals,
 * panels and spawners query these tables by id, and the indexers throw for ids that were never
 * loaded. The current zone, the entrance and the opened-zone list live in PlayerPrefs. MoveScene
 * resolves the scene through the bundle loader before saving and fading.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * 존 이동과 스탯을 조절하는 매니져
 * 
 */
public class ZoneManager : MonoBehaviour
{
    public static ZoneManager instance;
    /// <summary>
    /// Assigned by LoadPortalParamsFromCSV from the color of the target zone's material.
    /// </summary>
    public Color nextZoneColor;//스카이박스에서 프레임레이트 조절로 강제 컬러체인지
    #region ZoneData
    [System.NonSerialized]
    public bool dayTime;
    /// <summary>
    /// A struct, so dicZones stores copies. The two lists inside are still shared references.
    /// </summary>
    private struct ZoneParams
    {
        public int zoneID;
        public string zoneName;
        public int nameIndex;
        public string map;
        public List<int> spawnIDs;
        public List<int> neighbor;
        public int element;
        public int minLev;
        public int maxLev;
    }
    Dictionary<int, ZoneParams> dicZones = new Dictionary<int, ZoneParams>();
    /// <summary>
    /// Keeps zone ids in load order for the linear name search in FindZoneIDFromName.
    /// </summary>
    List<int> zoneKeys = new List<int>();
    [System.NonSerialized]
    public string addScene = string.Empty;
    #endregion
    #region DropData
    private struct DropParams
    {
        public int id;
        public List<int> items;
    }
    Dictionary<int, DropParams> dicDrops = new Dictionary<int, DropParams>();
    #endregion

    #region ZoneMove
    /// <summary>
    /// Reads PlayerPrefs on every access and falls back to 801 when nothing is saved. Every set
    /// writes straight to PlayerPrefs.
    /// </summary>
    public int curZoneID
    {
        get
        {
            return PlayerPrefs.GetInt("curZone", 801);
        }
        set
        {
            PlayerPrefs.SetInt("curZone", value);
        }
    }
    //어떤 입구로 들어왔는지 확인
    public int curEntrance
    {
        get
        {
            return PlayerPrefs.GetInt("curEntrance", 1);
        }
        set
        {
            PlayerPrefs.SetInt("curEntrance", value);
        }
    }
    //오픈 존 - 기본 801
    public int[] openZone
    {
        get
        {
            return PlayerPrefsX.GetIntArray("openZone",801, 1);
        }
        set
        {
            PlayerPrefsX.SetIntArray("openZone", value);
        }
    }
    #endregion
    /// <summary>
    /// The first instance survives scene loads. Later instances destroy their own game object.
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
        DontDestroyOnLoad(this.gameObject);
    }
    void Start()
    {   
        MakeZoneCSV();
        MakeZoneDropCSV();
        MakeMonDropCSV();
    }
    #region ZoneData
    /// <summary>
    /// Rows with the same id must be adjacent. They merge into one zone: spawn and neighbor entries
    /// accumulate, while scalar fields take the last non-empty value. The struct is not reset
    /// between zones, only its lists, so a blank scalar cell carries over the previous zone's
    /// value. Example: rows (1004, spawn 10), (1004, spawn 11) and (1005, …) store zone 1004 with
    /// spawnIDs [10, 11].
    /// </summary>
    private void MakeZoneCSV()
    {
        List<Dictionary<string, object>> data = CSVReader.Read("tables/zone_table");

        ZoneParams param = new ZoneParams();
        param.spawnIDs = new List<int>();
        param.neighbor = new List<int>();
        int checkID = 0;
        for (int a = 0; a < data.Count; a++)
        {
            checkID = param.zoneID = (int)data[a]["id"];
            if (data[a]["name"].ToString() != string.Empty)
            {
                param.zoneName = (string)data[a]["name"];
            }
            if (data[a]["nameIndex"].ToString() != string.Empty)
            {
                param.nameIndex = (int)data[a]["nameIndex"];
            }
            if (data[a]["map"].ToString() != string.Empty)
            {
                param.map = (string)data[a]["map"];
            }
            if (data[a]["spawn"].ToString() != string.Empty)
            {
                param.spawnIDs.Add((int)data[a]["spawn"]);
            }
            if(data[a]["neighbor"].ToString() != string.Empty)
            {
                string nei = data[a]["neighbor"].ToString();
                // A neighbor cell such as "1005&1006" adds 1005 and 1006.
                string[] neis = nei.Split('&');
                foreach(string s in neis)
                {
                    param.neighbor.Add(int.Parse(s));
                }
            }
            if (data[a]["element"].ToString() != string.Empty)
            {
                param.element = (int)data[a]["element"];
            }
            if (data[a]["coverage"].ToString() != string.Empty)
            {
                string coverage = data[a]["coverage"].ToString();
                // A coverage cell "10&20" gives minLev 10 and maxLev 20. It must contain both
                // parts, or the covers[1] index fails.
                string[] covers = coverage.Split('&');
                param.minLev = int.Parse(covers[0]);
                param.maxLev = int.Parse(covers[1]);
            }
            // A zone is stored when the next row's id differs, or on the last row. If a group
            // appears twice non-adjacently, the later group overwrites the dictionary entry and
            // zoneKeys receives a duplicate id.
            if(a < data.Count-1)
            {
                if(checkID != ((int)data[a + 1]["id"]))
                {
                    zoneKeys.Add(checkID);
                    dicZones[param.zoneID] = param;//저장소에 기두기
                    // New lists are needed because the copy already stored in the dictionary still
                    // shares the old list references.
                    param.spawnIDs = new List<int>();
                    param.neighbor = new List<int>();
                }
            }
            else
            {
                zoneKeys.Add(checkID);
                dicZones[param.zoneID] = param;//저장소에 기두기
            }
        }
    }
    public void LoadPortalParamsFromCSV(int id, ZoneParam param, bool day)
    {
        // The day color comes from a material named by the id, and the night color from the id
        // plus "n".
        if(day)
            nextZoneColor = Resources.Load<Material>("Env/zoneColor/"+id.ToString()).color;
        else
            nextZoneColor = Resources.Load<Material>("Env/zoneColor/" + id.ToString()+"n").color;

        param.nextScene = dicZones[id].zoneName;
        param.miniMap = dicZones[id].map;
        dayTime = day;
        // The saved current zone changes only when the target zone has a non-empty name.
        if(param.nextScene != string.Empty)
        {
            curZoneID = id;
        }
    }
    public void LoadPortalPanelFromCSV(int zid, PortalPanelInfo pInfo)
    {
        pInfo.nameIndex = dicZones[zid].nameIndex;
        pInfo.element = dicZones[zid].element;
        pInfo.minLev = dicZones[zid].minLev;
        pInfo.maxLev = dicZones[zid].maxLev;
    }
    //일반적인 지역정보를 맵이나 몬스터에게 전달, 로빙의 종류별 (평원, 악마동굴, 용의 동굴, 토벌지역...)
    public void LoadZoneParamsFromCSV(int id, ZoneParam param)
    {
        param.nextScene = dicZones[id].zoneName;
        param.miniMap = dicZones[id].map;
        param.nameIndex = dicZones[id].nameIndex;
    }
    //몬스터 리젠지역 + 이웃한 지역의 몬스터도 리젠
    public List<int> LoadNeighberZones(int id)
    {
        // Returns the stored list itself, so anything a caller adds to it changes the zone table.
        return dicZones[id].neighbor;
    }
    //지역 이름을 이용하므로 트라이카운터와 워프 먼터에게 지역의 id를 가져오게 한다.
    public int FindZoneIDFromName(string zone)
    {
        foreach (int key in zoneKeys)
        {
            if (dicZones[key].zoneName == zone)
            {
                return dicZones[key].zoneID;
            }
        }
        return 0;
    }
    public int LoadZoneNameIndex(int zid)
    {
        return dicZones[zid].nameIndex;
    }
    public int CurrentZoneID()
    {
        return curZoneID;
    }
    #endregion
    #region DropData
    //zoneDrop CSV
    private void MakeZoneDropCSV()
    {
        // Each row appends pairs (value, rate) for every non-empty column, in the order gold,
        // material, use, weapon, costume. Example: gold 5 with rate 100 and weapon 3001 with rate
        // 5 give [5, 100, 3001, 5]. Rows are grouped by adjacent zone_id, the same way as zones.
        List<Dictionary<string, object>> data = CSVReader.Read("tables/zoneDrop_table");

        DropParams param = new DropParams();
        param.items = new List<int>();
        for (int a = 0; a < data.Count; a++)
        {
            param.id = (int)data[a]["zone_id"];
            if (data[a]["gold"].ToString() != string.Empty)
            {
                param.items.Add((int)data[a]["gold"]);
                param.items.Add((int)data[a]["goldRate"]);
            }
            if (data[a]["material"].ToString() != string.Empty)
            {
                param.items.Add((int)data[a]["material"]);
                param.items.Add((int)data[a]["materialRate"]);
            }
            if (data[a]["use"].ToString() != string.Empty)
            {
                param.items.Add((int)data[a]["use"]);
                param.items.Add((int)data[a]["useRate"]);
            }
            if (data[a]["weapon"].ToString() != string.Empty)
            {
                param.items.Add((int)data[a]["weapon"]);
                param.items.Add((int)data[a]["weaponRate"]);
            }
            if (data[a]["costume"].ToString() != string.Empty)
            {
                param.items.Add((int)data[a]["costume"]);
                param.items.Add((int)data[a]["costumeRate"]);
            }
            if (a < data.Count - 1)
            {
                if ((int)data[a]["zone_id"] != ((int)data[a + 1]["zone_id"]))
                {
                    dicDrops[param.id] = param;//저장소에 기두기
                    param = new DropParams();
                    param.items = new List<int>();
                }
            }
            else
            {
                dicDrops[param.id] = param;//저장소에 기두기
            }
        }
    }
    //몬스터 CSV
    private void MakeMonDropCSV()
    {
        // Same pair layout as the zone drops, but keyed by the pack id and written into the same
        // dicDrops.
        List<Dictionary<string, object>> data = CSVReader.Read("tables/dropPack_table");

        DropParams param = new DropParams();
        param.items = new List<int>();
        for (int a = 0; a < data.Count; a++)
        {
            param.id = (int)data[a]["id"];
            if (data[a]["gold"].ToString() != string.Empty)
            {
                param.items.Add((int)data[a]["gold"]);
                param.items.Add((int)data[a]["goldRate"]);
            }
            if (data[a]["material"].ToString() != string.Empty)
            {
                param.items.Add((int)data[a]["material"]);
                param.items.Add((int)data[a]["materialRate"]);
            }
            if (data[a]["use"].ToString() != string.Empty)
            {
                param.items.Add((int)data[a]["use"]);
                param.items.Add((int)data[a]["useRate"]);
            }
            if (data[a]["weapon"].ToString() != string.Empty)
            {
                param.items.Add((int)data[a]["weapon"]);
                param.items.Add((int)data[a]["weaponRate"]);
            }
            if (data[a]["costume"].ToString() != string.Empty)
            {
                param.items.Add((int)data[a]["costume"]);
                param.items.Add((int)data[a]["costumeRate"]);
            }
            if (a < data.Count - 1)
            {
                if ((int)data[a]["id"] != ((int)data[a + 1]["id"]))
                {
                    dicDrops[param.id] = param;//저장소에 기두기
                    param = new DropParams();
                    param.items = new List<int>();
                }
            }
            else
            {
                dicDrops[param.id] = param;//저장소에 기두기
            }
        }
    }
    public void LoadZoneDropFromCSV(int id, List<int> items)
    {
        // An empty list returns at once. An id absent from dicDrops throws before that check.
        if (dicDrops[id].items.Count == 0)
        {
            return;
        }
        int dLen = dicDrops[id].items.Count;
        for (int a = 0; a < dLen; a++)
        {
            items.Add(dicDrops[id].items[a]);
        }
    }
    //지역 별 몬스터 드랍
    public void LoadMonDropFromCSV(int zid, List<int> items)
    {
        // For each spawn id this appends a 0 marker, the spawn id, then that pack's pairs.
        // Example: spawnIDs [10] with pack 10 = [5, 100] appends [0, 10, 5, 100]. Every spawn id
        // must exist in dicDrops.
        List<int> spawnIDs = dicZones[zid].spawnIDs;
        for (int a = 0; a < spawnIDs.Count; a++)
        {
            items.Add(0);
            items.Add(spawnIDs[a]);
            int dLen = dicDrops[spawnIDs[a]].items.Count;
            for (int b = 0; b < dLen; b++)
            {
                items.Add(dicDrops[spawnIDs[a]].items[b]);
            }
        }
    }
    #endregion
    //이동 로직
    public void MoveScene(string mainScene, string nextScene, int entrance, int _id)
    {
        // The bundle loader returns the scene name to load, and that name replaces the argument.
        nextScene = BundleSceneLoader.LoadSceneFromAssetBundle(nextScene);
        // An empty name from the bundle loader (scene not in it) saves nothing and starts no fade.
        if(nextScene == string.Empty)
        {
            return;//협곡에서 무반응 대응
        }
        // The entrance and zone are saved before the fade starts, so the next scene reads the new
        // values.
        curEntrance = entrance;
        curZoneID = _id;
        Camera.main.GetComponent<FadeInOut>().ChangeState(false, mainScene, nextScene);
    }
    public void MoveToLoby()//로비 귀환때 옵션패널에서 사용
    {
        Camera.main.GetComponent<FadeInOut>().ChangeState(false, "Loby");
    }
    //테스트용-------
    public void OpenAllZone()
    {
        // Overwrites the saved list with this fixed set instead of merging with it.
        int[] allZone = new int[] { 801, 1004, 1005, 1006, 1007, 1008, 1009, 1010, 1011, 2001, 2002, 2003 };
        openZone = allZone;
    }
    /// <summary>
    /// A zone already in the list returns without writing anything. A new zone is appended, saved,
    /// and reported to MissionManager, so each zone is reported once.
    /// </summary>
    public void CheckNewZone(int zID)
    {
        List<int> openedZones = new List<int>();
        foreach (int n in openZone)
        {
            openedZones.Add(n);
            if (zID == n)
            {
                return;
            }
        }
        openedZones.Add(zID);
        openZone = openedZones.ToArray();
        //새로운 지역 개척 업적
        MissionManager.instance.CheckZoneOpen(zID);
    }
}
