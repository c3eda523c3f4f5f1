/*
 * Runs one of a monster's three skill slots. Init picks the slot's skill id from MonsterParams,
 * loads and levels its parameters, creates the effect prefab in the shared effect container and
 * registers the slot icon. SkillPlay branches on the decoded type: an attack aimed at a player or
 * companion, or a buff aimed at a monster. It stores that target in fields that the damage and
 * heal coroutines read later, and those coroutines spread their ticks over the skill's duration on
 * one target or on everything inside impactRange. RunCoolTime starts a loop in which RunSkill
 * consults the parent MonsterFSM and then waits either the cooldown or a one-second retake before
 * checking again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillMonsterA : MonoBehaviour
{
    public enum SkillNum
    {
        SkillA,
        SkillB,
        SkillC
    }
    //공통
    public SkillNum skillNum;
    public int skillLev = 1;
    /// <summary>
    /// Slot number 1, 2 or 3 matching skillNum, passed to ActionSkillIcon.
    /// </summary>
    private int skNum;

    private MonsterParams myParams;    //자기자신의 파라메터
    private SkillParams mySParams;     //자기자신 스킬의 파라메터
    private GameObject myEffect;       //이펙트
    private GameObject effContainer;   //이펙트 컨테이너

    //버프
    List<GameObject> targets = new List<GameObject>();
    private GameObject curTarget;      //현재 타겟
    private MonsterParams targetParam; //타겟 파라메터

    //전투
    Collider[] colliders = new Collider[0];
    private GameObject curEnemy;       //현재 공격 대상
    /// <summary>
    /// Reusable one-element list, so that a fixed effect aimed at a single enemy can go through the
    /// list-based RunBuffEffect.
    /// </summary>
    List<GameObject> cEnemy = new List<GameObject>();
    private MonsterFSM driverFSM;      //타력부
    private PlayerParams enemyParam;   //타겟 파라메터
    private int actorCount;            //출력자수
    //공격
    private int dmgCount;
    //회복
    private int healCount;
    private int healAmount;

    //딜레이
    private WaitForSeconds delay;
    /// <summary>
    /// Built once in Init from coolTime and reused for every cooldown wait, so changing coolTime
    /// after Init has no effect.
    /// </summary>
    private WaitForSeconds coolDelay;
    /// <summary>
    /// Fixed one-second wait between RunSkill checks when the FSM's timing check returns false.
    /// </summary>
    private WaitForSeconds retakeDelay = new WaitForSeconds(1);

    //전투계산용 임시 변수
    int atkPower;
    int pHitStatus;

    //가지고 있는 스킬 파라메터 초기화
    public void Init(MonsterParams param)
    {
        // Init expects this component on a child of the monster: the FSM, the buff target list and
        // the icon component all come from the parent.
        driverFSM = transform.parent.GetComponent<MonsterFSM>();
        // The caster is the only entry, so buff effects are handed just the monster itself.
        targets.Add(transform.parent.gameObject);

        myParams = param;
        mySParams = GetComponent<SkillParams>();
        // The monster overload loads the row, splits type into type, typePart and typeDetail (213
        // gives 2, 1 and 3), then applies skillLev.
        switch (skillNum)
        {
            case SkillNum.SkillA:
                mySParams.InitParam(myParams.skillA, true, skillLev);
                skNum = 1;
                break;
            case SkillNum.SkillB:
                mySParams.InitParam(myParams.skillB, true, skillLev);
                skNum = 2;
                break;
            case SkillNum.SkillC:
                mySParams.InitParam(myParams.skillC, true, skillLev);
                skNum = 3;
                break;
        }

        //이펙트 프리팹 initialize
        effContainer = GameManager.instance.GetEffContainer();
        // Skills without a prefab name get no effect object; myEffect stays null, and SetEffect
        // checks the same condition before using it.
        if (mySParams.prefab != string.Empty)
        {
            // Loaded by name from Resources under Effect/skill; the instance is parented to the
            // shared effect container, not to the monster.
            myEffect = Instantiate(Resources.Load("Effect/skill/" + mySParams.prefab) as GameObject, effContainer.transform);

            //SkillAction 컨트롤러 초기화
            switch (skillNum)
            {
                case SkillNum.SkillA:
                    myEffect.GetComponent<SkillAction>().InitController(SkillAction.SlotType.MonsterSkillA, transform.parent.gameObject);
                    break;
                case SkillNum.SkillB:
                    myEffect.GetComponent<SkillAction>().InitController(SkillAction.SlotType.MonsterSkillB, transform.parent.gameObject);
                    break;
                case SkillNum.SkillC:
                    myEffect.GetComponent<SkillAction>().InitController(SkillAction.SlotType.MonsterSkillC, transform.parent.gameObject);
                    break;
            }
        }

        //스킬이펙트 아이콘 이니셜라이즈
        transform.parent.GetComponent<ActionSkillIcon>().InitSkillActionIcon(skNum, mySParams.id, mySParams.nameIndex);

        //쿨타임 초기화
        coolDelay = new WaitForSeconds(mySParams.coolTime);
    }

    //스킬을 플레이어와 전투시에 실행시켜준다
    public void SkillPlay(GameObject target)
    {
        // A null target does nothing, and the skill icon is not shown either.
        if (target == null) return;

        // type is already the hundreds digit left by TypeRefactory; any value other than 1 or Buff
        // only shows the icon.
        switch (mySParams.type)
        {
            // Attack targets are read as PlayerParams and buff targets as MonsterParams, so the
            // caller must pass an object of the matching side.
            case 1:         //전투형 스킬 발동
                curEnemy = target;
                enemyParam = target.GetComponent<PlayerParams>();
                AttackCalculrate();
                break;
            case SkillParams.SkillType.Buff:         //버프형 스킬 발동
                curTarget = target;
                targetParam = target.GetComponent<MonsterParams>();
                BuffCalculrate();
                break;
        }

        transform.parent.GetComponent<ActionSkillIcon>().ShowSkillAction(mySParams.id);
    }
    //--------------------attack--------------------
    //스킬 전투 진행시 필요한 데이터 계산 준비
    private void AttackCalculrate()
    {
        dmgCount = mySParams.count;
        // duration is in hundredths of a second and is split evenly over count hits; duration 300
        // and count 3 give a 1 s gap.
        delay = new WaitForSeconds(mySParams.duration * 0.01f / dmgCount);

        SetEffect();
    }

    //스킬에 이펙트 지정이 되어 있는 경우 이펙트 구동
    private void SetEffect()
    {
        if (mySParams.prefab != string.Empty)       //이펙트가 있는 경우 이펙트 출현
        {
            //전용 이펙트(버프)
            if (mySParams.type == SkillParams.SkillType.Buff)
            {
                myEffect.GetComponent<SkillAction>().RunBuffEffect(targets);
            }
            //고정형 전용 이펙트(특정 적에게 쏘는 비무장 형태의 이펙트)
            else if (mySParams.typeDetail == 3)
            {
                // Cleared first so the list holds only the current enemy.
                cEnemy.Clear();
                cEnemy.Add(curEnemy);
                myEffect.GetComponent<SkillAction>().RunBuffEffect(cEnemy);
            }
            //일반공격 형태 전용 이펙트
            else
            {
                //이펙트의 발사 준비 좌표를 가져온다
                //새로 만든 구조에서는 스킬이펙트 전용 액터가 존재하기 때문에 그 액터의 좌표를 스킬의 시작점으로 잡는다
                //액터의 구조가 더 간결해지고 수정이 편리해짐
                Vector3 startPos = transform.parent.GetChild(1).transform.position;

                myEffect.GetComponent<SkillAction>().RunEffect(curEnemy, startPos, false);
            }
        }
        //이펙트가 없을 경우엔 계산만 해준다
        else if (mySParams.type == 1 || mySParams.typeDetail == 9)
        {
            // With no effect, an attack (or the special typeDetail 9) starts its damage at once
            // with a single actor; a buff or heal deals none.
            PlayAttack(1);
        }
    }

    //공격계산을 처리해준다
    public void PlayAttack(int count)
    {
        // count must be at least 1 because both damage coroutines divide by it.
        actorCount = count;
        if (mySParams.impactRange == 0)
        {
            // Started by name so that StopCoroutine can use the same string; renaming the
            // coroutine method means changing these strings too.
            StartCoroutine("AttackPlay");
        }
        else
        {
            StartCoroutine("AttackGroupPlay");
        }
    }

    //단일 타격처리
    IEnumerator AttackPlay()
    {
        // Damage is the monster's AttackValue against the target's defense and element, scaled by
        // power percent and shared over count hits and actorCount actors. For example, 200 at
        // power 150 gives 300, and with count 3 and one actor each hit deals 100.
        int sAtkPower = myParams.AttackValue(enemyParam.defense, enemyParam.element, enemyParam.elementLev, enemyParam.atkType, enemyParam.armorReduce);
        sAtkPower = (int)(sAtkPower * mySParams.power * 0.01f);

        int tmpAtkPower = sAtkPower / mySParams.count / actorCount;
        if (tmpAtkPower < 1) tmpAtkPower = 1; //데미지 1이하 보정

        for (int i = 0; i < dmgCount; i++)
        {
            // Stops early once the target object is destroyed or marked dead; hits already dealt
            // stay.
            if (curEnemy == null || enemyParam.isDead)
            {
                break;
            }

            enemyParam.SetEnemyAttack(tmpAtkPower);
            // type 0 is shown through PlayerFSM; any other value is treated as a companion with
            // CompanionFSM.
            if (enemyParam.type == 0)
            {
                curEnemy.GetComponent<PlayerFSM>().ShowDamage(tmpAtkPower, pHitStatus);
            }
            else
            {
                curEnemy.GetComponent<CompanionFSM>().ShowDamage(tmpAtkPower, pHitStatus);
            }
            SoundManager.instance.PlayEnemyAttack();

            yield return delay;
        }
    }

    //적을 끌어당김 (멜픽시)
    public void PullingAlliance(Vector3 cPos, float range)
    {
        // Every living Enemy-tagged collider within range of cPos gets SetAggressive(false,
        // false); this overwrites the shared colliders array.
        colliders = Physics.OverlapSphere(cPos, range);
        foreach (Collider col in colliders)
        {
            if (col.tag == "Enemy")
            {
                if (col.gameObject.GetComponent<MonsterParams>().isDead) continue;
                col.gameObject.GetComponent<MonsterFSM>().SetAggressive(false, false);
            }
        }
    }

    //군단 공격 처리
    IEnumerator AttackGroupPlay()
    {
        // A target destroyed before the coroutine starts ends it without any hit.
        if (curEnemy == null)
        {
            StopCoroutine("AttackGroupPlay");
            yield break;
        }
        // The centre is sampled once, so the area stays where the enemy stood at the start even if
        // it moves between ticks.
        Vector3 curEnemyPos = curEnemy.transform.position;

        for (int i = 0; i < dmgCount; i++)
        {
            // impactRange is in tenths of a metre, so 30 gives a 3 m radius; the sphere is
            // rescanned every tick, so units that enter or leave between ticks are hit or missed
            // accordingly.
            colliders = Physics.OverlapSphere(curEnemyPos, mySParams.impactRange * 0.1f);
            foreach (Collider col in colliders)
            {
                if (col.tag == "Player" || col.tag == "Companion")
                {
                    if (col.gameObject.GetComponent<PlayerParams>().isDead) continue;
                    // enemyParam is overwritten for each unit hit, so after the loop it refers to
                    // the last unit hit rather than the original target.
                    enemyParam = col.gameObject.GetComponent<PlayerParams>();
                    int sAtkPower = myParams.AttackValue(enemyParam.defense, enemyParam.element, enemyParam.elementLev, enemyParam.atkType, enemyParam.armorReduce);
                    sAtkPower = (int)(sAtkPower * mySParams.power * 0.01f);

                    int tmpAtkPower = sAtkPower / mySParams.count / actorCount;
                    if (tmpAtkPower < 1) tmpAtkPower = 1; //데미지 1이하 보정

                    col.gameObject.GetComponent<PlayerParams>().SetEnemyAttack(tmpAtkPower);
                    if (enemyParam.type == 0)
                    {
                        col.gameObject.GetComponent<PlayerFSM>().ShowDamage(tmpAtkPower, pHitStatus);
                    }
                    else
                    {
                        col.gameObject.GetComponent<CompanionFSM>().ShowDamage(tmpAtkPower, pHitStatus);
                    }
                    SoundManager.instance.PlayEnemyAttack();
                }
            }

            yield return delay;
        }
    }

    //--------------------buff--------------------
    //스킬 버프 진행시 필요한 데이터 계산 준비
    private void BuffCalculrate()
    {
        //버프 계산
        if (mySParams.typePart == 1)
        {
            //회복
            if (mySParams.typeDetail == 1)
            {
                //지속시간을 몇번 나눠 회복할 것인가를 계산
                int hAmount = myParams.HealValue();
                // The heal is HealValue scaled by power percent and split into count ticks of at
                // least 1 HP each; HealValue 500 at power 120 gives 600, and count 4 gives 150 per
                // tick.
                hAmount = (int)(hAmount * mySParams.power * 0.01f);
                healCount = mySParams.count;
                healAmount = hAmount/ healCount;
                if (healAmount < 1) healAmount = 1; //데미지 1이하 보정
                delay = new WaitForSeconds(mySParams.duration * 0.01f / healCount);

                //군단 버프나 단일 버프냐에 따라 실행 방식을 달리함
                if (mySParams.impactRange == 0)
                {
                    StartCoroutine("HealPlay");
                }
                else
                {
                    StartCoroutine("HealGroupPlay");
                }
            }
            //특수 스킬의 경우 아래 구문은 먹지 않는다.
        }
        else
        {
            //특수
            if (mySParams.typeDetail == 9)
            {
                // typeDetail 9 only prepares dmgCount and copies the buff target into curEnemy; no
                // buff or heal is applied here.
                dmgCount = mySParams.count;
                curEnemy = curTarget;
            }
            //단일 버프
            else if (mySParams.impactRange == 0)
            {
                BuffSingle();
            }
            //군단 버프
            else
            {
                BuffGroup();
            }
        }

        // Runs for every buff branch, after any heal coroutine has already been started.
        SetEffect();
    }

    //단일 회복 처리
    IEnumerator HealPlay()
    {
        for (int i = 0; i < healCount; i++)
        {
            // The remaining ticks stop when the single target dies; healing already applied stays.
            if (targetParam.isDead)
            {
                StopCoroutine("HealPlay");
                break;
            }

            targetParam.HealHP(healAmount);
            curTarget.GetComponent<MonsterFSM>().ShowDamage(healAmount, 10); //Normal : 10

            yield return delay;
        }
    }

    //군단 회복 처리
    IEnumerator HealGroupPlay()
    {
        // Only the chosen target's death is checked, and only before the first tick; later ticks
        // keep healing around its starting position.
        if (targetParam.isDead)
        {
            StopCoroutine("HealGroupPlay");
            yield break;
        }
        Vector3 curtargetPos = curTarget.transform.position;

        for (int i = 0; i < healCount; i++)
        {
            // Rescanned each tick like AttackGroupPlay, healing each living Enemy-tagged collider
            // inside the radius.
            colliders = Physics.OverlapSphere(curtargetPos, mySParams.impactRange * 0.1f);
            foreach (Collider col in colliders)
            {
                if (col.tag == "Enemy")
                {
                    if (col.gameObject.GetComponent<MonsterParams>().isDead) continue;
                    col.gameObject.GetComponent<MonsterParams>().HealHP(healAmount);
                    col.gameObject.GetComponent<MonsterFSM>().ShowDamage(healAmount, 10); //Normal : 10
                }
            }

            yield return delay;
        }
    }

    //단일 버프
    private void BuffSingle()
    {
        // typeDetail, power and duration go to the FSM unchanged; MonsterFSM.SetBuff decides what
        // they do.
        curTarget.GetComponent<MonsterFSM>().SetBuff(mySParams.typeDetail, mySParams.power, mySParams.duration);
    }

    //군단 버프
    private void BuffGroup()
    {
        // Nothing is applied if the chosen target is already dead, even if other monsters are in
        // range.
        if (targetParam.isDead) return;

        Vector3 curTargetPos = curTarget.transform.position;
        colliders = Physics.OverlapSphere(curTargetPos, mySParams.impactRange * 0.1f);
        foreach (Collider col in colliders)
        {
            if (col.tag == "Enemy")
            {
                if (col.gameObject.GetComponent<MonsterParams>().isDead) continue;
                col.gameObject.GetComponent<MonsterFSM>().SetBuff(mySParams.typeDetail, mySParams.power, mySParams.duration);
            }
        }
    }

    //스킬 실행 명령문-------------------
    //버프형 스킬 준비시에는 전투 쿨타임과 리테이크를 구분하여 실행시킨다
    //스킬 발동시
    public void RunCoolTime()
    {
        // Attacks always wait the cooldown; buffs wait it only when typePart is 3, and otherwise
        // use the one-second retake.
        if (mySParams.type == 1)
        {
            StartCoroutine("WaitCoolTime");
        }
        else if (mySParams.type == SkillParams.SkillType.Buff)
        {
            if (mySParams.typePart == 3)
            {
                StartCoroutine("WaitCoolTime");
            }
            else
            {
                StartCoroutine("WaitRetakeTime");
            }
        }
    }
    //쿨타임 체크
    IEnumerator WaitCoolTime()
    {
        yield return coolDelay;
        RunSkill();
    }
    //리테이크 타임 체크
    IEnumerator WaitRetakeTime()
    {
        //델리는 1초로 정해놓음
        yield return retakeDelay;
        RunSkill();
    }

    //스킬 실행시
    void RunSkill()
    {
        //사망시 스킬 중단(리테이크 방식)
        if (myParams == null|| myParams.isDead)
        {
            return;
        }

        // When SkillTimingCheck returns true the full cooldown follows, otherwise the one-second
        // retake. Either way RunSkill runs again, so the loop ends only when the monster dies or
        // myParams is null.
        if (driverFSM.SkillTimingCheck(skillNum, mySParams.type, mySParams.typePart, mySParams.typeDetail, mySParams.distance))
        {
            StartCoroutine("WaitCoolTime");
        }
        else
        {
            StartCoroutine("WaitRetakeTime");
        }
    }
}
