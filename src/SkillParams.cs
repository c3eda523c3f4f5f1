using UnityEngine;

/// <summary>
/// Values of one skill, filled from the skill table and then adjusted for skillLev.
/// </summary>
public class SkillParams : MonoBehaviour
{
    public int id;
    public string sName;          //스킬명
    public int nameIndex;         //스킬명 인덱스(로컬라이저용)
    public int cmtIndex;          //스킬설명 인덱스(로컬라이저용)
    public int type;              //스킬 타입 1 전투형 , 2 버프형
    public static class SkillType { public const int Buff = 2; }  //type 비교용: 버프형(2)
    public int typePart;          //버프 파트 1 회복 , 2 손상
    public int typeDetail;        //버프 속성(스펙 참조)
    public int castTime;          //스킬 캐스팅 시간(0.01초)
    public int distance;          //스킬거리 단위(0.05m)
    public int impactRange;       //스킬영향범위 단위(0.1m)
    public int power;             //스킬파워(%)(데미지 or 회복량)
    public int minPower;          //스킬파워(%)(데미지 or 회복량) 최소강화
    public int maxPower;          //스킬파워(%)(데미지 or 회복량) 최대강화
    public int count;             //스킬 타격 횟수(n초간 공격),표시 간격에 관여한다
    public int coolTime;          //쿨타임(초)
    public int duration;          //버프 효과 지속시간(0.01초)
    public int minDuration;       //버프 효과 지속시간(0.01초) 최소강화
    public int maxDuration;       //버프 효과 지속시간(0.01초) 최대강화
    public int dCount;            //중첩 경감 횟수
    public int dMinP;             //범위별 수치 경감량(%) 최소강화
    public int dMaxP;             //범위별 수치 경감량(%) 최대강화
    public int dPower;            //범위별 수치 경감량(%)
    public int dMinD;             //범위별 지속 경감량(%) 최소강화
    public int dMaxD;             //범위별 지속 경감량(%) 최대강화
    public int dDuration;         //범위별 지속 경감량(%)
    public Sprite icon;           //아이콘(스프라이트)
    public string prefab;         //이펙트(프리팹)
    public bool motionFirst;      //이펙트 선후관계(true 모션재생 후 이펙트 발생, false 이펙트 발생 후 모션재생)
    public bool autoLock = false; //기본 전투시 자동 타겟 여부

    //스킬 레벨
    public int skillLev = 1;

    //스킬 class 초기화(로비용)
    public void InitLobyParam(int _id, int lev)
    {
        // id 0 marks an empty slot. Only id is reset, and all other fields keep their old values.
        if (_id == 0)
        {
            id = 0;
            return;
        }
        skillLev = lev;

        // The lobby version does not split type, so type stays the raw table code and
        // typePart/typeDetail are left as they were.
        SkillManager.instance.LoadSkillParamsFromCSV(_id, this);

        //레벨보정 계산
        SetLevel();
    }

    //스킬 class 초기화
    public void InitParam(int skillID, int lev)
    {
        if (skillID == 0)
        {
            id = 0;
            return;
        }
        skillLev = lev;

        SkillManager.instance.LoadSkillParamsFromCSV(skillID, this);

        //레벨보정 계산
        SetLevel();

        //타입 리팩토링
        TypeRefactory();

        // Requires a SkillSlot on the same object, which is initialised 0.1 s later.
        Invoke("InitSlot", 0.1f);
    }

    //레벨보정 계산
    private void SetLevel()
    {
        //만렙은 그냥 맥스수치
        if (skillLev == 10)
        {
            power = maxPower;
            duration = maxDuration;
            dPower = dMaxP;
            dDuration = dMaxD;
        }
        else
        {
            // Mathf.Lerp clamps t, so levels below 1 give the minimum and levels above 10 give 85%
            // of the maximum.
            power = (int)Mathf.Lerp(minPower, maxPower * 0.85f, (skillLev - 1) / 8f);
            duration = (int)Mathf.Lerp(minDuration, maxDuration * 0.85f, (skillLev - 1) / 8f);
            dPower = (int)Mathf.Lerp(dMinP, dMaxP * 0.85f, (skillLev - 1) / 8f);
            dDuration = (int)Mathf.Lerp(dMinD, dMaxD * 0.85f, (skillLev - 1) / 8f);
        }
    }

    //스킬 class 초기화(몬스터용)
    public void InitParam(int skillID, bool mon, int lev)
    {
        // The monster version splits type before SetLevel and schedules no slot init.
        SkillManager.instance.LoadSkillParamsFromCSV(skillID, this);

        //타입 리팩토링
        TypeRefactory();

        //레벨보정 계산
        skillLev = lev;
        SetLevel();
    }

    //type 값을 type1,2,3으로 쪼갠다 type 2는 버프형일 경우 회복(1), 손상(2) 구분을 위해 분리한다. type3는 세세분화
    private void TypeRefactory()
    {
        // Example: 213 gives type 2, typePart 1, typeDetail 3. Run it only once per load, because
        // a second call would split the already-reduced type.
        typeDetail = type % 10;
        typePart = (type / 10) % 10;
        type /= 100;
    }

    //슬롯 초기화를 기다림
    void InitSlot()
    {
        GetComponent<SkillSlot>().InitSlot();
    }
}
