/*
 * Plays a character's normal attack. SetDefaultAttack stores the target, power and hit status and
 * starts the visual, and a later PlayAttack deals atkCount hits spaced by 1 / atkCount seconds, or
 * shows misses when the power is negative. Hits can restore HP through bloodHp. A separate part
 * tracks looping buff and protect effect objects so they can be stopped individually or all at
 * once. Init must run before SetDefaultAttack and PlayAttack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillDefault : MonoBehaviour
{

	private PlayerParams myParams;
	private GameObject myEffect;
	private List<GameObject> loopBuffs = new List<GameObject>();
	private GameObject loopProtect;
	private GameObject curTarget;
	private MonsterParams curMonParam;
	private int atkCount;
	private int actorCount;
	
	private int dmgCount;
	private float atkSpeed;
	private WaitForSeconds delay;
	private int atkPower;
	private int mHitStatus;
	
	void Start ()
	{

	}
	
	public void Init()
	{
		myParams = GetComponent<PlayerParams>();
		atkCount = myParams.atkCount;
		// Spreads the hits over one second; for example, atkCount 4 gives 0.25 seconds between
		// hits.
		delay = new WaitForSeconds(1.0f / atkCount);
	}
	
	public void InitEffector(GameObject obj)
	{
		myEffect = obj;
	}
	
	public void SetDefaultAttack(int atkP, int hitStatus, GameObject target, float speed)
	{
		//-----hit animation set/ effect play & hit sound play
		curTarget = target;
		curMonParam = target.GetComponent<MonsterParams>();
		atkPower = atkP;
		mHitStatus = hitStatus;
		dmgCount = atkCount;
		atkSpeed = speed;
		// Hit status -1 marks a miss for the visual only; PlayAttack chooses the miss path from
		// atkPower instead.
		if(hitStatus == -1)
		{
			SetEffect(true);
		}
		else
		{
			SetEffect(false);
		}
	}
	
	void SetEffect(bool miss)
	{
		myEffect.GetComponent<SkillAction>().RunEffect(curTarget, transform.GetChild(0).transform.position, miss);
	}

	public void PlayAttack(int count)
	{
		actorCount = count;
		// A negative power plays the miss coroutine, which shows -1 on the target and deals no
		// damage.
		if(atkPower < 0)
		{
			StartCoroutine("DefaultMissAttackPlay");
		}
		else
		{
			StartCoroutine("DefaultCastAttackPlay");
		}
	}
	
	////////////////////----------- attack -------------///////////////////
	IEnumerator DefaultCastAttackPlay()
	{
		// Damage is split across actors without a minimum; for example, 90 split across 3 gives 30
		// per hit.
		int tmpAtkPower = atkPower /actorCount;
		
		for(int i=0;i<atkCount;i++)				
		{
			if(curTarget == null || curMonParam.isDead)		//--에너미가 사망하면 루틴 종료
			{
				StopCoroutine("DefaultCastAttackPlay");
				break;
			}
			
			curMonParam.SetEnemyAttack(tmpAtkPower);
			DpsCalculator.instance.AddDps(myParams.type, tmpAtkPower);
			curTarget.GetComponent<MonsterFSM>().ShowDamage(tmpAtkPower, mHitStatus);
			curTarget.GetComponent<MonsterFSM>().ShowHitEffect();
			if(myParams.bloodHp > 0)
			{
				// bloodHp is a percentage of damage dealt returned as HP; for example, 30 damage
				// at 20 heals 6.
				int bHeal = (int)(tmpAtkPower * myParams.bloodHp * 0.01f);
				myParams.GetHealPortion(bHeal);
				if(myParams.type == 0)
				{
					GetComponent<PlayerFSM>().ShowDamage(bHeal, 10);
					GetComponent<PlayerFSM>().bloodEff.Play();
				}
				else
				{
					GetComponent<CompanionFSM>().ShowDamage(bHeal, 10);
					GetComponent<CompanionFSM>().bloodEff.Play();
				}
			}
			// Critical statuses 3 to 5 also shake the camera; normal hits only play the sound.
			if(mHitStatus > 2 && mHitStatus < 6)
			{
				Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.1f, 0.1f);
				SoundManager.instance.PlayCriticalHit();
			}
			else
			{
				SoundManager.instance.PlayHitSound();
			}
			
			yield return delay;
		}
	}
	
	IEnumerator DefaultMissAttackPlay()
	{
		for(int i=0;i<atkCount;i++)			//---initial count(not single)
		{
			if(curTarget == null || curMonParam.isDead)		//--에너미가 사망하면 루틴 종료
			{
				StopCoroutine("DefaultCastAttackPlay");
				break;
			}

			// Shows the miss marker on each tick until the target dies or disappears.
			curTarget.GetComponent<MonsterFSM>().ShowDamage(-1, -1);
			yield return delay;
		}
	}
	//////////////////////////////////////////
	
	/////---------------- loop effector control
	public void AddLoopActor(GameObject actor, bool isBuff)
	{
		// Buff loops accumulate in a list, but only one protect loop is kept; a new one zeroes the
		// loopTimer of the one it replaces.
		if(isBuff) loopBuffs.Add(actor);
		else
		{
			if(loopProtect != null) loopProtect.GetComponent<BulletAction>().loopTimer = 0;
			loopProtect = actor;
		}
	}
	
	public void RemoveLoopActor(GameObject actor)
	{
		// The protect slot is checked first, so an actor held there is never searched for in
		// loopBuffs.
		if(loopProtect == actor)
		{
			loopProtect = null;
			return;
		}
		
		for(int i=0;i<loopBuffs.Count;i++)
		{
			if(loopBuffs[i] == actor)
			{
				loopBuffs.Remove(actor);
				return;
			}
		}
	}
	
	public void AllLoopStop()
	{
		// Zeroes the timers of all tracked loops but leaves them registered; removal is up to
		// RemoveLoopActor.
		if(loopProtect != null) loopProtect.GetComponent<BulletAction>().loopTimer = 0;
		
		for(int i=0;i<loopBuffs.Count;i++)
		{
			loopBuffs[i].GetComponent<BulletAction>().loopTimer = 0;
		}
	}
	
	
	public void LoopProtectStop()
	{
		if(loopProtect == null) return;
		
		loopProtect.GetComponent<BulletAction>().loopTimer = 0;
	}
}
