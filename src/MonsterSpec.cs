/*
 * Applies per-type and per-rank percentage weights to the values MonsterParams has just computed.
 * SetMonType maps the numeric type to a MonType and weights, CalWeight scales the stats and
 * derives defReduce, then SetRank applies the rank multipliers, and CalRankWeight finishes by
 * calling MonsterFSM.InitStatus. Values are multiplied in place, so they must be freshly
 * recomputed before each call. Types outside the switch skip CalWeight, so no rank weighting or
 * InitStatus follows. isBuffRoutine keeps curHp and exp unchanged during buff recalculations.
 */
using UnityEngine;

public class MonsterSpec : MonoBehaviour
{
    public enum MonType {
        Element, Animal, Insect, Plant, Object, Human, Undead, Demon, Angel, Dragon, Hero
    }


    MonType monType;
    MonsterParams myParam;

    int monRank, weightAtk, weightHp, weightDef, weightAtkSpeed, weightMoveSpeed, weightCri, weightFlee, weightHit;
    bool isBuffRoutine;
    
    /// <summary>
    /// The params component is fetched again on each call; isBuff is stored for CalWeight and
    /// CalRankWeight.
    /// </summary>
    public void SetMonType(int type, int rank, bool isBuff)
    {
        myParam = GetComponent<MonsterParams>();
        monRank = rank;
        isBuffRoutine = isBuff;
        switch(type)
        {
   
            case 10:
            {
                monType = MonType.Element;
                CalWeight(80,80,80,80,100,-5,0,0);
            }
            break;
            case 11:
            {
                monType = MonType.Animal;
                CalWeight(120,60,80,100,100,0,0,-20);                
            }
            break;
            case 12:
            {     
                monType = MonType.Insect;
                CalWeight(80,60,120,120,120,-5,0,-40);
            }    
            break;
            case 13:
            {           
                monType = MonType.Plant;
                CalWeight(80,120,100,60,60,-5,-20,20);                
            }
            break;
            case 14:
            {      
                monType = MonType.Object;          
                CalWeight(100,100,120,80,80,5,-20,0);                
            }
            break;
            case 15:
            {     
                monType = MonType.Human;           
                CalWeight(100,100,100,100,80,5,-20,0);
            }    
            break;
            case 16:
            {         
                monType = MonType.Undead;  
                CalWeight(100,140,100,80,80,10,-40,-20);
            }
            break;
            case 17:
            {           
                monType = MonType.Demon;
                CalWeight(120,140,100,100,100,20,0,0);
            }
            break;
            case 18:
            {     
                monType = MonType.Angel;      
                CalWeight(120,100,120,140,120,5,40,0);                
            }
            break;
            case 19:
            {              
                monType = MonType.Dragon;
                CalWeight(140,120,140,100,140,10,0,20);                
            }
            break;
            case 20:
            {
                monType = MonType.Hero;
                CalWeight(120,120,120,120,120,10,0,20);
            }
            break;
            // Types 30 and 31 do not set monType, so it keeps its previous value. They raise
            // elementLev to 2 at levels 50–89 and to 3 from 90; below 50 it stays as loaded.
            case 30:// 용암 (fire_lev: 1, 2, 3)
            {
                if(myParam.level >= 50 && myParam.level < 90)
                    myParam.elementLev = 2;
                else if(myParam.level >= 90)
                    myParam.elementLev = 3;
                CalWeight(100,100,100,100,100,0,0,0);
            }
            break;
            case 31:    // 파이록시
            {
                if(myParam.level >= 50 && myParam.level < 90)
                    myParam.elementLev = 2;
                else if(myParam.level >= 90)
                    myParam.elementLev = 3;
                CalWeight(100,230,100,100,100,0,0,0);                
            }
            break;
            default:
                break;
        }
    }

    /// <summary>
    /// Arguments are percents where 100 leaves the stat unchanged. For example, Animal's atk 120
    /// turns attackMin 30 into 36. cri, flee and hit are added as extra percents and truncated
    /// toward zero: criticalRate 10 with -5 stays 10.
    /// </summary>
    private void CalWeight(int atk, int hp, int def, int aSpeed, int mSpeed, int cri, int flee, int hit)
    {
        myParam.attackMin = (int)(myParam.attackMin * atk*0.01f);
        myParam.attackMax = (int)(myParam.attackMax * atk*0.01f);
        myParam.defense = (int)(myParam.defense* def*0.01f);
        // With defense 40 this is (3 + log base 1.2 of 41 × 0.4) / 100 ≈ 0.11.
        myParam.defReduce = (myParam.defense*0.075f + Mathf.Log(myParam.defense+1, 1.2f)*0.4f) * 0.01f;
        if(!isBuffRoutine)
            myParam.curHp = myParam.maxHp = (int)(myParam.maxHp*hp*0.01f);
        else
            myParam.maxHp = (int)(myParam.maxHp*hp*0.01f);
        // Speed weights below 100 add to attackSpeed: 80 adds 0.2.
        myParam.attackSpeed = myParam.attackSpeed + (100-aSpeed)*0.01f;
        myParam.moveSpeed = myParam.moveSpeed*mSpeed*0.01f;
        myParam.criticalRate += (int)(myParam.criticalRate*cri*0.01f);
        myParam.fleeRate += (int)(myParam.fleeRate*flee*0.01f);
        myParam.hitRate += (int)(myParam.hitRate*hit*0.01f);

        SetRank();
    }

    private void SetRank()
    {
        // Ranks outside 1–6 skip CalRankWeight, so InitStatus is not called.
        switch(monRank)
        {
            case 1: // normal
                CalRankWeight(100, 100, 0, 100);
                break;
            case 2: // elite
                CalRankWeight(150, 350, 7, 400);
                break;
            case 3: // boss
                CalRankWeight(220, 1200, 15, 1500);
                break;
            case 4: // mega
                CalRankWeight(320, 6000, 22, 7500);
                break;
            case 5: // invasion
                CalRankWeight(550, 20000, 30, 30000);
                break;
            case 6: // halloween
                CalRankWeight(1200, 45000, 35, 75000);
                break;
        }
    }

    /// <summary>
    /// Scales attack and HP by rank percents and stores reduce as a fraction. Elite, for example,
    /// gives ×1.5 attack, ×3.5 HP, a rankReduce of 0.07 and ×4 exp. Exp and curHp are touched only
    /// outside a buff routine.
    /// </summary>
    private void CalRankWeight(int atk, int hp, int reduce, int exp)
    {
        myParam.attackMin = (int)(myParam.attackMin * atk*0.01f);
        myParam.attackMax = (int)(myParam.attackMax * atk*0.01f);
        myParam.rankReduce = reduce*0.01f;
        if(!isBuffRoutine)
        {
            myParam.curHp = myParam.maxHp = (int)(myParam.maxHp*hp*0.01f);
            myParam.exp = Mathf.CeilToInt(myParam.exp*exp*0.01f);
        }
        else
            myParam.maxHp = (int)(myParam.maxHp*hp*0.01f);

        GetComponent<MonsterFSM>().InitStatus();
        
    }
}
