/*
 * Builds one monster's stats in two steps. LoadParams fills the fields from a CSV row through
 * DataManager and decodes the packed digits of charPoint and levType. InitParams then picks a
 * level around GameManager's average level, sets the name colour, prefix and exp rate, and
 * computes the stats in CalMonsterSpec. MonsterSpec then rescales those stats by type and rank.
 * LoadParams must run first, because InitParams reads levGap, startLev, type and namePrefixs.
 * SetBuff changes multipliers and recomputes with isBuff true, so current HP and exp are left
 * alone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MonsterParams : CharacterParams
{
    // index: 이 몬스터의 순서
    public int index;

    // defReduce : defense reduction % 
    // rankReduce : defense reduction % by rank
    public float defReduce, rankReduce;
    // HP bar fill image
    public Image hpBar;
    // HP bar background image
    public Image hpBack;
    // monster name text
    // 몬스터 이름 텍스트
    public Text nameText;

    public int curCcState;  // the character's ccstype at the moment

	/// <summary>
	/// Set to 2 when AttackValue rolls a critical; nothing in this class sets it to any other
	/// value.
	/// </summary>
	public int pHitState;
    
    // part of monster params to load from csv file
    public string monName{get;set;}
    public int nameIndex{get;set;}
    public int levType{get;set;}
    public int level{get;set;}
    private int levGap{get;set;}
    private int startLev{get;set;}
    public int agrType{get;set;}
    public int rank{get;set;}
    public int type{get;set;}
    public int speed{get;set;}
    public float moveSpeed{get;set;}
    public float attackSpeed{get;set;}    
    public int atkRange{get;set;}
    public int sightRange{get;set;}
    public int exp{get;set;}
    public int expOffset{get;set;}
    public string sPrefab {get;set;}
    public int skillA{get;set;}
    public int skillB{get;set;}
    public int skillC{get;set;}
    public int weakLev{get; set;}

    // variables to calculate after

    private bool isBoss;
    /// <summary>
    /// Exp multiplier that InitParams picks from the level gap; CalMonsterSpec applies it only when
    /// not recalculating for a buff.
    /// </summary>
    private float expRate = 1;
    /// <summary>
    /// Stat multipliers where 1 means no buff; SetBuff sets them to 1 + power percent and back to
    /// 1.
    /// </summary>
    private float buffAtkSpeed = 1, buffMoveSpeed = 1, buffAtk = 1, buffDef = 1, buffCri = 1, buffFlee = 1, buffRegen = 1;
    private Color nameRed = new Color(1,0.5f,0.5f);
    private Color nameDeepRed = Color.red;
    private Color nameBlue = new Color(0.5f, 1f, 1f);
    private Color nameDeepBlue = new Color(0, 0.5f, 1);
    /// <summary>
    /// InitParams reads indices 0, 1 and 2, so the list from TextManager needs at least three
    /// entries.
    /// </summary>
    private List<string> namePrefixs = new List<string>();    

    public void LoadParams(bool boss)
    {
        isBoss = boss;
        DataManager.instance.LoadMonsterParamsFromCSV(index, this);

        isDead = false;
        monName = TextManager.instance.GetLocalText(nameIndex);
        namePrefixs = TextManager.instance.GetPrefixs();
        
        // charPoint packs digits: ones = atkCount, tens = attack type, hundreds = elementLev,
        // thousands and up = element. For example, 2315 gives atkCount 5, atkType 1, elementLev 3
        // and element 2.
        atkCount = charPoint%10;

        int atkTypeDigit = (charPoint/10)%10;
        if(atkTypeDigit==1)
            atkType = 1;    // sharpType
        else if(atkTypeDigit==2)
            atkType = 2;    // blunType
        else 
            atkType = Random.Range(1,3);

        element = charPoint/1000;
        if(element == 9)
        {
            // Element 9 is rerolled to 1–4 because the upper bound 5 is excluded.
            element = Random.Range(1,5);    // fire, water, plant, earth
        }
        elementLev = (charPoint/100)%10;

        // For example, index 12005 gives type 12, which MonsterSpec maps to Insect.
        type = index/1000;
        // levType packs ones = agrType, tens = rank, hundreds and thousands = levGap, and
        // ten-thousands and up = startLev. For example, 52021 gives startLev 5, levGap 20, rank 2
        // and agrType 1.
        rank = (levType/10)%10;
        levGap = (levType/100)%100;
        startLev = (levType/10000);
        agrType = (levType)%10;

        
    }

    public override void InitParams()
    {
        ShowMonInfo(true);

        int avgLev = GameManager.instance.avgLev;
        int range;
        // A levGap of 0 means an open band of 99 levels above startLev.
        if(levGap == 0)
            range = 99;
        else
            range = levGap;

        // With startLev 5 and range 20: avgLev 3 gives 5, avgLev 30 gives 25, and avgLev 12 rolls
        // 10–13 (the upper bound is excluded), clamped to 5–25.
        if(avgLev<startLev)
        {
            level = startLev;
        }
        else if((avgLev>=startLev)&&(avgLev<=(startLev+range)))
        {
            if(avgLev>10)
            {
                int rand = Random.Range(avgLev-2, avgLev+2);
                level = Mathf.Clamp(rand, startLev, startLev+range);
            }
            else
            {
                // At avgLev 10 or below, the roll is avgLev-3 to avgLev-1, so low-level monsters
                // tend to sit slightly under the player.
                int rand = Random.Range(avgLev-3, avgLev);
                level = Mathf.Clamp(rand, startLev, startLev+range);
            }
                
        }
        else if(avgLev>(startLev+range))
        {
            level = startLev+range;
        }

        // Stays 1 unless the monster is more than 10 levels under the average, in which case it is
        // 2, or 4 when more than 15 under.
        weakLev = 1;

        // The gimmick check comes first, so such monsters are always white with a 0.05 exp rate
        // whatever their level. Deep red must be tested before red because level > avg+10 also
        // passes > avg+5, and the same holds for the two blue branches.
        if(GetComponent<MonsterFSM>().monType == MonsterFSM.MonType.Gimic)
        {
            nameText.color = Color.white;
            expRate = 0.05f;
        }
        else if(level > avgLev + 10)
        {
            nameText.color = nameDeepRed;
            expRate = 1.5f;
        }
        else if(level > avgLev+5)
        {
            nameText.color = nameRed;
            expRate = 1.25f;
        }
        else if(level < avgLev-10)
        {
            nameText.color = nameDeepBlue;
            expRate = 0.05f;
            weakLev = 2;
            if(level < avgLev -15)
                weakLev = 4;
        }
        else if(level < avgLev-5)
        {
            nameText.color = nameBlue;
            expRate = 0.25f;
        }
        else 
        {
            nameText.color = Color.white;
            expRate = 1f;
        }
        
        // In a level band, the prefix shows where the level sits. With startLev 5 and levGap 20:
        // below 11 gets prefix 0, 11–18 has no prefix, and 19 or above gets prefix 1. Bosses
        // always get prefix 2, and type 30 never has a prefix.
        if(isBoss == true)
            nameText.text = namePrefixs[2]+monName;
        else if(type == 30)
            nameText.text = monName;
        else if(levGap != 0)
        {
            if(level < startLev+levGap*0.3f)
                nameText.text = namePrefixs[0]+monName;
            else if(level < startLev+levGap*0.7f)
                nameText.text = monName;
            else
                nameText.text = namePrefixs[1]+monName;            
        }
        else 
            nameText.text = monName;   

        // Called with false so that MonsterSpec refills curHp to the new maxHp and exp is
        // computed; the bar is then reset to full width.
        CalMonsterSpec(false);
        InitHpBarSize();
    }

    private void InitHpBarSize()
    {
        hpBar.rectTransform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// After the base handling, the bar's x scale is set to curHp/maxHp; for example, 30/120 gives
    /// 0.25.
    /// </summary>
    protected override void UpdateAfterReceiveAttack()
	{
		base.UpdateAfterReceiveAttack();
		// set bar size based on remain health
		hpBar.rectTransform.localScale = new Vector3((float)curHp / (float)maxHp, 1f, 1f);
	} 

    public bool GetHitResult(int pFlee, int pLev)
    {
        // Hit chance is hitRate against player flee plus 0.11 for every started 5 levels of gap.
        // For example, hitRate 25, pFlee 30 and a 5-level lead give 1750/2560 + 0.11 ≈ 0.79, so 79
        // is compared against RndRoutine(100). Ceil rounds a negative gap toward zero, so -7
        // levels costs only 0.11.
        float result = ((hitRate*70f)/(hitRate*70f+pFlee*27f))+Mathf.Ceil((level-pLev)*0.2f)*0.11f;
        if(result*100>RndRoutine(100))
            return true;
        return false;
    }

    /// <summary>
    /// Damage is computed in this order: armor fraction, critical roll, defense, buffAtk, then the
    /// element result read as a percent. Defense cuts 1% per point, halved on a critical and halved
    /// again when attack types differ. For example, playerDef 40 with the same type and no critical
    /// turns 100 into 60.
    /// </summary>
    public int AttackValue(int playerDef, int playerEl, int playerElLev, int playerAtkType, float playerArmorReduce)
    {
        float reduce = 0;
        int atk = GetRandomAttack();

        // playerArmorReduce is a fraction taken off before crits and defense.
        atk = (int)(atk*(1-playerArmorReduce));

        // Range 1–99, so a criticalRate of 10 crits on rolls 1–9.
        int cri = Random.Range(1,100);
        if(criticalRate>cri)
        {
            Debug.Log("player critical");
            atk = Mathf.CeilToInt(atk*1.5f);
            pHitState = 2;
            
            if(atkType != playerAtkType)
                reduce = playerDef*0.0025f;
            else     
                reduce = playerDef*0.005f; 
        }
        else
        {
            if(atkType != playerAtkType)
                reduce = playerDef*0.005f; 
            else     
                reduce = playerDef*0.01f;
        }
        atk = (int)(atk*(1-reduce));
        Debug.Log("reduce defense : "+reduce+", atk: "+atk);
        atk = (int)(atk * buffAtk);
        atk = (int)(atk*GetElementCalculate(element, elementLev, playerEl, playerElLev)*0.01f);
        Debug.Log("m attack value : "+atk);
        return atk;
    }

    public int HealValue()
    {
        // Heals for 2.57 times a random attack roll, truncated to int.
        return (int)(GetRandomAttack()*2.57f);
    }
    
    public void HealHP(int value)
    {
        curHp += value;
        // Healing is capped at maxHp, and the bar is resized to match.
        if(curHp>maxHp)
        {
            curHp = maxHp;
        }
        hpBar.rectTransform.localScale = new Vector3((float)curHp / (float)maxHp, 1f, 1f);
        Debug.Log("=========="+gameObject.name+", got heal: "+HpRate());
    }

    public float HpRate()
    {
        return (float)curHp/(float)maxHp;
    }

    public void SetBuff(bool run, int detail, int power)
    {
        // detail selects the stat and power is a percent: 20 gives a 1.2 multiplier. run false
        // resets that stat to 1. Unknown details change nothing, but the stats are still
        // recomputed.
        switch(detail)
        {
            case 1: // + attack
            {
                if(run == true)
                    buffAtk = 1+power*0.01f;
                else
                    buffAtk = 1;
            }
            break;
            case 2: // + defense
            {
                if(run == true)
                    buffDef = 1+power*0.01f;
                else
                    buffDef = 1;
            }
            break;
            case 3: // + speed
            {
                if(run == true)
                {
                    buffAtkSpeed = 1+power*0.01f;
                    // Speed buffs move speed by half as much: power 20 gives 1.2 to attack speed
                    // and 1.1 to move speed.
                    buffMoveSpeed = 1+power*0.005f;
                }
                else
                {
                    buffAtkSpeed = 1;
                    buffMoveSpeed = 1;
                }
            }
            break;
            case 4: // + critical
            {
                if(run == true)
                    buffCri = 1+power*0.01f;
                else
                    buffCri = 1;
            }
            break;
            case 5: // + Flee
            {
                if(run == true)
                    buffFlee = 1+power*0.01f;
                else
                    buffFlee = 1;
            }
            break;
            case 6: // + Health Regeneration
            {
                if(run == true)
                    buffRegen = 1+power*0.01f;
                else
                    buffRegen = 1;
            }
            break;
        }
        // true keeps curHp and exp as they are while max values change.
        CalMonsterSpec(true);       
    }

    /// <summary>
    /// Rebuilds the stats from level on every call, so buff multipliers never compound; MonsterSpec
    /// then scales these fresh values. At level 12, attackMin is 21 + 15 + 2 + 1 = 39 before buffs.
    /// </summary>
    private void CalMonsterSpec(bool isBuff)
    {        
        // final status calculation
        attackMin = Mathf.RoundToInt(level * 1.73f) + Mathf.CeilToInt(level*0.2f)*5 + 2 + Mathf.CeilToInt(level*level*0.006f) ;
        attackMin = (int)(attackMin*buffAtk);
        attackMax = Mathf.RoundToInt(1.87f * level) + Mathf.CeilToInt(level*0.2f)*5 + 4 + Mathf.CeilToInt(level*level*0.007f) ;
        attackMax = (int)(attackMax*buffAtk);
        defense = Mathf.RoundToInt(2.67f * level) + Mathf.CeilToInt(level*0.25f)*3;
        defense = (int)(defense*buffDef);
        maxHp = Mathf.CeilToInt(level * 3.2f) + Mathf.CeilToInt(level * level * 0.43f) + Mathf.CeilToInt(level * level * level * 0.004f) + 53;                
        // speed packs two parts: speed 1520 gives moveSpeed 15*0.1 = 1.5 and attackSpeed 20*0.1 =
        // 2.0. Integer division drops the low digits before the multiply.
        moveSpeed = (speed/100) * 0.1f;
        attackSpeed = (speed%100) * 0.1f;
        moveSpeed = moveSpeed * buffMoveSpeed;
        // attackSpeed is divided by the buff rather than multiplied; for example, 2.0 / 1.2 ≈
        // 1.67.
        attackSpeed = attackSpeed / buffAtkSpeed;
        criticalRate = (int)(10f*buffCri);
        fleeRate = level + Mathf.FloorToInt(level*0.2f)*3 + Mathf.CeilToInt(Mathf.Log(level+1, 1.2f)*0.23f) + 10;
        fleeRate = (int)(fleeRate*buffFlee);
        hitRate = Mathf.CeilToInt(1.83f * level) + 7;

        if(!isBuff)
        {
            exp = Mathf.CeilToInt(level*level*0.04f) + Mathf.FloorToInt(level*0.1f)*8 + Mathf.CeilToInt(Mathf.Log(level+1, 1.7f)*1.2f);
            exp = (int)(exp * expRate);

            // expOffset is a percent on top of the rate: exp 40 with expOffset 10 gives 44.
            exp = exp + (int)(exp*expOffset*0.01f);
        }

        // Must come last, because MonsterSpec multiplies the values just set in place.
        GetComponent<MonsterSpec>().SetMonType(type, rank, isBuff);
    }

    public void  ShowMonInfo(bool show)
    {
        // texts visibility depending on distance
        nameText.enabled = show;
        // Turns the name, the bar and its background on or off together.
        hpBar.enabled = show;
        hpBack.enabled = show;
    }

}
