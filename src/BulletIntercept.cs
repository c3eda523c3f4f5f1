/*
 * Drives one skill projectile or effect from launch to finish. InitActor stores the issuing
 * SkillAction and binds a movement routine for moveType into moveAction. RunAction then records
 * the target and its aim point, sets fire, shows the bullet visual and calls that routine. Each
 * routine starts a coroutine that steps the object every physics tick, reports hits through
 * SendHit on the SkillAction, and ends by starting FollowEnd. FollowEnd clears fire a second
 * later. InitActor has to run before RunAction, because moveAction stays null until SetMoveType
 * assigns it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletIntercept : MonoBehaviour
{
    delegate void MoveAction();

    /// <summary>
    /// Assigned only in SetMoveType and called once per RunAction.
    /// </summary>
    private MoveAction moveAction;
    public BulletType bulletType;
    public MoveType moveType;

    /// <summary>
    /// Aim point for FollowPos, PiercingTarget, InterceptTarget and BoomTarget. The straight-line
    /// routines treat exactly Vector3.zero as having no destination and end on their first step.
    /// </summary>
    private Vector3 targetPos = Vector3.zero;
    private GameObject target;
    private GameObject starter;
    private SkillAction myOrder;
    private SkillAction.ActorType actorType;

    /// <summary>
    /// Slerp factor per second, scaled by rotAdditive. With rotSpeed 30 and a tick of 0.02 s, the
    /// first turn uses t = 0.6.
    /// </summary>
    public int rotSpeed = 30;
    public float rotWeight = 0f;
    public float moveSpeed = 3f;
    /// <summary>
    /// Distance in world units within which the object counts as having arrived.
    /// </summary>
    float actionRange = 0.1f;
    [System.NonSerialized]
    public bool fire = false;
    public float startDelayTime = 0f;
    private WaitForSeconds startDelay;
    [System.NonSerialized]
    public float loopTimer = 0f;
    bool linear = false;
    /// <summary>
    /// Cached yield instructions, reused every step so the loops create no new wait objects.
    /// </summary>
    WaitForFixedUpdate fixDelay = new WaitForFixedUpdate();
    WaitForSeconds delayEnd = new WaitForSeconds(1f);

    public ParticleSystem bulletEff;
    public GameObject bulletObj;
    /// <summary>
    /// FollowTarget indexes this by hitNum - 2, so it needs at least maxHitNum - 1 entries.
    /// </summary>
    List<GameObject> multyHitEff = new List<GameObject>();
    int maxHitNum = 1;

    public GameObject interceptor;
    List<GameObject> interceptors = new List<GameObject>();
    /// <summary>
    /// Yaw offsets in degrees for six diffusion slots. DiffusionCalculate wraps actorNum into 0..5
    /// before indexing.
    /// </summary>
    int[] difAngles = { -90, 90, -60, 60, -30, 30 };
    int actorNum = 0;
    public ParticleSystem explosionEff;

    public enum BulletType
    {
        Particle,
        Mesh,
        None,
    }

    public enum MoveType
    {
        DefaultFollower,
        Skyfall,
        Straight,
        Diffusion,
        TimeBoom,
        BuffOnce,
        BuffLoop,
        Lightning,
        Intercept
    }

    void Start()
    {
        // Built once here. BoomTarget waits this long, and a later change to startDelayTime is not
        // picked up.
        startDelay = new WaitForSeconds(startDelayTime);

        switch (bulletType)
        {
            case BulletType.Mesh:
                // Mesh bullets stay hidden until RunAction shows them.
                bulletObj.SetActive(false);
                break;
            default:
                break;
        }
    }

    public void InitActor(SkillAction order)
    {
        myOrder = order;
        SetMoveType();
    }

    /// <summary>
    /// Each move type binds its helper; the unlisted helpers (PiercingCal, ForwardCal,
    /// ChainLightning) are bound to none.
    /// </summary>
    void SetMoveType()
    {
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
            case MoveType.Intercept:
                moveAction = InterceptCal;
                break;
            
        }
    }

    public void RunAction(GameObject obj)
    {
        target = obj;
        // Child 1 of the target serves as its aim point throughout, so the target needs at least
        // two children or GetChild throws.
        targetPos = target.transform.GetChild(1).position;
        fire = true;

        switch (bulletType)
        {
            case BulletType.Particle:
                bulletEff.Play();
                break;
            case BulletType.Mesh:
                bulletObj.SetActive(true);
                break;
        }
        // Each bound routine only sets the rotation or position and starts its coroutine, so this
        // returns at once.
        moveAction();
    }


    /// <summary>
    /// Homing loop. It turns toward the target every 0.1 s and moves forward each tick. On arrival
    /// it either plays a multi-hit effect and flies on, or, on the last hit, explodes and ends.
    /// hitNum starts at maxHitNum and counts the hits left.
    /// </summary>
    IEnumerator FollowTarget()
    {
        int hitNum = maxHitNum;
        // Set after a non-final hit, so the bullet flies through before it can hit again. Cleared
        // once it is outside actionRange.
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
            
            // Turning happens at most every 0.1 s. The Slerp factor uses only this tick's
            // deltaTime, not the 0.1 s that has passed.
            if (rotTimer>0.1f)
            {
                rotTimer = 0f;
                Vector3 targetDir = GetStartDir();
                Quaternion lookRotation = Quaternion.LookRotation(targetDir);
                transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, rotSpeed * rotAdditive * Time.deltaTime);
                // The turn rate rises with each turn, so a bullet circling its target eventually
                // closes in.
                rotAdditive += rotWeight;
            }
            rotTimer += Time.deltaTime;

            float fDistance = Vector3.Distance(transform.position, target.transform.GetChild(1).position);
            if (fDistance > actionRange)
            {
                transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
                // 중첩 히트 해제
                if (hitOverlap)
                {
                    hitOverlap = false;
                    // A non-linear chain actor picks its next target, within 3 units, only after
                    // it has left the one it hit.
                    if ((!linear) && (actorType == SkillAction.ActorType.TargetChain))
                        target = GameManager.instance.SelectNextTarget(gameObject, 3f);
                }
            }
            else
            {
                // 현재 타겟에게 중첩 히트
                if (hitOverlap)
                {
                    // A random yaw from -180 to 180 degrees scatters the bullet away from the
                    // target it just hit.
                    if (!linear)
                        transform.rotation = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
                    transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
                }
                // 타겟 타격
                else if (hitNum > 1)
                {
                    // Effects are used from the end of the list downward. hitNum 3 plays index 1,
                    // then hitNum 2 plays index 0.
                    multyHitEff[hitNum - 2].transform.position = transform.position;
                    multyHitEff[hitNum - 2].GetComponent<ParticleSystem>().Play();
                    hitNum--;
                    // A dead target ends the bullet before SendHit, so no hit is sent to it,
                    // though the effect has already played.
                    if (target.GetComponent<MonsterParams>().isDead)
                    {
                        DeleteBullet();
                        StartCoroutine("FollowEnd");
                        break;
                    }
                    rotAdditive = 1f;
                    // A negative timer holds off the next turn until 0.4 s after the hit.
                    rotTimer = -0.3f;
                    hitOverlap = true;

                    myOrder.SendHit(target);

                    // 직진형 타겟지정
                    if ((actorType == SkillAction.ActorType.TargetChain) && (linear))
                    {
                        // A linear chain actor switches target right at the hit, not after it
                        // flies clear.
                        target = GameManager.instance.SelectNextTarget(gameObject, 3f);
                    }
                }
                else // 최종 타겟 타격 | 종료
                {
                    // The last hit hides the bullet, plays the explosion and sends the hit to the
                    // object.
                    DeleteBullet();
                    explosionEff.Play();
                    myOrder.SendHit(target);

                    StartCoroutine("FollowEnd");
                    break;
                }
            }

            yield return fixDelay;
        }
    }

    /// <summary>
    /// Homes the same way as FollowTarget, but toward the fixed targetPos. It sends a single hit to
    /// that position on arrival. If the target object is gone, the bullet ends with no hit.
    /// </summary>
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

            if (rotTimer > 0.1f)
            {
                rotTimer = 0f;
                Vector3 targetDir = GetStartDirPos();
                Quaternion lookRotation = Quaternion.LookRotation(targetDir);
                transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, rotSpeed * rotAdditive* Time.deltaTime);
                rotAdditive += rotWeight;
            }
            rotTimer += Time.deltaTime;

            float fDistance = Vector3.Distance(transform.position, targetPos);
            if (fDistance > actionRange)
            {
                transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
            }
            else
            {
                DeleteBullet();
                explosionEff.Play();
                myOrder.SendHit(targetPos);

                StartCoroutine("FollowEnd");
                break;
            }
            yield return fixDelay;
        }
    }


    /// <summary>
    /// Flies straight toward targetPos and sends a position hit at its current spot every 0.5 s. It
    /// ends on arrival without a final hit. The timer does not advance on the tick that fires, so
    /// the interval is a little over 0.5 s.
    /// </summary>
    IEnumerator PiercingTarget()
    {
        float piercingTimer = 0f;

        while (fire)
        {
            if (targetPos == Vector3.zero)
            {
                DeleteBullet();
                StartCoroutine("FollowEnd");
                break;
            }

            if (piercingTimer > 0.5f)
            {
                piercingTimer = 0f;
                myOrder.SendHit(transform.position);
            }
            else piercingTimer += Time.deltaTime;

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

    /// <summary>
    /// Flies straight like PiercingTarget. Every 0.5 s it asks GameManager for nearby targets
    /// within 3 units and launches idle interceptors at them from this object's position.
    /// </summary>
    IEnumerator InterceptTarget()
    {
        float interceptTimer = 0f;
        List<GameObject> iTargets = new List<GameObject>();

        while (fire)
        {
            if (targetPos == Vector3.zero)
            {
                DeleteBullet();
                StartCoroutine("FollowEnd");
                break;
            }

            if (interceptTimer > 0.5f)
            {
                interceptTimer = 0f;
                int remaining = 0;
                // At most 3 targets are used. remaining counts down, so targets are given from the last
                // chosen one backward; if the list is empty, it becomes -1 and iTargets[-1] throws.
                iTargets = GameManager.instance.SelectChainTarget(gameObject, 3f);
                if (iTargets.Count > 3)
                    remaining = 3;
                else
                    remaining = iTargets.Count;

                // Interceptors that are still firing are skipped, so fewer shots than that may launch
                // when the pool is busy.
                for(int i = 0; i < interceptors.Count; i++)
                {
                    if (interceptors[i].GetComponent<BulletAction>().fire)
                        continue;

                    remaining -= 1;
                    interceptors[i].transform.position = transform.position;
                    interceptors[i].GetComponent<BulletAction>().RunAction(iTargets[remaining], 0, false);
                    // Stops once each chosen target has been given an interceptor.
                    if (remaining == 0)
                        break;
                }
            }
            else interceptTimer += Time.deltaTime;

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

    /// <summary>
    /// Hides only the visual. The object and its loop stay alive until FollowEnd clears fire. None
    /// bullets fall into the default case, so bulletObj has to be assigned for them too.
    /// </summary>
    void DeleteBullet()
    {
        switch (bulletType)
        {
            case BulletType.Particle:
                bulletEff.Stop();
                break;
            default:
                bulletObj.SetActive(false);
                break;
        }
    }

    Vector3 GetStartDir()
    {
        // Runs from this object's first child to the target's second child. The vector is not
        // normalized, which only its direction needs for LookRotation.
        return target.transform.GetChild(1).position - transform.GetChild(0).position;
    }

    Vector3 GetStartDirPos()
    {
        return targetPos - transform.GetChild(0).position;
    }

    void DefaultFollowCal()
    {
        StartCoroutine("FollowTarget");
    }

    void DiffusionCalculate()
    {
        Vector3 lookDir = GetStartDir();

        // Wraps the slot into 0..5, so 7 becomes 1 and difAngles is not overrun.
        if (actorNum > 5)
        {
            actorNum = actorNum % 6;
        }

        // Starts facing away from the target, turned by the slot angle (slot 0 turns -90 degrees).
        // FollowTarget then curves it back in.
        transform.rotation = Quaternion.LookRotation(lookDir * -1) * Quaternion.Euler(0, difAngles[actorNum], 0);

        StartCoroutine("FollowTarget");
    }

    void StraightCal()
    {
        Vector3 startDir = GetStartDir();
        transform.rotation = Quaternion.LookRotation(startDir);
        StartCoroutine("FollowTarget");
    }

    void PiercingCal()
    {
        Vector3 startDir = GetStartDir();
        // The vertical part is set to zero, so the forward direction lies flat.
        startDir.y = 0;
        transform.rotation = Quaternion.LookRotation(startDir);
        targetPos = transform.position + transform.forward*10f;
        StartCoroutine("PiercingTarget");
    }

    void InterceptCal()
    {
        Vector3 startDir = GetStartDir();
        startDir.y = 0;
        transform.rotation = Quaternion.LookRotation(startDir);
        // Fixed end point 10 units ahead along the flattened direction.
        targetPos = transform.position + transform.forward * 10f;
        StartCoroutine("InterceptTarget");
    }

    void ForwardCal()
    {
        Vector3 startDir = GetStartDir();

        // Distance to the aim point that RunAction stored. It is reused as both the search radius
        // and the flight length.
        float distance = Vector3.Distance(transform.position, targetPos);

        // Adds a random yaw spread of up to 45 degrees either side.
        transform.rotation = Quaternion.LookRotation(startDir) * Quaternion.Euler(0, Random.Range(-45f, 45f), 0);

        target = GameManager.instance.SelectNextTarget(gameObject, distance);

        if (target != null)
        {
            StartCoroutine("FollowTarget");
        }
        else
            StartCoroutine(SearchTarget(distance));
    }

    /// <summary>
    /// Flies straight for dist units to a pass point, then looks for a target within 3 units. It
    /// homes on one if found and otherwise ends.
    /// </summary>
    IEnumerator SearchTarget(float dist)
    {
        Vector3 passPoint = transform.position + transform.forward * dist;
        while (fire)
        {
            float fDistance = Vector3.Distance(transform.position, passPoint);
            if (fDistance > actionRange)
            {
                transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
            }
            else
            {
                target = GameManager.instance.SelectNextTarget(gameObject, 3f);
                if (target == null)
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

    void FallCalculate()
    {
        // Starts 5 units above and up to 3 units to either side, then aims at the target and homes
        // on the fixed targetPos.
        transform.position = transform.position + Vector3.up * 5 + Vector3.right * Random.Range(-3f, 3f);
        Vector3 startDir = GetStartDir();
        transform.rotation = Quaternion.LookRotation(startDir);

        StartCoroutine("FollowPos");
    }

    void TimeBoom()
    {
        StartCoroutine("BoomTarget");
    }

    /// <summary>
    /// Waits startDelayTime, then jumps straight to the stored aim point and hits the target object
    /// in one step, with no flight between.
    /// </summary>
    IEnumerator BoomTarget()
    {
        yield return startDelay;
        transform.position = targetPos;

        explosionEff.Play();
        myOrder.SendHit(target);

        StartCoroutine("FollowEnd");
    }

    IEnumerator FollowEnd()
    {
        // Keeps fire true for one more second after the visual is hidden or the effect ends.
        yield return delayEnd;
        fire = false;
    }

    void ProtectLoop()
    {
        explosionEff.Play();
        StartCoroutine("AttachTargetLoop");
    }

    void BuffSimple()
    {
        explosionEff.Play();
        StartCoroutine("AttachTargetOnce");
    }

    /// <summary>
    /// Follows the target's first child each tick until the effect stops playing by itself, then
    /// ends.
    /// </summary>
    IEnumerator AttachTargetOnce()
    {
        while (fire)
        {
            transform.position = target.transform.GetChild(0).position;
            if (!explosionEff.isPlaying)
            {
                StartCoroutine("FollowEnd");
                break;
            }
            yield return fixDelay;
        }
    }

    /// <summary>
    /// Follows the target while counting loopTimer down. Once it is below zero, Stop is called
    /// every tick until isPlaying is false. Then the object deregisters from the target's
    /// SkillDefault and ends.
    /// </summary>
    IEnumerator AttachTargetLoop()
    {
        while (fire)
        {
            transform.position = target.transform.GetChild(0).position;
            if (loopTimer < 0f)
            {
                explosionEff.Stop();
                if (!explosionEff.isPlaying)
                {
                    target.GetComponent<SkillDefault>().RemoveLoopActor(this.gameObject);
                    StartCoroutine("FollowEnd");
                    break;
                }
            }
            else loopTimer -= Time.deltaTime;
            
            
            yield return fixDelay;
        }
    }

    /// <summary>
    /// Moves to the target's aim point and draws the bolt from starter to target. LightningAttack
    /// then deals the hits.
    /// </summary>
    void SingleLightning()
    {
        transform.position = target.transform.GetChild(1).position;
        bulletObj.GetComponent<LightningBolt>().SetLightning(starter,target);
        StartCoroutine("LightningAttack");
    }

    IEnumerator LightningAttack()
    {
        // Splits loopTimer into hits about 0.3 s apart, e.g. 1.0 gives 3 hits 0.333 s apart. A
        // loopTimer under 0.3 still gives one hit.
        int hitNum = (int)Mathf.Max(1, loopTimer / 0.3f);
        float attackT = loopTimer / hitNum;
        // The first hit comes after one full interval, not at once.
        float aTimer = attackT;
        while (fire)
        {
            // Stays on the target's aim point every tick, so the hits land where the target is.
            transform.position = target.transform.GetChild(1).position;
            if (aTimer < 0f)
            {
                aTimer = attackT;
                hitNum--;
                explosionEff.Play();
                myOrder.SendHit(target);

                // Removes the bolt and ends after the last hit.
                if (hitNum == 0)
                {
                    bulletObj.GetComponent<LightningBolt>().StopLightning();
                    StartCoroutine("FollowEnd");
                    break;
                }
            }
            else aTimer -= Time.deltaTime;

            yield return fixDelay;
        }
    }

    void ChainLightning()
    {
        transform.position = target.transform.GetChild(1).position;
        bulletObj.GetComponent<LightningBolt>().SetLightning(starter,target);
        StartCoroutine("LightningAttack");
    }

    void HeadLoop()
    {
    }
}
