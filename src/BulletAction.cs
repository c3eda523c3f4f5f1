/*
 * Runs one projectile or effect actor of a skill, from launch to its end. InitActor runs first: it
 * stores the ordering SkillAction, picks a movement routine into moveAction from moveType, lets
 * some actor types replace that routine, and makes extra explosion or interceptor clones. A Run*
 * method then stores the target, shows the bullet visuals and calls moveAction, which starts a
 * coroutine that steps after each fixed update. The coroutines report hits through
 * myOrder.SendHit, hide the visuals with DeleteBullet and start FollowEnd, which clears fire one
 * second later. Every looping coroutine except SummonFollowTarget loops while fire is true, so
 * fire is the shared stop signal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Targets and this object are read through child transforms by index. Player bullets aim from
/// their own child 0 at the target's child 1, and monster bullets aim from their own child 1 at the
/// target's child 0, so both objects need at least two children.
/// </summary>
public class BulletAction : MonoBehaviour {
    /// <summary>
    /// Picks what ShowBullet and DeleteBullet switch on and off: the bulletEff particles, the
    /// bulletObj mesh, neither, or both.
    /// </summary>
    public enum BulletType {
        Particle = 0,
        Mesh,
        None,
        Both
    }

    public enum UserType {
        Player = 0,
        Monster
    }

    /// <summary>
    /// Set per prefab. SetMoveType maps every value except None to a routine, and InitActor may
    /// then overwrite that routine for some actor types.
    /// </summary>
    public enum MoveType
    {
        None = 0,
        DefaultFollower,
        Skyfall,
        Straight,
        Diffusion,
        TimeBoom,
        BuffOnce,
        BuffLoop,
        Lightning,
        AttachOnce
    }

    /// <summary>
    /// moveAction holds the routine that each Run* method calls once to start movement.
    /// </summary>
    delegate void MoveAction();
    private MoveAction moveAction;
    /// <summary>
    /// Decides which child indices of the target and of this object are used as aim points.
    /// </summary>
    private UserType userType;

    public BulletType bulletType;
    public MoveType moveType;
    // 적을 쫓아다니는 속도
    public int rotSpeed = 30;
    /// <summary>
    /// Added to the turn factor after each turn step, so a homing bullet turns harder the longer it
    /// chases. With rotSpeed 30 and rotWeight 0.5 the factor goes 1, 1.5, 2, and the Slerp step is
    /// 30 * factor * deltaTime, which Slerp caps at 1.
    /// </summary>
    public float rotWeight;
    public float moveSpeed = 3f;
    // 타겟에 닿았다고 판단하는 거리
    private float actionRange = 0.1f;

    /// <summary>
    /// Public so other actors can check whether this one is still busy, the way the intercept
    /// routines skip any BulletIntercept whose fire is true. It is set by the Run* paths and
    /// cleared by FollowEnd or by the summon timer.
    /// </summary>
    [System.NonSerialized]
    // 행동 여부
    public bool fire = false;
    /// <summary>
    /// Loop flag of SummonFollowTarget only. SummonFollowCal sets it and the summon timer clears
    /// it.
    /// </summary>
    private bool summon = false;
    // 발사체가 시작하는 딜레이
    public float startDelayTime = 0f;
    /// <summary>
    /// Built in Start from startDelayTime and awaited only by BoomTarget.
    /// </summary>
    private WaitForSeconds startDelay;
    /// <summary>
    /// Duration in seconds for the timed routines: orbit time in InterceptAroundTarget, summon
    /// lifetime, buff loop length, and the span the lightning strikes are spread over. Other code
    /// sets it, and AttachBuffLoop counts this field down in place.
    /// </summary>
    [System.NonSerialized]
    public float loopTimer;

    /// <summary>
    /// The piercing and intercept loops treat Vector3.zero as "no point" and end at once.
    /// </summary>
    private Vector3 targetPos = Vector3.zero;
    private GameObject target;
    /// <summary>
    /// Current enemy of a summon. FollowSTarget refreshes it every 0.5 s, and SummonFollowTarget
    /// moves the follow anchor only while it is null.
    /// </summary>
    private GameObject sTarget;
    /// <summary>
    /// Start object of a lightning bolt, given by RunRayAction and passed to
    /// LightningBolt.SetLightning.
    /// </summary>
    private GameObject starter;
    /// <summary>
    /// Anchor the summon drifts back to when it has no enemy. SummonFollowTarget places and turns
    /// it each step, and GetFollowDir may turn it further.
    /// </summary>
    public Transform summonPos;

    private SkillAction myOrder;
    /// <summary>
    /// Copied from the order. It spaces orbiting actors evenly and picks the slot layout in
    /// GetFollowDir.
    /// </summary>
    private int actorCount;
    private SkillAction.ActorType actorType;
    /// <summary>
    /// For chains: when true, the next target is chosen at the moment of a hit; when false, it is
    /// chosen after the bullet has left the hit target, and the bullet turns to a random heading
    /// while passing through.
    /// </summary>
    private bool linear;
    /// <summary>
    /// Yield instructions are cached and reused at every yield instead of being created on each
    /// step.
    /// </summary>
    private WaitForFixedUpdate fixDelay = new WaitForFixedUpdate();
    private WaitForSeconds delaySAttack = new WaitForSeconds(0.5f);
    private WaitForSeconds delayEnd = new WaitForSeconds(1f);

    /// <summary>
    /// Explosion clones for the hits before the last one. FollowTarget indexes it with hitNum - 2,
    /// so it needs maxHitNum - 1 entries. The summon uses only entry 0.
    /// </summary>
    private List<GameObject> multyHitEff = new List<GameObject>();
    /// <summary>
    /// Six reusable interceptor clones that fire at nearby targets while the intercept routines
    /// run.
    /// </summary>
    private List<GameObject> interceptors = new List<GameObject>();
    /// <summary>
    /// Yaw offsets in degrees for up to six diffusion bullets, paired left and right and closing
    /// toward the centre.
    /// </summary>
    private int[] difAngles = { -90, 90, -60, 60, -30, 30 };

    public ParticleSystem bulletEff;
    public GameObject bulletObj;
    public GameObject interceptor;
    public ParticleSystem explosionEff;

    /// <summary>
    /// Number of contacts a chain, boomerang or around actor makes before it ends. The starting
    /// value 1 means a single hit.
    /// </summary>
    private int maxHitNum = 1;
    /// <summary>
    /// Index of this actor among its siblings. It picks the diffusion angle, the orbit offset and
    /// the summon slot.
    /// </summary>
    private int actorNum;
    /// <summary>
    /// When true, the last hit in FollowTarget skips the explosion effect but still calls SendHit.
    /// </summary>
    private bool isMiss;

    /// <summary>
    /// Hides the mesh so it only appears once ShowBullet turns it on.
    /// </summary>
    void Start () {
        startDelay = new WaitForSeconds(startDelayTime);
        // 모드 정해 놓기
        if(bulletType == BulletType.Mesh || bulletType == BulletType.Both)
        {
            bulletObj.SetActive(false);
        }
	}

    // 처음 SkillStart에서 진행되는 init
    public void InitActor(SkillAction order, SkillAction.ActorType type, UserType uType)
    {
        // 공격 타입을 만들고, 오더를 받음.
        myOrder = order;
        actorCount = myOrder.gameObject.GetComponent<SkillAction>().actorCount;
        actorType = type;
        userType = uType;

        // 복제본 이펙트들 관리 객체 미리 설정
        Transform effContainer = GameManager.instance.GetEffContainer().transform;

        // Must run before the switch, because the cases that assign moveAction overwrite the
        // choice made from moveType.
        SetMoveType();

        switch (actorType)
        {
            // Reads the hit count and the linear flag, then makes one explosion clone for each hit
            // before the last; the last hit plays explosionEff itself. For example, maxChainHit 4
            // makes 3 clones, and a value of 1 or less makes none.
            case SkillAction.ActorType.TargetBoomelang:
                maxHitNum = myOrder.maxChainHit;
                linear = myOrder.linearBoomerang;
                for(int i = 0; i < maxHitNum - 1; i++)
                {
                    multyHitEff.Add(Instantiate(explosionEff.gameObject, effContainer));
                }
                break;

            case SkillAction.ActorType.TargetChain:
                maxHitNum = myOrder.maxChainHit;
                linear = myOrder.linearBoomerang;
                for (int i = 0; i < maxHitNum - 1; i++)
                {
                    multyHitEff.Add(Instantiate(explosionEff.gameObject, effContainer));
                }
                break;

            // Piercing always flies to a fixed end point, so linear is forced on.
            case SkillAction.ActorType.LocalPiercing:
                moveAction = PiercingCal;
                linear = true;
                break;

            case SkillAction.ActorType.LocalAround:
                maxHitNum = myOrder.maxChainHit;
                linear = myOrder.linearBoomerang;
                for (int i = 0; i < maxHitNum - 1; i++)
                {
                    multyHitEff.Add(Instantiate(explosionEff.gameObject, effContainer));
                }
                moveAction = AroundCal;
                break;

            // Only sets up the bolt; movement still comes from moveType, normally SingleLightning.
            case SkillAction.ActorType.TargetLightning:
                bulletObj.GetComponent<LightningBolt>().InitActor();
                break;

            // Six interceptors are made whatever the skill, and each is told the same order so its
            // hits report through it.
            case SkillAction.ActorType.InterceptForward:
                moveAction = InterceptCal;
                linear = true;
                for (int i = 0; i < 6; i++)
                {
                    GameObject clone = Instantiate(interceptor, effContainer);
                    clone.GetComponent<BulletIntercept>().InitActor(order);
                    interceptors.Add(clone);
                }
                break;

            case SkillAction.ActorType.InterceptAround:
                moveAction = InterceptAroundCal;
                for (int i = 0; i < 6; i++)
                {
                    GameObject clone = Instantiate(interceptor, effContainer);
                    clone.GetComponent<BulletIntercept>().InitActor(order);
                    interceptors.Add(clone);
                }
                break;

            case SkillAction.ActorType.SummonFollow:
                moveAction = SummonFollowCal;
                // Unless an earlier InitActor call changed it, maxHitNum is still 1 here. That
                // gives the single clone that FollowSTarget plays as multyHitEff[0].
                for (int i = 0; i < maxHitNum; i++)
                {
                    multyHitEff.Add(Instantiate(explosionEff.gameObject, effContainer));
                }
                break;
        }
    }

    // 날아가는 방식 정하기
    void SetMoveType()
    {
        // MoveType.None matches no case, so moveAction is left as it was.
        switch (moveType)
        {
            case MoveType.DefaultFollower:
                moveAction = DefaultFollowCal;
                break;
            case MoveType.Diffusion:
                moveAction = DiffusionCalculate;
                break;
            case MoveType.Skyfall:
                moveAction = FallCalculate;
                break;
            case MoveType.Straight:
                moveAction = StraightCal;
                break;
            case MoveType.TimeBoom:
                moveAction = TimeBoom;
                break;
            case MoveType.BuffOnce:
                moveAction = BuffSimple;
                break;
            case MoveType.BuffLoop:
                moveAction = ProtectLoop;
                break;
            case MoveType.Lightning:
                moveAction = SingleLightning;
                break;
            case MoveType.AttachOnce:
                moveAction = AttachSimple;
                break;
        }
    }

    // 게임 스태틱 오브젝트
    public void RunAction(GameObject obj, int actNum, bool miss)
    {
        // fire is set before moveAction runs, because the started coroutine loops only while fire
        // is true.
        target = obj;
        isMiss = miss;
        // A LocalPoint aims at the ground under the target: y is set to 0. Every other actor type
        // aims at the target's child 1.
        if (actorType == SkillAction.ActorType.LocalPoint)
        {
            Vector3 pos = target.transform.position;
            pos.y = 0;
            targetPos = pos;
        } else
        {
            targetPos = target.transform.GetChild(1).position;
        }

        fire = true;
        actorNum = actNum;
        ShowBullet();
        moveAction();
    }
    
    /// <summary>
    /// Lightning entry point. It keeps the start object for the bolt and leaves targetPos
    /// unchanged.
    /// </summary>
    public void RunRayAction(GameObject tObj, GameObject sObj, int actNum)
    {
        target = tObj;
        starter = sObj;
        fire = true;
        actorNum = actNum;
        ShowBullet();
        moveAction();
    }

    /// <summary>
    /// Unlike RunAction, this leaves fire as it is, so a loop only runs if fire is already true or
    /// the routine sets it itself, as SummonFollowCal and AroundCal do.
    /// </summary>
    public void RunNearAction(GameObject obj, int actNum)
    {
        target = obj;
        targetPos = target.transform.GetChild(1).position;
        actorNum = actNum;
        ShowBullet();
        moveAction();
    }

    // 소환에 필요한 이동 명령
    public void RunSummonAction(GameObject obj, int actNum)
    {
        // Same steps as RunNearAction. It is paired with SummonFollowCal, which turns on both fire
        // and summon.
        target = obj;
        targetPos = target.transform.GetChild(1).position;
        actorNum = actNum;
        ShowBullet();
        moveAction();
    }

    /// <summary>
    /// Hides the visuals at once, then FollowEnd clears fire after one second. Running loops stop
    /// the next time they check fire.
    /// </summary>
    public void StopAction()
    {
        DeleteBullet();
        StartCoroutine("FollowEnd");
    }

    // << 움직임 >>
    // 움직임1 : 타겟을 쫓아가는 형식
    IEnumerator FollowTarget()
    {
        // hitNum counts the contacts still to make. hitOverlap marks that the bullet is still
        // inside the target it just hit, so one pass does not count twice. With maxHitNum 3, the
        // first contact plays multyHitEff[1] (hitNum 2), the second plays multyHitEff[0] (hitNum
        // 1), and the third plays explosionEff and ends.
        int hitNum = maxHitNum;
        bool hitOverlap = false;
        float rotAdditive = 1f;
        float rotTimer = 0f;
        
        while (fire)
        {
            if (target == null)
            {
                DeleteBullet();
                StartCoroutine("FollowEnd");
                break;
            }
            // 회전 처리
            if (rotTimer > 0.1f)
            {
                // Turns only when rotTimer passes 0.1 s, so the heading is corrected about ten
                // times a second rather than on every step.
                rotTimer = 0f;
                Vector3 dir = GetStartDir();
                Quaternion newRot = Quaternion.LookRotation(dir);
                transform.rotation = Quaternion.Slerp(transform.rotation, newRot, rotSpeed * rotAdditive * Time.deltaTime);
                rotAdditive += rotWeight;
            }
            rotTimer += Time.deltaTime;

            // 이동처리
            float fDistance;
            // Uses the same child indices as GetStartDir, so the distance is measured to the point
            // the bullet steers toward.
            if (userType == UserType.Player)
            {
                fDistance = Vector3.Distance(transform.position, target.transform.GetChild(1).position);
            } else
            {
                fDistance = Vector3.Distance(transform.position, target.transform.GetChild(0).position);
            }

            if (fDistance > actionRange)
            {
                transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
                // The overlap ends once the bullet is back outside actionRange. A non-linear chain
                // picks its next target here; a null result ends the bullet at the next loop's
                // null check.
                if (hitOverlap)
                {
                    hitOverlap = false;
                    if (!linear && actorType == SkillAction.ActorType.TargetChain)
                    {
                        target = GameManager.instance.SelectNextTarget(gameObject, 3f);
                    }
                }
                    
            }
            else
            {
                // While still overlapping, the bullet keeps moving (on a random heading when not
                // linear) so it leaves the target instead of hitting it again.
                if (hitOverlap)
                {
                    if (!linear)
                    {
                        transform.rotation = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
                    }
                    transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
                } else if (hitNum > 1)
                {
                    // The clone index follows the hits left: with hitNum 3 this plays
                    // multyHitEff[1].
                    multyHitEff[hitNum-2].transform.position = transform.position;
                    multyHitEff[hitNum - 2].GetComponent<ParticleSystem>().Play();
                    hitNum--;
                    // A dead target ends the bullet here, before SendHit runs.
                    if (target.GetComponent<MonsterParams>().isDead)
                    {
                        DeleteBullet();
                        StartCoroutine("FollowEnd");
                        break;
                    }
                    rotAdditive = 1f;
                    // A negative rotTimer needs 0.4 s to pass 0.1, so the bullet flies straight
                    // for a moment before it turns toward the next target.
                    rotTimer = -0.3f;
                    hitOverlap = true;
                    myOrder.SendHit(target);
                    // A linear chain switches target at the moment of the hit.
                    if(actorType == SkillAction.ActorType.TargetChain && linear)
                    {
                        target = GameManager.instance.SelectNextTarget(gameObject, 3f);
                    }
                }
                else
                {
                    // Last contact: hide the bullet, explode unless this is a miss, report the hit
                    // and end.
                    DeleteBullet();
                    if (!isMiss)
                    {
                        explosionEff.Play();
                    }
                    
                    myOrder.SendHit(target);
                    StartCoroutine("FollowEnd");
                    break;
                }
            }
            yield return fixDelay;
        }
    }

    // 소환 타겟 쫓아가는 용도.
    IEnumerator FollowSTarget()
    {
        // Each summon gets its own speed between 0.7 and 1.5 times moveSpeed; with moveSpeed 3
        // that is 2.1 to 4.5.
        float summonSpeed = Random.Range(moveSpeed * 0.7f, moveSpeed * 1.5f);
        float searchTimer = 0f;
        float rotAdditive = 1f;
        float rotTimer = 0f;

        while (fire)
        {
            // Searches for an enemy within 4 units of the owner every 0.5 s instead of on every
            // step.
            if(searchTimer <= 0f)
            {
                sTarget = GameManager.instance.SelectSummonTarget(target, 4f);
                searchTimer = 0.5f;
            } else
            {
                searchTimer -= Time.deltaTime;
            }

            if(sTarget == null)
            {
                // With no enemy, the summon eases toward its anchor at 5 * deltaTime of the
                // remaining gap and turns to face the owner's facing.
                if (transform.position != summonPos.position)
                {
                    transform.position = Vector3.Lerp(transform.position, summonPos.position, Time.deltaTime * 5f);

                    Vector3 dir;
                    // PlayerParams.type 0 reads the facing from PlayerFSM; any other value reads
                    // it from CompanionFSM.
                    if (target.GetComponent<PlayerParams>().type == 0)
                    {
                        dir = target.GetComponent<PlayerFSM>().GetPlayerDir();
                    }
                    else
                    {
                        dir = target.GetComponent<CompanionFSM>().GetPlayerDir();
                    }
                    Quaternion newRot = Quaternion.LookRotation(dir);
                    transform.rotation = Quaternion.Slerp(transform.rotation, newRot, rotSpeed * rotAdditive * Time.deltaTime);
                }
            } else
            {
                // 회전 처리
                if (rotTimer > 0.1f)
                {
                    rotTimer = 0f;
                    Vector3 dir = sTarget.transform.GetChild(1).position - transform.GetChild(0).position;
                    Quaternion newRot = Quaternion.LookRotation(dir);
                    transform.rotation = Quaternion.Slerp(transform.rotation, newRot, rotSpeed * rotAdditive * Time.deltaTime);
                    rotAdditive += rotWeight;
                }
                rotTimer += Time.deltaTime;

                // 이동처리
                float fDistance = Vector3.Distance(transform.position, sTarget.transform.GetChild(1).position);

                if (fDistance > actionRange)
                {
                    transform.Translate(Vector3.forward * summonSpeed * Time.deltaTime);
                }
                else
                {
                    // A dead enemy causes a 0.5 s pause and then forces a fresh search on the next
                    // step.
                    if (sTarget.GetComponent<MonsterParams>().isDead)
                    {
                        yield return delaySAttack;

                        searchTimer = 0f;
                        continue;
                    }
                    // Each strike is followed by a 0.5 s wait, so a summon in range hits about
                    // twice a second.
                    multyHitEff[0].transform.position = transform.position;
                    multyHitEff[0].GetComponent<ParticleSystem>().Play();
                    myOrder.SendHit(sTarget);
                    yield return delaySAttack;
                }
            }
            yield return fixDelay;
        }
    }

    // 움직임2 : 현재 지점에서 타겟 지점 폭발
    IEnumerator FollowPos()
    {
        int hitNum = maxHitNum;
        float rotAdditive = 1f;
        float rotTimer = 0f;

        while (fire)
        {
            if (target == null)
            {
                DeleteBullet();
                StartCoroutine("FollowEnd");
                break;
            }
            // 회전 처리
            if (rotTimer > 0.1f)
            {
                rotTimer = 0f;
                // Steers toward the fixed targetPos, but still ends if the target object is
                // destroyed on the way.
                Vector3 dir = GetStartDirPos();
                Quaternion newRot = Quaternion.LookRotation(dir);
                transform.rotation = Quaternion.Slerp(transform.rotation, newRot, rotSpeed * rotAdditive * Time.deltaTime);
                rotAdditive += rotWeight;
            }
            rotTimer += Time.deltaTime;

            // 이동처리
            float fDistance = Vector3.Distance(transform.position, targetPos);

            if (fDistance > actionRange)
            {
                transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
                
            }
            else
            {
                DeleteBullet();
                explosionEff.Play();

                // Reports the hit by position, not by object.
                myOrder.SendHit(targetPos);
                StartCoroutine("FollowEnd");
                break;
            }
            yield return fixDelay;
        }
    }

    // 움직임3 : 포지션으로 길다란 관통형 움직임
    IEnumerator PiercingTarget()
    {
        // 피어싱 방식에서만 사용할 타이머
        float piercingTimer = 0;

        while (fire)
        {
            if (targetPos == Vector3.zero)
            {
                DeleteBullet();
                StartCoroutine("FollowEnd");
                break;
            }

            // Reports a hit at the bullet's current position every 0.5 s along its path, so
            // anything it passes can be hit.
            if(piercingTimer > 0.5f)
            {
                piercingTimer = 0;
                myOrder.SendHit(transform.position);
            }
            else
            {
                piercingTimer += Time.deltaTime;
            }

            // 이동처리
            float fDistance = Vector3.Distance(transform.position, targetPos);

            if (fDistance > actionRange)
            {
                transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);

            }
            else
            {
                DeleteBullet();
                StartCoroutine("FollowEnd");
                break;
            }
            yield return fixDelay;
        }
    }

    // 요격
    IEnumerator InterceptTarget()
    {
        // 요격 주기 타이머
        float interceptTimer = 0;
        List<GameObject> iTargets = new List<GameObject>();

        while (fire)
        {
            if (targetPos == Vector3.zero)
            {
                DeleteBullet();
                StartCoroutine("FollowEnd");
                break;
            }

            // Every 0.5 s, it takes up to 3 targets within 4 units and hands them to idle
            // interceptors. iNum counts down, so targets are used from the last index to the
            // first. For example, 5 found gives iNum 3, and idle interceptors get iTargets[2], [1]
            // and [0].
            if (interceptTimer > 0.5f)
            {
                interceptTimer = 0;
                int iNum = 0;
                iTargets = GameManager.instance.SelectInterceptTargets(gameObject, 4f);
                if (iTargets.Count != 0)
                {
                    if (iTargets.Count > 3)
                    {
                        iNum = 3;
                    } else
                    {
                        iNum = iTargets.Count;
                    }

                    // Busy interceptors are skipped. If fewer are idle than targets, the rest wait
                    // for the next round.
                    for (int i = 0; i < interceptors.Count; i++)
                    {
                        if (interceptors[i].GetComponent<BulletIntercept>().fire)
                        {
                            continue;
                        }
                        else
                        {
                            iNum--;
                            interceptors[i].transform.position = transform.position;
                            interceptors[i].GetComponent<BulletIntercept>().RunAction(iTargets[iNum]);
                            if (iNum == 0) { break; }
                        }
                    }
                }

            }
            else
            {
                interceptTimer += Time.deltaTime;
            }

            // 이동처리
            float fDistance = Vector3.Distance(transform.position, targetPos);

            if (fDistance > actionRange)
            {
                transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);

            }
            else
            {
                DeleteBullet();
                explosionEff.Play();
                StartCoroutine("FollowEnd");
                break;
            }
            yield return fixDelay;
        }
    }

    // 소환 개수에 따라 따라다닐 위치 계산.
    private Vector3 GetFollowDir(int _num, Transform sPos)
    {
        // Gives a summon's slot offset from the owner's facing, 0.7 units out. With actorCount 3,
        // slot 0 goes right, slot 1 left and slot 2 behind. An actorCount outside 1 to 5 gives no
        // offset.
        Vector3 vec = Vector3.zero;

        if(actorCount == 1)
        {
            vec = sPos.forward * -0.7f;
        } else if(actorCount == 2)
        {
            vec = sPos.right * 0.7f;
            if (_num == 1)
            {
                vec = sPos.right * -0.7f;
            }
        } else if(actorCount == 3)
        {
            vec = sPos.right * 0.7f;
            if (_num == 1)
            {
                vec = sPos.right * -0.7f;
            } else if (_num == 2)
            {
                vec = sPos.forward * -0.7f;
            }
        } else if(actorCount == 4)
        {
            vec = sPos.right * 0.7f;
            if (_num == 1)
            {
                vec = sPos.right * -0.7f;
            } else if (_num > 1)
            {
                if (_num == 2)
                {
                    // These slots turn sPos itself by ±30° before stepping 0.6 behind.
                    // SummonFollowTarget resets sPos's rotation on every step, so the turn does
                    // not build up.
                    sPos.Rotate(Vector3.up, 30f);
                    vec = sPos.forward * -0.6f;
                }
                else if (_num == 3)
                {
                    sPos.Rotate(Vector3.up, -30f);
                    vec = sPos.forward * -0.6f;
                }
            }
        } else if (actorCount == 5)
        {
            vec = sPos.right * 0.7f;
            if (_num == 1)
            {
                vec = sPos.right * -0.7f;
            }
            else if (_num == 2)
            {
                vec = sPos.forward * -0.7f;
            }
            else if (_num > 2)
            {
                if (_num == 3)
                {
                    sPos.Rotate(Vector3.up, 45f);
                    vec = sPos.forward * -0.6f;
                }
                else if (_num == 4)
                {
                    sPos.Rotate(Vector3.up, -45f);
                    vec = sPos.forward * -0.6f;
                }
            }
        }

        return vec;
    }

    private IEnumerator InterceptAroundTarget()
    {
        float actorDiff = 0;
        if (actorNum != 0)
        {
            // Sin and Cos take radians. Each actor starts a share of a full turn (360 / actorCount
            // degrees) on from the one before, so the actors are evenly spaced around the target.
            actorDiff = 360f / actorCount * actorNum * Mathf.Deg2Rad;
        }
        // 요격 주기 타이머
        float attackTimer = 0;
        List<GameObject> iTargets = new List<GameObject>();

        // The countdown is a local copy, so loopTimer itself is left unchanged.
        float timeLeft = loopTimer;

        while (fire)
        {
            // 공격 타겟 없으면 destory
            if (targetPos == Vector3.zero)
            {
                DeleteBullet();
                StartCoroutine("FollowEnd");
                break;
            }

            // 주변 요격 0.5 초마다 실행
            if (attackTimer > 0.5f)
            {
                attackTimer = 0;
                int iNum = 0;
                // 요격 대상 서칭
                iTargets = GameManager.instance.SelectInterceptTargets(gameObject, 4f);
                if (iTargets.Count != 0)
                {
                    // The orbiting actor hands out at most 2 targets per round, against 3 for the
                    // forward interceptor.
                    if (iTargets.Count > 2)
                    {
                        iNum = 2;
                    }
                    else
                    {
                        iNum = iTargets.Count;
                    }

                    for (int i = 0; i < interceptors.Count; i++)
                    {
                        if (interceptors[i].GetComponent<BulletIntercept>().fire)
                        {
                            continue;
                        }
                        else
                        {
                            iNum--;
                            interceptors[i].transform.position = transform.position;
                            interceptors[i].GetComponent<BulletIntercept>().RunAction(iTargets[iNum]);
                            if (iNum == 0) { break; }
                        }
                    }
                }

            }
            else
            {
                attackTimer += Time.deltaTime;
            }

            // 움직임 계산
            timeLeft -= Time.deltaTime;

            if(timeLeft > 0)
            {
                Vector3 pos = transform.position;
                // Circles the target's current position at radius 0.75, turning 3 radians per
                // second and keeping its height. With loopTimer 2 it sweeps 6 radians, just short
                // of one full turn.
                pos.x = 0.75f * Mathf.Sin(timeLeft * 3f + actorDiff) + target.transform.position.x;
                pos.z = 0.75f * Mathf.Cos(timeLeft * 3f + actorDiff) + target.transform.position.z;

                // 위치에 위치를 새로운 포지션으로 update
                transform.position = pos;
            }
            else
            {
                DeleteBullet();
                explosionEff.Play();
                StartCoroutine("FollowEnd");
                break;
            }

            yield return fixDelay;
        }
    }

    // << 움직임 끝>>
    // << 소환 >>
    private IEnumerator SummonFollowTarget()
    {
        // The lifetime is counted in a local copy of loopTimer.
        float timeLeft = loopTimer;

        while (summon)
        {
            timeLeft -= Time.deltaTime;

            if (timeLeft > 0)
            {
                // The anchor moves only while there is no enemy, so it stays put while the summon
                // is attacking.
                if (sTarget == null)
                {
                    Vector3 dirT;
                    if (target.GetComponent<PlayerParams>().type == 0)
                    {
                        dirT = target.GetComponent<PlayerFSM>().GetPlayerDir();
                    }
                    else
                    {
                        dirT = target.GetComponent<CompanionFSM>().GetPlayerDir();
                    }
                    // Puts the anchor on the owner, facing the owner's facing, then shifts it into
                    // this actor's slot.
                    summonPos.position = target.transform.position;
                    summonPos.rotation = Quaternion.LookRotation(dirT);

                    summonPos.position = summonPos.position + GetFollowDir(actorNum, summonPos);
                }
            }
            else
            {
                // When time runs out, clearing fire also stops FollowSTarget, which shares the
                // same flag.
                DeleteBullet();
                explosionEff.Play();                
                fire = false;
                summon = false;
                StartCoroutine("FollowEnd");
                break;
            }

            yield return fixDelay;
        }
    }

    // << 소환 끝>>
    // << 부가 함수 >>
    // 화살 날라가는 설정에 따라 껐다 켜기
    void ShowBullet()
    {
        // Turns on the visuals chosen by bulletType; DeleteBullet reverses exactly these steps.
        switch (bulletType)
        {
            case BulletType.Particle:
                bulletEff.Play();
                break;
            case BulletType.Mesh:
                bulletObj.SetActive(true);
                break;
            case BulletType.None:
                break;
            case BulletType.Both:
                bulletEff.Play();
                bulletObj.SetActive(true);
                break;
            default:
                break;
        }
    }

    // 화살 날라가는 설정에 따라 껐다 켜기
    void DeleteBullet()
    {
        switch (bulletType)
        {
            case BulletType.Particle:
                bulletEff.Stop();
                break;
            case BulletType.Mesh:
                bulletObj.SetActive(false);
                break;
            case BulletType.None:
                break;
            case BulletType.Both:
                bulletEff.Stop();
                bulletObj.SetActive(false);
                break;
            default:
                break;
        }
    }

    // 초기 방향
    Vector3 GetStartDir()
    {
        // The vector is not normalised; LookRotation needs only its direction.
        if (userType == UserType.Player)
        {
            return target.transform.GetChild(1).position - gameObject.transform.GetChild(0).position;
        } else
        {
            return target.transform.GetChild(0).position - gameObject.transform.GetChild(1).position;
        }
    }

    // 초기 방향 (back position 용)
    Vector3 GetStartDirPos()
    {
        if (userType == UserType.Player)
        {
            return targetPos - gameObject.transform.GetChild(0).position;
        }
        else
        {
            return targetPos - gameObject.transform.GetChild(1).position;
        }
    }

    void DefaultFollowCal()
    {        
        StartCoroutine("FollowTarget");
    }

    void DiffusionCalculate()
    {
        // 현 방향을 처음 방향에 고정하기
        Vector3 targetDir = GetStartDir();

        // hit actor를 여러개 개별로 검색해서 6방향으로 나누기 
        if (actorNum > 5)
        {
            // Wraps the index into 0 to 5, so actorNum 7 becomes 1 and uses +90°. This overwrites
            // the field.
            actorNum = actorNum % 6;
        }
        // Faces away from the target and then yaws by the slot angle, so bullets fan out backward
        // and FollowTarget steers them round into the target.
        transform.rotation = Quaternion.LookRotation(targetDir * -1f) * Quaternion.Euler(0, difAngles[actorNum], 0);

        // pos에서 타겟 좌표로 이동하기
        StartCoroutine("FollowTarget");
    }

    // 직선 가로세로로 날라가기
    void StraightCal()
    {
        // Faces the target once at launch, and FollowTarget then keeps steering.
        Vector3 targetDir = GetStartDir();
        transform.rotation = Quaternion.LookRotation(targetDir);        

        // pos에서 타겟 좌표로 이동하기
        StartCoroutine("FollowTarget");
    }

    // 관통형 공격 날라가기
    void PiercingCal()
    {
        Vector3 targetDir = GetStartDir();
        // targetDir.y is set to zero, so the direction lies flat whatever the bullet's height.
        targetDir.y = 0;
        // The end point is 10 units ahead along this flattened facing, so the bullet flies a fixed
        // distance wherever the target stands.
        transform.rotation = Quaternion.LookRotation(targetDir);

        // 타겟 지점 선정.
        targetPos = transform.position + transform.forward * 10f;

        // pos에서 타겟 좌표로 이동하기
        StartCoroutine("PiercingTarget");
    }

    // 요격형 공격 날라가기
    void InterceptCal()
    {
        // Same launch as piercing: flat facing and an end point 10 units ahead. The interceptors
        // do the hitting along the way.
        Vector3 targetDir = GetStartDir();
        targetDir.y = 0;
        transform.rotation = Quaternion.LookRotation(targetDir);

        // 타겟 지점 선정.
        targetPos = transform.position + transform.forward * 10f;

        // pos에서 타겟 좌표로 이동하기
        StartCoroutine("InterceptTarget");
    }

    // 화염회전처럼 돌면서 주변 요격하는 놈.
    void InterceptAroundCal()
    {
        StartCoroutine("InterceptAroundTarget");
    }

    // 따라다니면서 가시는 소환
    void SummonFollowCal()
    {
        // Both coroutines share fire, while summon drives only the anchor loop. When the anchor
        // loop times out it clears both, which ends the attack loop too.
        summon = true;
        fire = true;

        StartCoroutine("SummonFollowTarget");
        StartCoroutine("FollowSTarget");
    }

    // 도는 공격
    void AroundCal()
    {
        // 회전하면서 움직임
        Vector3 targetDir = GetStartDir();
        float dist = Vector3.Distance(transform.position, targetPos);

        // 처음 방향을 랜덤하게 틀기.
        transform.rotation = Quaternion.LookRotation(targetDir) * Quaternion.Euler(0, Random.Range(-45f, 45f), 0);

        // Set here because RunNearAction does not set fire and the loops below need it.
        fire = true;

        // With no target, it flies 3 units along its randomised heading and searches there.
        if (target != null)
        {
            StartCoroutine("FollowTarget");
        } else
        {
            StartCoroutine(SearchTarget(3f));
        }
    }

    private IEnumerator SearchTarget(float dist)
    {
        // The search point is fixed at launch, 3 units ahead of where the bullet starts.
        Vector3 passPoint = transform.position + transform.forward * dist;

        while (fire)
        {
            // 이동처리
            float fDistance = Vector3.Distance(transform.position, passPoint);

            if (fDistance > actionRange)
            {
                transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
            }
            else
            {
                // A null result ends the bullet; otherwise homing starts at the new target.
                target = GameManager.instance.SelectNextTarget(gameObject, 3f);
                if(target == null)
                {
                    DeleteBullet();
                    StartCoroutine("FollowEnd");
                    break;
                }
                StartCoroutine("FollowTarget");
                break;
            }
            yield return fixDelay;
        }
    }

    // 하늘에서 멀리서 떨어지는 형식.
    void FallCalculate()
    {
        // 적 상공에서 떨어지기
        transform.position = transform.position + Vector3.up * 5f + Vector3.right * Random.Range(-3f, 3f);
        // Starts 5 units up and up to 3 units to the side, then dives at targetPos.
        Vector3 targetDir = GetStartDir();
        transform.rotation = Quaternion.LookRotation(targetDir);

        // 목표 지점까지 이동
        StartCoroutine("FollowPos");
    }

    void TimeBoom()
    {
        StartCoroutine("BoomTarget");
    }

    IEnumerator BoomTarget()
    {
        // Waits the start delay, then appears at the target point and hits at once.
        yield return startDelay;
        transform.position = targetPos;
        explosionEff.Play();
        myOrder.SendHit(target);
        StartCoroutine("FollowEnd");
    }

    IEnumerator FollowEnd()
    {
        // The one-second wait lets explosion effects play out before fire clears and the actor
        // counts as free.
        yield return delayEnd;
        fire = false;
    }

    // 프로텍트 고정
    void ProtectLoop()
    {        
        // The effect keeps playing until AttachBuffLoop stops it once loopTimer falls below zero.
        explosionEff.Play();
        StartCoroutine("AttachBuffLoop");
    }

    // 버프 1회 공격
    void BuffSimple()
    {
        explosionEff.Play();
        StartCoroutine("AttachBuffOnce");
    }

    IEnumerator AttachBuffOnce()
    {
        while (fire)
        {
            // Buffs stick to the target's child 0, while AttachTargetOnce and the lightning use
            // child 1.
            transform.position = target.transform.GetChild(0).position;
            if (explosionEff.isPlaying == false)
            {
                StartCoroutine("FollowEnd");
                break;
            }

            yield return fixDelay;
        }
    }

    IEnumerator AttachBuffLoop()
    {
        while (fire)
        {
            transform.position = target.transform.GetChild(0).position;
            // After the stop call, the actor waits for the particles to finish before it takes
            // itself off the target's SkillDefault loop list.
            if (loopTimer < 0)
            {
                explosionEff.Stop();
                if (explosionEff.isPlaying == false)
                {
                    target.GetComponent<SkillDefault>().RemoveLoopActor(this.gameObject);
                    StartCoroutine("FollowEnd");
                    break;
                }
            }
            else
            {
                loopTimer -= Time.deltaTime;
            }

            yield return fixDelay;
        }
    }

    void AttachSimple()
    {
        explosionEff.Play();
        StartCoroutine("AttachTargetOnce");
    }

    IEnumerator AttachTargetOnce()
    {
        // The hit is sent once at the start; the loop only keeps the effect on the target until it
        // finishes.
        myOrder.SendHit(target);
        while (fire)
        {
            transform.position = target.transform.GetChild(1).position;
            if (explosionEff.isPlaying == false)
            {
                StartCoroutine("FollowEnd");
                break;
            }

            yield return fixDelay;
        }
    }

    void SingleLightning()
    {
        // Moves to the target's aim point and links the bolt from the starter to the target.
        transform.position = target.transform.GetChild(1).position;
        bulletObj.GetComponent<LightningBolt>().SetLightning(starter, target);
        StartCoroutine("LightningAttack");
    }

    IEnumerator LightningAttack()
    {
        // hitNum is the number of strikes spaced about 0.3 s apart over loopTimer; with loopTimer
        // 1.5 that gives 5 strikes every 0.3 s. A loopTimer under 0.3 still gives one strike.
        int hitNum = (int)Mathf.Max(1, loopTimer / 0.3f);
        // Divides loopTimer evenly over the strikes: loopTimer 1.6 gives hitNum 5 and attackT
        // 0.32. Because aTimer starts at attackT, the first strike comes one interval after
        // launch, not at once.
        float attackT = loopTimer / hitNum;
        float aTimer = attackT;
        while (fire)
        {
            transform.position = target.transform.GetChild(1).position;

            // The last strike, when hitNum reaches 0, stops the bolt and ends the actor.
            if (aTimer < 0f)
            {
                aTimer = attackT;
                hitNum--;
                explosionEff.Play();
                myOrder.SendHit(target);
                if(hitNum == 0)
                {
                    bulletObj.GetComponent<LightningBolt>().StopLightning();
                    StartCoroutine("FollowEnd");
                    break;
                }
            }
            else
            {
                aTimer -= Time.deltaTime;
            }

            yield return fixDelay;
        }
    }

    void ChainLightning()
    {
        transform.position = target.transform.GetChild(1).position;
        bulletObj.GetComponent<LightningBolt>().SetLightning(starter, target);
        StartCoroutine("LightningAttack");
    }

    void HeadLoop()
    {

    }
}
