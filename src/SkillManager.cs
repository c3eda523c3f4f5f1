/*
 * Keeps the skill table in memory as one persistent instance. Start reads every CSV row into a
 * dictionary keyed by skill id and loads the skill icon sprite sheet. LoadSkillParamsFromCSV later
 * copies one row into a SkillParams component and turns the icon name into a loaded sprite. Both
 * the dictionary and iconSprites are filled in Start, so a lookup made before Start has run finds
 * no data.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillManager : MonoBehaviour
{
    //싱글톤 인스턴스
    public static SkillManager instance;

    private Sprite[] iconSprites;

    private Sprite unknownSp;

    /// <summary>
    /// One parsed row of the skill table; icon and prefab stay as names here, and the icon becomes
    /// a Sprite only when the row is copied out.
    /// </summary>
    private struct SParams
    {
        public int id;
        public string name;
        public int nameIndex;
        public int cmtIndex;
        public int type;
        public int castTime;
        public int distance;
        public int impactRange;
        public int minPower;
        public int maxPower;
        public int count;
        public int coolTime;
        public int minDuration;
        public int maxDuration;
        public int dCount;
        public int dMinP;
        public int dMaxP;
        public int dMinD;
        public int dMaxD;
        public string icon;
        public string prefab;
        public int motion;
    }

    //스킬 데이터 딕셔너리
    private Dictionary<int, SParams> dicSkills = new Dictionary<int, SParams>();

    void Awake()
    {
        // Only the first instance becomes the singleton. Later copies are destroyed.
        if (instance == null)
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
        MakeSkillCSV();

        iconSprites = Resources.LoadAll<Sprite>("Icons/iconSkill");

        // Keeps the first sprite named unknown001 as the fallback icon; if there is none,
        // unknownSp stays null and LoadUnknownIcon returns null.
        for (int i = 0; i < iconSprites.Length; i++)
        {
            if (iconSprites[i].name == "unknown001")
            {
                unknownSp = iconSprites[i];
                break;
            }
        }
    }

    //스킬 CSV 파일을 읽어서 딕셔너리에 등록
    void MakeSkillCSV()
    {
        List<Dictionary<string, object>> data = CSVReader.Read("tables/skill_table");

        // One struct is reused for every row, but SParams is a value type, so storing it in the
        // dictionary copies it and later rows do not alter earlier entries.
        SParams s;
        s = new SParams();

        for (int i = 0; i < data.Count; i++)
        {
            // Each (int) cast unboxes the cell, so the reader must have stored that column as a
            // boxed int or the cast throws InvalidCastException.
            s.id = (int)data[i]["id"];
            s.name = (string)data[i]["name"];
            s.nameIndex = (int)data[i]["nameIndex"];
            s.cmtIndex = (int)data[i]["cmtIndex"];
            s.type = (int)data[i]["type"];
            s.castTime = (int)data[i]["castTime"];
            s.distance = (int)data[i]["distance"];
            s.impactRange = (int)data[i]["impactRange"];
            s.minPower = (int)data[i]["minPower"];
            s.maxPower = (int)data[i]["maxPower"];
            s.count = (int)data[i]["count"];
            s.coolTime = (int)data[i]["coolTime"];
            s.minDuration = (int)data[i]["minDuration"];
            s.maxDuration = (int)data[i]["maxDuration"];
            s.dCount = (int)data[i]["dCount"];
            s.dMinP = (int)data[i]["dMinP"];
            s.dMaxP = (int)data[i]["dMaxP"];
            s.dCount = (int)data[i]["dCount"];
            s.dMinD = (int)data[i]["dMinD"];
            s.dMaxD = (int)data[i]["dMaxD"];
            s.icon = (string)data[i]["icon"];
            s.prefab = (string)data[i]["prefab"];
            s.motion = (int)data[i]["motion"];

            // Assigning through the indexer rather than Add means a repeated id replaces the
            // earlier row instead of throwing.
            dicSkills[s.id] = s;
        }
    }
    /// <summary>
    /// Copies the row for id into param; an id that is not in the table makes the dictionary
    /// indexer throw KeyNotFoundException.
    /// </summary>
    public void LoadSkillParamsFromCSV(int id, SkillParams param)
    {
        param.id = dicSkills[id].id;
        param.sName = dicSkills[id].name;
        param.nameIndex = dicSkills[id].nameIndex;
        param.cmtIndex = dicSkills[id].cmtIndex;
        param.type = dicSkills[id].type;
        param.castTime = dicSkills[id].castTime;
        param.distance = dicSkills[id].distance;
        param.impactRange = dicSkills[id].impactRange;
        // power and duration start at the table minimums; SkillParams.SetLevel recomputes them
        // from the skill level afterwards.
        param.power = param.minPower = dicSkills[id].minPower;
        param.maxPower = dicSkills[id].maxPower;
        param.count = dicSkills[id].count;
        param.coolTime = dicSkills[id].coolTime;
        param.duration = param.minDuration = dicSkills[id].minDuration;
        param.maxDuration = dicSkills[id].maxDuration;
        param.dCount = dicSkills[id].dCount;
        param.dMinP = dicSkills[id].dMinP;
        param.dMaxP = dicSkills[id].dMaxP;
        param.dMinD = dicSkills[id].dMinD;
        param.dMaxD = dicSkills[id].dMaxD;
        param.prefab = dicSkills[id].prefab;

        // Only a motion value of exactly 1 sets motionFirst; any other number clears it.
        if (dicSkills[id].motion == 1)
        {
            param.motionFirst = true;
        }
        else
        {
            param.motionFirst = false;
        }

        // An empty icon name gives no icon, while a name that matches no loaded sprite leaves
        // param.icon as it was.
        if (dicSkills[id].icon == string.Empty)
        {
            param.icon = null;
        }
        else
        {
            for (int i = 0; i < iconSprites.Length; i++)
            {
                if (iconSprites[i].name == dicSkills[id].icon)
                {
                    param.icon = iconSprites[i];
                    break;
                }
            }
        }
    }
    public Sprite LoadUnknownIcon()
    {
        return unknownSp;
    }
}
