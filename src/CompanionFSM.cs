/*
 * Drives a companion character that follows the player, fights the player's current enemy, casts
 * reserved skills and keeps its own health, buff and death effects. Init must run first: it
 * registers the object in the player's PlayerFSM.companions list, caches components and subscribes
 * to the PlayerParams dead, hit and drain events, and until it sets isLoaded UpdateState does
 * nothing. Each frame Update advances the state machine and then the HP, buff and saved-time
 * timers. Skills follow a fixed order: a Select or Auto method reserves the skill and switches to
 * Move, MoveToDestination starts the cast on reaching range, CastingState waits for CastOver, and
 * Attack and AttackWait finish the cycle. Every state change in this class goes through
 * ChangeState, which also sets the animation, facing and sprite flip from curTargetPos.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CompanionFSM : MonoBehaviour
{
    /// <summary>
    /// NoState is the short teleport phase entered by SetTeleport; Dead sinks and shrinks the body
    /// each frame until the object is deactivated.
    /// </summary>
    public enum State { Idle, Move, Casting, Attack, AttackWait, Dead, NoState }
    Transform player;
    public State currentState;
    Vector3 curTargetPos;
    Vector3 myPos;
    /// <summary>
    /// Last non-HIT animation set by ChangeState; HitEvent and CurrentEnemyDead read it to avoid
    /// cutting attack or skill animations, and ShowHitColor replays it after the hit flash.
    /// </summary>
    int currentAni = PlayerAni.STOP;
    float aniDirX;
    float aniDirY;
    /// <summary>
    /// Facing from the previous ChangeState, reused whenever a STOP animation is chosen so an idle
    /// companion keeps looking the way it last moved.
    /// </summary>
    float lastAniDirX;
    float lastAniDirY;
    /// <summary>
    /// Local scales CheckFlipSprite puts on child 2, the body sprite; leftWay mirrors it on X.
    /// </summary>
    Vector3 rightWay = Vector3.one;
    Vector3 leftWay = new Vector3(-1, 1, 1);
    /// <summary>
    /// Follow hysteresis: FollowPlayer starts walking beyond 2.0 units (this plus 0.5) and
    /// MoveToDestination stops within 1.5, so the companion doesn't flicker between Idle and Move
    /// at one boundary.
    /// </summary>
    float followDistance = 1.5f;
    /// <summary>
    /// Seconds attackTimer must exceed before a basic attack; InitStatus replaces this default from
    /// atkSpeed.
    /// </summary>
    float attackDelay = 4.0f;
    float teleportTimer = 0.3f;
    float chaseDistance = 2.5f;
    public GameObject curEnemy;
    GameObject curTarget;
    /// <summary>
    /// One cached wait object shared by ShowHitColor and ShowDrain for the 0.25 s flash.
    /// </summary>
    WaitForSeconds hitDelay = new WaitForSeconds(0.25f);
    /// <summary>
    /// Sprite tint captured from ZoneManager in Init; the hit and drain flashes restore it when
    /// they end.
    /// </summary>
    Color originC;
    public ParticleSystem nightLight;
    PlayerAni myAni;
    PlayerParams myParams;
    CastController myCast;
    SkillParams firstSkill;
    SkillParams secondSkill;
    SkillParams thirdSkill;
    public ParticleSystem levUpEff;
    public ParticleSystem teleportEff;
    public ParticleSystem footstepEff;
    public ParticleSystem portionEff;
    public ParticleSystem bloodEff;
    /// <summary>
    /// True from SkillReady until the skill is consumed in AttackWaitState or cancelled by
    /// InitCast; while set, attackTimer is frozen, AttackEnemy is ignored and MoveToDestination
    /// checks skillDistance instead of attackDistance.
    /// </summary>
    bool skillReserved;
    /// <summary>
    /// Seconds, a tenth of SkillParams.castTime; CastingState copies it into castAdvantage so the
    /// cast time counts toward the next basic attack delay.
    /// </summary>
    float skillCastTime;
    float castAdvantage;
    float skillDistance;
    /// <summary>
    /// Slot number passed to CastController; slotType % 3 == 1 picks the SKILLA animation, any
    /// other value SKILLB.
    /// </summary>
    int slotType;
    int skillType;
    /// <summary>
    /// True when the skill's typeDetail is 0; chooses between SkillAttackCalculate (true to
    /// SetCasting) and SkillLocalAttackCalculate (false).
    /// </summary>
    bool skillTarget;
    float skillTerm;
    /// <summary>
    /// False only while a cast is running: the Skill*Calculate methods clear it and CastOver sets
    /// it again, which lets CastingState move on.
    /// </summary>
    bool castOver = true;
    /// <summary>
    /// Seconds between natural regeneration ticks in CheckHP; Init sets 5.
    /// </summary>
    public float regenHpT { get; set; }
    float lastTimer;
    MonsterParams curEnemyParams;
    GameObject myRespawnObj;
    public int spawnID;
    float orderTimer;
    float moveSpeed;
    float attackTimer;
    float regenHpTimer;
    float portionTimer;
    /// <summary>
    /// Shared by the follow and chase branches of MoveToDestination so the target is re-aimed about
    /// every 0.5 s rather than every frame.
    /// </summary>
    float chaseTimer;
    float drainTimer;
    float attackDistance;
    int mHitRate;
    /// <summary>
    /// Number of hits a basic attack is split into; AttackCalculate and FastAttack divide by it
    /// with integer division, so it must not be zero.
    /// </summary>
    int atkCount;
    float atkFrequency;
    
    bool isAtkBuff;
    float atkBDuration;
    float atkBTimer;
    bool isDefenseBuff;
    float defBDuration;
    float defBTimer;
    bool isSpeedBuff;
    float speedBDuration;
    float speedBTimer;
    bool isCriBuff;
    float criBDuration;
    float criBTimer;
    bool isFleeBuff;
    float fleeBDuration;
    float fleeBTimer;
    bool isRegenBuff;
    float regenBDuration;
    float regenBTimer;
    bool isEnchantBuff;
    float enchantBDuration;
    float enchantBTimer;
    ActionSkillIcon asIcon;
    public bool isLoaded;
    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Sets up the companion and must be called before it acts: it sets isLoaded, which UpdateState
    /// and CheckHP wait for, finds the object tagged Player and adds this object to its
    /// PlayerFSM.companions, and hooks the death, hit and drain handlers to the PlayerParams
    /// events. PlayerParams is looked up on this object or a parent, PlayerAni on a child.
    /// </summary>
    public void Init()
    {
        originC = ZoneManager.instance.nextZoneColor;
        isLoaded = true;
        player = GameObject.FindWithTag("Player").transform;
        player.GetComponent<PlayerFSM>().companions.Add(gameObject);
        myAni = GetComponentInChildren<PlayerAni>();
        myParams = GetComponentInParent<PlayerParams>();
        myCast = GetComponent<CastController>();
        asIcon = GetComponent<ActionSkillIcon>();
        regenHpT = 5.0f;
        myParams.deadEvent.AddListener(ChangeToPlayerDead);
        myParams.hitEvent.AddListener(HitEvent);
        myParams.drainEvent.AddListener(DrainEvent);
        levUpEff.Stop();
        footstepEff.Stop();
        InitStatus();
    }

    void LightCheck()
    {
        if(!ZoneManager.instance.dayTime)
        {
            nightLight.Play();
        }
        else
        {
            nightLight.Stop();
        }
    }

    /// <summary>
    /// Stores the skill for a slot: 1 and 2 go to the first and second fields, any other number to
    /// the third. InitCast reads autoLock on all three, so every slot needs a value before a
    /// reserved skill can be cancelled.
    /// </summary>
    public void InitSkill(int num, SkillParams param)
    {
        if (num == 1)
        {
            firstSkill = param;
        }
        else if(num == 2)
        {
            secondSkill = param;
        }
        else
        {
            thirdSkill = param;
        }
    }

    /// <summary>
    /// Derives timing from PlayerParams. Animation speed is 1 for delays above 1 s and 1 / delay
    /// below it, so one attack animation fits the delay: atkSpeed 1.2 with an empty sPrefab gives a
    /// 0.6 s delay and a speed of about 1.67. The values are copied, so run it again after the
    /// stats change.
    /// </summary>
    public void InitStatus()
    {
        // sPrefab decides the attack path throughout: empty means this class plays the hits itself
        // in AttackPlay with half the delay, otherwise SkillDefault handles them.
        if (myParams.sPrefab == string.Empty)
        {
            attackDelay = myParams.atkSpeed * 0.5f;
        }
        else
        {
            attackDelay = myParams.atkSpeed;
        }

        if (attackDelay > 1.0f)
        {
            GetComponent<PlayerAni>().ChangeAtkSpeed(1);
        }
        else
        {
            GetComponent<PlayerAni>().ChangeAtkSpeed(1 / attackDelay);
        }
        moveSpeed = myParams.moveSpeed;
        attackDistance = myParams.attackRange;
        atkCount = myParams.atkCount;
        // Seconds between the split hits in AttackPlay and FastAttackPlay.
        atkFrequency = 0.1f;
        GetComponent<SkillDefault>().Init();
    }

    /// <summary>
    /// Handles deadEvent; the Dead check makes a repeated event do nothing. It switches to Dead,
    /// which DeadState animates, shows the game-over UI for these params, hides the order and skill
    /// controls, stops effects, skill loops and buffs, and applies the experience penalty.
    /// </summary>
    public void ChangeToPlayerDead()
    {
        if(currentState == State.Dead)
        {
            return;
        }
        ChangeState(State.Dead, PlayerAni.DEAD);
        myParams.SetHitFace(true);
        UIManager.instance.ShowGameOver(myParams);
        CrewUIControl(false, false);
        footstepEff.Stop();
        nightLight.Stop();
        GetComponent<SkillDefault>().AllLoopStop();
        AllBuffStop();
        myParams.ExpPenalty();
    }

    /// <summary>
    /// Shows or hides the move order and skill slot controls on the MovePanel held by
    /// myParams.pTab; isPlayer is passed through to OrderMove.
    /// </summary>
    public void CrewUIControl(bool order, bool isPlayer)
    {
        myParams.pTab.transform.GetComponent<MovePanel>().OrderMove(order,0, isPlayer);
        myParams.pTab.transform.GetComponent<MovePanel>().OrderSkillSlot(order);
    }

    /// <summary>
    /// Marks the params dead and stops footsteps and skill loops without changing state; isDead
    /// alone makes MoveState stop moving, IdleState stop following and CheckHP stop healing.
    /// </summary>
    public void CrewDeadAction()
    {
        myParams.isDead = true;
        footstepEff.Stop();
        GetComponent<SkillDefault>().AllLoopStop();
    }

    /// <summary>
    /// Brings the companion back after death: reactivates the object, places it beside the player
    /// through GetSubPos, undoes the body offset and scale DeadState changed, restores full HP and
    /// returns to Idle with no enemy. The body starts at local zero and CallBody lifts it 0.2 s
    /// later. The night light comes on at night or when curZoneID is above 2000.
    /// </summary>
    public void CrewResurrection()
    {
        myParams.isDead = false;
        transform.gameObject.SetActive(true);
        ItemManager.instance.SendResurrectionResource(myParams.elementLev);
        transform.position = GetSubPos();
        
        transform.GetChild(2).localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        myParams.SetHitFace(false);
        teleportEff.Play();
        
        if(!ZoneManager.instance.dayTime || ZoneManager.instance.curZoneID > 2000)
        {
            nightLight.Play();
        }
        
        myParams.playerCurHp = myParams.curHp = myParams.maxHp;
        UIManager.instance.UpdatePlayerUI(myParams);
        curEnemy = null;
        curEnemyParams = null;
        myParams.pTab.transform.GetComponent<MovePanel>().reliveBtn.SetActive(false);
        CrewUIControl(true, false);
        ChangeState(State.Idle, PlayerAni.STOP);
        // Invoke looks the method up by its name string, so this string and the CallBody method
        // name must stay in step.
        Invoke("CallBody", 0.2f);
    }

    void CallBody()
    {
        transform.GetChild(2).localPosition = new Vector3(0, 0.3f, 0);
    }

    /// <summary>
    /// Handles hitEvent. The HIT animation is skipped during ATTACK, SKILLA and SKILLB so they
    /// aren't cut off, and the state stays as it is. ChangeState never stores HIT in currentAni,
    /// which lets ShowHitColor replay the earlier animation afterwards.
    /// </summary>
    public void HitEvent()
    {
        if (currentAni != PlayerAni.ATTACK && currentAni != PlayerAni.SKILLA && currentAni != PlayerAni.SKILLB)
        {
            ChangeState(currentState, PlayerAni.HIT);
        }
        // Started by name string, so the string must match the ShowHitColor method name.
        StartCoroutine("ShowHitColor");
    }

    public void DrainEvent()
    {
        StartCoroutine("ShowDrain");
    }

    public void ShowLevUpEffect()
    {
        levUpEff.Play();
    }

    public void ShowPortionEffect()
    {
        portionEff.Play();
    }

    void ShowStepEffect(bool run)
    {
        if (run)
        {
            footstepEff.Play();
        }
        else
        {
            footstepEff.Stop();
        }
    }

    /// <summary>
    /// Flashes the body sprite red with the hit face and hit icon for 0.25 s, then restores the
    /// zone tint. The hit face stays if the companion died during the flash.
    /// </summary>
    IEnumerator ShowHitColor()
    {
        myParams.SetHitFace(true);
        transform.GetComponent<ActionSkillIcon>().ShowHitAction();
        transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(5, 0, 0, 0.7f);
        yield return hitDelay;
        if (!myParams.isDead)
        {
            myParams.SetHitFace(false);
        }
        transform.GetChild(2).GetComponent<SpriteRenderer>().color = originC;
        // Replays currentAni, which still holds the animation from before HIT; if the companion
        // died meanwhile it holds DEAD and that is replayed.
        ChangeState(currentState, currentAni);
    }

    /// <summary>
    /// Same flash as ShowHitColor with the drain icon, but the animation is never changed, so
    /// nothing is replayed afterwards.
    /// </summary>
    IEnumerator ShowDrain()
    {
        myParams.SetHitFace(true);
        transform.GetComponent<ActionSkillIcon>().ShowDrainAction();
        transform.GetChild(2).GetComponent<SpriteRenderer>().color = new Color(5, 0, 0, 0.7f);
        yield return hitDelay;
        if (!myParams.isDead)
        {
            myParams.SetHitFace(false);
        }
        transform.GetChild(2).GetComponent<SpriteRenderer>().color = originC;
    }

    /// <summary>
    /// Called when the current enemy dies: cancels any reserved skill, goes Idle unless an attack
    /// or skill animation is playing, and drops the enemy. In that case the Attack state passes to
    /// AttackWait, which then finds curEnemy null and goes Idle.
    /// </summary>
    public void CurrentEnemyDead()
    {
        InitCast();
        if (currentAni != PlayerAni.ATTACK && currentAni != PlayerAni.SKILLA && currentAni != PlayerAni.SKILLB)
        {
            ChangeState(State.Idle, PlayerAni.STOP);
        }
        curEnemy = null;
    }

    /// <summary>
    /// Records the spawn object and id; spawnID 1 puts the companion on the mirrored side of the
    /// player in GetSubPos.
    /// </summary>
    public void SetRespawnObj(GameObject respawnObj, int spawnID)
    {
        myRespawnObj = respawnObj;
        this.spawnID = spawnID;
    }

    /// <summary>
    /// Resets PlayerParams on this object, turns the collider back on and runs SetSpawn, which
    /// shows the body again after 0.3 s.
    /// </summary>
    public void AddToWorldAgain()
    {
        GetComponent<PlayerParams>().InitParams();
        GetComponent<CapsuleCollider>().enabled = true;
        StartCoroutine("SetSpawn");
    }

    /// <summary>
    /// Computes one basic attack on curEnemy. A failed GetHitResult roll shows a miss as (-1, -1).
    /// A hit takes AttackValue, splits it over atkCount with a floor of 1, and either plays the
    /// hits here with each share halved by integer division, or hands the full share to
    /// SkillDefault. Example: 100 total and atkCount 3 give 33 per hit, and AttackPlay deals 16
    /// each; a share of 1 becomes 0. curEnemyParams must belong to curEnemy; AttackEnemy and
    /// SelectSkillAttack set both together.
    /// </summary>
    public void AttackCalculate()
    {
        if (curEnemy == null)
        {
            InitCast();
            return;
        }
        curTargetPos = curEnemy.transform.position;
        bool isHit = true;
        if (!myParams.GetHitResult(curEnemyParams.fleeRate, curEnemyParams.level))
        {
            isHit = false;
        }
        if (isHit)//calculate attack power
        {
            int totalAtk = myParams.AttackValue(curEnemyParams);
            int atkP = totalAtk / atkCount;
            if (atkP < 1) atkP = 1;
            if (myParams.sPrefab == string.Empty)
            {
                StartCoroutine(AttackPlay(atkP / 2));
            }
            else
            {
                GetComponent<SkillDefault>().SetDefaultAttack(atkP, myParams.mHitState, curEnemy, attackDelay);
            }
        }
        else
        {
            if (myParams.sPrefab == string.Empty)
            {
                curEnemy.GetComponent<MonsterFSM>().ShowDamage(-1, -1);
            }
            else
            {
                GetComponent<SkillDefault>().SetDefaultAttack(-1, -1, curEnemy, attackDelay);
            }
        }
    }

    /// <summary>
    /// Starts a targeted cast: castOver stays false until CastOver is called, and SetCasting gets
    /// the enemy with true. Without an enemy the reserved skill is cancelled instead.
    /// </summary>
    void SkillAttackCalculate()
    {
        if (curEnemy == null)
        {
            InitCast();
            return;
        }
        castOver = false;
        myCast.SetCasting(slotType, skillCastTime, curEnemy, true);
    }

    /// <summary>
    /// As SkillAttackCalculate but passes false to SetCasting; used when the attack skill's
    /// typeDetail is not 0.
    /// </summary>
    void SkillLocalAttackCalculate()
    {
        if (curEnemy == null)
        {
            InitCast();
            return;
        }
        castOver = false;
        myCast.SetCasting(slotType, skillCastTime, curEnemy, false);
    }

    /// <summary>
    /// Casts a non-attack skill on curTarget rather than curEnemy; curTarget is set by
    /// AutoSkillBuff, SelectSkillBuff or SelectSkillAttack.
    /// </summary>
    void SkillNoAtkCalculate()
    {
        if (curTarget == null)
        {
            InitCast();
            return;
        }
        castOver = false;
        myCast.SetCasting(slotType, skillCastTime, curTarget, false);
    }

    /// <summary>
    /// Plays the atkCount split hits 0.1 s apart. Each hit shows damage and effect, heals bloodHp
    /// percent of the hit (16 damage with bloodHp 25 heals 4, truncated), and shakes the camera
    /// with the critical sound when mHitState is 3, 4 or 5. The loop ends early if the enemy was
    /// cleared, replaced or has died; for a replaced or dead enemy the damage shown on that hit is
    /// not applied through SetEnemyAttack or counted in DPS.
    /// </summary>
    IEnumerator AttackPlay(int atkP)
    {
        // Remembered so a target switch during the waits is detected.
        GameObject oldEnemy = curEnemy;
        for (int i = 0; i < atkCount; i++)
        {
            // Unity's == treats a destroyed object as null, so this also stops once the enemy is
            // destroyed.
            if (curEnemy == null) break;
            curEnemy.GetComponent<MonsterFSM>().ShowDamage(atkP, myParams.mHitState);
            curEnemy.GetComponent<MonsterFSM>().ShowHitEffect();
            if(myParams.bloodHp > 0)
            {
                int bloodP = (int)(atkP * myParams.bloodHp * 0.01f);
                myParams.GetHealPortion(bloodP);
                ShowDamage(bloodP, 10);
                bloodEff.Play();
            }
            if(myParams.mHitState > 2 && myParams.mHitState < 6 )
            {
                Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.1f, 0.1f);
                SoundManager.instance.PlayCriticalHit();
            }
            else
            {
                SoundManager.instance.PlayHitSound();
            }
            if(oldEnemy != curEnemy)
            {
                break;
            }
            if (curEnemy.GetComponent<MonsterParams>().isDead)
            {
                break;
            }
            curEnemyParams.SetEnemyAttack(atkP);
            DpsCalculator.instance.AddDps(myParams.type, atkP);
            yield return new WaitForSeconds(atkFrequency);
        }
    }

    /// <summary>
    /// Splits totalAtk like AttackCalculate but without the hit roll; it acts only when sPrefab is
    /// empty and there is an enemy.
    /// </summary>
    public void FastAttack(int totalAtk)
    {
        if (curEnemy == null)
        {
            return;
        }

        int atkP = totalAtk / atkCount;
        if (atkP < 1) atkP = 1;
        if (myParams.sPrefab == string.Empty)
        {
            StartCoroutine(FastAttackPlay(atkP / 2));
        }
    }

    /// <summary>
    /// Same hit loop as AttackPlay without the per-hit ShowHitEffect call.
    /// </summary>
    IEnumerator FastAttackPlay(int atkP)
    {
        GameObject oldEnemy = curEnemy;
        for (int i = 0; i < atkCount; i++)
        {
            if (curEnemy == null) break;
            curEnemy.GetComponent<MonsterFSM>().ShowDamage(atkP, myParams.mHitState);
            if (myParams.bloodHp > 0)
            {
                int bloodP = (int)(atkP * myParams.bloodHp * 0.01f);
                myParams.GetHealPortion(bloodP);
                ShowDamage(bloodP, 10);
                bloodEff.Play();
            }
            if (myParams.mHitState > 2 && myParams.mHitState < 6)
            {
                Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.1f, 0.1f);
                SoundManager.instance.PlayCriticalHit();
            }
            else
            {
                SoundManager.instance.PlayHitSound();
            }
            if (oldEnemy != curEnemy)
            {
                break;
            }
            if (curEnemy.GetComponent<MonsterParams>().isDead)
            {
                break;
            }
            curEnemyParams.SetEnemyAttack(atkP);
            DpsCalculator.instance.AddDps(myParams.type, atkP);
            yield return new WaitForSeconds(atkFrequency);
        }
    }

    /// <summary>
    /// Makes the given enemy the target. It is ignored while Dead, while a skill is reserved, or
    /// for the enemy already targeted. curEnemyParams is set before the death check, so for a dead
    /// enemy it refers to that enemy while curEnemy is cleared. A living enemy starts the chase in
    /// Move.
    /// </summary>
    public void AttackEnemy(GameObject enemy)
    {
        if (currentState == State.Dead || skillReserved)
        {
            return;
        }
        
        if(curEnemy == enemy)
        {
            return;
        }
        curEnemyParams = enemy.GetComponent<MonsterParams>();
        if (!curEnemyParams.isDead)
        {
            curEnemy = enemy;
            curTargetPos = curEnemy.transform.position;
            ShowStepEffect(true);
            ChangeState(State.Move, PlayerAni.WALK);
        }
        else
        {
            curEnemy = null;
        }
        InitCast();
    }

    /// <summary>
    /// Reserves an attack skill on the current enemy for automatic casting; without an enemy it
    /// clears autoLock and returns. castTime and distance are stored in tenths: castTime 15 becomes
    /// 1.5 s and distance 30 becomes 3 units. attackTimer restarts at 0 and stays frozen while
    /// reserved. curTarget is left as it is, and SkillNoAtkCalculate reads it when param.type is
    /// not 1.
    /// </summary>
    public void AutoSkillAttack(SkillParams param, int num)
    {
        if (curEnemy == null)
        {
            param.autoLock = false;
            return;
        }

        Debug.Log("run skill button");
        SkillReady();
        attackTimer = 0;
        skillCastTime = param.castTime * 0.1f;
        skillDistance = param.distance * 0.1f;
        slotType = num;
        skillType = param.type;
        if(param.typeDetail == 0)
        {
            skillTarget = true;
        }
        else
        {
            skillTarget = false;
        }
        ChangeState(State.Move, PlayerAni.WALK);
    }

    /// <summary>
    /// Picks a buff target by typePart, then reserves the skill like AutoSkillAttack with
    /// skillTarget false. Case 1 targets the ally from SelectLowHp only when its HP rate is below
    /// 0.7, so 100 of 200 (0.5) qualifies and 150 of 200 (0.75) doesn't. Cases 2 and 6 target self
    /// only with a current enemy or when SurchNear(gameObject, 3) returns true; other values target
    /// self. A failed condition clears autoLock and reserves nothing.
    /// </summary>
    public void AutoSkillBuff(SkillParams param, int num)
    {
        Debug.Log("run buff skill button");

        switch (param.typePart)
        {
            case 1:
                GameObject lowHpAlly = GameManager.instance.SelectLowHp();
                if(lowHpAlly.GetComponent<PlayerParams>().GetHpRate() < 0.7f)
                {
                    curTarget = lowHpAlly;
                    curTargetPos = curTarget.transform.position;
                }
                else
                {
                    param.autoLock = false;
                    return;
                }
                break;
            case 2:
                if (curEnemy != null)
                {
                    curTarget = gameObject;
                    curTargetPos = transform.position;
                }
                else
                {
                    param.autoLock = false;
                    return;
                }
                break;
            case 3:
                curTarget = gameObject;
                curTargetPos = transform.position;
                break;
            case 6:
                if(!GameManager.instance.SurchNear(gameObject, 3))
                {
                    param.autoLock = false;
                    return;
                }
                curTarget = gameObject;
                curTargetPos = transform.position;
                break;
            default:
                curTarget = gameObject;
                curTargetPos = transform.position;
                break;
        }
       
        SkillReady();
        attackTimer = 0;
        skillCastTime = param.castTime * 0.1f;
        skillDistance = param.distance * 0.1f;
        slotType = num;
        skillType = param.type;
        skillTarget = false;
        ChangeState(State.Move, PlayerAni.WALK);
    }

    /// <summary>
    /// Lets callers start an automatic skill only when no cast is running and nothing is reserved.
    /// </summary>
    public bool GetAutoSkillReady()
    {
        if(!castOver || skillReserved)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reserves a skill on a chosen enemy. A type 1 skill also makes it curEnemy and passes it to
    /// GameManager.AttackCompanion and ChangeCurrentTarget; other types store it only as curTarget.
    /// A dead enemy clears curEnemy and reserves nothing. Timing fields are scaled by 0.1 as in
    /// AutoSkillAttack.
    /// </summary>
    public void SelectSkillAttack(SkillParams param, int num, GameObject enemy)
    {
        Debug.Log("run skill button");
        MonsterParams enemyParams = enemy.GetComponent<MonsterParams>();
        if (!enemyParams.isDead)
        {
            SkillReady();
            curTargetPos = enemy.transform.position;
            if(param.type == 1)
            {
                curEnemy = enemy;
                curEnemyParams = enemyParams;
                GameManager.instance.AttackCompanion(enemy);
                GameManager.instance.ChangeCurrentTarget(curEnemy);
            }
            else
            {
                curTarget = enemy;
            }
            Debug.Log("run skill button2");
            attackTimer = 0;
            skillCastTime = param.castTime * 0.1f;
            skillDistance = param.distance * 0.1f;
            slotType = num;
            skillType = param.type;
            if (param.typeDetail == 0)
            {
                skillTarget = true;
            }
            else
            {
                skillTarget = false;
            }
            ChangeState(State.Move, PlayerAni.WALK);
        }
        else
        {
            curEnemy = null;
        }
    }

    /// <summary>
    /// Reserves a buff on the given target; for typePart 6 it first needs SurchNear(gameObject, 3)
    /// and otherwise clears autoLock. Unlike AutoSkillBuff, other typePart values keep the caller's
    /// target.
    /// </summary>
    public void SelectSkillBuff(SkillParams param, int num, GameObject target)
    {
        if (param.typePart == 6 && !GameManager.instance.SurchNear(gameObject, 3))
        {
            param.autoLock = false;
            return;
        }
        
        SkillReady();
        curTarget = target;
        curTargetPos = target.transform.position;
        attackTimer = 0;
        skillCastTime = param.castTime * 0.1f;
        skillDistance = param.distance * 0.1f;
        slotType = num;
        skillType = param.type;
        skillTarget = false;
        ChangeState(State.Move, PlayerAni.WALK);
    }

    /// <summary>
    /// Sets castOver, which CastingState waits for before playing the skill animation; the
    /// Skill*Calculate methods cleared it when the cast began.
    /// </summary>
    public void CastOver()
    {
        castOver = true;
    }

    /// <summary>
    /// Shows a number one unit above the companion; heals in this class pass hitStatus 10 and drain
    /// ticks pass 0.
    /// </summary>
    public void ShowDamage(int damage, int hitStatus)
    {
        ObjectManager.instance.ShowDamagePosition(transform.position + Vector3.up, damage, hitStatus);
    }

    /// <summary>
    /// Central state and animation switch. Facing is curTargetPos minus the position on the XZ
    /// plane, with world Z as the animation's Y. STOP reuses the last facing, so a companion
    /// standing on its target keeps its previous facing rather than a zero vector. HIT is never
    /// stored in currentAni so the earlier animation can be replayed.
    /// </summary>
    private void ChangeState(State newState, int aniNumber)
    {
        aniDirX = curTargetPos.x - transform.position.x;
        aniDirY = curTargetPos.z - transform.position.z;
        if (aniNumber == PlayerAni.STOP)
        {
            aniDirX = lastAniDirX;
            aniDirY = lastAniDirY;
        }
        CheckFlipSprite();
        myAni.ChangeAni(aniNumber, aniDirX, aniDirY);
        currentState = newState;
        if (aniNumber != PlayerAni.HIT)
        {
            currentAni = aniNumber;
        }
        lastAniDirX = aniDirX;
        lastAniDirY = aniDirY;
    }

    /// <summary>
    /// Direction from the last ChangeState, not recomputed now; zero when the companion stands
    /// exactly on curTargetPos.
    /// </summary>
    public Vector3 GetPlayerDir()
    {
        if(curTargetPos == transform.position)
        {
            return Vector3.zero;
        }
        return new Vector3(aniDirX, 0, aniDirY).normalized;
    }

    /// <summary>
    /// Runs the current state's handler once per frame after Init. attackTimer grows only while no
    /// skill is reserved and stops growing once it reaches 5 s, so idle time doesn't pile up beyond
    /// that.
    /// </summary>
    private void UpdateState()
    {
        if (!isLoaded)
        {
            return;
        }

        if (attackTimer < 5f && !skillReserved)
        {
            attackTimer += Time.deltaTime;
        }
        
        switch (currentState)
        {
            case State.Idle:
                IdleState();
                break;
            case State.Move:
                MoveState();
                break;
            case State.Casting:
                CastingState();
                break;
            case State.Attack:
                AttackState();
                break;
            case State.AttackWait:
                AttackWaitState();
                break;
            case State.Dead:
                DeadState();
                break;
            case State.NoState:
                NoState();
                break;
        }
    }

    /// <summary>
    /// Joins the player's current enemy if there is one, otherwise follows the player while alive.
    /// </summary>
    private void IdleState()
    {
        GameObject playerEnemy = player.GetComponent<PlayerFSM>().curEnemy;
        if (playerEnemy != null)
        {
            AttackEnemy(playerEnemy);
        }
        else
        {
            if (!myParams.isDead)
            {
                FollowPlayer();
            }
        }
    }

    private void MoveState()
    {
        if (!myParams.isDead)
        {
            MoveToDestination();
        }
    }

    /// <summary>
    /// When the cast has ended, its cast time is kept in castAdvantage so AttackState counts it
    /// toward the next basic attack.
    /// </summary>
    private void CastingState()
    {
        if (skillReserved && castOver)
        {
            castAdvantage = skillCastTime;
            if (slotType % 3 == 1)
            {
                ChangeState(State.Attack, PlayerAni.SKILLA);
            }
            else
            {
                ChangeState(State.Attack, PlayerAni.SKILLB);
            }
        }
        else if (!skillReserved)
        {
            // The queued skill was dropped (its target lost), so the cast is over.
            ChangeState(State.Idle, PlayerAni.STOP);
        }
    }

    /// <summary>
    /// Runs for one frame: it seeds attackTimer with castAdvantage plus skillTerm, so with
    /// skillTerm at its default 0 a basic attack starts the wait at 0 while a 1.5 s cast starts it
    /// 1.5 s in, then clears the advantage, resets the AniEventControl sum and faces the enemy in
    /// AttackWait.
    /// </summary>
    private void AttackState()
    {
        attackTimer = castAdvantage + skillTerm;
        castAdvantage = 0;
        GetComponentInChildren<AniEventControl>().sumP = 0;
        if (curEnemy != null)
        {
            curTargetPos = curEnemy.transform.position;
        }
        ChangeState(State.AttackWait, PlayerAni.ATKIDLE);
    }

    /// <summary>
    /// Waits between attacks. With no enemy it drops any reserved skill and goes Idle. After a
    /// skill the reservation is cleared here and the companion either keeps waiting or walks back
    /// into range. Otherwise it chases an enemy beyond attackDistance or attacks once attackTimer
    /// passes attackDelay. curTargetPos is not refreshed here, so distances use the enemy position
    /// from AttackState.
    /// </summary>
    private void AttackWaitState()
    {
        if (curEnemy == null)
        {
            skillReserved = false;
            ChangeState(State.Idle, PlayerAni.STOP);
            return;
        }
        if (skillReserved)
        {
            skillReserved = false;
            if (Vector3.Distance(transform.position, curTargetPos) < attackDistance)
            {
                ChangeState(State.AttackWait,PlayerAni.ATKIDLE);
            }
            else
            {
                ChangeState(State.Move, PlayerAni.WALK);
            }
        }
        else if(Vector3.Distance(transform.position, curTargetPos) > attackDistance)
        {
            ChangeState(State.Move, PlayerAni.WALK);
        }
        else if (attackTimer > attackDelay)
        {
            ChangeState(State.Attack, PlayerAni.ATTACK);
        }
    }

    /// <summary>
    /// Sinks child 2, the body sprite, one world unit per second while shrinking the object by half
    /// its scale per second, about 0.8% per frame at 60 fps. When the body's local Y reaches -3 the
    /// object moves 100 units down and is deactivated, which also stops Update; CrewResurrection
    /// undoes these changes.
    /// </summary>
    private void DeadState()
    {
        if(transform.GetChild(2).localPosition.y > -3)
        {
            transform.GetChild(2).position += Vector3.down * Time.deltaTime;
            transform.localScale *= (1 - 0.5f * Time.deltaTime);
        }
        else
        {
            transform.position = transform.position + Vector3.down * 100.0f;
            transform.gameObject.SetActive(false);
        }
    }

    void NoState()
    {
        // teleportTimer counts down from 0.3 s, set again by each SetTeleport.
        teleportTimer -= Time.deltaTime;
        if(teleportTimer < 0)
        {
            transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = false;
            curTargetPos = transform.position;
            ChangeState(State.Idle, PlayerAni.STOP);
        }
    }

    /// <summary>
    /// Starts a short teleport, ignored while dead. Pinning the target to the current spot makes
    /// GetPlayerDir return zero; NoState hides the body after 0.3 s and returns to Idle, and in
    /// this class SetSpawn is what shows the body again.
    /// </summary>
    public void SetTeleport()
    {
        if(myParams.isDead)
        {
            return;
        }
        curTargetPos = transform.position;
        teleportTimer = 0.3f;
        ChangeState(State.NoState, PlayerAni.STOP);
        teleportEff.Play();
        SoundManager.instance.PlayTeleportSound();
        footstepEff.Stop();
    }

    /// <summary>
    /// Plays the teleport effect and sound, lights the night light at night or when curZoneID is
    /// above 2000, then after 0.3 s enables the body sprite and goes Idle.
    /// </summary>
    IEnumerator SetSpawn()
    {
        teleportEff.Play();
        if (!ZoneManager.instance.dayTime || ZoneManager.instance.curZoneID > 2000)
        {  
            nightLight.Play();
        }
        SoundManager.instance.PlayTeleportSound();
        yield return new WaitForSeconds(0.3f);
        transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = true;
        ChangeState(State.Idle, PlayerAni.STOP);
    }

    /// <summary>
    /// Marks a skill as reserved and resets castOver so a new cast can start; callers set the cast
    /// fields right after.
    /// </summary>
    void SkillReady()
    {
        skillReserved = true;
        castOver = true;
    }

    /// <summary>
    /// Cancels a reserved skill and clears autoLock on all three slot skills; it does nothing when
    /// none is reserved, so callers use it freely on target changes.
    /// </summary>
    public void InitCast()
    {
        if (skillReserved)
        {
            skillReserved = false;
            castOver = true;
            firstSkill.autoLock = false;
            secondSkill.autoLock = false;
            thirdSkill.autoLock = false;
        }
    }

    /// <summary>
    /// Walks to the side spot only beyond followDistance + 0.5, 2.0 units; nearer than that the
    /// companion stays Idle.
    /// </summary>
    void FollowPlayer()
    {
        if(GetDistanceFromPlayer() > followDistance + 0.5f)
        {
            MoveTo(GetSubPos());
        }
    }

    /// <summary>
    /// Finds a spot one unit from the player: the unit direction toward the player is rotated about
    /// the vertical axis by angle and added to the player's position. spawnID 1 negates the angle,
    /// mirroring the spot across the line to the player so two companions stand apart. If the
    /// companion is exactly on the player, normalized gives zero and the spot is the player's
    /// position.
    /// </summary>
    Vector3 GetSubPos()
    {
        Vector3 dirP = (player.position - transform.position).normalized;

        float angle = 90;
        if (spawnID == 1)
        {
            angle = -90;
        }


        float newX = dirP.x * Mathf.Cos(angle) - dirP.z * Mathf.Sin(angle);
        float newZ = dirP.x * Mathf.Sin(angle) + dirP.z * Mathf.Cos(angle);
        dirP = player.position + new Vector3(newX, 0, newZ);
        
        return dirP;
    }

    /// <summary>
    /// Sends the companion to a point as a plain move: it drops the enemy and cancels any reserved
    /// skill. MoveToDestination then uses its follow branch, stopping within followDistance of the
    /// player and re-aiming at GetSubPos after 0.5 s of walking.
    /// </summary>
    public void MoveTo(Vector3 tPos)
    {
        curEnemy = null;
        myPos = transform.position;
        curTargetPos = tPos;
        InitCast();
        ShowStepEffect(true);
        ChangeState(State.Move, PlayerAni.WALK);
    }

    /// <summary>
    /// Moves toward curTargetPos and decides when to stop. With no enemy and no reserved skill it
    /// follows the player. Otherwise it re-aims at the enemy every 0.5 s; a reserved skill starts
    /// casting within skillDistance, or at once when skillDistance is 0, and a basic attack starts
    /// within attackDistance, going to Attack if attackTimer is ready or to AttackWait if not.
    /// </summary>
    void MoveToDestination()
    {
        if (curEnemy == null && !skillReserved)
        {
            if (GetDistanceFromPlayer() < followDistance)
            {
                ShowStepEffect(false);
                ChangeState(State.Idle,PlayerAni.STOP);
            }
            else
            {
                chaseTimer += Time.deltaTime;
                if (chaseTimer > 0.5f)
                {
                    curTargetPos = GetSubPos();
                    ShowStepEffect(true);
                    ChangeState(State.Move, PlayerAni.WALK);
                    chaseTimer = 0f;
                }
                
            }
        }
        else
        {
            if (chaseTimer > 0.5f)
            {
                chaseTimer = 0f;
                if (curEnemy != null)
                {
                    curTargetPos = curEnemy.transform.position;
                }
            }
            else
            {
                chaseTimer += Time.deltaTime;
            }
            if (skillReserved)
            {
                if (Vector3.Distance(transform.position, curTargetPos) < skillDistance || skillDistance == 0)
                {
                    ShowStepEffect(false);
                    ChangeState(State.Casting, PlayerAni.ATKIDLE);
                    if (skillType == 1)
                    {
                        if (skillTarget)
                        {
                            SkillAttackCalculate();
                        }
                        else
                        {
                            SkillLocalAttackCalculate();
                        }
                    }
                    else
                    {
                        SkillNoAtkCalculate();
                    }
                    return;
                }
            }
            else if (Vector3.Distance(transform.position, curTargetPos) < attackDistance)
            {
                ShowStepEffect(false);
                if (attackTimer > attackDelay)
                {
                    ChangeState(State.Attack, PlayerAni.ATTACK);
                }
                else
                {
                    ChangeState(State.AttackWait, PlayerAni.ATKIDLE);
                }
                return;
            }
        }
        // Reached on every frame that didn't start a cast or attack, including the frame on which
        // the follow branch switches to Idle.
        transform.position = Vector3.MoveTowards(transform.position, curTargetPos, moveSpeed * Time.deltaTime);
    }

    /// <summary>
    /// A positive X facing uses leftWay (X mirrored); zero or negative keeps the default scale.
    /// </summary>
    private void CheckFlipSprite()
    {
        if (aniDirX > 0)
        {
            transform.GetChild(2).localScale = leftWay;
        }
        else
        {
            transform.GetChild(2).localScale = rightWay;
        }
    }

    float GetDistanceFromPlayer()
    {
        return Vector3.Distance(transform.position, player.position);
    }

    /// <summary>
    /// Starts or refreshes a timed buff. dTime is in hundredths of a second, so 500 lasts 5 s, and
    /// a repeat call restarts the timer. Details 1 to 6 get their own timer and icon; every detail
    /// up to 10 is applied through myParams.SetBuff, but those outside 1 to 6 get no timer here.
    /// Details above 10 share one enchant timer and set echBuff.rate to power instead.
    /// </summary>
    public void SetBuff(int detail, int power, int dTime, Sprite bIcon)
    {
        switch (detail)
        {
            case 1:
                atkBDuration = dTime * 0.01f;
                atkBTimer = 0;
                isAtkBuff = true;
                asIcon.SetBuffIcon(bIcon, atkBDuration);
                break;
            case 2:
                defBDuration = dTime * 0.01f;
                defBTimer = 0;
                isDefenseBuff = true;
                asIcon.SetBuffIcon(bIcon, defBDuration);
                break;
            case 3:
                speedBDuration = dTime * 0.01f;
                speedBTimer = 0;
                isSpeedBuff = true;
                asIcon.SetBuffIcon(bIcon, speedBDuration);
                break;
            case 4:
                criBDuration = dTime * 0.01f;
                criBTimer = 0;
                isCriBuff = true;
                asIcon.SetBuffIcon(bIcon, criBDuration);
                break;
            case 5:
                fleeBDuration = dTime * 0.01f;
                fleeBTimer = 0;
                isFleeBuff = true;
                asIcon.SetBuffIcon(bIcon, fleeBDuration);
                break;
            case 6:
                regenBDuration = dTime * 0.01f;
                regenBTimer = 0;
                isRegenBuff = true;
                asIcon.SetBuffIcon(bIcon, regenBDuration);
                break;
        }
        if(detail > 10)
        {
            enchantBDuration = dTime * 0.01f;
            enchantBTimer = 0;
            isEnchantBuff = true;
            myParams.echBuff.rate = power;
            asIcon.SetBuffIcon(bIcon, enchantBDuration);
        }
        else
        {
            myParams.SetBuff(true, detail, power);
        }
    }

    /// <summary>
    /// Zeroes every duration without clearing the flags, so on the next CheckBuff each active buff
    /// fails timer &lt; duration and is reverted through its normal path.
    /// </summary>
    void AllBuffStop()
    {
        atkBDuration = 0;
        defBDuration = 0;
        speedBDuration = 0;
        criBDuration = 0;
        fleeBDuration = 0;
        regenBDuration = 0;
        enchantBDuration = 0;
        asIcon.AllBuffStop();
    }

    /// <summary>
    /// Counts each active buff up from 0 and, on the first frame its timer is no longer below the
    /// duration, reverts it with myParams.SetBuff(false, n, 0) or, for the enchant, by zeroing
    /// echBuff.rate.
    /// </summary>
    private void CheckBuff()
    {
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
        if(isEnchantBuff)
        {
            if(enchantBTimer < enchantBDuration)
            {
                enchantBTimer += Time.deltaTime;
            }
            else
            {
                myParams.echBuff.rate = 0;
                isEnchantBuff = false;
            }
        }

    }

    /// <summary>
    /// Per-frame health upkeep, skipped before Init and while dead. Regeneration ticks every
    /// regenHpT seconds while HP isn't at max, drain ticks every 3.17 s while drainHp is positive,
    /// and a potion is used at most once a second when HP is at or under half: 100 of 200 drinks,
    /// 101 doesn't. Once the potion timer reaches 1 s it is checked every frame, so a potion
    /// follows as soon as HP drops to half.
    /// </summary>
    void CheckHP()
    {
        if(!isLoaded || myParams.isDead)
        {
            return;
        }
        if (myParams.maxHp != myParams.curHp)
        {
            if (regenHpTimer < regenHpT)
            {
                regenHpTimer += Time.deltaTime;
            }
            else
            {
                myParams.GetRegenHP();
                ShowDamage(myParams.regenHp, 10);
                regenHpTimer = 0;
            }
        }
        if (myParams.drainHp > 0)
        {
            if (drainTimer < 3.17f)
            {
                drainTimer += Time.deltaTime;
            }
            else
            {
                drainTimer = 0;
                myParams.GetDrainHP();
                ShowDamage(myParams.drainHp, 0);
            }
        }
        if(portionTimer < 1.0f)
        {
            portionTimer += Time.deltaTime;
        }
        else
        {
            // This return leaves CheckHP entirely; it works because the potion step is last, and
            // anything added below it would be skipped too.
            if(myParams.curHp > myParams.maxHp * 0.5f)
            {
                return;
            }
            portionTimer = 0;
            int healPotion = ItemManager.instance.UsePortion();
            // A result of 0 means no heal was given; message 2 is shown and the timer restarts, so
            // the next try is a second later.
            if(healPotion == 0)
            {
                UIManager.instance.ShowMessage(2);
            }
            else
            {
                myParams.GetHealPortion(healPotion);
                ShowDamage(healPotion, 10);
                ShowPortionEffect();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateState();
        CheckHP();
        CheckBuff();
        CheckLastTime();
    }

    /// <summary>
    /// Every 10 s copies ConfigManager's current time into myParams.lastTime.
    /// </summary>
    void CheckLastTime()
    {
        if(lastTimer < 10)
        {
            lastTimer += Time.deltaTime;
        }
        else
        {
            lastTimer = 0;
            myParams.lastTime = ConfigManager.instance.GetCurTime();
        }
    }
}
