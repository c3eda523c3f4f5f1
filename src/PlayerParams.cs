/*
 * Holds the per-character numbers for the player and companions, which appear in two contexts: the
 * battle scene (Main) and the crew lobby (Loby). LoadParams reads the job row and the saved
 * progress, then decodes the packed attack, alias and leader values. UpdateEquipment reads the
 * equipment slots into per-slot bonuses and then calls InitPlayerParams. InitPlayerParams derives
 * stats from level, equipment and the buff, leader and boost multipliers, then derives attack,
 * defense and hp from those stats. Battle methods use the results for hit, damage, heal and shield
 * values, and they keep curHp mirrored into PlayerPrefs keyed by the job index.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayerParams : CharacterParams
{
#region database
    public enum UseType
    {
        Main, Loby
    }
	public UseType useType;

	/// <summary>
	/// Selects PlayerFSM when 0 and CompanionFSM otherwise, and also picks which selectedJob entry
	/// LoadParams reads.
	/// </summary>
	public int type;	// 0: player, 1-3: companion

	public bool sMotion;
	/// <summary>
	/// Set by each level gained in ExpCalculate and consumed by InitDefenseParams, which refills hp
	/// once and then clears it.
	/// </summary>
	private bool isLevUp;
	public GameObject equipPanel;
	public ItemParams.ItemType weaponFirst;
	public ItemParams.ItemType weaponSecond;
	public ItemParams.ItemType head;
	public ItemParams.ItemType costume;
	public int weaponMaxAtk;
	public int weaponMinAtk;
	private int weaponDrain;
	private int shieldDrain;
	public float armorReduce;
	private int shieldDef;
	private int shieldHp;
	private int bodyDef;
	private int bodyHp;
	private int bodyStat;
	private int headDef;
	private int headStat;
	private int footDef;
	private int footSpeed;
	private int footStat;
	private int handDef;
	private int handHit;
	private int handStat;
	private int neckReg;
	private int neckBlood;
	private int neckStat;
	private int fingerReg;
	private int fingerBlood;
	private int fingerStat;
	private float itemHit;
	private float itemMSpeed;
	/// <summary>
	/// Created only in the Main path of LoadParams with rate 0, so AttackValue triggers no enchant
	/// effect until something raises rate.
	/// </summary>
	public EnchantBuff echBuff;
	public float bulletYOffset;
	public bool spawned;
	private int logoffTime;
	/// <summary>
	/// Gates InitPlayerParams in Main until UpdateEquipment has read the slots at least once.
	/// </summary>
	private bool isLoaded;
	public PlayerTab pTab;
	public int weaponSpeed = -1;
	/// <summary>
	/// Stat type granted by each slot's equipment, indexed by slot number (2 to 7 are set from
	/// gear, 0 means none); InitStatus compares these with its sttType 1 to 6.
	/// </summary>
	private int[] equipStatTypes = new int[8];

	/// <summary>
	/// Multipliers of 1 mean no boost; after changing one, call ApplyBoost so the derived values
	/// are recomputed.
	/// </summary>
	[NonSerialized] public float boostExp = 1f;
	[NonSerialized] public float boostSpeed = 1f;
	[NonSerialized] public float boostLucky = 1f;
	[NonSerialized] public float boostPower = 1f;

	/// <summary>
	/// Skill buff multipliers set by SetBuff as 1 + percent / 100 and reset to 1 when the buff
	/// ends.
	/// </summary>
	private float buffAtkSpeed = 1f;
	private float buffMoveSpeed = 1f;
	private float buffAtk = 1f;
	private float buffDef = 1f;
	private float buffCri = 1f;
	private float buffFlee = 1f;
	private float buffRegen = 1f;
	private float buffHp = 1f;
	private float buffAllStat = 1f;

	/// <summary>
	/// Filled only in the lobby, where GetLeaderBuff stores buffs for display instead of applying
	/// them.
	/// </summary>
	public List<LeaderBuff> leaderBuffs = new List<LeaderBuff>();
	/// <summary>
	/// Leader multipliers start at 1 and GetLeaderBuff adds to them, so two buffs of the same type
	/// stack additively.
	/// </summary>
	private float leadAtkSpeed = 1f;
	private float leadMoveSpeed = 1f;
	private float leadAtk = 1f;
	private float leadDef = 1f;
	private float leadCri = 1f;
	private float leadFlee = 1f;
	private float leadRegen = 1f;
	private float leadHp = 1f;
	private float leadAllStat = 1f;
	private float leadSttStr = 1f;
	private float leadSttCon = 1f;
	private float leadSttAgi = 1f;
	private float leadSttInt = 1f;
	private float leadSttDex = 1f;
	private float leadSttLuc = 1f;

	/// <summary>
	/// Hit display state written by the damage and heal methods: 1 normal, 3 critical, 4
	/// non-critical on a crowd-controlled target, 5 critical on a crowd-controlled target.
	/// </summary>
	public int mHitState = 1;

	public int index { get; set; }  // Y.JobId
	public string aliasName { get; set; }  // Y.JobName
	public int sttSTRMax { get; set; }
    public int sttCONMax { get; set; }
    public int sttAGIMax { get; set; }
    public int sttINTMax { get; set; }
    public int sttDexMax { get; set; }
    public int sttLUCMax { get; set; }
    public int mSpeed { get; set; }    // Y.MoveSpeed
    public int aRange { get; set; }    // Y.AttackRange
    public string playerName { get; set; }   // Y.KindName
    public int nameIndex { get; set; }    // Y.KindOfFirstName
    public string alias1 { get; set; }    // Y.JobTitle_1
    public string alias2 { get; set; }    // Y.JobTitle_2
    public string alias3 { get; set; }    // Y.JobTitle_3
    public string alias4 { get; set; }    // Y.JobTitle_4
    public int aliasPoint1 { get; set; }    // Y.JobPoint_1
    public int slump { get; set; }     // Y.slump
    public string body { get; set; }   // S.BodyPrefab
    public string sPrefab { get; set; }    // S.EquipPrefab
    public Sprite face { get; set; }   // F.Prefab
    public Sprite faceHurt { get; set; }  // F.Prefab2

    /// <summary>
    /// sharedData
    /// </summary>
    public int level {
        // Each saved property appends the job index to its key, so every job keeps its own
        // progress; the second GetInt argument is the value returned before anything was saved.
        get { return PlayerPrefs.GetInt("level" + index, 1); }
        set { PlayerPrefs.SetInt("level" + index, value); }
    }
    public int curExp {
        get { return PlayerPrefs.GetInt("curExp" + index, 0); }
        set { PlayerPrefs.SetInt("curExp" + index, value); }
    }
    public int expToNextLevel {
        get { return PlayerPrefs.GetInt("expNLevel" + index, 0); }
        set { PlayerPrefs.SetInt("expNLevel" + index, value); }
    }
    public int playerCurHp {
        get { return PlayerPrefs.GetInt("playerCurHp" + index, 1); }
        set { PlayerPrefs.SetInt("playerCurHp" + index, value); }
    }
    public int[] EquipmentID {
        get { return PlayerPrefsX.GetIntArray("EquipmentID" + index); }
        set { PlayerPrefsX.SetIntArray("EquipmentID" + index, value); }
    }
    public int[] EquipmentExps {
        get { return PlayerPrefsX.GetIntArray("EquipmentExps" + index); }
        set { PlayerPrefsX.SetIntArray("EquipmentExps" + index, value); }
    }
    public int[] EquipmentCaps {
        get { return PlayerPrefsX.GetIntArray("EquipmentCaps" + index); }
        set { PlayerPrefsX.SetIntArray("EquipmentCaps" + index, value); }
    }
    public int[] EquipmentStats {
        get { return PlayerPrefsX.GetIntArray("EquipmentStats" + index); }
        set { PlayerPrefsX.SetIntArray("EquipmentStats" + index, value); }
    }
    public int[] SkillLevs {
        get { return PlayerPrefsX.GetIntArray("SkillLevs" + index, 1, 5); }
        set { PlayerPrefsX.SetIntArray("SkillLevs" + index, value); }
    }
    public int skillA {
        // A value of -1 means no skill is assigned yet; LoadParams relies on A and B both being -1
        // to detect a fresh character.
        get { return PlayerPrefs.GetInt("skillA" + index, -1); }
        set { PlayerPrefs.SetInt("skillA" + index, value); }
    }
    public int skillB {
        get { return PlayerPrefs.GetInt("skillB" + index, -1); }
        set { PlayerPrefs.SetInt("skillB" + index, value); }
    }
    public int skillC {
        get { return PlayerPrefs.GetInt("skillC" + index, -1); }
        set { PlayerPrefs.SetInt("skillC" + index, value); }
    }
    public int skillALev {
        get { return PlayerPrefs.GetInt("skillALev" + index, 1); }
        set { PlayerPrefs.SetInt("skillALev" + index, value); }
    }
    public int skillBLev {
        get { return PlayerPrefs.GetInt("skillBLev" + index, 1); }
        set { PlayerPrefs.SetInt("skillBLev" + index, value); }
    }
    public int skillCLev {
        get { return PlayerPrefs.GetInt("skillCLev" + index, 1); }
        set { PlayerPrefs.SetInt("skillCLev" + index, value); }
    }
    public int atkPower { get; set; }
    public int atkHitRate { get; set; }
    public float atkCriRate { get; set; }
    public float atkCriDam { get; set; }
    public float atkSpeed { get; set; }
    public float fastShotRate { get; set; }
    public float moveSpeed { get; set; }
    public float attackRange { get; set; }
    public int leadPoint { get; set; }
    /// <summary>
    /// Zero means no time has been recorded, and in that case LoadParams computes no offline
    /// recovery.
    /// </summary>
    public int lastTime {
        get { return PlayerPrefs.GetInt("lastTime" + index, 0); }
        set { PlayerPrefs.SetInt("lastTime" + index, value); }
    }

#endregion sharedData

	/// <summary>
	/// equip skill base part
	/// </summary>
	public List<int> Skills = new List<int>();

	/// <summary>
	/// In the lobby the load is delayed by half a second through Invoke; in Main, LoadParams must
	/// be called from outside.
	/// </summary>
	void Start ()
	{   // data access
		if(useType == UseType.Loby){
			Invoke ("LoadParams", 0.5f);
		}
	}
	
	public void LoadParams ()
	{   // initialize player; called by player, crewslot
		if(useType == UseType.Loby){
			// The crew slot supplies the job index in the lobby, while the battle scene takes it
			// from the selected job list at position type.
			index = GetComponent<CrewSlot>().crewIndex;
			GetComponent<CrewSlot>().CheckLock();
		}else{
			index = DataManager.instance.selectedJob[type];
		}
		
		// The CSV load must come before the lines below, because they decode charPoint,
		// aliasPoint1 and leadPoint from the job row.
		DataManager.instance.LoadJobParamsFromCSV(index, this);
		ExpInit (level);
		isDead = false;
		playerName = TextManager.instance.GetLocalText(nameIndex);
		
		// Offline minutes are the elapsed time divided by 60 with integer division; AddRestHp uses
		// them later when InitDefenseParams runs.
		if(lastTime != 0){
			int cur = ConfigManager.instance.GetCurTime();
			logoffTime = (cur - lastTime) / 60;
			lastTime = cur;
		}
		// Both skill slots still at their -1 default means a new character, so slots A, B and C
		// take Skills entries 0, 2 and 4, which requires at least five entries.
		if(skillA + skillB == -2){
			skillA = Skills[0];
			skillB = Skills[2];
			skillC = Skills[4];
		}
		
		
		// The packed charPoint 21305 decodes to atkCount 3 (hundreds digit), atkFrequency 5 (last
		// two digits), atkType 1 (thousands digit equal to 1) and element 2 (the value divided by
		// 10000).
		atkCount = (charPoint / 100) % 10;
		atkFrequency = charPoint % 100;
		
		if(((charPoint / 1000) % 10) == 1){
			atkType = 1;	// 물리
		}else{
			atkType = 2;	// 마법
		}
		element = charPoint / 10000;
		// For example, aliasPoint1 412 gives aBuff1 4 and aBuff1Val 12.
		aBuff.aBuff1 = aliasPoint1/100;
		aBuff.aBuff1Val = aliasPoint1%100;
		

		if(useType == UseType.Loby){
			// In the lobby the equipment is first pushed into the slots and then read back;
			// UpdateEquipment ends by recomputing every stat.
			ItemManager.instance.SetTopLevel(level );
			SetEquipmentSelf();	// for page init
			UpdateEquipment();	// get id from page
			CalLeaderPoint(false);	// in GetLeaderBuff, add leaderBuffs -> CrewControl.UpdateSpecInfo
		}else{
			echBuff = new EnchantBuff();
			echBuff.rate = 0;
			pTab.portrait.sprite = face;
			
			// Companions take their leader buffs from GameManager, while the player decodes its
			// own leadPoint.
			if(type != 0){
				CalLeaderPoint(true);
			}else{
				CalLeaderPoint(false);
			}
		}
	}
	
	/// <summary>
	/// 리더 버프를 셋팅한다
	/// </summary>
	/// <param name="member">If set to <c>true</c> member.</param>
	void CalLeaderPoint(bool member){
		// Each lead value from GameManager packs type times 100 plus power, so 305 gives type 3
		// and power 5; a value of 0 means no buff.
		if(member){
			int leadBuff = GameManager.instance.GetLeadBuff(1);	// member[0].lead
			if(leadBuff != 0){
				int buffType = leadBuff / 100;
				int pwr = leadBuff % 100;
				GetLeaderBuff(1, buffType, pwr);
			}
			leadBuff = GameManager.instance.GetLeadBuff(2);	// member[1].lead
			if(leadBuff != 0){
				int buffType = leadBuff / 100;
				int pwr = leadBuff % 100;
				GetLeaderBuff(2, buffType, pwr);
			}
		}else{
			// leadPoint packs two buffs as TTPPttpp (first type, first power, second type, second
			// power): 3150820 gives type 3 with power 15 and type 8 with power 20; a zero type
			// skips that buff.
			if(leadPoint / 1000000 != 0){
				int type1 = leadPoint / 1000000;
				int pwr1 = (leadPoint / 10000) % 100;
				GetLeaderBuff(1, type1, pwr1);
			}
			if((leadPoint / 100) % 100 != 0){
				int type2 = (leadPoint / 100) % 100;
				int pwr2 = leadPoint % 100;
				GetLeaderBuff(2, type2, pwr2);
			}
		}
	}
	
	public override void InitParams () { InitPlayerParams (); }	// CompanionFSM.AddToWorldAgain
	/// <summary>
	/// Recomputes stats, then attack, then defense and hp in that order, because each step reads
	/// values written by the step before.
	/// </summary>
	void InitPlayerParams ()
	{    // calculate status
		if(useType == UseType.Main && isLoaded == false){//플레이어인 경우 : 초기화 안됐으면 return
			return;
		}
        // Element level from character level: below 50 gives 1, 50 to 89 gives 2, and 90 or more
        // gives 3.
        if (level < 50)
        {
            elementLev = 1;
        }
        else if (level < 90)
        {
            elementLev = 2;
        }
        else
        {
            elementLev = 3;
        }

		// Besides choosing the title, this call sets the alias buff through SetAliasBuff according
		// to the level band.
		aliasName = SelectAliasFirst (level);
		
		// Per-stat leader multipliers apply after InitStatus has already applied the all-stat buff
		// and the leader all-stat multiplier.
		sttSTR = (int)(InitStatus(sttSTRMax, 1) * leadSttStr);
		sttCON = (int)(InitStatus(sttCONMax, 2) * leadSttCon);
		sttAGI = (int)(InitStatus(sttAGIMax, 3) * leadSttAgi);
		sttINT = (int)(InitStatus(sttINTMax, 4) * leadSttInt);
		sttDex = (int)(InitStatus(sttDexMax, 5) * leadSttDex);
		sttLUC = (int)(InitStatus(sttLUCMax, 6) * leadSttLuc);
		
		InitAtkParams ();
		InitDefenseParams ();
		InitUI(); // function is in this class
		// The lobby only needs the numbers and UI, so the FSM reset and the drop-rate update below
		// run only in battle.
		if(useType == UseType.Loby) return;
		
		if(type == 0){
			GetComponent<PlayerFSM>().InitStatus();
		}else{
			GetComponent<CompanionFSM>().InitStatus();
		}
		if(type == 0){
			// The lucky boost is passed as a percentage above 1, so boostLucky 1.5 gives 50.
			ItemManager.instance.SetDropRate((boostLucky-1)*100, sttLUC);
		}
	}
	
    /// <summary>
    /// 스텟계산
    /// </summary>
    /// <param name="maxStt"></param>
    /// <param name="sttType"></param>
    /// <returns></returns>
	int InitStatus (int maxStt, int sttType)
	{
		int stt;
        
        // Below level 100 the stat blends a linear curve with weight 2 and a cubic curve centred
        // on slump with weight 1. With maxStt 101, level 50 and slump 1: tStatus1 is 50, tStatus2
        // is 49³/99³ × 100 ≈ 12.13, and stt is ceil((100 + 12.13) / 3) = 38.
        if (level == 100)
        {
            stt = maxStt;
        }
        else
        {
            int maxLev = 100;
            float tStatus1 = ((maxStt - 1f) / maxLev) * level;
            float tStatus2 = ((Mathf.Pow((level - slump), 3) + Mathf.Pow(slump - 1, 3)) / (Mathf.Pow((maxLev - slump), 3) + Mathf.Pow(slump - 1, 3))) * (maxStt - 1);
            stt = (int) Mathf.Ceil((tStatus1 * 2 + tStatus2) / 3.0f);
        }
        // Adds the stat bonus of every equipped slot whose stat type matches sttType; a type of 7
        // adds to every stat.
        for (int i = 0; i < equipStatTypes.Length; i++)
        {
            if (equipStatTypes[i] == 7)// 7 is ALL STAT
            {
                stt += bodyStat;
            }
            else if (sttType == equipStatTypes[i])
            {
                switch (i)
                {
                    case 2:	// head
                        stt += headStat;
                        break;
                    case 3:	// body
                        stt += bodyStat;
                        break;
                    case 4:	// hand
                        stt += handStat;
                        break;
                    case 5:	// foot
                        stt += footStat;
                        break;
                    case 6:	// neck
                        stt += neckStat;
                        break;
                    case 7:	// finger
                        stt += fingerStat;
                        break;
                }
            }
        }
        // Multipliers apply after the equipment bonuses and the result is truncated, so the buffs
        // scale gear stats as well.
        stt = (int)(stt * buffAllStat * leadAllStat);
		return stt;
	}
	
	void InitAtkParams ()
	{
		print("name: " + playerName + ", job: " + aliasName + ", level: " + level + ", str: " + sttSTR + ", con: " + sttCON + ", agi: " + sttAGI + ", int: " + sttINT + ", men: " + sttDex + ", luc: " + sttLUC);
		
		// Physical jobs with a non-empty sPrefab scale attack from Dex, other physical jobs from
		// STR, and everything else from INT. For example, STR 40 on the second branch gives
		// ceil(126.8) + floor(68) + 2 = 197.
		if(atkType == 1 && sPrefab != String.Empty){
			atkPower = (int)Mathf.Ceil(sttDex * 3.17f) + (int)Mathf.Floor(sttDex * 0.34f * 5.0f) + 2;
			atkHitRate = (int)Mathf.Ceil((sttDex * 1.2f + sttSTR * 0.3f + sttINT * 0.3f) * 0.937f) + 7;
			atkCriDam = sttSTR * 0.02f + sttINT * 0.0117f + 1.5f;
		}else if(atkType == 1){
			atkPower = (int)Mathf.Ceil(sttSTR * 3.17f) + (int)Mathf.Floor(sttSTR * 0.34f * 5.0f) + 2;
			atkHitRate = (int)Mathf.Ceil((sttDex * 1.2f + sttSTR * 0.8f) * 0.937f) + 7;
			atkCriDam = sttINT * 0.0317f + 1.5f;
		}else{
			atkPower = (int)Mathf.Ceil(sttINT * 3.17f) + (int)Mathf.Floor(sttINT * 0.34f * 5.0f) + 2;
			atkHitRate = (int)Mathf.Ceil((sttDex * 1.2f + sttINT * 0.8f) * 0.937f) + 7;
			atkCriDam = sttSTR * 0.0317f + 1.5f;
		}

		// handHit 50 adds 0.1 to the hit chance fraction in GetHitResult, and footSpeed 20 makes
		// movement 1.2 times as fast.
		itemHit = handHit * 0.002f;
		itemMSpeed = 1 + (footSpeed * 0.01f);
		
		atkPower = (int)(atkPower * (buffAtk * leadAtk * boostPower));
		atkCriRate = sttLUC * 0.483f + 8.0f + Mathf.Floor(sttDex * 0.2f) * 1.6f;
		atkCriRate *= buffCri * leadCri * boostLucky;
		
		// The buff, leader and boost multipliers divide this value, so stronger speed buffs make
		// it smaller. With weaponSpeed 0 and AGI 0 it is 2.5.
		atkSpeed = 2.5f * (1-(weaponSpeed*0.01f)) - (sttAGI * 0.33f*0.0317f) - Mathf.Floor(sttAGI * 0.143f) * 1.3f*0.01f;
		atkSpeed /= (buffAtkSpeed * leadAtkSpeed * boostSpeed);
		
		fastShotRate = sttAGI * 0.427f + 5.0f + Mathf.Floor(0.125f * sttAGI) * 0.7f;
		moveSpeed = mSpeed * 0.1f * itemMSpeed;
		// Only half of the speed boost reaches movement: boostSpeed 2 gives a factor of 1.5.
		moveSpeed *= buffMoveSpeed * leadMoveSpeed * (1 + (boostSpeed-1) * 0.5f);		// 속도는 0.5로 제한
		attackRange = aRange * 0.1f;
	}
	
	void InitDefenseParams ()
	{
		// Physical jobs draw defense and regeneration from CON and STR, and other jobs draw them
		// from CON and INT.
		if(atkType == 1){
			defense = (int)Mathf.Ceil(sttCON * 0.16f + sttSTR * 0.09f) + (int)Mathf.Floor((sttCON + sttSTR) * 0.112f * 3.0f) + 2;
			regenHp = (int)Mathf.Ceil(sttCON * 1.53f + sttSTR * 0.83f);
		}else{
			defense = (int)Mathf.Ceil(sttCON * 0.16f + sttINT * 0.09f) + (int)Mathf.Floor((sttCON + sttINT) * 0.112f * 3.0f) + 2;
			regenHp = (int)Mathf.Ceil(sttCON * 1.43f + sttINT * 0.73f);
		}

		defense = (int)(defense * (buffDef * leadDef * boostPower));
		int equipRegen = neckReg + fingerReg;
		regenHp = (int)((regenHp + equipRegen) * (buffRegen * leadRegen));
		drainHp = weaponDrain + shieldDrain;
		bloodHp = neckBlood + fingerBlood;
		// Armor reduction grows with the logarithm of the summed armor: a total of 100 gives
		// (log₁.₃101 × 0.93 + 1.2) × 0.01 ≈ 0.176, and a total of 0 gives 0.
		float defeValue = (shieldDef + headDef + bodyDef + handDef + footDef) * (buffDef * leadDef);
		armorReduce = ( (Mathf.Log( (defeValue+1), 1.3f) * 0.93f) + (defeValue * 0.012f) ) * 0.01f;
		
        int itemHp = bodyHp + shieldHp;

		// For CON 20: ceil(354) + floor(52.5) + 41 = 447, plus shield and body hp, then scaled by
		// the hp buff and leader multipliers.
		maxHp = (int)Mathf.Ceil(sttCON * 17.7f) + (int)Mathf.Floor(sttCON * 0.125f * 21.0f) + 41 + itemHp;
		maxHp = (int)(maxHp * (buffHp * leadHp));
		

		// Stored hp is clamped into 25% to 100% of the freshly computed maxHp, so a character
		// never loads below a quarter of its health; the floor holds only on loading (curHp still
		// -1), not on a recalculation in battle.
		if(curHp < 0 && playerCurHp < maxHp * 0.25f){
			playerCurHp = curHp = (int)(maxHp * 0.25f);
		}else if(playerCurHp > maxHp){
			playerCurHp = curHp = maxHp;
		}else{
			curHp = playerCurHp;
		}
			
		// These refills run after the clamp, so offline rest, a brand-new character and a fresh
		// level-up can each raise hp up to maxHp.
		if(logoffTime != 0){
			AddRestHp(logoffTime);
		}
		
		if(level == 1 && curExp == 0){
			StartLevelCare();
		}
		
		if(isLevUp){
			playerCurHp = curHp = maxHp;
			isLevUp = false;
		}
		
		fleeRate = (int)Mathf.Ceil(sttAGI * 0.517f + sttLUC * 0.326f) + 8 + (int)Mathf.Floor((sttAGI+sttLUC) * 0.1f);
		fleeRate = (int)(fleeRate * (buffFlee * leadFlee * boostLucky));
		
		// The final refresh goes to the crew spec panel in the lobby or to the equip panel in
		// battle.
		if(useType == UseType.Loby){
			GetComponent<CrewSlot>().crewControl.GetComponent<CrewControl>().UpdateSpecInfo(true);
		}else{
			equipPanel.GetComponent<EquipPanel>().UpdatePanelInfo(this);
		}
	}
	
	private void StartLevelCare()
	{   //투입난이도 조정을 위해 레벨업 초기시 데미지를 입지않은 상태로 시작한다. 
		playerCurHp = curHp = maxHp;
	}
	
    /// <summary>
    /// 체력회복:접속안한 시간
    /// </summary>
    /// <param name="restTime"></param>
	void AddRestHp(int restTime){
		// Each offline unit restores a fifth of maxHp, so five or more units fill hp completely;
		// with maxHp 500 and 3 units, 300 is added.
		curHp += (int)(maxHp / 5f) * restTime;
		if(curHp > maxHp){
			curHp = maxHp;
			playerCurHp = curHp;
		}else{
			playerCurHp = curHp;
		}
		logoffTime = 0;
	}
	
#region battle
	
	public void SetPlayerAttack (int attackPower)//method call by MonsterFSM
	{
		// While a barrier is up it absorbs the whole hit, and damage beyond its remaining value
		// does not reach hp. Once it is depleted, its id resets to -1 and its value drops far
		// below zero so later hits go to hp.
		if(barrierHp > 0){			
			barrierHp -= attackPower;
			if(barrierHp <= 0){
				barrierID = -1;
				barrierHp = -99999;
				GetComponent<SkillDefault>().LoopProtectStop();
				print("break shield : " + barrierHp);
			}
		}else{
			curHp -= attackPower;
		}
		
		playerCurHp = curHp;
		UpdateAfterReceiveAttack ();
	}
	
	protected override void UpdateAfterReceiveAttack ()
	{
		base.UpdateAfterReceiveAttack();
		// Copies curHp again after the base call so the saved value matches whatever that step
		// leaves.
		playerCurHp = curHp;
		
		if(!isDead){
			InitUI();
		}
	}
	
#endregion battle
#region level_up, exp, abuff
	
	private void ExpInit(int lev)
	{
		// Thresholds come from cumulative totals (lev-1)²((lev)² - 13·lev + 82). Level 1 needs 60
		// - 0 = 60, and level 2 needs 208 - 60 = 148.
		int exp1 = (int)Mathf.Pow((lev-1),2) * (int)(Mathf.Pow((lev),2) - 13*(lev) + 82);
		int exp2 = (int)Mathf.Pow((lev),2) * (int)(Mathf.Pow((lev+1),2) - 13*(lev+1) + 82);		
		expToNextLevel = exp2 - exp1;
	}
	
	public void ExpCalculate(int mExp)
	{
		if(isDead) return;
		int bExp = (int)(mExp * boostExp);
		curExp += bExp;
		
		if(type == 0){
			GetComponent<PlayerFSM>().ShowDamage(bExp, 11);
		}else{
			GetComponent<CompanionFSM>().ShowDamage(bExp, 11);
		}
		
		// The loop allows several levels from one gain. At level 1 with 0 exp, a gain of 250
		// reaches level 3 with 42 exp left. The old threshold is subtracted before ExpInit
		// replaces it, and at level 100 the exp stays pinned at the threshold.
		while(curExp >= expToNextLevel){
			if(level == 100){
				curExp = expToNextLevel;
				break;
			}
			level++;
			if(type == 0){
				GetComponent<PlayerFSM>().ShowLevUpEffect();
			}else{
				GetComponent<CompanionFSM>().ShowLevUpEffect();
			}
			SoundManager.instance.PlayLevelUpSound();
			curExp -= expToNextLevel;
			
			GameManager.instance.CalAverageLev();
			MissionManager.instance.CheckLevelMission(level);

			// Must be set before InitPlayerParams so that InitDefenseParams refills hp for the new
			// maxHp.
			isLevUp = true;	// for care
			ExpInit (level);
			ItemManager.instance.SetTopLevel(level);
			HelpManager.instance.CheckHelpArray();

			InitPlayerParams ();
			UIManager.instance.CheckAllSkillSlot(type);
		}
		InitUI();
	}
	
	public void ExpPenalty()
	{   // dead method + level exp subtraction
		// Removes 5 percent of the current threshold, truncated (148 gives 7), and never goes
		// below zero.
		curExp -= (int)(expToNextLevel/20.0f);
		if(curExp < 0) curExp = 0;
	}
	
#region abuff
	
	private void InitUI ()
	{
		if(useType == UseType.Main){
			UIManager.instance.UpdatePlayerUI(this);
		}else{
			GetComponent<CrewSlot>().UpdateCrewInfo();
		}
	}
	
	private string SelectAliasFirst (int lev)
	{
		string alias = string.Empty;
		float abuffPower = 0;
		// Title bands are: below 15 a fixed text with no alias buff, then alias1 to alias4 at 15,
		// 25, 70 and 100, with alias buff powers 0.2, 0.4, 0.7 and 1.0.
		if(lev < 15){
			alias = TextManager.instance.GetLocalText(3301);
		}else if(lev >= 15 && lev < 25){
			abuffPower = 0.2f;
			alias = alias1;
		}else if(lev >= 25 && lev < 70){
			abuffPower = 0.4f;
			alias = alias2;
		}else if(lev >= 70 && lev < 100){
			abuffPower = 0.7f;
			alias = alias3;
		}else{
			abuffPower = 1.0f;
			alias = alias4;
		}
		SetAliasBuff(true, abuffPower);
		return alias;
	}

#endregion
#endregion level_up, exp, abuff
	
	public int GetRandomWeaponAtk ()
	{
		// The integer overload of Random.Range excludes the upper bound, so the result ranges from
		// min to max - 1, and equal bounds return min.
		return UnityEngine.Random.Range(weaponMinAtk, weaponMaxAtk);
	}
	
	public bool GetHitResult (int mFlee, int eLev)// in MonsterFSM -> CalculateAttack
	{	// hit rate
		// Hit chance as a fraction: atkHitRate 100 against flee 50 gives 10000 / 10815 ≈ 0.925.
		// Each 5 levels above the enemy adds 0.25 through the Ceil step, while a small negative
		// gap such as -3 rounds to 0.
		float hitResult = atkHitRate * 100.0f / (atkHitRate*100 + mFlee*16.3f) + itemHit + Mathf.Ceil((level - eLev) * 0.2f) * 0.25f;
		if(hitResult*100 > RndRoutine(100)){
			return true;
		}else{
			return false;
		}
	}
	
	public int AttackValue (MonsterParams _enemyParam)//in MonsterFSM -> CalculateAttack
	{
		float defReduce = _enemyParam.defReduce;
		int eElement = _enemyParam.element;
		int eLev = _enemyParam.elementLev;
		int eType = _enemyParam.atkType;
		float rReduce = _enemyParam.rankReduce;
		int ccState = _enemyParam.curCcState;
		
		// Damage pipeline: weapon roll scaled by the attack buffs, rank reduction, then either a
		// critical (which skips defense) or the defense reduction, then the crowd-control factor,
		// then the element rate read as a percent.
		int fAtkValue = atkPower + (int)(GetRandomWeaponAtk() * (buffAtk * leadAtk));
		fAtkValue = (int)(fAtkValue * (1 - rReduce));
		
		int criRandom = RndRoutine(100);	//마법도 물리에서 크리티컬 나오는게 맞을듯, 마법에도 크리티컬 적용
		int fastRandom = RndRoutine(100);
        float ccProfit = GetCcProfit(ccState);
		if(atkCriRate > criRandom){
			fAtkValue = (int)Mathf.Ceil(fAtkValue * atkCriDam);
            if (ccProfit > 1)
            {
                mHitState = 5;
            }
            else
            {
                mHitState = 3; // monster critical state
            }
            print("cri: " + atkCriRate + " " + criRandom);
		}else{
			// A non-critical hit whose attack type differs from the enemy's meets only half of the
			// enemy defense reduction.
			if(atkType != eType){
				defReduce = defReduce * 0.5f;
			}
			fAtkValue = (int)(fAtkValue * (1 - defReduce));

            if (ccProfit > 1)
            {
                mHitState = 4;
            }
            else
            {
                mHitState = 1;
            }
		}
			
		fAtkValue = (int)(fAtkValue * ccProfit);
			
		float eleRate = GetElementCalculate(element, elementLev, eElement, eLev);
		fAtkValue = (int)(fAtkValue * eleRate * 0.01f);

		// The enchant proc and the fast shot both use the final damage value, and the fast shot is
		// repeated 0.035 seconds later through a coroutine.
		if(echBuff.rate > 0){
			CalEnchantAttack(fAtkValue ,_enemyParam.transform.GetComponent<MonsterFSM>());
		}
		if(fastShotRate > fastRandom){
			StartCoroutine(DelayedFastAttack(fAtkValue));
		}
		return fAtkValue;
	}
	
	private void CalEnchantAttack(int atk, MonsterFSM mfsm)
	{
		if(UnityEngine.Random.Range(0, 100) < echBuff.rate){
			float duTime = echBuff.duTime;
			if(mfsm.monType == MonsterFSM.MonType.Boss){
				// Against a boss this proc's duration is halved; echBuff itself keeps its
				// duration for later procs.
				duTime *= 0.5f;
			}
			// Damage per tick is the attack times powerRate divided by the tick count, and the
			// duration is spread over the same count. Stun types call SetStun, damage types call
			// SetSelfDamage, and types 4 and 5 call both.
			int cAtk = (int)(atk * echBuff.powerRate)/echBuff.count;
			switch(echBuff.ccType){
			case 1: // 스턴
				mfsm.SetStun(duTime, echBuff.ccType);
				break;
			case 2:	// 화염
				mfsm.SetSelfDamage( (duTime/echBuff.count), cAtk, echBuff.count, echBuff.ccType, type);
				break;
			case 3:	// 한빙
				mfsm.SetSelfDamage( (duTime/echBuff.count), cAtk, echBuff.count, echBuff.ccType, type);
				break;
			case 4:	// 기절
				mfsm.SetStun(duTime, echBuff.ccType);
				mfsm.SetSelfDamage( (duTime/echBuff.count), cAtk, echBuff.count, echBuff.ccType, type);
				break;
			case 5:	// 마비
				mfsm.SetStun(duTime, echBuff.ccType);
				mfsm.SetSelfDamage( (duTime/echBuff.count), cAtk, echBuff.count, echBuff.ccType, type);
				break;
			}
		}
	}
	
	WaitForSeconds fastDelay = new WaitForSeconds(0.035f);
	private IEnumerator DelayedFastAttack(int atkValue)
	{
		yield return fastDelay;
		print("Fast Attack!!!");
		if(type == 0){
			GetComponent<PlayerFSM>().FastAttack(atkValue);
		}else{
			GetComponent<CompanionFSM>().FastAttack(atkValue);
		}
	}
	
	public int SkillAttackValue (MonsterParams _enemyParam) //스킬공격 matk calc
	{
		// Runs the same pipeline as AttackValue and sets mHitState the same way, but never
		// triggers an enchant effect or a fast shot.
		float defReduce = _enemyParam.defReduce;
		int eElement = _enemyParam.element;
		int eLev = _enemyParam.elementLev;
		int eType = _enemyParam.atkType;
		float rReduce = _enemyParam.rankReduce;
		int ccState = _enemyParam.curCcState;
		
		int fAtkValue = atkPower + (int)(GetRandomWeaponAtk() * (buffAtk * leadAtk));
		//기존 디펜스 리듀스
		fAtkValue = (int)(fAtkValue * (1 - rReduce));
		
		int criRandom = RndRoutine(100);	//마법도 물리에서 크리티컬 나오는게 맞을듯, 마법에도 크리티컬 적용
        float ccProfit = GetCcProfit(ccState);
		if(atkCriRate > criRandom){
			fAtkValue = (int)Mathf.Ceil(fAtkValue * atkCriDam);
            if (ccProfit > 1)
            {
                mHitState = 5;
            }
            else
            {
                mHitState = 3; // monster critical state
            }
		}else{
			if(atkType != eType){
				defReduce = defReduce * 0.5f;
			}
			fAtkValue = (int)(fAtkValue * (1 - defReduce));
            if (ccProfit > 1)
            {
                mHitState = 4;
            }
            else
            {
                mHitState = 1;
            }
		}

        fAtkValue = (int)(fAtkValue * ccProfit);
			
		float eleRate = GetElementCalculate(element, elementLev, eElement, eLev);
		fAtkValue = (int)(fAtkValue * eleRate * 0.01f);
	
		return fAtkValue;
	}
	
	public int HealValue ()	//힐러 마법 matk calc
	{
		// Heals use 63 percent of attack plus a weapon roll and can be critical, without applying
		// crowd-control or element factors.
		int value = (int)((atkPower + GetRandomWeaponAtk())*0.63f);
		print("heal amount : " + value + ", " + atkPower);
		
		int criRandom = RndRoutine(100);	//마법도 물리에서 크리티컬 나오는게 맞을듯, 마법에도 크리티컬 적용
		if(atkCriRate > criRandom){
			value = (int)Mathf.Ceil(value * atkCriDam);
			mHitState = 3;
		}
		
		return value;
	}
	
	public int ShieldValue ()
	{
		// Uses the same base as HealValue but never rolls a critical.
		return (int)((atkPower + GetRandomWeaponAtk())*0.63f);
	}
	
	public void GetRegenHP ()
	{	//regenHpT time to call
		// Adds the regeneration amount, caps hp at maxHp and saves it; the UI refreshes only while
		// the character is alive. HealHP and GetHealPortion follow the same steps with a given
		// amount.
		curHp += regenHp;
		playerCurHp = curHp;

		if(curHp > maxHp){
			playerCurHp = curHp = maxHp;
		}
		if(!isDead){
			InitUI();
		}
	}
	
	public void HealHP (int value)
	{
		curHp += value;
		playerCurHp = curHp;
		
		if(curHp > maxHp){
			playerCurHp = curHp = maxHp;
		}
		if(!isDead){
			InitUI();
		}
	}
	
	public void GetHealPortion(int value)
	{
		curHp += value;
		playerCurHp = curHp;
		
		if(curHp > maxHp){
			playerCurHp = curHp = maxHp;
		}
		if(!isDead){
			InitUI();
		}
	}
	
	public void GetDrainHP ()
	{
		// Drain lowers hp by drainHp with a floor of zero, then calls UpdateDrainCurse before the
		// UI refresh.
		curHp -= drainHp;
		
		if(curHp <= 0){
			playerCurHp = curHp = 0;
		}else{
			playerCurHp = curHp;
		}
		UpdateDrainCurse();
		
		if(!isDead){
			InitUI();
		}
	}
	
	public void GetShield (int id, int value)
	{	//method call by PlayerFSM(SkillTimeEnd) and SkillDefault(FastFriendly)
		barrierID = id;
		barrierHp = value;
	}
	
	public void BreakShield (int id)
	{	//method call by SkillDefault(DefaultItemSkill[id])
		// Ends the barrier only when the given id matches the current one and the barrier still
		// has value left.
		if(barrierID == id){
			if(barrierHp > 0){
				barrierHp = 0;
				barrierID = -1;
			}
		}
	}
	
	public void SetReflect (bool start, int id, int value)
	{	//method call by SkillDefault(DefaultItemSkill[id])
		if(start){
			reflectID = id;
			// The percent value becomes a factor, so 30 gives 0.3; turning reflect off restores id
			// -1 and factor 1.
			reflectPower = value * 0.01f;
		}else{
			reflectID = -1;
			reflectPower = 1;
		}
	}
	
	public void SetBuff (bool run, int detail, int power)
	{
		// Buff codes: 1 attack, 2 defense, 3 attack speed with half the rate for movement, 4
		// critical, 5 flee, 6 regeneration. Power is a percent. For regeneration, the interval
		// becomes 5 / (power × 0.02), so power 100 gives 2.5 seconds, and the end of the buff
		// restores 5.
		switch (detail){
		case 1:	if(run) buffAtk = 1 + power * 0.01f;	else buffAtk = 1;		break;
		case 2:	if(run) buffDef = 1 + power * 0.01f;	else buffDef = 1;		break;
		case 3:	if(run){
				buffAtkSpeed = 1 + power * 0.01f;		buffMoveSpeed = 1 + power * 0.005f;
			}else{	buffAtkSpeed = 1;	buffMoveSpeed = 1;	}		break;
		case 4:	if(run) buffCri = 1 + power * 0.01f;	else buffCri = 1;		break;
		case 5:	if(run) buffFlee = 1 + power * 0.01f;	else buffFlee = 1;		break;
		case 6:
			if(run){
				buffRegen = 1 + power * 0.002f;
				if(type == 0){
					GetComponent<PlayerFSM>().regenHpT = 5 / (power * 0.02f);
				}else{
					GetComponent<CompanionFSM>().regenHpT = 5 / (power * 0.02f);
				}
			}else{
				buffRegen = 1;
				if(type == 0){
					GetComponent<PlayerFSM>().regenHpT = 5;
				}else{
					GetComponent<CompanionFSM>().regenHpT = 5;
				}
			}	break;
		}

		// Every buff change recomputes all derived stats right away.
		InitPlayerParams ();
	}
	
    /// <summary>
    /// 리더스킬(2개 중복사용): 리더 포인트에 의해서 설정된다
    /// </summary>
    /// <param name="_num"></param>
    /// <param name="_type"></param>
    /// <param name="_power"></param>
	private void GetLeaderBuff (int _num, int _type, int _power)
	{
		int power = _power;
		// A packed power of 0 means 100 percent.
		if(_power == 0) power = 100;
		
		if(useType == UseType.Loby){
			LeaderBuff lBuff = new LeaderBuff();
			// Lobby entries add 3000 to the type; the multipliers below are not changed in the
			// lobby.
			lBuff.type = _type + 3000;
			lBuff.power = power;
			leaderBuffs.Add(lBuff);
		}else{
			switch(_type){
			case 1: leadAtkSpeed += power * 0.01f;	break;
			case 2:	leadMoveSpeed += power * 0.01f;	break;
			case 3: leadAtk += power * 0.01f;		break;
			case 4: leadDef += power * 0.01f;		break;
			case 5: leadCri += power * 0.01f;		break;
			case 6: leadFlee += power * 0.01f;		break;
			case 7: leadRegen += power * 0.01f;		break;
			case 8: leadHp += power * 0.01f;		break;
			case 9: leadAllStat += power * 0.01f;	break;
			case 10: leadSttStr += power * 0.01f;	break;
			case 11: leadSttCon += power * 0.01f;	break;
			case 12: leadSttAgi += power * 0.01f;	break;
			case 13: leadSttInt += power * 0.01f;	break;
			case 14: leadSttDex += power * 0.01f;	break;
			case 15: leadSttLuc += power * 0.01f;	break;
			}
			// Only the player reports the buff to GameManager, passing the raw _power before the 0
			// to 100 substitution.
			if(type == 0){
				GameManager.instance.SetLeaderBuff(_num, _type, _power);
			}
		}
	}
	
	public void ApplyBoost ()
	{    // boostExp, boostSpeed, boostLucky, boostPower
		InitPlayerParams ();
	}
	
	public void SetHitFace (bool hit)
	{
		if(hit){
			pTab.portrait.sprite = faceHurt;
		}else{
			pTab.portrait.sprite = face;
		}
	}
	
	public void UpdateEquipment ()	//CrewSlot.js UpdateEquipment
	{
		List<int> newEquipID = new List<int>();
		List<int> newEquipExps = new List<int>();
		List<int> newEquipCaps = new List<int>();
		List<int> newEquipStats = new List<int>();
		
		List<GameObject> newSlots = new List<GameObject>();
		if(useType == UseType.Loby){
			newSlots = GetComponent<CrewSlot>().crewControl.GetComponent<CrewControl>().AllSlot;
		}else{
			newSlots = equipPanel.GetComponent<EquipPanel>().AllSlot;
		}
		// Slot order fixes each role: 0 weapon, 1 shield, 2 head, 3 body, 4 hand, 5 foot, 6 neck,
		// 7 finger; equipStatTypes has room for eight slots.
		for(int i=0; i<newSlots.Count; i++){
			Slot mSlot = newSlots[i].GetComponent<Slot>();
			
			// An empty slot saves zeros and clears that slot's bonuses. Slot 1 keeps its shield
			// values when weaponSecond is NotEquip.
			if(!mSlot.IsSlots()){	// 슬롯에 장비가 없을 경우
				newEquipID.Add(0);
				newEquipExps.Add(0);
				newEquipCaps.Add(0);
				newEquipStats.Add(0);
				equipStatTypes[i] = 0;
				switch(i){	// for share
				case 0:	weaponMinAtk = 0;	weaponMaxAtk = 0;	weaponSpeed = 0;	weaponDrain = 0;	break;
				case 1:	if(weaponSecond == ItemParams.ItemType.NotEquip) break;
						shieldDef = 0;		shieldHp = 0;		shieldDrain = 0;	break;
				case 2:	headDef = 0;	headStat = 0;	break;
				case 3:	bodyDef = 0;	bodyHp = 0;	bodyStat = 0;	break;
				case 4:	handDef = 0;	handHit = 0;	handStat = 0;	break;
				case 5:	footDef = 0;	footSpeed = 0;	footStat = 0;	break;
				case 6:	neckReg = 0;	neckBlood = 0;	neckStat = 0;	break;
				case 7:	fingerReg = 0;	fingerBlood = 0;	fingerStat = 0;	break;
				}
				continue;
			}
			newEquipID.Add(mSlot.slot.Peek().id);
			newEquipExps.Add(mSlot.sumExp);
			newEquipCaps.Add(mSlot.equipCap);
			newEquipStats.Add(mSlot.equipStat);
			
			// Performance scales the main values, and secondary values get a damped rate: perf 1.4
			// gives rate1 1.2 and rate2 1.08.
			float perf = mSlot.ItemPerformance();		// enchant + stats rate
			float rate1 = 1 + (perf - 1) * 0.5f;
			float rate2 = 1 + (perf - 1) * 0.2f;
			int equipStat = 0;
			
			ItemParams iParam = mSlot.ItemReturn();
			switch(i){
			case 0:		//for share
				equipStat = mSlot.equipStat;	// weapon : man
				// equipStat acts as a percent on weapon attack: minAttack 10 with equipStat 20 and
				// perf 1.5 gives 18.
				weaponMinAtk = (int)((iParam.minAttack) * ((1 + (equipStat * 0.01f))) * perf);
				weaponMaxAtk = (int)((iParam.maxAttack) * ((1 + (equipStat * 0.01f))) * perf);
				weaponSpeed = iParam.speed;
				weaponDrain = (int)(iParam.differ * rate1);
				break;
			case 1:
				if(weaponSecond == ItemParams.ItemType.NotEquip) break;
				shieldDef = (int)((iParam.defense) * perf);
				shieldHp = (int)((iParam.addHp) * perf);
				shieldDrain = (int)(iParam.differ * rate1);
				break;
			case 2:
				headDef = (int)((iParam.defense) * perf);						// head : str
				// For armor and accessories, equipStat 25 decodes to stat type 3 (25/10 + 1, the
				// AGI slot in InitStatus) and a seed bonus of 5/3 = 1.
				equipStat = mSlot.equipStat;	headStat = (int)((iParam.statSeed + (equipStat%10/3)) * rate1);
				equipStatTypes[2] = (equipStat / 10 + 1);
				break;
			case 3:
				bodyDef = (int)((iParam.defense) * perf);
				bodyHp = (int)((iParam.addHp) * perf);							// body: con
				equipStat = mSlot.equipStat;	bodyStat = (int)((iParam.statSeed + (equipStat%10/3)) * rate1);
				equipStatTypes[3] = (equipStat / 10 + 1);
				break;
			case 4:
				handDef = (int)((iParam.defense) * perf);
				handHit = (int)((iParam.addHp) * rate1);
				equipStat = mSlot.equipStat;	handStat = (int)((iParam.statSeed + (equipStat%10/3)) * rate1);
				equipStatTypes[4] = (equipStat / 10 + 1);
				break;
			case 5:
				footDef = (int)((iParam.defense) * perf);						// foot : agi
				footSpeed = (int)((iParam.addHp) * rate1);
				equipStat = mSlot.equipStat;	footStat = (int)((iParam.statSeed + (equipStat%10/3)) * rate1);
				equipStatTypes[5] = (equipStat / 10 + 1);
				break;
			case 6:
				neckReg = (int)((iParam.addRegen) * perf);
				equipStat = mSlot.equipStat;	neckBlood = (int)((iParam.differ) * rate2);	// neck : luc
				neckStat = (int)((iParam.statSeed + (equipStat%10/3)) * rate1);
				equipStatTypes[6] = (equipStat / 10 + 1);
				break;
			case 7:
				fingerReg = (int)((iParam.addRegen) * perf);
				equipStat = mSlot.equipStat;	fingerBlood = (int)((iParam.differ) * rate2);	// finger : dex
				fingerStat = (int)((iParam.statSeed + (equipStat%10/3)) * rate1);
				equipStatTypes[7] = (equipStat / 10 + 1);
				break;
			}
		}

		// Saving the arrays and setting isLoaded must both happen before InitPlayerParams, which
		// returns early in Main until isLoaded is true.
		EquipmentID = newEquipID.ToArray();
		EquipmentExps = newEquipExps.ToArray();
		EquipmentCaps = newEquipCaps.ToArray();
		EquipmentStats = newEquipStats.ToArray();
		isLoaded = true;
		InitPlayerParams(); //update equip ui after calculate protection
	}
	
	public void SetEquipmentSelf ()
	{	//call by crewControl (battleEquip)
		if(useType == UseType.Main){
			equipPanel.GetComponent<EquipPanel>().SetEquipment(this);
		}else{
			GetComponent<CrewSlot>().SetEquipLoby();
		}
	}
	
	public int GetWeaponPerformance (bool max)
	{
		if(max){
			// Display value of the weapon roll bounds with the attack buff and leader multipliers,
			// but without boostPower.
			return (int)(weaponMaxAtk * buffAtk * leadAtk);
		}else{
			return (int)(weaponMinAtk * buffAtk * leadAtk);
		}
	}
	
	public int GetArmorPerformance ()
	{
		// Armor total as used for armorReduce, with defense buff and leader multipliers but
		// without boostPower, unlike the defense stat.
		return (int)((shieldDef + headDef + bodyDef + handDef + footDef) * (buffDef * leadDef));
	}
}
