/*
 * Runs a timed cast for a player or companion. SetCasting starts it, and Update calls CastTimeCal
 * each frame while isCast is set, filling CastBar from 0 to 1. When the timer runs out, the bar is
 * reset, the owner's FSM gets CastOver and the action chosen by sType is played. If the caster
 * dies or a required target disappears, InitCastBar cancels the cast and also resets the FSM's
 * cast state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CastController : MonoBehaviour
{
    private PlayerParams myParams;
    private int sType;
    private int slotNum;
    private int curNum;
    private List<int> slotNums = new List<int>();
    private bool isTargetSkill;
    public GameObject curTarget;

    private int defaultAtkCount;
    private float defaultAtkFrequency;

    private int mHitStatus;

    public Image CastBar;
    private float castTime;
    private float timer;
    private bool isCast;

    public ParticleSystem castEff;

    private void Start()
    {
        myParams = GetComponent<PlayerParams>();
        InitCastBar();
    }

    public void InitCastBar()
    {
        if(myParams.type == 0)
            GetComponent<PlayerFSM>().InitCast();
        else
            GetComponent<CompanionFSM>().InitCast();

        CastEnd();
    }

    private void CastEnd()
    {
        curNum = 0;
        timer = 0;

        CastBar.enabled = false;
        castEff.Stop();
        CastBar.rectTransform.localScale = new Vector3(0, 1, 1);
        isCast = false;

        isTargetSkill = false;
    }

    public void SetCasting(int num, float time, GameObject cEnemy, bool isTarget)
    {
        // Asking for the slot that is already being cast is ignored.
        if (curNum == num)
            return;

        isTargetSkill = isTarget;

        curNum = slotNum = num;
        curTarget = cEnemy;

        // -2 and -3 map to the special sTypes 9 and 8. Other slots pick one of three skill
        // controllers by num % 3; for example, slot 4 gives 1, which is SkillControlFirst.
        if (num == -2)
            sType = 9;
        else if (num == -3)
            sType = 8;
        else
            sType = num % 3;

        timer = castTime = time;

        CastBar.rectTransform.localScale = new Vector3(0, 1, 1);
        CastBar.enabled = true;
        castEff.Play();

        isCast = true;
    }

    private void CastTimeCal()
    {
        if (myParams.isDead)
        {
            InitCastBar();
            return;
        }

        if (isTargetSkill && curTarget == null)
        {
            InitCastBar();
            return;
        }

        if (timer <= 0)
        {
            // CastEnd runs before the action, so the bar is hidden and isCast cleared before the
            // skill or zone call takes over.
            CastEnd();

            if (myParams.type == 0)
                GetComponent<PlayerFSM>().CastOver();
            else
                GetComponent<CompanionFSM>().CastOver();

            switch (sType)
            {
                case 0:
                    GetComponent<SkillControlThird>().SkillPlay(curTarget, slotNum);
                    break;
                case 1:
                    GetComponent<SkillControlFirst>().SkillPlay(curTarget, slotNum);
                    break;
                case 2:
                    GetComponent<SkillControlSecond>().SkillPlay(curTarget, slotNum);
                    break;
                case 8:
                    curTarget.GetComponent<CompanionFSM>().CrewResurrection();
                    break;
                case 9:
                    ZoneManager.instance.MoveToLoby();
                    break;
            }
        }
        else
        {
            timer -= Time.deltaTime;

            // The fill fraction is elapsed over total time; for example, castTime 2 with timer 0.5
            // gives a scale x of 0.75.
            CastBar.rectTransform.localScale = new Vector3((castTime - timer) / castTime, 1, 1);
        }
    }

    void Update()
    {
        if (isCast)
            CastTimeCal();
    }
}
