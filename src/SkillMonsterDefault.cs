using System.Collections;
using UnityEngine;

/// <summary>
/// Basic attack, split into atkCount hits spread over one second.
/// </summary>
public class SkillMonsterDefault : MonoBehaviour
{
    private MonsterParams myParams;    //자기자신의 파라메터
    private GameObject myEffect;       //이펙트

    private GameObject curTarget;      //현재 타겟
    private PlayerParams enemyParam;   //타겟 파라메터

    private int atkCount;              //공격횟수
    private int actorCount;            //출력자수
    private int dmgCount;              //출력횟수

    //딜레이
    private WaitForSeconds delay;

    //전투계산용 임시 변수
    int atkPower;
    int mHitStatus;

    //가지고 있는 스킬 파라메터 초기화
    public void Init(MonsterParams param)
    {
        //스테이터스 설정
        myParams = param;
        atkCount = myParams.atkCount;
        // Example: atkCount 4 gives 0.25 s between hits.
        delay = new WaitForSeconds(1f / atkCount);
    }

    //이펙트 이니셜라이저
    public void InitEffector(GameObject obj)
    {
        myEffect = obj;
    }

    /// <summary>
    /// Must be called before PlayAttack, because it stores the target and power that the coroutine
    /// reads.
    /// </summary>
    public void SetDefaultAttack(int atkP, int hitStatus, GameObject target)
    {
        curTarget = target;
        enemyParam = target.GetComponent<PlayerParams>();

        atkPower = atkP;
        mHitStatus = hitStatus;
        SetEffect();
    }

    //스킬에 이펙트 지정이 되어 있는 경우 이펙트 구동
    private void SetEffect()
    {
        //이펙트의 발사 준비 좌표를 가져온다
        //새로 만든 구조에서는 스킬이펙트 전용 액터가 존재하기 때문에 그 액터의 좌표를 스킬의 시작점으로 잡는다
        //액터의 구조가 더 간결해지고 수정이 편리해짐 = 꼬임현상 방지
        Vector3 startPos = transform.GetChild(1).transform.position;

        // myEffect must already be set through InitEffector.
        myEffect.GetComponent<SkillAction>().RunEffect(curTarget, startPos, false);
    }

    //공격계산을 처리해준다
    public void PlayAttack(int count)
    {
        actorCount = count;
        StartCoroutine("DefaultCastAttackPlay");
    }

    //단일 타격처리
    IEnumerator DefaultCastAttackPlay()
    {
        // Every hit deals the full atkPower / actorCount, truncated, with no minimum. Example: 90
        // with 2 actors is 45 on each of atkCount hits. actorCount 0 throws.
        int tmpAtkPower = atkPower / actorCount;

        for (int i = 0; i < atkCount; i++)
        {
            if (curTarget == null || enemyParam.isDead)
            {
                StopCoroutine("DefaultCastAttackPlay");
                break;
            }


            //배리어 체크
            if (enemyParam.barrierHp > 0) //0이상일 경우 배리어 표시
            {
                if (enemyParam.type == 0)
                {
                    curTarget.GetComponent<PlayerFSM>().ShowDamage(-1, -1);
                }
                else
                {
                    curTarget.GetComponent<CompanionFSM>().ShowDamage(-1, -1);
                }
            }
            else
            {
                if (enemyParam.type == 0)
                {
                    curTarget.GetComponent<PlayerFSM>().ShowDamage(tmpAtkPower, mHitStatus);
                }
                else
                {
                    curTarget.GetComponent<CompanionFSM>().ShowDamage(tmpAtkPower, mHitStatus);
                }
                SoundManager.instance.PlayEnemyAttack();
            }
            enemyParam.SetPlayerAttack(tmpAtkPower);

            yield return delay;
        }
    }
}
