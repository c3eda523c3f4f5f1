/*
 * Runs one monster as a per-frame state machine: Update dispatches on currentState to one handler,
 * then counts down active buffs. Outside calls and the MonsterParams hit and dead events, hooked
 * up in Start, push the machine into Chase, Hit, Stun, Avoid or Dead through SetAggressive,
 * SetStun and CallDeadEvent. Every handler shares curPlayerParams, which GetDistanceFromPlayer
 * refreshes with the nearest living player and which attacks, facing and chasing all read. After
 * death the corpse sinks, RemoveMeFromWorld hands the monster back to its spawner after a delay,
 * and AddToWorldAgain resets it for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MonsterFSM : MonoBehaviour
{
    /// <summary>
    /// Start gives Default and Gimic an indurePoint of 50, Hero 70 and Boss 95. Tutorial keeps 0
    /// and gets a patrolRate of 0 in SetRespawnObj.
    /// </summary>
    public enum MonType { Default, Hero, Boss, Gimic, Tutorial }                            // type of monster
    /// <summary>
    /// NoState has an empty handler and parks the monster; DeadState and StopAction both end there.
    /// </summary>
    public enum State { Idle, Patrol, Chase, Attack, Hit, Dead, Stun, Avoid, NoState }      // enemy's behavior step

    /// <summary>
    /// InitStatus overwrites this with a value scaled from atkRange and body scale.
    /// </summary>
    float attackDistance = 1f;                      // distance to attack something
    /// <summary>
    /// Chase gives up once the nearest distance goes past this. SetAggressive raises it to 13, and
    /// an attack or a revive puts it back to chaseDistOrigin + 2.
    /// </summary>
    float reChaseDistance = 5f;                     // distance to chase something
    /// <summary>
    /// Scales the random patrol box to ±4·rate on x and ±3·rate on z. The default 1 gives an 8 by 6
    /// box. Named and Linked spawns use 0.3, Gimic 0.2, and Tutorial 0, which pins every patrol
    /// point to the current position.
    /// </summary>
    float patrolRate = 1.0f;                        // patrol random place range factor
    /// <summary>
    /// Used only for agrType 1: a player inside this range sets stableDir, and the next patrol
    /// point lies this far along it.
    /// </summary>
    float stableDist = 3.0f;                        // no chase, but stable distance

    public int spawnID { get; set; }                 // current spawn number
    /// <summary>
    /// Filled once in Start. Index 0 is treated as the main player: it earns 1.2x exp, anchors the
    /// unspawn box and drives ReferTarget.
    /// </summary>
    List<Transform> players = new List<Transform>();
    public MonType monType;                         // monster type
    /// <summary>
    /// A percentage compared against Random.Range(0, 100), which yields 0..99. In SetAggressive a
    /// roll below it keeps chasing instead of flinching, so a Boss at 95 flinches on 5 of 100
    /// rolls.
    /// </summary>
    int indurePoint = 0;                            // resistance to hit
    /// <summary>
    /// Stays zero until CheckAggressive records a direction away from a nearby player. Once it is
    /// non-zero, an agrType 1 monster patrols along it.
    /// </summary>
    Vector3 stableDir = Vector3.zero;               // stable direction

    // fsm data
    public State currentState;                      // current name of monster's behavior step
    MonsterAni myAni;                               // monster's animation step object
    /// <summary>
    /// MovePatrol treats Vector3.zero as "no point chosen yet".
    /// </summary>
    Vector3 rndPatrolPoint = new Vector3();         // patrol point
    MonsterParams myParams;
    /// <summary>
    /// 1 means the monster never starts a chase on sight and only keeps its distance. 2 means it
    /// chases inside chaseDistance. A hit still starts a chase through SetAggressive in both cases.
    /// </summary>
    int agrType;
    /// <summary>
    /// Set by CheckFlipSprite from the x and z offsets to the face point, then passed to ChangeAni.
    /// </summary>
    float aniDirX;
    float aniDirY;

    // for enemy follow player
    PlayerParams curPlayerParams;
    /// <summary>
    /// Scales applied to child 0 by CheckFlipSprite; leftWay's negative x mirrors the sprite.
    /// </summary>
    Vector3 rightWay = Vector3.one;
    Vector3 leftWay = new Vector3(-1, 1, 1);

    // sprite color
    Color hitColor = new Color(5f, 0f, 0f, 0.7f);
    /// <summary>
    /// The colour ShowHitColor restores after its flash. SetBodyColor switches it between
    /// startOriginColor and white while a cc tint is active.
    /// </summary>
    public Color originColor;
    /// <summary>
    /// The body colour after the zone darkening, computed once in Start and used as the colour to
    /// return to when cc ends.
    /// </summary>
    Color startOriginColor;

    // action icon
    public GameObject actionIcon;

    // effects
    public ParticleSystem hitEffect;
    public ParticleSystem DeadEffect;
    public ParticleSystem stunEffect;
    public ParticleSystem ccHitEffect;
    public ParticleSystem iceEffect;
    /// <summary>
    /// Pause after the corpse effect before the monster goes back to its spawner.
    /// </summary>
    WaitForSeconds deadDelay = new WaitForSeconds(2f);           // dead 
    /// <summary>
    /// Baseline range, sightRange × 0.1, that chaseDistance and reChaseDistance fall back to.
    /// </summary>
    float chaseDistOrigin;
    /// <summary>
    /// CheckAggressive range for agrType 2. Zero disables chasing on sight, and SetAggressive
    /// widens it to 10.
    /// </summary>
    float chaseDistance;
    float attackDelay = 2f;
    /// <summary>
    /// Seconds left in Idle before the monster starts patrolling.
    /// </summary>
    float waitPatrol;
    /// <summary>
    /// Throttles CheckAggressive so it only tests distance every 0.5 s.
    /// </summary>
    float agrTimer;
    /// <summary>
    /// Seconds the corpse sinks before the death effect plays.
    /// </summary>
    float corpseTimer;
    float patrolTimer;
    /// <summary>
    /// moveSpeed is the live speed that cc, jumps and resets change; mSpeedOri is the base it
    /// returns to.
    /// </summary>
    float moveSpeed;
    float mSpeedOri;
    /// <summary>
    /// Hits per attack; AttackCalculate divides damage by it, so it must be at least 1.
    /// </summary>
    int atkCount;
    /// <summary>
    /// Gap between the hits of one attack, attackDelay × 0.5 / atkCount. For example 2 s and 4 hits
    /// gives 0.25 s, so every hit lands within the first half of the attack delay.
    /// </summary>
    WaitForSeconds atkFrequency;
    WaitForSeconds tinyDelay = new WaitForSeconds(0.1f);

    // for behavior
    public GameObject selectMark;
    /// <summary>
    /// Default-attack effect instance, parented under the shared effect container.
    /// </summary>
    GameObject myActor;
    float stunDuration;
    float attackTimer;
    float hitTimer;
    /// <summary>
    /// The spawner that owns this monster. It must carry Spawner for RemoveMeFromWorld,
    /// NamedSpawner for bosses and Named links, and LinkedSpawner for Linked links.
    /// </summary>
    GameObject myRespawnObj;
    Spawner.SpawnType spawnType;

    // effect container
    GameObject effContainer;
    /// <summary>
    /// Filled once by InitMonEffect from children 5, 6 and 7. SkillStart maps skill numbers 1–3
    /// onto indices 0–2 of this list.
    /// </summary>
    List<SkillMonsterA> allSkill = new List<SkillMonsterA>();
    /// <summary>
    /// Written by SkillTimingCheck and read by SkillStart in the same call.
    /// </summary>
    int skillNum;
    WaitForSeconds skillDelay = new WaitForSeconds(0.5f);       // default delay
    /// <summary>
    /// True during the skillDelay window after a skill starts.
    /// </summary>
    bool skillWait;
    /// <summary>
    /// The first arrival in attack range after spawn or revive starts every skill cooldown.
    /// </summary>
    bool firstTouch = true;

    // buff
    bool isAtkBuff = false;
    /// <summary>
    /// Each buff runs for dTime × 0.01 seconds (dTime 500 gives 5 s), counted up by CheckBuff.
    /// </summary>
    float atkBDuration = 0f;
    float atkBTimer = 0f;
    bool isDefenseBuff = false;
    float defBDuration = 0f;
    float defBTimer = 0f;
    bool isSpeedBuff = false;
    float speedBDuration = 0f;
    float speedBTimer = 0f;
    bool isCriBuff = false;
    float criBDuration = 0f;
    float criBTimer = 0f;
    bool isFleeBuff = false;
    float fleeBDuration = 0f;
    float fleeBTimer = 0f;
    bool isRegenBuff = false;
    float regenBDuration = 0f;
    float regenBTimer = 0f;

    // body sprite
    SpriteRenderer bodyRender;

    // monster birthed
    bool isMonBirth = true;

    // cc colors
    Color burnColor = new Color(1f, 0.5f, 0.3f);
    Color coldColor = new Color(0.3f, 0.7f, 1f);
    Color poisonColor = new Color(0.6f, 0.8f, 0.4f);
    Color stoneColor = new Color(0.8f, 0.8f, 0.8f);

    // smart monster action
    bool isSeeTarget;
    /// <summary>
    /// Set only for rank above 2 and Boss or Default types. Smart monsters jump away at HP
    /// thresholds.
    /// </summary>
    bool isSmart;
    /// <summary>
    /// True from a successful CalJumpPos until landing, a stun or death. While it is set,
    /// SetAggressive only flashes the hit colour.
    /// </summary>
    bool isAvoid;
    /// <summary>
    /// Landing target of an avoid jump; its y starts 20 up and sinks each frame in AvoidState.
    /// </summary>
    Vector3 avoidPos = Vector3.zero;
    /// <summary>
    /// Counts HP thresholds already crossed. SetAggressive uses it to pick the next threshold.
    /// </summary>
    int jumpPhase;

    void Start()
    {
        // The sprite sits at child 0 / child 0. CheckFlipSprite mirrors child 0, and InitStatus
        // reads the scale of that same grandchild.
        bodyRender = transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();

        if (monType == MonType.Default || monType == MonType.Gimic)
        {
            indurePoint = 50;
        }
        else if (monType == MonType.Hero)
        {
            indurePoint = 70;
        }
        else if (monType == MonType.Boss)
        {
            indurePoint = 95;
        }

        myAni = GetComponent<MonsterAni>();
        myParams = GetComponent<MonsterParams>();

        // event listener
        myParams.deadEvent.AddListener(CallDeadEvent);
        myParams.hitEvent.AddListener(CallHitEvent);

        // set defalut
        startOriginColor = originColor = bodyRender.color - (Color.white - ZoneManager.instance.nextZoneColor);
        bodyRender.color = originColor;

        // initial state
        ChangeState(State.Idle, MonsterAni.MOVE);
        waitPatrol = Random.Range(2f, 5f);
        GetPlayersPosition();

        // effect container
        effContainer = GameManager.instance.GetEffContainer();

        // default attack
        if (myParams.sPrefab != string.Empty)
        {
            myActor = Instantiate(Resources.Load("Effect/skill/" + myParams.sPrefab) as GameObject, effContainer.transform);
            GetComponent<SkillMonsterDefault>().InitEffector(myActor);
            myActor.GetComponent<SkillAction>().InitController(SkillAction.SlotType.MonsterDefault, gameObject);
        }

        // Keeps the hit and death particles from playing as the monster appears.
        hitEffect.Stop();
        DeadEffect.Stop();
        HideTargetSelection();
    }

    // initial data setting
    public void InitStatus()
    {
        myParams = GetComponent<MonsterParams>();
        myParams.curCcState = 0;               // none cc state

        attackDelay = myParams.attackSpeed;
        atkCount = myParams.atkCount;
        moveSpeed = mSpeedOri = myParams.moveSpeed;
        // Range scales with body size. For example atkRange 10 with a body scale of 1.5 gives 10 ×
        // 0.1 × 1.5 = 1.5 units.
        attackDistance = myParams.atkRange * 0.1f * transform.GetChild(0).GetChild(0).localScale.x;
        // For example sightRange 50 gives a 5-unit range.
        chaseDistOrigin = myParams.sightRange * 0.1f;
        atkFrequency = new WaitForSeconds(attackDelay * 0.5f / atkCount);

        // corpse effect time
        if(monType != MonType.Gimic)
        {
            corpseTimer = Random.Range(0.5f, 1.2f);
        }
        else
        {
            corpseTimer = 0f;
        }
        
        // smart check
        if (myParams.rank > 2)
        {
            if(monType == MonType.Boss || monType == MonType.Default)
            {
                isSmart = true;
            }
            else
            {
                isSmart = false;
            }
        }

        // setting
        agrType = myParams.agrType;
        // agrType 1 never chases on sight and gets a stable distance of 3 ± 1. Other values leave
        // chaseDistance unchanged.
        if (agrType == 1)
        {
            chaseDistance = 0f;
            stableDist = stableDist + Random.Range(-1f, 1f);
        }
        else if (agrType == 2)
        {
            chaseDistance = chaseDistOrigin;
        }

        // explain effect
        if (isMonBirth)
        {
            isMonBirth = false;
            InitMonEffect();
        }

        Debug.Log("========= name : " + myParams.monName + ", level : " + myParams.level + ", HP: " + myParams.maxHp);
    }

    /// <summary>
    /// Registers the skill components that MonsterParams enables and initialises each from the same
    /// params.
    /// </summary>
    void InitMonEffect()
    {
        // explain to skill controller
        if (myParams.sPrefab != string.Empty)
        {
            GetComponent<SkillMonsterDefault>().Init(myParams);
        }

        // get skill A
        if (myParams.skillA != 0)
        {
            // Skills live on fixed child indices 5, 6 and 7.
            allSkill.Add(transform.GetChild(5).GetComponent<SkillMonsterA>());
            allSkill[0].Init(myParams);
        }

        // get skill B
        if (myParams.skillB != 0)
        {
            // Init is called on list index 1, so skill B needs skill A to be registered first;
            // skill C likewise needs both.
            allSkill.Add(transform.GetChild(6).GetComponent<SkillMonsterA>());
            allSkill[1].Init(myParams);
        }

        // get skill C
        if (myParams.skillC != 0)
        {
            allSkill.Add(transform.GetChild(7).GetComponent<SkillMonsterA>());
            allSkill[2].Init(myParams);
        }
    }

    // player's position save
    void GetPlayersPosition()
    {
        List<GameObject> allPlayer = GameManager.instance.SelectAllPlayer();
        for (int i = 0; i < allPlayer.Count; i++)
        {
            players.Add(allPlayer[i].transform);
        }
    }

    // event listener by hit monster
    public void CallHitEvent()
    {
        if(currentState != State.NoState)
        {
            SetAggressive(true, true);
        }
    }

    // smart monster triggern
    void CalSmart(float hpRate)
    {
        if ((float)myParams.curHp / (float)myParams.maxHp < hpRate)
        {
            // The phase moves on even if CalJumpPos finds no landing spot, so that threshold can't
            // fire again.
            jumpPhase++;
            actionIcon.GetComponent<ActionIcon>().ShowActionIcon(ActionIcon.ActionList.Avoid, true);
            CalJumpPos();
        }
    }

    // action when be aggressive
    public void SetAggressive(bool isHit, bool isLinkCheck)
    {
        // when cc state
        if(myParams.curCcState == 1 || myParams.curCcState == 4 || myParams.curCcState == 5 || isAvoid)
        {
            StartCoroutine("ShowHitColor");
            return;
        }

        // when gimic
        if (monType == MonType.Gimic)
        {
            if (Random.Range(0, 100) > indurePoint)
            {
                ChangeState(State.Hit, MonsterAni.HIT);
                hitTimer = 0.1f;     // hit state time duration
            }

            StartCoroutine("ShowHitColor");
            return;
        }

        // smart check
        if (isSmart)
        {
            if (monType == MonType.Boss)
            {
                switch (jumpPhase)
                {
                    case 0:
                        CalSmart(0.7f);
                        break;
                    case 1:
                        CalSmart(0.5f);
                        break;
                    case 2:
                        CalSmart(0.3f);
                        break;
                    case 3:
                        CalSmart(0.13f);
                        break;
                }
            }
            else if(monType == MonType.Default)
            {
                switch (jumpPhase)
                {
                    case 0:
                        CalSmart(0.7f);
                        break;
                    case 1:
                        CalSmart(0.3f);
                        break;
                }
            }

            // isAvoid can have just been set by CalJumpPos inside CalSmart.
            if (isAvoid)
            {
                ChangeState(State.Avoid, MonsterAni.MOVE);
                return;
            }
        }

        // change target to player
        if (isLinkCheck)
        {
            if (spawnType == Spawner.SpawnType.Named || spawnType == Spawner.SpawnType.Linked)
            {
                LinkAction();
            }
        }

        // increase distance to chase
        chaseDistance = 10;
        reChaseDistance = 13;

        // A non-hit, such as a -1 ShowDamage, only wakes an Idle or Patrol monster and never
        // interrupts other states.
        if (!isHit)
        {
            if (currentState == State.Idle || currentState == State.Patrol)
            {
                ChangeState(State.Chase, MonsterAni.MOVE);
            }
        }
        else
        {
            if (currentState != State.Dead)
            {
                // change phase when target exist
                if (Random.Range(0, 100) < indurePoint)
                {
                    if (currentState != State.Chase)
                    {
                        ChangeState(State.Chase, MonsterAni.MOVE);
                    }
                }
                else
                {
                    ChangeState(State.Hit, MonsterAni.HIT);
                    hitTimer = 0.1f;     // hit state time duration
                }

                StartCoroutine("ShowHitColor");      // show hit color
            }
        }
    }

    /// <summary>
    /// Restores originColor rather than startOriginColor, so an active cc tint survives the flash.
    /// </summary>
    IEnumerator ShowHitColor()
    {
        bodyRender.color = hitColor;
        yield return new WaitForSeconds(0.15f);
        bodyRender.color = originColor;
    }

    /// <summary>
    /// Sets the cc state and tint before any damage lands; ccType 0 clears them.
    /// </summary>
    public void SetSelfDamage(float dotTime, int dam, int count, int ccType, int pType)
    {
        myParams.curCcState = ccType;
        SetBodyColor();

        // A dotTime of zero means a single hit of damage that lands now; any other value starts
        // ticking damage.
        if (dotTime == 0f)
        {
            RunReflectDamage(dam, pType);
            return;
        }

        // count ticks of dam, one every dotTime seconds.
        StartCoroutine(RunDotDamage(dotTime, count, dam, pType));
    }

    // run reflect damage
    void RunReflectDamage(int dam, int pType)
    {
        if (myParams.isDead || GameManager.instance.mainPlayer.GetComponent<PlayerParams>().isDead)
        {
            return;
        }

        myParams.SetEnemyAttack(dam);
        DpsCalculator.instance.AddDps(pType, dam);
        ShowDamage(dam, 1);
        ShowHitEffect();
    }

    // run doting damage
    IEnumerator RunDotDamage(float dotTime, int count, int dam, int pType)
    {
        WaitForSeconds dot = new WaitForSeconds(dotTime);
        for (int i = 0; i < count; i++)
        {
            yield return dot;

            if(myParams.isDead || GameManager.instance.mainPlayer.GetComponent<PlayerParams>().isDead)
            {
                StopCoroutine("RunDotDamage");
                break;
            }

            myParams.SetEnemyAttack(dam);
            DpsCalculator.instance.AddDps(pType, dam);
            ShowDamage(dam, 1);
            ShowHitEffect();

            ShowCCHitEffect();
        }

        // The same PlayStopAni(true) call CallDeadEvent makes; SetStun passes false for ccType 4
        // and 5.
        myAni.PlayStopAni(true);
        while(true)
        {
            if(!ccHitEffect.isPlaying || myParams.isDead)
            {
                myParams.curCcState = 0;
                SetBodyColor();
                yield break;
            }

            yield return null;
        }
    }

    // set stun
    public void SetStun(float duTime, int ccType)
    {
        myParams.curCcState = ccType;
        stunDuration = duTime;

        if (isAvoid)
        {
            isAvoid = false;
            moveSpeed = mSpeedOri;
        }

        ChangeState(State.Stun, MonsterAni.IDLE);
        switch(ccType)
        {
            case 1:
                ShowStunEff(true);
                break;
            case 4:
                myAni.PlayStopAni(false);
                break;
            case 5:
                myAni.PlayStopAni(false);
                break;
        }
    }

    // revive
    public void AddToWorldAgain()
    {
        GetComponent<MonsterParams>().isDead = false;
        GetComponent<MonsterParams>().InitParams();
        GetComponent<CapsuleCollider>().enabled = true;

        waitPatrol = Random.Range(2f, 5f);
        // Only fills rndPatrolPoint; the returned value is not used.
        GetPatrolPosition(false);
        chaseDistance = chaseDistOrigin;
        reChaseDistance = chaseDistOrigin + 2f;
        firstTouch = true;

        isSeeTarget = false;
    }

    // unSpawn when out of allowance
    bool CheckUnSpawn()
    {
        if (spawnType == Spawner.SpawnType.Named)
        {
            return false;
        }

        Vector3 myPos = transform.position;
        Vector3 playerPos = players[0].position;
        float horValue = 16f;
        float verValue = 10f;

        if(myPos.x < playerPos.x - horValue || myPos.x > playerPos.x + horValue)
        {
            return true;
        }

        if (myPos.z < playerPos.z - verValue || myPos.z > playerPos.z + verValue)
        {
            return true;
        }

        return false;
    }

    public void HideTargetSelection()
    {
        selectMark.SetActive(false);
    }

    public void ShowTargetSelection()
    {
        selectMark.SetActive(true);
    }

    // assign spawner
    public void SetRespawnObj(GameObject respawnObj, int spawnID, Spawner.SpawnType type)
    {
        myRespawnObj = respawnObj;
        this.spawnID = spawnID;
        spawnType = type;

        if(spawnType == Spawner.SpawnType.Named || spawnType == Spawner.SpawnType.Linked)
        {
            patrolRate = 0.3f;
        }

        if(monType == MonType.Gimic)
        {
            patrolRate = 0.2f;
        }

        if(monType == MonType.Tutorial)
        {
            patrolRate = 0f;
        }
    }

    // call at end of default attack (end of animation)
    public void AttackCalculate()
    {
        if(curPlayerParams.isDead)
        {
            return;
        }

        // get hit result
        int fleeRate = curPlayerParams.fleeRate;
        // Flee is halved while the selection mark is hidden. For example 30 becomes 15.
        if (!selectMark.activeSelf)
        {
            fleeRate = (int)Mathf.Round(fleeRate * 0.5f);
        }
        
        // A miss shows -1 on the target's FSM: PlayerFSM for type 0, CompanionFSM otherwise.
        if (!myParams.GetHitResult(fleeRate, curPlayerParams.level))
        {
            if (curPlayerParams.type == 0)
            {
                curPlayerParams.gameObject.GetComponent<PlayerFSM>().ShowDamage(-1, -1);
            }
            else
            {
                curPlayerParams.gameObject.GetComponent<CompanionFSM>().ShowDamage(-1, -1);
            }
            return;
        }

        // attack value
        int totalDamage = myParams.AttackValue(curPlayerParams.defense, curPlayerParams.element, curPlayerParams.elementLev
            , curPlayerParams.atkType, curPlayerParams.armorReduce);
        myParams.pHitState = 0;             // 0 : normal, 1: critical hit (same as hit value), 2: cc attack
        // Integer split: 100 damage over 3 hits gives 33 per hit, with a minimum of 1.
        int hitValue = totalDamage / atkCount;
        if (hitValue < 1) hitValue = 1;

        // default attack exist
        if (myParams.sPrefab != string.Empty) 
        {
            GetComponent<SkillMonsterDefault>().SetDefaultAttack(hitValue, myParams.pHitState, curPlayerParams.gameObject);
        }
        else
        {
            StartCoroutine(AttackPlay(hitValue));
        }
    }

    // play default attack
    IEnumerator AttackPlay(int atkP)
    {
        for(int i = 0; i < atkCount; i++)
        {
            if (curPlayerParams.isDead)
            {
                yield break;
            }

            // barrier check
            if (curPlayerParams.barrierHp > 0)
            {
                if (curPlayerParams.type == 0)
                {
                    curPlayerParams.GetComponent<PlayerFSM>().ShowDamage(-1, -1);
                }
                else
                {
                    curPlayerParams.GetComponent<CompanionFSM>().ShowDamage(-1, -1);
                }
            }
            else
            {
                if (curPlayerParams.type == 0)
                {
                    curPlayerParams.GetComponent<PlayerFSM>().ShowDamage(atkP, myParams.pHitState);
                }
                else
                {
                    curPlayerParams.GetComponent<CompanionFSM>().ShowDamage(atkP, myParams.pHitState);
                }

                SoundManager.instance.PlayEnemyAttack();
            }
            
            curPlayerParams.SetPlayerAttack(atkP);

            // reflect
            if(curPlayerParams.reflectID != -1)
            {
                // Truncated: atkP 40 with reflectPower 0.5 returns 20 to this monster.
                int reflectDam = (int)(atkP * curPlayerParams.reflectPower);
                RunReflectDamage(reflectDam, curPlayerParams.type);
            }

            yield return atkFrequency;
        }
    }

    // monster dead
    void CallDeadEvent()
    {
        GetComponent<CapsuleCollider>().enabled = false;
        HideTargetSelection();
        GameManager.instance.RemoveFocus(gameObject);
        ItemManager.instance.DropItemToPosition(transform.position, myParams.index, myParams.rank, myParams.weakLev);

        for (int i = 0; i < players.Count; i++)
        {
            if(i == 0)
            {
                // players[0] earns 1.2x exp, so 100 becomes 120; every other player gets the base
                // amount.
                players[i].GetComponent<PlayerParams>().ExpCalculate((int)(myParams.exp * 1.2f));
            }
            else
            {
                players[i].GetComponent<PlayerParams>().ExpCalculate(myParams.exp);
            }
        }
        

        // SendMessage uses the default RequireReceiver option, so players[0] needs a
        // CurrentEnemyDead method.
        players[0].gameObject.SendMessage("CurrentEnemyDead");
        SoundManager.instance.PlayEnemyDie();

        MissionManager.instance.CheckMonsterMission(myParams.index);

        actionIcon.GetComponent<ActionIcon>().StopActionIcon();
        ShowStunEff(false);
        myParams.curCcState = 0;
        isAvoid = false;
        SetBodyColor();
        myAni.PlayStopAni(true);

        if(monType == MonType.Boss)
        {
            myRespawnObj.GetComponent<NamedSpawner>().SetBossDie();
        }

        // DeadState takes over from here, sinking the corpse and then scheduling removal.
        ChangeState(State.Dead, MonsterAni.DEAD);
    }

    // return to pool
    IEnumerator RemoveMeFromWorld()
    {
        yield return deadDelay;
        ChangeState(State.Idle, MonsterAni.IDLE);
        myRespawnObj.GetComponent<Spawner>().RemoveMonster(spawnID);
    }

    // link action to other spawner
    void LinkAction()
    {
        // spawn type에 따라 action 다르게.
        switch (spawnType)
        {
            case Spawner.SpawnType.Global:
                break;
            case Spawner.SpawnType.Area:
                break;
            case Spawner.SpawnType.Named:
                myRespawnObj.GetComponent<NamedSpawner>().LinkReaction(Spawner.LinkAction.NamedGuard, gameObject);
                break;
            case Spawner.SpawnType.Linked:
                myRespawnObj.GetComponent<LinkedSpawner>().LinkReaction(Spawner.LinkAction.GroupAttack, gameObject);
                break;
        }
    }

    // set body color
    void SetBodyColor()
    {
        ParticleSystem.MainModule ccHitMain = ccHitEffect.main;

        switch (myParams.curCcState)
        {
            case 0:
                bodyRender.material.SetFloat("_EffectAmount", 0f);
                bodyRender.material.SetColor("_Color", Color.white);
                originColor = startOriginColor;
                bodyRender.color = startOriginColor;
                ccHitMain.startColor = Color.white;

                moveSpeed = mSpeedOri;
                iceEffect.Stop();
                break;
            case 1:
                bodyRender.material.SetFloat("_EffectAmount", 0f);
                bodyRender.material.SetColor("_Color", Color.white);
                originColor = startOriginColor;
                bodyRender.color = startOriginColor;
                ccHitMain.startColor = Color.white;

                moveSpeed = mSpeedOri;
                break;
            case 2:
                bodyRender.material.SetColor("_Color", poisonColor);
                bodyRender.material.SetFloat("_EffectAmount", 0.9f);
                originColor = Color.white;
                bodyRender.color = Color.white;
                ccHitMain.startColor = poisonColor;

                moveSpeed = moveSpeed * 0.5f;
                break;
            case 3:
                bodyRender.material.SetColor("_Color", burnColor);
                bodyRender.material.SetFloat("_EffectAmount", 0.9f);
                originColor = Color.white;
                bodyRender.color = Color.white;
                ccHitMain.startColor = burnColor;
                
                moveSpeed = mSpeedOri;
                break;
            case 4:
                bodyRender.material.SetColor("_Color", coldColor);
                bodyRender.material.SetFloat("_EffectAmount", 0.9f);
                originColor = Color.white;
                bodyRender.color = Color.white;
                ccHitMain.startColor = coldColor;
                
                moveSpeed = mSpeedOri;

                iceEffect.Play();
                break;
            case 5:
                bodyRender.material.SetColor("_Color", stoneColor);
                bodyRender.material.SetFloat("_EffectAmount", 0.9f);
                originColor = Color.white;
                bodyRender.color = Color.white;
                ccHitMain.startColor = stoneColor;
                
                moveSpeed = mSpeedOri;
                break;
        }
    }

    public void ShowStunEff(bool show)
    {
        if (show)
        {
            stunEffect.Play();
        }
        else
        {
            stunEffect.Stop();
        }
    }

    // show hit effect to chest of monster
    public void ShowHitEffect()
    {
        hitEffect.Play();
    }

    // show effect of cc turn effect (tic)
    void ShowCCHitEffect()
    {
        ccHitEffect.Play();
    }

    // show damage to client
    public void ShowDamage(int damage, int hitStatus)
    {
        Vector3 pos = transform.GetChild(4).GetComponent<Transform>().position;
        // aggressive aciton when damage
        if (damage == -1)
        {
            SetAggressive(false, true);
        }

        ObjectManager.instance.ShowDamagePosition(pos, damage, hitStatus);
    }

    /// <summary>
    /// Flips first, so aniDirX and aniDirY match the new state before ChangeAni uses them.
    /// </summary>
    public void ChangeState(State newState, int aniNumber)
    {
        // sprite flip
        CheckFlipSprite(newState);

        // animation
        myAni.ChangeAni(aniNumber, aniDirX, aniDirY);
        currentState = newState;
    }

    // monster move FSM select
    void UpdateState()
    {
        switch (currentState)
        {
            case State.Idle:
                IdleState();
                break;
            case State.Patrol:
                PatrolState();
                break;
            case State.Chase:
                ChaseState();
                break;
            case State.Attack:
                AttackState();
                break;
            case State.Hit:
                HitState();
                break;
            case State.Dead:
                DeadState();
                break;
            case State.Stun:
                StunState();
                break;
            case State.Avoid:
                AvoidState();
                break;
            case State.NoState:
                NoState();
                break;
        }
    }

    // idle when player close
    void IdleState()
    {
        if (!CheckAggressive())
        {
            if (waitPatrol > 0f)
            {
                waitPatrol -= Time.deltaTime;
            }
            else
            {
                actionIcon.GetComponent<ActionIcon>().ShowActionIcon();
                ChangeState(State.Patrol, MonsterAni.MOVE);
            }
        }
    }

    // patrolling
    void PatrolState()
    {
        if (!CheckAggressive())
        {
            MovePatrol();
        }
    }

    // following player
    void ChaseState()
    {
        if(!isSeeTarget)
        {
            actionIcon.GetComponent<ActionIcon>().ShowStartChase();
            isSeeTarget = true;
        }
        attackTimer += Time.deltaTime;
        float dist = GetDistanceFromPlayer();
        if (dist < attackDistance)
        {
            if(curPlayerParams.isDead)
            {
                ChangeState(State.Idle, MonsterAni.IDLE);
            }

            // first default attack check
            if(firstTouch)
            {
                for(int i = 0; i < allSkill.Count; i++)
                {
                    allSkill[i].RunCoolTime();
                }
                firstTouch = false;
            }

            // attack
            if (attackTimer > attackDelay)
            {
                // Attacking drops the widened ranges from SetAggressive back to the baseline.
                chaseDistance = chaseDistOrigin;
                reChaseDistance = chaseDistOrigin + 2f;
                ChangeState(State.Attack, MonsterAni.ATTACK);
                // Resets the animation event counter before the attack animation starts.
                GetComponentInChildren<AniEventControl>().sumM = 0;     // for default animation counting initial
                attackTimer = 0f;
            }
            else
            {
                ChangeState(State.Chase, MonsterAni.MOVE);
            }
        }
        else if (dist < reChaseDistance)
        {
            MoveToDestination();
            ChangeState(State.Chase, MonsterAni.MOVE);
        }
        else if (dist > reChaseDistance)
        {
            isSeeTarget = false;
            // increase patrol time
            waitPatrol = Random.Range(1f, 7f);

            // can't see player this time
            if (agrType == 1)
            {
                chaseDistance = 0f;
            }
            else if (agrType == 2)
            {
                chaseDistance = chaseDistOrigin;
            }

            ChangeState(State.Idle, MonsterAni.IDLE);
        }
    }

    // skill timing
    public bool SkillTimingCheck(SkillMonsterA.SkillNum sNum, int sType, int sPart, int sDetail, float sDist)
    {
        if(myParams.isDead)
        {
            return false;
        }

        // Only one skill can start per half second; WaitSkill clears the flag after skillDelay.
        if(skillWait)
        {
            return false;
        }

        switch (sNum)
        {
            case SkillMonsterA.SkillNum.SkillA:
                skillNum = 1;
                break;
            case SkillMonsterA.SkillNum.SkillB:
                skillNum = 2;
                break;
            case SkillMonsterA.SkillNum.SkillC:
                skillNum = 3;
                break;
        }

        // attack from distance
        if (sType == 1)
        {
            if (currentState == State.Chase)
            {
                if (GetDistanceFromPlayer() < sDist)
                {
                    return false;
                }

                SkillStart(curPlayerParams.gameObject);
                skillWait = true;
            }
        }

        // buff or cure
        else if(sType == 2)
        {
            if(sPart == 3)
            {
                if (currentState == State.Chase)
                {
                    SkillStart(gameObject);
                    skillWait = true;
                }
            }
            else
            {
                if(myParams.HpRate() < 0.5f)
                {
                    if (currentState == State.Chase)
                    {
                        SkillStart(gameObject);
                        skillWait = true;
                    }
                }
            }
        }

        // wait skill
        if (skillWait)
        {
            StartCoroutine("WaitSkill");
        }

        // suicide skill
        if (skillWait && sDetail == 9)
        {
            StartCoroutine("RunSuicide");
        }

        return skillWait;
    }

    // wait to use skill
    IEnumerator WaitSkill()
    {
        yield return skillDelay;
        skillWait = false;
    }

    // run suicide skill
    IEnumerator RunSuicide()
    {
        yield return tinyDelay;
        myParams.SetEnemyAttack(99999);

    }

    // set skill
    void SkillStart(GameObject _target)
    {
        switch(skillNum)
        {
            case 1:
                allSkill[0].SkillPlay(_target);
                break;
            case 2:
                allSkill[1].SkillPlay(_target);
                break;
            case 3:
                allSkill[2].SkillPlay(_target);
                break;
        }
        ChangeState(State.Attack, MonsterAni.SKILLA);
    }

    // attack
    void AttackState()
    {
        if(curPlayerParams.isDead)
        {
            ChangeState(State.Idle, MonsterAni.IDLE);
            return;
        }

        ReferTarget();
        ChangeState(State.Chase, MonsterAni.MOVE);
    }

    // hit motion
    void HitState()
    {
        hitTimer -= Time.deltaTime;
        if (hitTimer < 0f)
        {
            // default is chase
            if (monType != MonType.Gimic)
            {
                ChangeState(State.Chase, MonsterAni.MOVE);
            }
            else
            {
                ChangeState(State.Idle, MonsterAni.IDLE);
            }
        }
    }

    // dead state
    void DeadState()
    {
        // dead corpse effect
        if(corpseTimer > 0f)
        {
            transform.position += Vector3.down * Time.deltaTime;
            corpseTimer -= Time.deltaTime;
        }
        else
        {
            DeadEffect.Play();
            SoundManager.instance.PlayEnemyDisappear();
            bodyRender.enabled = false;
            myParams.ShowMonInfo(false);

            StartCoroutine("RemoveMeFromWorld");
            ChangeState(State.NoState, MonsterAni.IDLE);
        }
    }

    /// <summary>
    /// Counts the stun down, then clears cc and chases, or idles for a Gimic.
    /// </summary>
    void StunState()
    {
        if (stunDuration > 0f)
        {
            stunDuration -= Time.deltaTime;
        }
        else
        {
            myParams.curCcState = 0;
            ShowStunEff(false);
            if (monType != MonType.Gimic)
            {
                ChangeState(State.Chase, MonsterAni.MOVE);
            }
            else
            {
                ChangeState(State.Idle, MonsterAni.IDLE);
            }
        }
    }

    // avoid target
    void AvoidState()
    {
        if(avoidPos.y > 0f)
        {
            avoidPos.y--;
        }
        else
        {
            avoidPos.y = 0f;
        }

        if (avoidPos != transform.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, avoidPos, Time.deltaTime * moveSpeed);
        }
        else
        {
            // skill pulling affect
            if(allSkill.Count > 0)
            {
                allSkill[0].PullingAlliance(transform.position, 4f);
            }

            isAvoid = false;
            moveSpeed = mSpeedOri;
            if (!curPlayerParams.isDead)
            {
                ChangeState(State.Chase, MonsterAni.MOVE);
            }
            else
            {
                ChangeState(State.Idle, MonsterAni.IDLE);
            }
        }
    }

    // calculate jump position
    void CalJumpPos()
    {
        bool status = true;
        RaycastHit hitInfo;

        int failCount = 10;
        while (status)
        {
            // fail jump
            if (failCount > 0)
            {
                failCount--;
            }
            else
            {
                return;
            }

            avoidPos.x = Random.Range(-1.2f, 1.2f);
            avoidPos.z = Random.Range(-1f, 1f);
            avoidPos = transform.position + (avoidPos.normalized * 6f);

            // 해당 avoid pos에 땅이 있는지 확인. 없으면 False
            if (Physics.Raycast(avoidPos + Vector3.up * 5f, -transform.up, out hitInfo))
            {
                // jump cancel when avoid point is obstacle and wall
                if (hitInfo.collider.gameObject.tag != "Obstacle" && hitInfo.collider.gameObject.tag != "Wall")
                {
                    break;
                }
            }
        }
        
        avoidPos.y = avoidPos.y + 20f;
        // A jump moves 1.75x faster than the current speed; landing, a stun or death restores
        // mSpeedOri.
        moveSpeed = moveSpeed * 1.75f;
        ShowStunEff(false);

        isAvoid = true;
    }

    // no state
    void NoState()
    {

    }

    // stop current action
    public void StopAction()
    {
        ChangeState(State.NoState, MonsterAni.IDLE);
        chaseDistance = 0f;
    }

    // set buff to monster
    public void SetBuff(int detail, int power, int dTime)
    {
        // set current status buff
        switch (detail)
        {
            case 1:
                atkBDuration = dTime * 0.01f;
                atkBTimer = 0f;
                isAtkBuff = true;
                break;
            case 2:
                defBDuration = dTime * 0.01f;
                defBTimer = 0f;
                isDefenseBuff = true;
                Debug.Log("1111111111111111111111defense buff start");
                break;
            case 3:
                speedBDuration = dTime * 0.01f;
                speedBTimer = 0f;
                isSpeedBuff = true;
                break;
            case 4:
                criBDuration = dTime * 0.01f;
                criBTimer = 0f;
                isCriBuff = true;
                break;
            case 5:
                fleeBDuration = dTime * 0.01f;
                fleeBTimer = 0f;
                isFleeBuff = true;
                break;
            case 6:
                regenBDuration = dTime * 0.01f;
                regenBTimer = 0f;
                isRegenBuff = true;
                break;
        }

        myParams.SetBuff(true, detail, power);
        Debug.Log("==========" + gameObject.name + ", got buff: " + detail);
    }

    // buff status check
    void CheckBuff()
    {
        // attack buff
        if (isAtkBuff)
        {
            if (atkBTimer < atkBDuration)
            {
                atkBTimer += Time.deltaTime;
            }
            else
            {
                Debug.Log("move speed turn to orginal");
                myParams.SetBuff(false, 1, 0);
                isAtkBuff = false;
            }
        }

        // defence buff
        if (isDefenseBuff)
        {
            if (defBTimer < defBDuration)
            {
                defBTimer += Time.deltaTime;
            }
            else
            {
                Debug.Log("defense turn to orginal");
                myParams.SetBuff(false, 2, 0);
                isDefenseBuff = false;
            }
        }

        // speed buff
        if (isSpeedBuff)
        {
            if (speedBTimer < speedBDuration)
            {
                speedBTimer += Time.deltaTime;
            }
            else
            {
                Debug.Log("move speed turn to orginal");
                myParams.SetBuff(false, 3, 0);
                isSpeedBuff = false;
            }
        }

        // cri buff
        if (isCriBuff)
        {
            if (criBTimer < criBDuration)
            {
                criBTimer += Time.deltaTime;
            }
            else
            {
                Debug.Log("cri rate turn to orginal");
                myParams.SetBuff(false, 4, 0);
                isCriBuff = false;
            }
        }

        // flee buff
        if (isFleeBuff)
        {
            if (fleeBTimer < fleeBDuration)
            {
                fleeBTimer += Time.deltaTime;
            }
            else
            {
                Debug.Log("flee turn to orginal");
                myParams.SetBuff(false, 5, 0);
                isFleeBuff = false;
            }
        }

        // regen buff
        if (isRegenBuff)
        {
            if (regenBTimer < regenBDuration)
            {
                regenBTimer += Time.deltaTime;
            }
            else
            {
                Debug.Log("regen turn to orginal");
                myParams.SetBuff(false, 6, 0);
                isRegenBuff = false;
            }
        }
    }

    // refer current target
    void ReferTarget()
    {
        if(players[0].GetComponent<PlayerFSM>().isAuto)
        {
            if (players[0].GetComponent<PlayerFSM>().curEnemy == null)
            {
                players[0].GetComponent<PlayerFSM>().AttackEnemy(gameObject);
            }
        }
        else
        {
            GameManager.instance.AttackCompRefer(gameObject);
        }
    }

    // chase to destination while moving speed
    void MoveToDestination()
    {
        if(curPlayerParams != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, curPlayerParams.transform.position, Time.deltaTime * moveSpeed);
        }
    }

    // patrol state
    void MovePatrol()
    {
        if (transform.position == rndPatrolPoint || rndPatrolPoint == Vector3.zero)
        {
            if (CheckUnSpawn())
            {
                StartCoroutine("RemoveMeFromWorld");
            }
            else
            {
                // move
                if(agrType == 1 && stableDir != Vector3.zero)
                {
                    GetPatrolPosition(true);
                }
                else
                {
                    GetPatrolPosition(false);
                }

                waitPatrol = Random.Range(1f, 7f);
                actionIcon.GetComponent<ActionIcon>().ShowActionIcon();
                // 목적지 도착 후 wait time
                ChangeState(State.Idle, MonsterAni.IDLE);
            }
        }
        else
        {
            if(patrolTimer > 1.5f)
            {
                GetDistanceFromPlayer();
                patrolTimer = 0f;
            }
            patrolTimer += Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, rndPatrolPoint, Time.deltaTime * moveSpeed);
        }
    }

    // get position when patrol
    Vector3 GetPatrolPosition(bool calPos)
    {
        bool status = true;
        RaycastHit hitInfo;
        int failCount = 0;
        while (status)
        {
            failCount++;
            if(failCount > 10)
            {
                return transform.position;
            }

            // patrol point calculation
            if (calPos)
            {
                rndPatrolPoint = stableDir.normalized * stableDist + transform.position;
            }
            else
            {
                rndPatrolPoint.x = Random.Range(transform.position.x - (4 * patrolRate), transform.position.x + (4 * patrolRate));
                rndPatrolPoint.z = Random.Range(transform.position.z - (3 * patrolRate), transform.position.z + (3 * patrolRate));
            }

            // hit check
            if (Physics.Raycast(rndPatrolPoint + Vector3.up * 5, -transform.up, out hitInfo))
            {
                // obstacle check
                if (hitInfo.collider.gameObject.tag != "Obstacle" && hitInfo.collider.gameObject.tag != "Wall")
                {
                    if(GameManager.instance.CalPeaceArea(rndPatrolPoint))
                    {
                        break;
                    }
                }
                else
                {
                    calPos = false;
                }
            }
        }

        return rndPatrolPoint;
    }

    /// <summary>
    /// Runs its test at most every 0.5 s. agrType 1 only records a direction away from a player
    /// inside stableDist and never returns true. agrType 2 starts a chase, alerting linked
    /// spawners, once a player is inside chaseDistance.
    /// </summary>
    bool CheckAggressive()
    {
        if (agrTimer < 0.5f)
        {
            agrTimer += Time.deltaTime;
            return false;
        }

        agrTimer = 0f;
        if (agrType == 1)
        {
            // can't chase
            if (GetDistanceFromPlayer() < stableDist)
            {
                stableDir = transform.position - curPlayerParams.transform.position;
            }
        }
        else if (agrType == 2)
        {
            if(GetDistanceFromPlayer() < chaseDistance)
            {
                // link to other spawmer
                if (spawnType == Spawner.SpawnType.Named || spawnType == Spawner.SpawnType.Linked)
                {
                    LinkAction();
                }

                // change state
                ChangeState(State.Chase, MonsterAni.MOVE);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the distance to the nearest living player under 10 and makes that player
    /// curPlayerParams. With none nearer, it returns 10 and leaves curPlayerParams unchanged. For
    /// example, living at 4 and dead at 2 gives 4.
    /// </summary>
    float GetDistanceFromPlayer()
    {
        GameObject curPlayer = null;
        float nearestDist = 10;
        float dist;
        for (int i = 0; i < players.Count; i++)
        {
            dist = (Vector3.Distance(transform.position, players[i].transform.position));
            if (nearestDist > dist && !players[i].GetComponent<PlayerParams>().isDead)
            {
                nearestDist = dist;
                curPlayer = players[i].gameObject;
            }
        }
        if (curPlayer != null)
        {
            curPlayerParams = curPlayer.GetComponent<PlayerParams>();
        }
        return nearestDist;
    }

    // flip sprite as state
    void CheckFlipSprite(State newState)
    {
        if (curPlayerParams == null)
        {
            return;
        }

        Vector3 facePoint;
        if (newState == State.Patrol)
        {
            facePoint = rndPatrolPoint;
        }
        else if(newState == State.Avoid)
        {
            facePoint = avoidPos;
        }
        else
        {
            facePoint = curPlayerParams.transform.position;
        }
        aniDirX = facePoint.x - transform.position.x;
        aniDirY = facePoint.z - transform.position.z;

        if (aniDirX > 0)
        {
            transform.GetChild(0).localScale = leftWay;
        }
        else
        {
            transform.GetChild(0).localScale = rightWay;
        }
    }

    public bool IsTutorial()
    {
        if(monType == MonType.Tutorial)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// State logic runs before buff timers each frame.
    /// </summary>
    private void Update()
    {
        // select state
        UpdateState();
        CheckBuff();
    }
}
