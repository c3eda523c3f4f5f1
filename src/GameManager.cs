/*
 * Acts as the scene-wide coordinator: other scripts reach it through the static instance to
 * register monsters, companions, no-spawn areas and named spawners, and to run queries against
 * them. Most targeting helpers follow one pattern: a Physics.OverlapSphere, then a filter keeping
 * colliders tagged "Enemy" whose MonsterParams is not dead, then a pick by distance, state or
 * chance. Every such query overwrites the shared colliders array, so its contents belong only to
 * the latest call. Pausing is a single toggle on Time.timeScale; the dungeon and quit boxes pause
 * with it and rely on a later toggle to resume. Boost items are turned into multipliers on the
 * player and companions, and PlayerLoadedTask finishes loading after a short delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Assigned only in Awake, by the first GameManager to wake; a later one leaves it unchanged
    /// and is not destroyed.
    /// </summary>
    public static GameManager instance = null;
    public GameObject mainPlayer;

    /// <summary>
    /// Set by ChangeCurrentTarget and cleared by RemoveFocus only when the monster passed in is the
    /// current focus.
    /// </summary>
    public GameObject focusEnemy;

    /// <summary>
    /// False from Start until PlayerDataLoad runs, 0.1 seconds after PlayerLoadedTask.
    /// </summary>
    public bool playerLoaded { get; set; }

    /// <summary>
    /// Registry used by DeselectAllMonsters and StopAllMonsters; AddNewMonsters keeps each
    /// GameObject in it at most once.
    /// </summary>
    private List<GameObject> monsters = new List<GameObject>();
    private List<NoSpawn> peaceAreas = new List<NoSpawn>();
    [System.NonSerialized]
    public int avgLev;

    private ZoneInit curZoneBase;
    public List<GameObject> companions = new List<GameObject>();
    private List<string> monPrefixs = new List<string>();
    public Quaternion billboardRot;
    private GameObject effContainer;
    public GameObject zoneName;
    public GameObject autoBtn;
    /// <summary>
    /// Each slot packs a buff as type * 100 + power, so type 3 with power 25 is stored as 325. Type
    /// and power can only be told apart again while power stays between 0 and 99.
    /// </summary>
    private int leadBFirst, leadBSecond;
    [System.NonSerialized]
    public List<NamedSpawner> targetNamed = new List<NamedSpawner>();
    private bool isDungeon;
    /// <summary>
    /// Shared buffer replaced by each OverlapSphere query; read it only straight after the call
    /// that filled it.
    /// </summary>
    private Collider[] colliders = new Collider[0];

    public BoostManager bm;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start () {
        // Methods that use mainPlayer or effContainer depend on this Start having run first.
        playerLoaded = false;

        effContainer = GameObject.Find("EffectContainer");

        mainPlayer = GameObject.FindWithTag("Player");
    }

    public GameObject GetEffContainer()
    {
        return effContainer;
    }

    /// <summary>
    /// Linear scan by reference; a duplicate only logs a message and is not added again.
    /// </summary>
    public void AddNewMonsters(GameObject mon)
    {
        bool isSame = false;
        for(int i = 0; i < monsters.Count; i++)
        {
            if (monsters[i] == mon)
            {
                isSame = true;
                Debug.Log("Same monster has been already added");
                break;
            }
        }
        if (!isSame)
        {
            monsters.Add(mon);
        }
    }

    /// <summary>
    /// The break right after Remove is required, because continuing a foreach over a list that has
    /// just changed would throw InvalidOperationException.
    /// </summary>
    public void RemoveMonster(GameObject mon)
    {
        foreach (GameObject obj in monsters)
        {
            if (obj == mon)
            {
                monsters.Remove(obj);
                break;
            }
        }
    }

    public void AddNoSpawnArea(NoSpawn area)
    {
        peaceAreas.Add(area);
    }

    /// <summary>
    /// Returns false if the position lies strictly inside any no-spawn circle, and true otherwise,
    /// including when no areas are registered. With an area at the origin of radius 10, the point
    /// (6,0,8) is exactly 10 away, so it is not inside and the result is true.
    /// </summary>
    public bool CalPeaceArea(Vector3 _pos)
    {
        for(int i = 0; i < peaceAreas.Count; i++)
        {
            if (Vector3.Distance(peaceAreas[i].pos, _pos) < peaceAreas[i].areaRadius)
                return false;
        }
        return true;
    }

    /// <summary>
    /// _num 1 selects the first slot; any other value, including 0 or 3, writes the second.
    /// </summary>
    public void SetLeaderBuff(int _num, int _type, int _power)
    {
        if(_num == 1)
        {
            leadBFirst = _type * 100 + _power;
        }
        else
        {
            leadBSecond = _type * 100 + _power;
        }
    }

    /// <summary>
    /// Same slot rule as SetLeaderBuff: 1 reads the first slot and anything else reads the second.
    /// </summary>
    public int GetLeadBuff(int _num)
    {
        if(_num == 1)
        {
            return leadBFirst;
        }
        else
            return leadBSecond;
    }

    /// <summary>
    /// Unlike AddNewMonsters, this has no duplicate check, so the same companion added twice is
    /// buffed and ordered twice.
    /// </summary>
    public void AddNewCompanions(GameObject comp)
    {
        companions.Add(comp);
    }

    public void RemoveCompanions(GameObject comp)
    {
        foreach(GameObject obj in companions)
        {
            if(obj == comp)
            {
                companions.Remove(obj);
                break;
            }
        }
    }

    /// <summary>
    /// Every living companion switches to this enemy, even if it is already fighting another one.
    /// </summary>
    public void AttackCompanion(GameObject enemy)
    {
        foreach(GameObject comp in companions)
        {
            if (!comp.GetComponent<PlayerParams>().isDead)
            {
                comp.GetComponent<CompanionFSM>().AttackEnemy(enemy);
            }
        }
    }

    /// <summary>
    /// Only living companions with no current enemy are sent, so busy companions keep their own
    /// targets.
    /// </summary>
    public void AttackCompRefer(GameObject enemy)
    {
        foreach (GameObject comp in companions)
        {
            if (!comp.GetComponent<PlayerParams>().isDead && comp.GetComponent<CompanionFSM>().curEnemy == null)
            {
                comp.GetComponent<CompanionFSM>().AttackEnemy(enemy);
            }
        }
    }

    public void StopAttackCompanion()
    {
        foreach (GameObject comp in companions)
        {
            if (!comp.GetComponent<PlayerParams>().isDead)
            {
                comp.GetComponent<CompanionFSM>().CurrentEnemyDead();
            }
        }
    }

    /// <summary>
    /// All registered monsters are hidden first so that only one selection marker stays visible;
    /// mon must have a MonsterFSM.
    /// </summary>
    public void ChangeCurrentTarget(GameObject mon)
    {
        DeselectAllMonsters();

        mon.GetComponent<MonsterFSM>().ShowTargetSelection();
        focusEnemy = mon;

    }

    public void DeselectAllMonsters()
    {
        for (int i = 0; i < monsters.Count; i++)
        {
            monsters[i].GetComponent<MonsterFSM>().HideTargetSelection();
        }
    }

    public void RemoveFocus(GameObject _mon)
    {
        if(_mon == focusEnemy)
        {
            focusEnemy = null;
        }
    }

    /// <summary>
    /// 0 is the main player, and 1 and 2 are companions by list position. Asking for a companion
    /// index the list does not have throws ArgumentOutOfRangeException; any other number returns
    /// false.
    /// </summary>
    public bool CheckPlayerDead(int num)
    {
        switch (num)
        {
            case 0:
                return mainPlayer.GetComponent<PlayerParams>().isDead;
            case 1:
                return companions[0].GetComponent<PlayerParams>().isDead;
            case 2:
                return companions[1].GetComponent<PlayerParams>().isDead;
        }
        return false;
    }

    #region chkLocation
    /// <summary>
    /// Two passes. Idle monsters compete first for the closest spot under _dist, then chasing or
    /// attacking monsters are compared against that minimum. A chaser replaces the idle pick only
    /// if it is strictly closer, so with an idle monster at 4 and a chaser at 4, the idle one wins.
    /// An enemy exactly _dist away is never chosen, because the check is strict.
    /// </summary>
    public GameObject SelectNearTarget(GameObject player, float _dist)       //Player's surround
    {
        GameObject target = null;
        List<GameObject> chasers = new List<GameObject>();
        bool chase = false;
        float minDist = _dist;
        float tempDist = 0;

        colliders = Physics.OverlapSphere(player.transform.position, _dist);
        foreach (Collider col in colliders)
        {
            if (col.tag == "Enemy")
            {
                if (col.gameObject.GetComponent<MonsterParams>().isDead)
                    continue;
                chase = false;
                if (col.gameObject.GetComponent<MonsterFSM>().currentState == MonsterFSM.State.Chase ||
                    col.gameObject.GetComponent<MonsterFSM>().currentState == MonsterFSM.State.Attack)
                {
                    chasers.Add(col.gameObject);
                    chase = true;
                }

                if (chase)
                    continue;

                tempDist = Vector3.Distance(col.transform.position, player.transform.position);
                if (minDist > tempDist)
                {
                    minDist = tempDist;
                    target = col.gameObject;
                }
            }
        }

        for (int i = 0; i < chasers.Count; i++)
        {
            tempDist = Vector3.Distance(chasers[i].transform.position, player.transform.position);
            if (minDist > tempDist)
            {
                minDist = tempDist;
                target = chasers[i];
            }
        }
        return target;
    }

    /// <summary>
    /// Stops at the first living enemy in range, so the result is true as soon as one exists.
    /// </summary>
    public bool SurchNear(GameObject player, float _dist)       //Player's surround
    {
        colliders = Physics.OverlapSphere(player.transform.position, _dist);
        foreach (Collider col in colliders)
        {
            if (col.tag == "Enemy")
            {
                if (col.gameObject.GetComponent<MonsterParams>().isDead)
                    continue;

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns every living enemy collider's object in range; the list is empty, not null, when
    /// none are found.
    /// </summary>
    public List<GameObject> SelectNearGroup(GameObject driver, float _dist)
    {
        List<GameObject> targetGroup = new List<GameObject>();
        
        colliders = Physics.OverlapSphere(driver.transform.position, _dist);
        foreach (Collider col in colliders)
        {
            if (col.tag == "Enemy")
            {
                if (col.gameObject.GetComponent<MonsterParams>().isDead)
                    continue;
                targetGroup.Add(col.gameObject);
            }
        }
        return targetGroup;
    }

    /// <summary>
    /// A chasing or attacking monster ends the scan at once, in OverlapSphere order and whatever
    /// its distance, even replacing a closer idle pick found earlier. If there is no such monster,
    /// the nearest idle one is returned.
    /// </summary>
    public GameObject SelectSkillTarget(float _dist)       //Player's Circular targeting
    {
        GameObject target = null;
        float minDist = _dist;

            colliders = Physics.OverlapSphere(mainPlayer.transform.position, _dist);
            foreach (Collider col in colliders)
            {
                if (col.tag == "Enemy")
                {
                    if (col.gameObject.GetComponent<MonsterParams>().isDead)
                        continue;

                    if (col.gameObject.GetComponent<MonsterFSM>().currentState == MonsterFSM.State.Chase ||
                        col.gameObject.GetComponent<MonsterFSM>().currentState == MonsterFSM.State.Attack)
                    {
                        target = col.gameObject;
                        break;
                    }
                    float tempDist = Vector3.Distance(col.transform.position, mainPlayer.transform.position);
                    if (minDist > tempDist)
                    {
                        minDist = tempDist;
                        target = col.gameObject;
                    }
                }
            }
        return target;
    }

    public GameObject SelectNextTarget(GameObject driver, float _dist)       //Player's Linear targeting
    {
        GameObject target = null;
        float minDist = _dist;
        // The sphere centre is pushed ahead of the driver by 0.8 * _dist, and distances are
        // measured from that point. With _dist 5, the centre is 4 units ahead, and the enemy
        // closest to that point within 5 is chosen.
        Vector3 chkPos = driver.transform.position + driver.transform.forward * _dist * 0.8f;
        colliders = Physics.OverlapSphere(chkPos, _dist);
        foreach (Collider col in colliders)
        {
            if (col.tag == "Enemy")
            {
                if (col.gameObject.GetComponent<MonsterParams>().isDead)
                    continue;

                float tempDist = Vector3.Distance(col.transform.position, chkPos);
                if (minDist > tempDist)
                {
                    minDist = tempDist;
                    target = col.gameObject;
                }
            }
        }
        return target;
    }

    /// <summary>
    /// _target always comes first, and only once, though it sits at the centre of the sphere.
    /// </summary>
    public List<GameObject> SelectChainTarget(GameObject _target, float _dist)
    {
        List<GameObject> chainTargets = new List<GameObject>();
        Vector3 chkPos = _target.transform.position;
        colliders = Physics.OverlapSphere(chkPos, _dist);
        // Added without the isDead check that the other candidates go through.
        chainTargets.Add(_target);
        foreach (Collider col in colliders)
        {
            if (col.tag == "Enemy")
            {
                if (col.gameObject.GetComponent<MonsterParams>().isDead || col.gameObject == _target)
                    continue;
                chainTargets.Add(col.gameObject);
            }
        }
        return chainTargets;
    }

    /// <summary>
    /// _target itself is included if it has an Enemy-tagged collider inside the sphere and is
    /// alive.
    /// </summary>
    public List<GameObject> SelectInterceptTargets(GameObject _target, float _dist)
    {
        List<GameObject> interceptTargets = new List<GameObject>();
        Vector3 chkPos = _target.transform.position;
        colliders = Physics.OverlapSphere(chkPos, _dist);
        foreach (Collider col in colliders)
        {
            if (col.tag == "Enemy")
            {
                if (col.gameObject.GetComponent<MonsterParams>().isDead)
                    continue;
                
                interceptTargets.Add(col.gameObject);
            }
        }
        return interceptTargets;
    }

    /// <summary>
    /// Returns the first living enemy in overlap order rather than the nearest one, and this may be
    /// _target itself.
    /// </summary>
    public GameObject SelectInterceptTarget(GameObject _target, float _dist)
    {
        GameObject interceptTarget = null;
        Vector3 chkPos = _target.transform.position;
        colliders = Physics.OverlapSphere(chkPos, _dist);
        foreach (Collider col in colliders)
        {
            if (col.tag == "Enemy")
            {
                if (col.gameObject.GetComponent<MonsterParams>().isDead)
                    continue;
                interceptTarget = col.gameObject;
                break;
            }
        }
        return interceptTarget;
    }
    #endregion

    #region summon

    /// <summary>
    /// Picks uniformly at random among the living enemies; the int overload of Random.Range
    /// excludes its maximum, so every index from 0 to Count - 1 can come up.
    /// </summary>
    public GameObject SelectSummonTarget(GameObject _target, float _dist)
    {
        List<GameObject> summonTargets = new List<GameObject>();
        Vector3 chkPos = _target.transform.position;
        colliders = Physics.OverlapSphere(chkPos, _dist);
        foreach (Collider col in colliders)
        {
            if (col.tag == "Enemy")
            {
                if (col.gameObject.GetComponent<MonsterParams>().isDead)
                    continue;

                summonTargets.Add(col.gameObject);
            }
        }

        if (summonTargets.Count == 0)
            return null;

        return summonTargets[Random.Range(0, summonTargets.Count)];
    }
    #endregion 

    /// <summary>
    /// The sphere has radius 3 and is centred 2 units along the player's direction, but distance is
    /// measured from the player. So an enemy up to 5 units ahead can be found, yet only one closer
    /// than 3 to the player is returned.
    /// </summary>
    public GameObject SelectActionTarget(GameObject player)
    {
        GameObject target = null;
        float minDist = 3f;

        Vector3 pdir = player.GetComponent<PlayerFSM>().GetPlayerDir();

        colliders = Physics.OverlapSphere(player.transform.position + pdir * 2, minDist);
        foreach (Collider col in colliders)
        {
            if (col.tag == "Enemy")
            {
                if (col.gameObject.GetComponent<MonsterParams>().isDead)
                    continue;

                float tempDist = Vector3.Distance(col.transform.position, player.transform.position);
                if (minDist > tempDist)
                {
                    minDist = tempDist;
                    target = col.gameObject;
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Inactive or dead monsters are skipped, so StopAction only reaches monsters that are live in
    /// the scene.
    /// </summary>
    public void StopAllMonsters()
    {
        for (int i = 0; i < monsters.Count; i++)
        {
            if(monsters[i].activeSelf && !monsters[i].GetComponent<MonsterParams>().isDead)
                monsters[i].GetComponent<MonsterFSM>().StopAction();
        }
    }


    /// <summary>
    /// Starts from the main player even when it is dead; dead companions are skipped, and on equal
    /// rates the earlier holder is kept.
    /// </summary>
    public GameObject SelectLowHp()
    {
        float lowHpRate;
        float hpRate;
        GameObject lowHp = mainPlayer;

        lowHpRate = mainPlayer.GetComponent<PlayerParams>().GetHpRate();

        for (int i = 0; i < companions.Count; i++)
        {
            if(!companions[i].GetComponent<PlayerParams>().isDead)
            {
                hpRate = companions[i].GetComponent<PlayerParams>().GetHpRate();
                if(lowHpRate > hpRate)
                {
                    lowHpRate = hpRate;
                    lowHp = companions[i];
                }
            }
        }
        return lowHp;
    }

    /// <summary>
    /// The main player is always first in the list, whether alive or not; dead companions are left
    /// out.
    /// </summary>
    public List<GameObject> SelectAllPlayer()
    {
        List<GameObject> players = new List<GameObject>();
        players.Add(mainPlayer);

        for (int i = 0; i < companions.Count; i++)
        {
            if (!companions[i].GetComponent<PlayerParams>().isDead)
            {
                players.Add(companions[i]);
            }
        }
        return players;
    }

    public void SetGroupBuff(int typeDetail, int power, int duration, Sprite bIcon)
    {
        mainPlayer.GetComponent<PlayerFSM>().SetBuff(typeDetail, power, duration, bIcon);

        for (int i = 0; i < companions.Count; i++)
        {
            if (!companions[i].GetComponent<PlayerParams>().isDead)
            {
                companions[i].GetComponent<CompanionFSM>().SetBuff(typeDetail, power, duration, bIcon);
            }
        }
    }

    /// <summary>
    /// Dead companions are counted too, and the division truncates. Levels 10, 11 and 12 give 33 /
    /// 3 = 11, while 10 and 11 give 21 / 2 = 10.
    /// </summary>
    public void CalAverageLev()
    {
        avgLev = 0;
        avgLev += mainPlayer.GetComponent<PlayerParams>().level;
        for (int i = 0; i < companions.Count; i++)
        {
            avgLev += companions[i].GetComponent<PlayerParams>().level;
        }
        avgLev = avgLev / (1 + companions.Count);
    }

    public void SetCurZoneBase(ZoneInit zbase)
    {
        curZoneBase = zbase;
    }

    /// <summary>
    /// Needs SetCurZoneBase to have been called first, or curZoneBase is null.
    /// </summary>
    public void ResumeGame()
    {
        curZoneBase.ResumeGame(mainPlayer.transform.position);
    }

    public ZoneInit FindZoneBase()
    {
        return curZoneBase;
    }

    public void ReturnLoby()
    {
        mainPlayer.GetComponent<PlayerFSM>().CastReturnStone();
    }

    /// <summary>
    /// Gives 100000 experience to the main player and to each living companion.
    /// </summary>
    public void AddExpTest()
    {
        int testExp = 100000;
        mainPlayer.GetComponent<PlayerParams>().ExpCalculate(testExp);
        for (int i = 0; i < companions.Count; i++)
        {
            if (!companions[i].GetComponent<PlayerParams>().isDead)
            {
                companions[i].GetComponent<PlayerParams>().ExpCalculate(testExp);
            }
        }
    }

    public void DevMode()
    {
        ZoneManager.instance.OpenAllZone();
        MissionManager.instance.AddAllCrew();
    }

    public void SetAutoButton(bool run)
    {
        autoBtn.GetComponent<OptionPanel>().SetAutoPlay(run);
    }

    public void PlayItemGetEffect()
    {
        SoundManager.instance.PlayPickUpSound();
        mainPlayer.GetComponent<PlayerFSM>().ShowGetEffect();
    }

    /// <summary>
    /// Any non-zero scale becomes 0, and resuming always sets 1, so a slowed scale such as 0.5 is
    /// not restored after a pause.
    /// </summary>
    public void PauseTime()
    {
        if(Time.timeScale == 0)
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }
    }

    #region dungeonstate
    public void SetDungeonBox()
    {
        // The isDungeon flag makes repeated calls pause and show the box only once.
        if (!isDungeon)
        {
            PauseTime();

            isDungeon = true;
            UIManager.instance.msgBox.GetComponent<MessageTool>().SetDungeonBox();
        }
    }

    /// <summary>
    /// Ends with PauseTime whatever the answer, which toggles back the pause made by SetDungeonBox.
    /// The reset happens only if ItemManager accepts the check with argument 5; named spawners are
    /// then reset as well.
    /// </summary>
    public void CheckDungeonReset(bool yes)
    {
        if (yes)
        {
            if(ItemManager.instance.CheckDungeonReset(5))
            {
                ConfigManager.instance.ResetCurDungeon();
                UIManager.instance.ShowMessage(4);
                for(int i = 0; i < targetNamed.Count; i++)
                {
                    targetNamed[i].SetResetNamed();
                }
            }
            else
            {
                UIManager.instance.ShowMessage(5);
            }
        }

        PauseTime();
    }
    #endregion

    #region turn off game

    /// <summary>
    /// Pauses before showing the box; resuming depends on another PauseTime call.
    /// </summary>
    public void SetTurnOffGameBox()
    {
        PauseTime();
        UIManager.instance.msgBox.GetComponent<MessageTool>().SetTurnOffBox(true);
    }

    #endregion

    #region 

    /// <summary>
    /// val is a percentage, so val 20 gives a multiplier of 1.2. Only ids 31 to 34 do anything, and
    /// companions get the value whether alive or not. The exp case sets its multiplier without
    /// calling ApplyBoost. isNew starts a BoostManager timer of tm; false only reapplies the
    /// multipliers.
    /// </summary>
    public void SetBoostItem(int bid, int tm, int val, bool isNew)
    {
        switch(bid)
        {
            case 31:
                mainPlayer.GetComponent<PlayerParams>().boostExp = (1f + val * 0.01f);
                for(int i = 0; i < companions.Count; i++)
                {
                    companions[i].GetComponent<PlayerParams>().boostExp = (1f + val * 0.01f);
                }
                if (isNew)
                    bm.SetBoost(BoostManager.BoostType.Exp, tm);
                break;
            case 32:
                mainPlayer.GetComponent<PlayerParams>().boostSpeed = (1f + val * 0.01f);
                mainPlayer.GetComponent<PlayerParams>().ApplyBoost();
                for (int i = 0; i < companions.Count; i++)
                {
                    companions[i].GetComponent<PlayerParams>().boostSpeed = (1f + val * 0.01f);
                    companions[i].GetComponent<PlayerParams>().ApplyBoost();
                }
                if (isNew)
                    bm.SetBoost(BoostManager.BoostType.Speed, tm);
                break;
            case 33:
                mainPlayer.GetComponent<PlayerParams>().boostLucky = (1f + val * 0.01f);
                mainPlayer.GetComponent<PlayerParams>().ApplyBoost();
                for (int i = 0; i < companions.Count; i++)
                {
                    companions[i].GetComponent<PlayerParams>().boostLucky = (1f + val * 0.01f);
                    companions[i].GetComponent<PlayerParams>().ApplyBoost();
                }
                if (isNew)
                    bm.SetBoost(BoostManager.BoostType.Lucky, tm);
                break;
            case 34:
                mainPlayer.GetComponent<PlayerParams>().boostPower = (1f + val * 0.01f);
                mainPlayer.GetComponent<PlayerParams>().ApplyBoost();
                for (int i = 0; i < companions.Count; i++)
                {
                    companions[i].GetComponent<PlayerParams>().boostPower = (1f + val * 0.01f);
                    companions[i].GetComponent<PlayerParams>().ApplyBoost();
                }
                if (isNew)
                    bm.SetBoost(BoostManager.BoostType.Power, tm);
                break;
        }
        
    }
    #endregion

    #region load

    public void PlayerLoadedTask()
    {
        // Invoke finds the method by its string name, so renaming PlayerDataLoad would stop this
        // call without any compile error.
        Invoke("PlayerDataLoad", 0.1f);
    }

    /// <summary>
    /// Sets the flag before BoostManager.InitBoost runs.
    /// </summary>
    private void PlayerDataLoad()
    {
        playerLoaded = true;

        bm.InitBoost();
    }
    #endregion
}
