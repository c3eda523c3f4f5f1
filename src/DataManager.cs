/*
 * Loads the monster and job tables from CSV resources into dictionaries keyed by table ID at
 * Start, along with three sprite sheets, and copies rows into caller-supplied MonsterParams and
 * PlayerParams objects on request. One instance is kept across scenes and reached through the
 * static instance field. It also keeps a daily-monster list in PlayerPrefs: monster IDs whose
 * monPoint cell ends in 2 are collected while the monster table loads, CheckDailyMonLength merges
 * them into the saved list, and a saved entry is negated to mark that monster dead until
 * ResetDailyMon flips it back. Lookups depend on Start having run, since the tables and sprite
 * arrays are filled only there.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 초기에 monsterDB 가져옴. 신규추가 monsterDB on/off data save
/// jobDB 가져옴.
/// </summary>
public class DataManager : MonoBehaviour {

    /// <summary>
    /// Set by the first DataManager to run Awake; later copies destroy themselves, so other scripts
    /// reach the tables through this field.
    /// </summary>
    public static DataManager instance;

    /// <summary>
    /// Monster rows keyed by the ID column. A duplicate ID in the table overwrites the earlier row,
    /// and since the values are structs, each read returns a copy.
    /// </summary>
    Dictionary<int, MonParams> dicMonsters = new Dictionary<int, MonParams>();
    /// <summary>
    /// Job rows keyed by the id column, filled the same way as dicMonsters.
    /// </summary>
    Dictionary<int, JobParams> dicJobs = new Dictionary<int, JobParams>();

    /// <summary>
    /// IDs of monsters whose monPoint cell ends in 2, in table order; CheckDailyMonLength merges
    /// these into the saved daily list.
    /// </summary>
    List<int> dMonList = new List<int>();

    /// <summary>
    /// Chosen job IDs stored under the "selectedJob" key; every get reads through PlayerPrefsX and
    /// every set writes the whole array back.
    /// </summary>
    public int[] selectedJob
    {
        get
        {
            return PlayerPrefsX.GetIntArray("selectedJob");
        }
        set
        {
            PlayerPrefsX.SetIntArray("selectedJob", value);
        }
    }

    /// <summary>
    /// Saved daily monster IDs, read and written like selectedJob. A positive entry is an available
    /// monster and a negative entry marks that monster dead.
    /// </summary>
    public int[] dailyMonster
    {
        get
        {
            return PlayerPrefsX.GetIntArray("dailyMonster");
        }
        set
        {
            PlayerPrefsX.SetIntArray("dailyMonster", value);
        }
    }
    /// <summary>
    /// savedDailyMon is scratch space shared by the daily-monster methods.
    /// </summary>
    int[] savedDailyMon = new int[0];

    #region Awake and Start
    void Awake()
    {
        // The object persists across scenes. A second copy is destroyed and does not replace
        // instance.
        DontDestroyOnLoad(gameObject);
        if (instance == null)//최초 실행시 new 생성
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
	// Use this for initialization
	void Start ()
    {
        // These arrays are searched by sprite name in LoadActionIcon, LoadElementIcon and
        // LoadJobParamsFromCSV.
        iconSprites = Resources.LoadAll<Sprite>("UI/actionIcon01");
        elementSprites = Resources.LoadAll<Sprite>("UI/element01");
        faceSprites = Resources.LoadAll<Sprite>("UI/potrait01");
        // Building the monster table also fills dMonList, so CheckDailyMonLength has the table's
        // daily IDs to merge only after Start.
        MakeMonsterCSV();
        MakeJobsCSV();
    }
    #endregion
    #region DailyMonster system

    /// <summary>
    /// DailyMonster.csv 대비
    /// </summary>
    public void CheckDailyMonLength()
    {
        // The saved list is rebuilt only when it is empty or shorter than the table's list, and
        // then grows to include newly added table monsters.
        if(dailyMonster.Length==0)
        {
            // With nothing saved yet, the whole table list is saved with every monster available.
            dailyMonster = dMonList.ToArray();
        }
        else if(dailyMonster.Length < dMonList.Count)
        {
            List<int> newList = new List<int>();
            List<int> droppedIds = new List<int>();
            List<int> addedIds = new List<int>();
            savedDailyMon = dailyMonster;
            bool isNew = true;
            int absId = 0;
            for (int i = 0; i<savedDailyMon.Length; i++)
            {
                isNew = true;
                // Negative entries are dead marks, so the sign is stripped before comparing
                // against the table IDs.
                if (savedDailyMon[i] < 0)
                {
                    absId = savedDailyMon[i] * (-1);
                }
                else
                {
                    absId = savedDailyMon[i];
                }
                for (int j = 0; j < dMonList.Count; j++)                 
                {                    
                    if (absId == dMonList[j])
                    {
                        isNew = false;
                        break;
                    }
                }
                if (!isNew)//list.csv에 있는 녀석들
                {
                    newList.Add(savedDailyMon[i]);
                }
                else//없인 녀석들
                {
                    droppedIds.Add(savedDailyMon[i]);
                }
            }
            // The second pass adds the table's monsters that the saved list does not hold yet, as
            // available. Saved entries no longer in the table (droppedIds) are dropped.
            for (int j = 0; j < dMonList.Count; j++)//없는 녀석들 중에 list.csv에 있는 녀석들
            {
                isNew = true;
                for (int x = 0; x < savedDailyMon.Length; x++)
                {
                    // A table ID counts as already present whether the saved entry is alive or
                    // marked dead. Example: saved [3, -5] and table list [3, 5, 7]: the first pass
                    // keeps 3 and -5, this pass finds only 7 missing, and the saved list becomes
                    // [3, -5, 7], keeping the dead mark on 5.
                    if (dMonList[j] == savedDailyMon[x] || dMonList[j] == -savedDailyMon[x])
                    {
                        isNew = false;
                        break;
                    }
                }
                if(isNew)
                {
                    addedIds.Add(dMonList[j]);
                }
            }
            newList.AddRange(addedIds);//있는 녀석들
            //&& 없는 녀석들 중에 있는 녀석들
            dailyMonster = newList.ToArray();
        }
    }
    /// <summary>
    /// confid.dMon이랑 같이 사용
    /// </summary>
    public bool CheckDailyMonster(int id)
    {
        // Searches for the negated ID, so the result is true only when the monster is marked dead:
        // for id 7 it looks for -7 and returns false while 7 is stored as available or absent.
        id *= -1;

        for (int i=0; i<dailyMonster.Length;i++)
        {
            if (dailyMonster[i] == id)
            {                
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Negates the first entry equal to id, so only an available (positive) entry can be marked
    /// dead. An absent or already negative ID leaves the values unchanged, but the array is still
    /// written back.
    /// </summary>
    public void SetDailyMonDead(int id)
    {
        // savedDailyMon refers to the same array as the fresh copy read above. It is written back as
        // a whole so the change is saved.
        savedDailyMon = dailyMonster;
        for (int i = 0; i < dailyMonster.Length; i++)
        {
            if(dailyMonster[i]==id)
            {
                savedDailyMon[i] *= -1;
                break;
            }
        }
        dailyMonster = savedDailyMon;
    }
    /// <summary>
    /// Turns every dead mark back to positive so every listed monster is available again, then
    /// clears ConfigManager's dMon flag.
    /// </summary>
    public void ResetDailyMon()
    {
        savedDailyMon = dailyMonster;
        for (int i = 0; i < dailyMonster.Length; i++)
        {
            if (dailyMonster[i] < 0)
            {
                savedDailyMon[i] *= -1;
            }
        }
        dailyMonster = savedDailyMon;
        ConfigManager.instance.dMon = false;
    }
    #endregion
    #region monster
    /// <summary>
    /// Each cell from CSVReader is unboxed straight to int or string, so a column whose stored type
    /// does not match these casts makes the load throw.
    /// </summary>
    void MakeMonsterCSV()
    {
        List<Dictionary<string, object>> data
                = CSVReader.Read("tables/monster_table");
        for (int i = 0; i < data.Count; i++)
        {
            MonParams mon;
            mon = new MonParams();
            mon.index = (int)data[i]["ID"];
            mon.nameIndex = (int)data[i]["nameIndex"];
            int point = (int)data[i]["monPoint"];            
            // monPoint packs two values: a last digit of 2 flags a daily monster, and the
            // remaining digits are the stored point. Example: 152 adds the ID to dMonList and
            // stores monPoint 15; 150 stores 15 without the flag.
            if (point % 10 == 2)
            {
                dMonList.Add(mon.index);
            }
            mon.monPoint = point / 10;

            mon.levType = (int)data[i]["levType"];
            mon.atkRange = (int)data[i]["atkRange"];
            mon.sightRange = (int)data[i]["sightRange"];
            mon.speed = (int)data[i]["speed"];
            mon.expOffset = (int)data[i]["expOffset"];
            mon.sPrefab = (string)data[i]["sPrefab"];
            // Skill cells are kept as text so an empty cell can be told apart later and turned
            // into 0.
            mon.skillA = data[i]["skillA"].ToString();
            mon.skillB = data[i]["skillB"].ToString();
            mon.skillC = data[i]["skillC"].ToString();
            mon.body = data[i]["body"].ToString();

            dicMonsters[mon.index] = mon;
        }
    }
    /// <summary>
    /// Dictionary indexer lookup, so an ID absent from the table throws KeyNotFoundException.
    /// </summary>
    public string LoadMonsterBodyFromCSV(int monIndex)
    {
        return dicMonsters[monIndex].body;
    }

    /// <summary>
    /// Copies the cached row into mParams, with monPoint going to charPoint. Each skill cell
    /// becomes 0 when empty and is otherwise parsed with int.Parse, so non-numeric text throws
    /// FormatException.
    /// </summary>
    public void LoadMonsterParamsFromCSV(int monIndex, MonsterParams mParams)
    {
        mParams.nameIndex = dicMonsters[monIndex].nameIndex;
        mParams.charPoint = dicMonsters[monIndex].monPoint;
        mParams.levType = dicMonsters[monIndex].levType;
        mParams.atkRange = dicMonsters[monIndex].atkRange;
        mParams.sightRange = dicMonsters[monIndex].sightRange;
        mParams.speed = dicMonsters[monIndex].speed;
        mParams.expOffset = dicMonsters[monIndex].expOffset;
        mParams.sPrefab = dicMonsters[monIndex].sPrefab;
        if (dicMonsters[monIndex].skillA == string.Empty)
        {
            mParams.skillA = 0;
        }
        else
        {
            mParams.skillA = int.Parse(dicMonsters[monIndex].skillA);
        }
        if (dicMonsters[monIndex].skillB == string.Empty)
        {
            mParams.skillB = 0;
        }
        else
        {
            mParams.skillB = int.Parse(dicMonsters[monIndex].skillB);
        }
        if (dicMonsters[monIndex].skillC == string.Empty)
        {
            mParams.skillC = 0;
        }
        else
        {
            mParams.skillC = int.Parse(dicMonsters[monIndex].skillC);
        }
    }
    #endregion
    #region SkillIcon

    private Sprite[] iconSprites;
    /// <summary>
    /// Linear search of the actionIcon01 sheet by sprite name; returns the first match, or null
    /// when none matches.
    /// </summary>
    public Sprite LoadActionIcon(string spriteName)
    {
        for (int i = 0; i < iconSprites.Length; i++)
        {
            if (iconSprites[i].name == spriteName)
            {
                return iconSprites[i];
            }
        }
        return null;
    }
    #endregion
    #region ElementIcon
    private Sprite[] elementSprites;
    /// <summary>
    /// Same name search over the element01 sheet; null when the name is not found.
    /// </summary>
    public Sprite LoadElementIcon(string element)
    {
        for (int i = 0; i < elementSprites.Length; i++)
        {
            if (elementSprites[i].name == element)
            {
                return elementSprites[i];
            }
        }
        return null;
    }
    #endregion
    #region Jobs
    private Sprite[] faceSprites;

    /// <summary>
    /// Each job gets its own new list holding skill columns A to E in that order.
    /// </summary>
    void MakeJobsCSV()
    {
        List<Dictionary<string, object>> data
                = CSVReader.Read("tables/job_table");
        for (int i = 0; i < data.Count; i++)
        {
            JobParams job;
            job = new JobParams();
            job.skills = new List<int>();

            job.index = (int)data[i]["id"];
            job.nameIndex = (int)data[i]["nameIndex"];

            job.charPoint = (int)data[i]["charPoint"];
            job.leadPoint = (int)data[i]["leadPoint"];
            job.maxSTR = (int)data[i]["STR"];
            job.maxCON = (int)data[i]["CON"];
            job.maxAGI = (int)data[i]["AGI"];
            job.maxINT = (int)data[i]["INT"];
            job.maxDex = (int)data[i]["DEX"];
            job.maxLUC = (int)data[i]["LUC"];
            job.mSpeed = (int)data[i]["mSpeed"];
            job.aRange = (int)data[i]["aRange"];
            job.aliasIndex = (int)data[i]["aliasIndex"];
            job.aBenefit = (int)data[i]["aBenefit"];
            job.levSlump = (int)data[i]["slump"];
            job.body = (string)data[i]["prefab"];
            job.weaponFirst = (int)data[i]["weaponFirst"];
            job.weaponSecond = (int)data[i]["weaponSecond"];
            job.head = (int)data[i]["head"];
            job.costume = (int)data[i]["costume"];
            job.skills.Add((int)data[i]["skillA"]);
            job.skills.Add((int)data[i]["skillB"]);
            job.skills.Add((int)data[i]["skillC"]);
            job.skills.Add((int)data[i]["skillD"]);
            job.skills.Add((int)data[i]["skillE"]);
            job.sPrefab = (string)data[i]["sPrefab"];
            job.face = (string)data[i]["face"];
            job.sMotion = (int)data[i]["sMotion"];
            dicJobs[job.index] = job;
        }
    }

    /// <summary>
    /// Copies the cached job row into jParams; an unknown id throws KeyNotFoundException.
    /// </summary>
    public void LoadJobParamsFromCSV(int id, PlayerParams jParams)
    {
        jParams.nameIndex = dicJobs[id].nameIndex;
        jParams.charPoint = dicJobs[id].charPoint;
        jParams.leadPoint = dicJobs[id].leadPoint;
        jParams.sttSTRMax = dicJobs[id].maxSTR;
        jParams.sttCONMax = dicJobs[id].maxCON;
        jParams.sttAGIMax = dicJobs[id].maxAGI;
        jParams.sttINTMax = dicJobs[id].maxINT;
        jParams.sttDexMax = dicJobs[id].maxDex;
        jParams.sttLUCMax = dicJobs[id].maxLUC;
        jParams.mSpeed = dicJobs[id].mSpeed;
        jParams.aRange = dicJobs[id].aRange;
        int aliasIndex = dicJobs[id].aliasIndex;
        // The four aliases are consecutive text IDs starting at aliasIndex, so 500 gives texts
        // 500, 501, 502 and 503. Only aliasPoint1 receives the aBenefit value.
        jParams.alias1 = TextManager.instance.GetLocalText(aliasIndex);
        jParams.alias2 = TextManager.instance.GetLocalText(aliasIndex + 1);
        jParams.alias3 = TextManager.instance.GetLocalText(aliasIndex + 2);
        jParams.alias4 = TextManager.instance.GetLocalText(aliasIndex + 3);
        jParams.aliasPoint1 = dicJobs[id].aBenefit;
        jParams.slump = dicJobs[id].levSlump;
        jParams.body = dicJobs[id].body;
        // Equipment slots are stored in the table as numeric codes and converted through
        // FindItemType.
        jParams.weaponFirst = FindItemType(dicJobs[id].weaponFirst);
        jParams.weaponSecond = FindItemType(dicJobs[id].weaponSecond);
        jParams.head = FindItemType(dicJobs[id].head);
        jParams.costume = FindItemType(dicJobs[id].costume);
        // Assigns the same List instance held in dicJobs, not a copy, so changes made through
        // jParams.Skills also change the cached job.
        jParams.Skills = dicJobs[id].skills;
        jParams.sPrefab = dicJobs[id].sPrefab;
        // Any sMotion value other than 1 gives false.
        if (dicJobs[id].sMotion == 1)
        {
            jParams.sMotion = true;
        }
        else
        {
            jParams.sMotion = false;
        }
        // Takes the portrait named exactly as the face cell, and its "_d" variant as the hurt
        // portrait. The loop does not stop at a match, so a later duplicate name wins; when
        // nothing matches, face and faceHurt keep their previous values.
        for (int i = 0; i < faceSprites.Length; i++)
        {
            if (faceSprites[i].name == dicJobs[id].face)
            {
                jParams.face = faceSprites[i];
            }
            else if (faceSprites[i].name == dicJobs[id].face + "_d")
            {
                jParams.faceHurt = faceSprites[i];
            }
        }
    }

    /// <summary>
    /// Maps table equipment codes to ItemType. 0, codes 1 to 4, anything above 33 and negative
    /// codes all give NotEquip.
    /// </summary>
    private ItemParams.ItemType FindItemType(int type)
    {
        switch (type)
        {
            case 0: return ItemParams.ItemType.NotEquip;

            case 5: return ItemParams.ItemType.Sword;
            case 6: return ItemParams.ItemType.TwoSword;
            case 7: return ItemParams.ItemType.Dagger;
            case 8: return ItemParams.ItemType.DualSword;
            case 9: return ItemParams.ItemType.Axe;
            case 10: return ItemParams.ItemType.TwoAxe;
            case 11: return ItemParams.ItemType.DualAxe;
            case 12: return ItemParams.ItemType.Mace;
            case 13: return ItemParams.ItemType.TwoMace;
            case 14: return ItemParams.ItemType.Shield;
            case 15: return ItemParams.ItemType.Spear;
            case 16: return ItemParams.ItemType.Claw;

            case 17: return ItemParams.ItemType.Wand;
            case 18: return ItemParams.ItemType.Staff;
            case 19: return ItemParams.ItemType.Book;

            case 20: return ItemParams.ItemType.Bow;
            case 21: return ItemParams.ItemType.Rifle;
            case 22: return ItemParams.ItemType.Handgun;
            case 23: return ItemParams.ItemType.Crossbow;
            case 24: return ItemParams.ItemType.Shuriken;

            case 25: return ItemParams.ItemType.Helm;
            case 26: return ItemParams.ItemType.Hat;
            case 27: return ItemParams.ItemType.HeavyArmor;
            case 28: return ItemParams.ItemType.LightArmor;
            case 29: return ItemParams.ItemType.Robe;
            case 30: return ItemParams.ItemType.Glove;
            case 31: return ItemParams.ItemType.Boots;
            case 32: return ItemParams.ItemType.Necklace;
            case 33: return ItemParams.ItemType.Ring;
            default: return ItemParams.ItemType.NotEquip;
        }
    }
    #endregion
    #region struct
    /// <summary>
    /// One cached row per job_table line, visible only inside DataManager.
    /// </summary>
    private struct JobParams
    {
        public int index;
        public int nameIndex;
        public int charPoint;
        public int leadPoint;

        public int maxSTR;
        public int maxCON;
        public int maxAGI;
        public int maxINT;
        public int maxDex;
        public int maxLUC;

        public int mSpeed;
        public int aRange;
        public int aliasIndex;
        public int aBenefit;
        public int levSlump;

        public string body;
        public int weaponFirst;
        public int weaponSecond;
        public int head;
        public int costume;

        public List<int> skills;
        public string sPrefab;

        public string face;
        public int sMotion;
    }
    /// <summary>
    /// One cached row per monster_table line; monPoint has its daily-flag digit already removed.
    /// </summary>
    struct MonParams
    {
        public int index;
        public int nameIndex;

        public int monPoint;
        public int levType;
        public int atkRange;
        public int sightRange;
        public int speed;
        public int expOffset;
        public string sPrefab;
        public string skillA;
        public string skillB;
        public string skillC;
        public string body;
    }
    #endregion
}
