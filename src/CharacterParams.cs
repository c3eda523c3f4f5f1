/*
 * Holds a combat character's stats and resolves incoming damage. SetEnemyAttack takes a hit from
 * the barrier first, otherwise from curHp, and UpdateAfterReceiveAttack then raises shieldEvent,
 * deadEvent or hitEvent. GetElementCalculate turns attacker and defender elements (1–6) and levels
 * into a percentage rate, adding the alias-buff bonus that SetAliasBuff stored for the defender's
 * element. The text helpers build localized labels through TextManager.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Rates start at 1, so a buff value counts at full size until SetAliasBuff supplies a rate. Only
/// the first slot is read in this class.
/// </summary>
public class AliasBuff
{
    public int aBuff1;
    public int aBuff1Val;
    public float aBuff1Rate = 1;
    public int aBuff2;
    public int aBuff2Val;
    public float aBuff2Rate = 1;
}

public class CharacterParams : MonoBehaviour
{
    public int sttSTR { get; set; }
    public int sttCON { get; set; }
    public int sttAGI { get; set; }
    public int sttINT { get; set; }
    public int sttDex { get; set; }
    public int sttLUC { get; set; }

    public int charPoint;

    public int element { get; set; }
    public int elementLev { get; set; }
    public int attackMin { get; set; }
    public int attackMax { get; set; }
    public int atkType;
    public int criticalRate { get; set; }
    public int hitRate { get; set; }
    public int atkCount { get; set; }
    public int atkFrequency { get; set; }
    public int defense { get; set; }
    public int maxHp { get; set; }
    public int curHp = -1;
    public int fleeRate { get; set; }
    public int regenHp { get; set; }
    public int drainHp { get; set; }
    public int bloodHp { get; set; }
    public int barrierID = -1;
    public int barrierHp;
    public int reflectID = -1;
    public float reflectPower = 1;
    /// <summary>
    /// Per-element bonuses in percentage points. SetAliasBuff writes them, and GetElementCalculate
    /// adds the one matching the defender's element.
    /// </summary>
    private int addWind;
    private int addFire;
    private int addWater;
    private int addLand;
    private int addLight;
    private int addDark;

    public AliasBuff aBuff = new AliasBuff();

    /// <summary>
    /// NonSerialized keeps Unity from serializing these events, so each instance keeps the fresh
    /// UnityEvent from its initializer.
    /// </summary>
    [System.NonSerialized]
    public UnityEvent deadEvent = new UnityEvent();
    [System.NonSerialized]
    public UnityEvent hitEvent = new UnityEvent();
    [System.NonSerialized]
    public UnityEvent shieldEvent = new UnityEvent();
    [System.NonSerialized]
    public UnityEvent drainEvent = new UnityEvent();
    
    public bool isDead { get; set; }

    // Use this for initialization
    void Start ()
    {
    }

    public virtual void InitParams()
    {
        
    }
	
    public int GetRandomAttack()
    {
        // The int overload of Random.Range excludes the upper bound, so the +1 makes attackMax
        // reachable.
        return Random.Range(attackMin, (attackMax + 1));
    }

    public void SetEnemyAttack(int enemyAttackPower)
    {
        // Damage is at least 1, so zero or negative power still lands.
        if (enemyAttackPower < 1) enemyAttackPower = 1;
        
        // While the barrier has points, the whole hit goes to it and none carries into curHp; for
        // example, barrierHp 5 hit for 12 becomes -7 while curHp is unchanged.
        if (barrierHp > 0)
        {
            barrierHp -= enemyAttackPower;
        }
        else
        {
            curHp -= enemyAttackPower;
        }

        UpdateAfterReceiveAttack();
    }

    protected virtual void UpdateAfterReceiveAttack()
    {
        // -99999 still counts as an active shield for one hit and is then set to -88888, which
        // matches neither check, so later hits reach curHp.
        if (barrierHp > 0 || barrierHp == -99999)
        {
            shieldEvent.Invoke();
            if(barrierHp == -99999)
                barrierHp = -88888;
        }
        else if (curHp <= 0)
        {
            curHp = 0;
            isDead = true;
            deadEvent.Invoke();
        }
        else
        {
            hitEvent.Invoke();
        }
    }

    /// <summary>
    /// Checks curHp without touching the barrier or clamping hp, raising deadEvent at 0 or below
    /// and drainEvent otherwise.
    /// </summary>
    public void UpdateDrainCurse()
    {
        if (curHp <= 0)
        {
            isDead = true;
            deadEvent.Invoke();
        }
        else
        {
            drainEvent.Invoke();
        }
    }

    public int RndRoutine(int max)
    {
        // The upper bound is excluded, so this returns 1 to max-1, and 1 when max is 1.
        return UnityEngine.Random.Range(1, max);
    }

    public float GetHpRate()
    {
        // Float division gives a fraction; for example, 30 of 120 hp gives 0.25.
        return (float)curHp / (float)maxHp;
    }

    /// <summary>
    /// Returns 2 when cc pairs with the element (1→3, 3→4, 4→1, 5→2) and 1 otherwise, including for
    /// cc 0 and 2.
    /// </summary>
    public float GetCcProfit(int cc)
    {
        float profit = 1;

        switch (cc)
        {
            case 0:
                break;
            case 1:
                if(element == 3) profit = 2;
                break;
            case 2:
                break;
            case 3:
                if(element == 4) profit = 2;
                break;
            case 4:
                if(element == 1) profit = 2;
                break;
            case 5:
                if(element == 2) profit = 2;
                break;
        }

        return profit;
    }

    /// <summary>
    /// With first false, buffVal stays 0, so the call clears the bonus for aBuff1's element. With
    /// first true, it stores rate and uses aBuff1Val × rate truncated; for example, 20 at 1.5 gives
    /// 30. An aBuff1 outside 1–6 changes nothing.
    /// </summary>
    public void SetAliasBuff(bool first, float rate)
    {
        int buffVal = 0;
        
        if(first)
        {
            aBuff.aBuff1Rate = rate;
            buffVal = (int)(aBuff.aBuff1Val * aBuff.aBuff1Rate);
        }
        
        switch(aBuff.aBuff1)
        {
            case 1:
                addWind = buffVal;
                break;
            case 2:
                addFire = buffVal;
                break;
            case 3:
                addWater = buffVal;
                break;
            case 4:
                addLand = buffVal;
                break;
            case 5:
                addLight = buffVal;
                break;
            case 6:
                addDark = buffVal;
                break;
        }
    }

    public int GetElementCalculate(int myEl, int myElLev, int enemyEl, int enemyElLev)
    {
        int rate = 100;
        
        // Base rate from the attacker's element. Each of 1–4 gets 150 against the previous element
        // (1 beats 4), 50 against the next and against 6, and 75 against itself. Elements 5 and 6
        // deal 200 to each other and 75 to themselves. Any other pairing stays 100.
        switch (myEl)
        {
            case 1:
                if (enemyEl == 2 || enemyEl == 6)
                    rate = 50;
                else if (enemyEl == 4)
                    rate = 150;
                else if (enemyEl == 1)
                    rate = 75;
                else
                    rate = 100;
                break;
            case 2:
                if (enemyEl == 3 || enemyEl == 6)
                    rate = 50;
                else if (enemyEl == 1)
                    rate = 150;
                else if (enemyEl == 2)
                    rate = 75;
                else
                    rate = 100;
                break;
            case 3:
                if (enemyEl == 4 || enemyEl == 6)
                    rate = 50;
                else if (enemyEl == 2)
                    rate = 150;
                else if (enemyEl == 3)
                    rate = 75;
                else
                    rate = 100;
                break;
            case 4:
                if (enemyEl == 1 || enemyEl == 6)
                    rate = 50;
                else if (enemyEl == 3)
                    rate = 150;
                else if (enemyEl == 4)
                    rate = 75;
                else
                    rate = 100;
                break;
            case 5:
                if (enemyEl == 6)
                    rate = 200;
                else if (enemyEl == 5)
                    rate = 75;
                else
                    rate = 100;
                break;
            case 6:
                if (enemyEl == 5)
                    rate = 200;
                else if (enemyEl == 6)
                    rate = 75;
                else
                    rate = 100;
                break;
        }

        switch(enemyEl)
        {
            case 1:
                rate += addWind;
                break;
            case 2:
                rate += addFire;
                break;
            case 3:
                rate += addWater;
                break;
            case 4:
                rate += addLand;
                break;
            case 5:
                rate += addLight;
                break;
            case 6:
                rate += addDark;
                break;
        }
        
        // Each defender level above the attacker's takes off 25, and each level below adds 25; for
        // example, element 1 against 4 at levels 1 vs 3 gives 150 - 50 = 100 before buffs are
        // counted.
        rate +=((enemyElLev - myElLev) * -25);
        
        return rate;
    }

    public string GetAliasBuffTxt()
    {
        string txt = string.Empty;

        // Only the first buff slot is shown; the result is empty when aBuff1 is not 1–6.
        switch (aBuff.aBuff1)
        {
            case 1:
                txt = TextManager.instance.GetLocalText(2601) + " +" + addWind.ToString() + "%";
                break;
            case 2:
                txt = TextManager.instance.GetLocalText(2602) + " +" + addFire.ToString() + "%";
                break;
            case 3:
                txt = TextManager.instance.GetLocalText(2603) + " +" + addWater.ToString() + "%";
                break;
            case 4:
                txt = TextManager.instance.GetLocalText(2604) + " +" + addLand.ToString() + "%";
                break;
            case 5:
                txt = TextManager.instance.GetLocalText(2605) + " +" + addLight.ToString() + "%";
                break;
            case 6:
                txt = TextManager.instance.GetLocalText(2606) + " +" + addDark.ToString() + "%";
                break;
        }

        return txt;
    }

    public string GetElementBuffTxt()
    {
        string txt = string.Empty;

        // The level number is followed by the localized suffix for the element; the result is
        // empty when element is not 1–6.
        switch(element)
        {
            case 1:
                txt = elementLev.ToString() + TextManager.instance.GetLocalText(2609);
                break;
            case 2:
                txt = elementLev.ToString() + TextManager.instance.GetLocalText(2610);
                break;
            case 3:
                txt = elementLev.ToString() + TextManager.instance.GetLocalText(2611);
                break;
            case 4:
                txt = elementLev.ToString() + TextManager.instance.GetLocalText(2612);
                break;
            case 5:
                txt = elementLev.ToString() + TextManager.instance.GetLocalText(2613);
                break;
            case 6:
                txt = elementLev.ToString() + TextManager.instance.GetLocalText(2614);
                break;
        }

        return txt;
    }
}
