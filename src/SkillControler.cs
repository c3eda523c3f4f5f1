/*
 * Runs one active skill slot for a player or companion. InitStatus reads the slot's SkillParams,
 * sets the delay between hits and picks the follow-up delegate. SkillPlay then starts the cooldown
 * and routes to the attack or buff path. Attack skills either play an effect through SkillAction
 * or, with no prefab, call PlayAttack directly; the attack coroutines deal hits spaced by delay to
 * one target or to every enemy in an overlap sphere. Buff skills heal, shield, reflect, summon or
 * pass buffs to PlayerFSM or CompanionFSM. Fields such as curEnemy, curMonParam, dmgCount,
 * actorCount and dotDam are shared across these calls and overwritten on each use, so InitStatus
 * must run before SkillPlay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SkillControler : MonoBehaviour
{
	//---------------------------- definitions -----------------------------
	delegate void SkillAddAction(GameObject _target);			//--스킬 효과를 달아주기 위해 필요한 delegate. 스턴, 도트 데미지 등

	
	//---------------------------- events -----------------------------
	private SkillAddAction SkillAdd;



	//---------------------------- var -----------------------------
	private PlayerParams myParams;									//--그룹에서 이 스킬 효과를 발생시키는 인원
	private GameObject myEffect;									//--해당 스킬 이펙트 오브젝트
	/// <summary>
	/// Must be assigned before InitStatus, which reads SkillParams from it; SkillPlay also reads
	/// SkillSlot from it to start the cooldown.
	/// </summary>
	public GameObject mySlot;
	private SkillParams mySParams;
	private int slotNum;
	//--배틀 중 바뀌는 공격 대상과 대상 파라미터
	private MonsterParams curMonParam;
	private GameObject curEnemy;
	private GameObject curTarget;									//----- player buff target
	private PlayerParams curTargetParams;							//----- player buff target params

	private float defaultAtkFrequency;		//----- time delay
	private int mHitStatus;
	/// <summary>
	/// Seconds between successive hits or heal ticks, derived from the skill's duration and count
	/// in InitStatus.
	/// </summary>
	private float delayTime;
	private WaitForSeconds delay;
	/// <summary>
	/// Set from SkillParams.count before an attack or summon; the attack coroutines loop this many
	/// times.
	/// </summary>
	private int dmgCount;										//--공격 또는 버프가 이루어지는 횟수
	/// <summary>
	/// Number of actors sharing one attack; each hit's damage is divided by it so that the actors
	/// together deal the skill's full power.
	/// </summary>
	private int actorCount;										//--공격 이펙트 그룹 스킬에서 이펙트에 들어있는 액터의 수
	private int healCount;
	private int healAmount;										//--힐 효과 각 횟수당 양
	private int shieldAmount;									//--보호막 효과 각 양
	/// <summary>
	/// Per-tick damage for burn, poison and cc effects. The attack coroutines write it just before
	/// calling SkillAdd, and AddDotDamage and AddCCState read it.
	/// </summary>
	private int dotDam;
	/// <summary>
	/// Reset to 0 by SkillPlay and raised by each single or group attack coroutine, so only the
	/// first coroutine after a cast applies the SkillAdd effect.
	/// </summary>
	private int actorNum;
	
	/////---list
	private List<GameObject> companions = new List<GameObject>();		//--대상의 갯수가 늘어날 수 있음. 예를 들어, 그룹 힐일 경우 그룹원의 갯수
	/// <summary>
	/// Targets for monster-side effects: the chain list from GameManager, or a one-element list
	/// holding curEnemy for debuffs.
	/// </summary>
	private List<GameObject> cTargets = new List<GameObject>();

	//--------- disposable var
	private Collider[] colliders = new Collider[0];
	/// <summary>
	/// Crowd-control kind 1 to 5, set in GetSkillDetail and passed on to MonsterFSM or the enchant
	/// buff.
	/// </summary>
	private int ccType;
	
	////////
	private WaitForFixedUpdate fixDelay = new WaitForFixedUpdate();								//--- summon delay
	

	/// <summary>
	/// Call once before any SkillPlay; num is only forwarded to the action icon.
	/// </summary>
	public void InitStatus(int num)
	{
		// Seeds companions with the owner so that index 0 exists; the single-target buff paths
		// later overwrite companions[0] with the current target.
		companions.Add(this.gameObject);
		myParams = GetComponent<PlayerParams>();
		mySParams = mySlot.GetComponent<SkillParams>();

		defaultAtkFrequency = 0.3f;
		// duration is in hundredths of a second. For example, duration 300 with count 3 gives 3.0
		// / 3 = 1.0 second between hits.
		delayTime = (mySParams.duration * 0.01f) / mySParams.count;
		delay = new WaitForSeconds(delayTime);
		
		transform.GetComponent<ActionSkillIcon>().InitSkillActionIcon(num, mySParams.id, mySParams.nameIndex);
				
		// Must follow the SkillParams read above, because it branches on type and typePart.
		GetSkillDetail();
	}

	/// <summary>
	/// Maps the skill's type and typePart to ccType and to the delegate applied on the last hit.
	/// Stun uses AddStun, burn and poison use AddDotDamage, and darkness and faint use AddCCState.
	/// </summary>
	void GetSkillDetail()
	{
		if(mySParams.type == 1)			////--------------- active attack skill init
		{
			// A plain attack (typePart 0) leaves SkillAdd null, so the attack coroutines add no
			// follow-up effect.
			if(mySParams.typePart == 0) {}
			else if(mySParams.typePart == 1)						//-----stun
			{
				ccType = 1;
				SkillAdd = AddStun;									//delegate로 effector 추가.
			}
			else if(mySParams.typePart == 2)						//-----burning
			{
				ccType = 2;
				SkillAdd = AddDotDamage;
			}
			else if(mySParams.typePart == 3)						//-----poison
			{
				ccType = 3;
				SkillAdd = AddDotDamage;
			}
			else if(mySParams.typePart == 4)						//-----darkness
			{
				ccType = 4;
				SkillAdd = AddCCState;
			}
			else if(mySParams.typePart == 5)						//-----faint
			{
				ccType = 5;
				SkillAdd = AddCCState;
			}
		}
		else if(mySParams.type == SkillParams.SkillType.Buff)		////--------------- active buff skill init
		{
			if(mySParams.typePart == 1)						//-----heal
			{
				// Recomputes the same interval that InitStatus already set, from duration and
				// count.
				delay = new WaitForSeconds((mySParams.duration * 0.01f) / mySParams.count);
			}
			else if(mySParams.typePart == 7)						//-----weapon enchant
			{
				// Weapon enchant only records ccType here; CalEnchantSpec copies it onto the
				// target's enchant buff when the buff is cast.
				switch(mySParams.typeDetail)
				{
				case 1:			//-----stun
					ccType = 1;
					break;
				case 2:			//-----burning
					ccType = 2;
					break;
				case 3:			//-----poison
					ccType = 3;
					break;
				case 4:			//-----darkness
					ccType = 4;
					break;
				case 5:			//-----faint
					ccType = 5;
					break;
				}
			}
		}
	}
	
	public void InitEffector(GameObject obj)
	{
		myEffect = obj;
	}
	
	/// <summary>
	/// Chooses which SkillAction routine plays the visual, based on skill type, typePart and
	/// typeDetail. Skills without a prefab skip visuals; attack skills then hit at once through
	/// PlayAttack with a single actor.
	/// </summary>
	void SetEffect()										//--SET SKILL ANIMATION
	{
		if(mySParams.prefab != string.Empty)
		{
			if(mySParams.type == SkillParams.SkillType.Buff)						//-----skill for player
			{
				if(mySParams.typePart == 1)				//-----buff skill for all player
				{
					if(mySParams.typeDetail == 1)			//----- heal / shield
					{
						myEffect.GetComponent<SkillAction>().RunBuffEffect(companions);
					}
					else									//----- other bufff
					{
						// Durations passed to SkillAction are converted from hundredths to
						// seconds; the final flag is false for buff loops and true for the debuff
						// loop below.
						myEffect.GetComponent<SkillAction>().RunLoopEffect(companions, mySParams.duration * 0.01f, false);
					}
				}
				else if(mySParams.typePart == 2)		//----- debuff loop effect
				{
					myEffect.GetComponent<SkillAction>().RunLoopEffect(companions, mySParams.duration * 0.01f, true);
				}
				else if(mySParams.typePart == 5)		//----- around/summon effect on owner
				{
					if(mySParams.typeDetail == 1)		//----- around
					{
						myEffect.GetComponent<SkillAction>().RunAroundEffect(this.gameObject, transform.position, mySParams.duration * 0.01f);
					}
					else if(mySParams.typeDetail == 2)	//----- summons
					{
						myEffect.GetComponent<SkillAction>().RunSummonEffect(this.gameObject, transform.position, mySParams.duration * 0.01f);
					}
				}
				else if(mySParams.typePart == 6)		//----- near by army around effect
				{
					if(mySParams.typeDetail == 1)
					{
						// distance is stored in tenths of a unit; for example, 50 selects allies
						// within 5.0 units.
						List<GameObject> nearGroup = GameManager.instance.SelectNearGroup(this.gameObject, mySParams.distance * 0.1f);
						// Returns with no effect when no ally is in range.
						if(nearGroup.Count == 0) return;
						
						myEffect.GetComponent<SkillAction>().RunNearEffect(nearGroup, transform.position, mySParams.duration * 0.01f);
					}
				}
				else									//----- other buff
				{
					myEffect.GetComponent<SkillAction>().RunBuffEffect(companions);
				}
			}
			else										//-----skill for monster
			{
				if(mySParams.typeDetail == 2)			//----- chain lightning
				{
					// Picks up to three chained targets starting from curEnemy; the ray is drawn
					// from the owner's first child.
					cTargets = GameManager.instance.SelectChainTarget(curEnemy, 3);
					myEffect.GetComponent<SkillAction>().RunRayEffect(cTargets, transform.GetChild(0).transform.position, mySParams.duration * 0.01f);
				}
				else if(mySParams.typeDetail == 3)		//----- debuff
				{
					cTargets.Clear();
					cTargets.Add(curEnemy);
					myEffect.GetComponent<SkillAction>().RunBuffEffect(cTargets);
				}
				else if(mySParams.typeDetail == 4)		//----- around
				{
					// The around effect is centred on the caster itself rather than on curEnemy.
					myEffect.GetComponent<SkillAction>().RunEffect(this.gameObject, transform.GetChild(0).transform.position, false);
				}
				else									//-----default effect
				{
					myEffect.GetComponent<SkillAction>().RunEffect(curEnemy, transform.GetChild(0).transform.position, false);
				}
			}
		}
		else											//-----no effect skill
		{
			if(mySParams.type == SkillParams.SkillType.Buff)						//-----skill for player
			{
				
			}
			else										//-----skill for monster
			{
				// With no effect to drive the hits, damage starts here as one actor against
				// curEnemy.
				PlayAttack(1, curEnemy);
			}
		}
	}









	
	//------------ public methods ----------------
	public void SkillPlay(GameObject target, int num)					//---call skill hit play session/ calculate atk and dfs
	{
		// A null target cancels the cast. It resets the player's or companion's FSM cast state and
		// returns before the cooldown or any effect starts.
		if(target == null)
		{
			if(myParams.type == 0)
			{
				GetComponent<PlayerFSM>().InitCast();
			}
			else
			{
				GetComponent<CompanionFSM>().InitCast();
			}
			return;
		}
		
		// Cooldown starts only once a target exists.
		mySlot.GetComponent<SkillSlot>().SetCoolTime();	//--set active skill cooltime
		actorNum = 0;
		
		// Unlocks the SkillControlFirst component except when num % 3 equals 1; for example, num
		// 0, 2 and 3 unlock, while 1 and 4 do not.
		if(num % 3 != 1)
		{
			GetComponent<SkillControlFirst>().UnlockSkill();
		}
		
		// Attack casts store the enemy and its MonsterParams for the attack coroutines; buff casts
		// store the ally and its PlayerParams.
		switch(mySParams.type)
		{
		case 1:		//----dmg
			curEnemy = target;
			curMonParam = target.GetComponent<MonsterParams>();
			AttackCalculrate();
			break;
		case SkillParams.SkillType.Buff:		//-----buff
			curTarget = target;
			curTargetParams = target.GetComponent<PlayerParams>();
			BuffCalculrate();
			break;
		}
		
		transform.GetComponent<ActionSkillIcon>().ShowSkillAction(mySParams.id);
	}

	/// <summary>
	/// Clears autoLock on the shared SkillParams of this slot.
	/// </summary>
	public void UnlockSkill()
	{
		mySParams.autoLock = false;
	}

	/////////////////------------ ATTACK --------------//////////////////
	void AttackCalculrate()									//---check attack con & calculate skill attack power and def
	{
		// dmgCount must be set before SetEffect, because SetEffect may start an attack coroutine
		// at once.
		dmgCount = mySParams.count;
		SetEffect();								//---check effect
	}
	
	public void PlayAttack(int count, GameObject _target)						//---attack judge gameobject/ effector - common
	{
		// A dead caster deals no damage, even if an effect is still calling back.
		if(myParams.isDead) return;
			
		// Refreshes the cached MonsterParams only when the target changes, so that repeated calls
		// for the same enemy skip GetComponent.
		if(curEnemy != _target)
		{
			curEnemy = _target;
			curMonParam = _target.GetComponent<MonsterParams>();
		}
		
		actorCount = count;
		// Coroutines are started by name so that they can be stopped by name; impactRange 0 means
		// single-target damage.
		if(mySParams.impactRange == 0) StartCoroutine("AttackPlay");
		else StartCoroutine("AttackGroupPlay");
	}

	/// <summary>
	/// Damages every enemy around a given point instead of around curEnemy; single-target skills
	/// ignore it, though actorCount is still updated.
	/// </summary>
	public void PlayLocalAttack(int count, Vector3 tPos)					//--- play local area atk on any position
	{
		actorCount = count;
		if(mySParams.impactRange == 0) return;
		//--call local coroutine attack
		StartCoroutine(AttackLocalPlay(tPos));
	}
	
	/// <summary>
	/// Deals dmgCount hits to curEnemy, spaced by delay, and applies SkillAdd on the final hit.
	/// </summary>
	IEnumerator AttackPlay()			//---attack calculation start - single
	{
		actorNum ++;
		int seedPower = myParams.SkillAttackValue(curMonParam);

		// For example, seedPower 200 with power 150 gives 300, and with count 3 and actorCount 2
		// each hit deals 300 / 3 / 2 = 50.
		int sAtkPower = (int)(seedPower * mySParams.power * 0.01f);

		int tmpAtkPower = sAtkPower / mySParams.count / actorCount;

		// Integer division can reach 0 for weak casts, so each hit is clamped to at least 1
		// damage.
		if(tmpAtkPower < 1) tmpAtkPower = 1;

		for(int i=0;i<dmgCount;i++)
		{
			// Ends the run early if the enemy was destroyed or died between hits.
			if(curEnemy == null || curMonParam.isDead)		//--에너미가 사망하면 루틴 종료
			{
				StopCoroutine("AttackPlay");
				break;
			}
					
			curMonParam.SetEnemyAttack(tmpAtkPower);
			DpsCalculator.instance.AddDps(myParams.type, tmpAtkPower);
			mHitStatus = myParams.mHitState;			//--대미지 계산과 몬스터 half 애니메이션 재생 시키는 부분
			curEnemy.GetComponent<MonsterFSM>().ShowDamage(tmpAtkPower, mHitStatus);
			curEnemy.GetComponent<MonsterFSM>().ShowHitEffect();
			
			// Hit status values 3 to 5 play the critical sound; every other value plays the normal
			// hit sound.
			if(mHitStatus > 2 && mHitStatus < 6)
			{
				SoundManager.instance.PlayCriticalHit();
			}
			else
			{
				SoundManager.instance.PlayHitSound();
			}
			// Wider skills (impactRange 10 or more) shake the camera with a larger offset.
			if(mySParams.impactRange < 10) Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.1f, 0.1f);
			else Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.2f, 0.1f);

			// The follow-up effect fires only on the last hit and only from the first coroutine of
			// this cast, so several actors do not stack it.
			if(i == dmgCount-1 && SkillAdd != null && actorNum == 1)
			{
				if(SkillAdd == AddDotDamage || SkillAdd == AddCCState)
				{
					// Damage over time uses its own power and tick count. For example, seedPower
					// 200 with dPower 50 gives 100, and with dCount 4 each tick deals 25.
					sAtkPower = (int)(seedPower * mySParams.dPower * 0.01f);
					tmpAtkPower = sAtkPower / mySParams.dCount;
					if(tmpAtkPower < 1) tmpAtkPower = 1;
					dotDam = tmpAtkPower;
				}
				SkillAdd(curEnemy);						//--각 상황에 맞는 delegate 효과 추가
			}
			
			yield return delay;							//---delay - 대미지 숫자 설정////////////	
		}
	}
	
	/// <summary>
	/// Area version of AttackPlay: on each of dmgCount rounds it hits every live Enemy-tagged
	/// collider around curEnemy's starting position.
	/// </summary>
	IEnumerator AttackGroupPlay()								//---attack calculation start - 
	{
		actorNum ++;
		if(curEnemy == null)
		{
			StopCoroutine("AttackGroupPlay");
			yield break;
		}
		
		// The position is captured once, so later rounds keep hitting the same spot even if the
		// enemy moves or dies.
		Vector3 curEnemyPos = curEnemy.transform.position;
		
		for(int i=0;i<dmgCount;i++)			//---group attack initial
		{
			Debug.Log("========= active skill Type: " + mySParams.type + ", " + mySParams.sName);
			
			// impactRange is in tenths of a unit; for example, 30 gives a radius of 3.0.
			colliders = Physics.OverlapSphere(curEnemyPos, mySParams.impactRange * 0.1f);
			foreach(var hitCollider in colliders)
			{
				if(hitCollider.tag == "Enemy")
				{
					Debug.Log("inside range enemy: " + hitCollider.name);
					// Dead enemies are skipped before curMonParam is overwritten, so they take no
					// damage or effect.
					if(hitCollider.gameObject.GetComponent<MonsterParams>().isDead) continue;
					curMonParam = hitCollider.gameObject.GetComponent<MonsterParams>();
					int seedPower = myParams.SkillAttackValue(curMonParam);
					int sAtkPower = (int)(seedPower * mySParams.power * 0.01f);
					// Damage is recomputed for each enemy, because SkillAttackValue depends on the
					// monster's parameters.
					int tmpAtkPower = sAtkPower / mySParams.count / actorCount;
					
					if(tmpAtkPower < 1) tmpAtkPower = 1;
				
					hitCollider.gameObject.GetComponent<MonsterParams>().SetEnemyAttack(tmpAtkPower);
					DpsCalculator.instance.AddDps(myParams.type, tmpAtkPower);
					mHitStatus = myParams.mHitState;			//--대미지 계산과 몬스터 half 애니메이션 재생 시키는 부분
					hitCollider.gameObject.GetComponent<MonsterFSM>().ShowDamage(tmpAtkPower, mHitStatus);
					hitCollider.gameObject.GetComponent<MonsterFSM>().ShowHitEffect();
					
					
					if(mHitStatus > 2 && mHitStatus < 6)
					{
						SoundManager.instance.PlayCriticalHit();
					}
					else
					{
						SoundManager.instance.PlayHitSound();
					}
					if(mySParams.impactRange < 10) Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.1f, 0.1f);
					else Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.2f, 0.1f);
					
					// Same rule as the single attack: the effect fires on the final round, from
					// the first coroutine only, on every enemy hit in that round.
					if(i == dmgCount-1 && SkillAdd != null && actorNum == 1)
					{
						if(SkillAdd == AddDotDamage || SkillAdd == AddCCState)
						{
							sAtkPower = (int)(seedPower * mySParams.dPower * 0.01f);
							tmpAtkPower = sAtkPower / mySParams.dCount;
							if(tmpAtkPower < 1) tmpAtkPower = 1;
							dotDam = tmpAtkPower;
						}
						SkillAdd(hitCollider.gameObject);	//--각 상황에 맞는 delegate 효과 추가
					}
				}
			}
			
			yield return delay;							//---delay - 대미지 숫자 설정////////////
		}
	}
	
	/// <summary>
	/// Area attack centred on a fixed point passed in by the caller, with the same damage rules as
	/// AttackGroupPlay.
	/// </summary>
	IEnumerator AttackLocalPlay(Vector3 tPos)								//---attack calculation start - 
	{
		for(int i=0;i<dmgCount;i++)			//---group attack initial
		{
			colliders = Physics.OverlapSphere(tPos, mySParams.impactRange * 0.1f);
			foreach(var hitCollider in colliders)
			{
				if(hitCollider.tag == "Enemy")
				{
					if(hitCollider.gameObject.GetComponent<MonsterParams>().isDead) continue;
					curMonParam = hitCollider.gameObject.GetComponent<MonsterParams>();
					int seedPower = myParams.SkillAttackValue(curMonParam);
					
					int sAtkPower = (int)(seedPower * mySParams.power * 0.01f);
					int tmpAtkPower = sAtkPower / mySParams.count / actorCount;
					
					if(tmpAtkPower < 1) tmpAtkPower = 1;
				
					hitCollider.gameObject.GetComponent<MonsterParams>().SetEnemyAttack(tmpAtkPower);
					DpsCalculator.instance.AddDps(myParams.type, tmpAtkPower);
					mHitStatus = myParams.mHitState;			//--대미지 계산과 몬스터 half 애니메이션 재생 시키는 부분
					hitCollider.gameObject.GetComponent<MonsterFSM>().ShowDamage(tmpAtkPower, mHitStatus);
					hitCollider.gameObject.GetComponent<MonsterFSM>().ShowHitEffect();
					
					if(mHitStatus > 2 && mHitStatus < 6)
					{
						SoundManager.instance.PlayCriticalHit();
					}
					else
					{
						SoundManager.instance.PlayHitSound();
					}
					if(mySParams.impactRange < 10) Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.1f, 0.1f);
					else Camera.main.GetComponent<CameraControl>().ShakeCamera(-0.2f, 0.1f);
					
					// Unlike the other two coroutines, there is no actorNum check, so every local
					// attack applies the follow-up effect on its last round.
					if(i == dmgCount-1 && SkillAdd != null)
					{
						if(SkillAdd == AddDotDamage || SkillAdd == AddCCState)
						{
							sAtkPower = (int)(seedPower * mySParams.dPower * 0.01f);
							tmpAtkPower = sAtkPower / mySParams.dCount;
							if(tmpAtkPower < 1) tmpAtkPower = 1;
							dotDam = tmpAtkPower;
						}
						SkillAdd(hitCollider.gameObject);	//--각 상황에 맞는 delegate 효과 추가
					}
				}
			}
			
			yield return delay;							//---delay - 대미지 숫자 설정
		}
	}
	//////////////////////////////////////
	
	/////////////////------------ BUFF --------------//////////////////
	void BuffCalculrate()									//---calculate skill buff power and duration & cooltime
	{
		if(mySParams.typePart == 1)							//--- heal / shield
		{
			switch(mySParams.typeDetail)
			{
			case 1:		//--heal
				int sAtkPower = myParams.HealValue();
				sAtkPower = (int)(sAtkPower * mySParams.power * 0.01f);
				
				// For example, HealValue 200 with power 150 gives 300, and with count 3 each tick
				// heals 100; the minimum is 1.
				healCount = mySParams.count;
				
				healAmount = sAtkPower / healCount;
				if(healAmount < 1) healAmount = 1;
				
				// impactRange 0 targets only the chosen ally; otherwise companions is replaced by
				// the list of all players from GameManager.
				if(mySParams.impactRange == 0) 
				{
					companions[0] = curTarget;
					StartCoroutine("HealPlay");
				}
				else 
				{
					companions = GameManager.instance.SelectAllPlayer();
					StartCoroutine("HealGroupPlay");
				}
				break;
			case 2:		//--shield
				int shieldPower = myParams.ShieldValue();
				// The shield amount is not split by count; the whole value is applied once for the
				// shield's lifetime.
				shieldAmount = (int)(shieldPower * mySParams.power * 0.01f);
				if(mySParams.impactRange == 0) 
				{
					companions[0] = curTarget;
					StartCoroutine("ShieldPlay");
				}
				else 
				{
					companions = GameManager.instance.SelectAllPlayer();
					StartCoroutine("ShieldGroupPlay");
				}
				break;
			case 3:		//--invincible
				if(mySParams.impactRange == 0) 
				{
					companions[0] = curTarget;
					StartCoroutine("InvinciblePlay");
				}
				else 
				{
					companions = GameManager.instance.SelectAllPlayer();
					StartCoroutine("InvincibleGroupPlay");
				}
				break;
			case 4:		//--reflect
				if(mySParams.impactRange == 0) 
				{
					companions[0] = curTarget;
					StartCoroutine("ReflectPlay");
				}
				else 
				{
					companions = GameManager.instance.SelectAllPlayer();
					StartCoroutine("ReflectGroupPlay");
				}
				break;
			}
		}
		else if(mySParams.typePart == 5)					//---summon
		{
			// Summon keeps the cast target in slot 0 and runs its lifetime timer in SummonPlay.
			companions[0] = curTarget;
			dmgCount = mySParams.count;
			StartCoroutine("SummonPlay");
		}
		else if(mySParams.typePart == 6)					//--- near by army around effect
		{
			// The nearby-allies effect only stores the hit count here; the rest happens in
			// SetEffect.
			dmgCount = mySParams.count;
		}
		else
		{
			if(mySParams.impactRange == 0)				//---single buff
			{
				companions[0] = curTarget;
				BuffSingle();
			}
			else										//---group buff
			{
				companions = GameManager.instance.SelectAllPlayer();
				BuffGroup();
			}
		}
		SetEffect();
	}
	
	/// <summary>
	/// Hands a single buff to the target's FSM, choosing PlayerFSM for type 0 and CompanionFSM
	/// otherwise.
	/// </summary>
	void BuffSingle()										//---single buff
	{
		if(mySParams.typePart == 7)					//--- weapon enchant
		{
			// Enchant data must be written onto the target before the buff icon and timer are set.
			CalEnchantSpec();
			if(curTargetParams.type == 0)
			{
				// Enchant buffs are offset by 10; for example, typeDetail 2 becomes buff id 12.
				curTarget.GetComponent<PlayerFSM>().SetBuff(mySParams.typeDetail + 10, mySParams.power, mySParams.duration, mySParams.icon);
			}
			else
			{
				curTarget.GetComponent<CompanionFSM>().SetBuff(mySParams.typeDetail + 10, mySParams.power, mySParams.duration, mySParams.icon);
			}
		}
		else
		{
			if(curTargetParams.type == 0)
			{
				curTarget.GetComponent<PlayerFSM>().SetBuff(mySParams.typeDetail, mySParams.power, mySParams.duration, mySParams.icon);
			}
			else
			{
				curTarget.GetComponent<CompanionFSM>().SetBuff(mySParams.typeDetail, mySParams.power, mySParams.duration, mySParams.icon);
			}
		}
	}
	
	void BuffGroup()										//---group buff
	{
		// Group buffs are applied by GameManager rather than through the companions list.
		GameManager.instance.SetGroupBuff(mySParams.typeDetail, mySParams.power, mySParams.duration, mySParams.icon);
	}
	
	
	//////////////--- each buff type and single/ group
	IEnumerator HealPlay()
	{
		// Heals healCount times, spaced by delay, and stops early if the target dies.
		for(int i=0;i<healCount;i++)
		{
			if(curTargetParams.isDead)
			{
				StopCoroutine("HealPlay");
				break;
			}
			
			Debug.Log("========= active skill Type: " + mySParams.type + ", " + mySParams.sName);
			curTargetParams.HealHP(healAmount);
			if(curTargetParams.type == 0)
			{
				// Shows the heal amount through ShowDamage with status 10.
				curTarget.GetComponent<PlayerFSM>().ShowDamage(healAmount, 10);
			}
			else
			{
				curTarget.GetComponent<CompanionFSM>().ShowDamage(healAmount, 10);
			}
			yield return delay;				//---delay - 대미지 숫자 설정////////////
		}
	}
	
	IEnumerator HealGroupPlay()
	{
		for(int i=0;i<healCount;i++)
		{
			Debug.Log("========= active skill Type: " + mySParams.type + ", " + mySParams.sName);
			// Each tick heals every living player in companions; dead members are skipped rather
			// than ending the loop.
			for(int j=0;j<companions.Count;j++)
			{
				if(companions[j].GetComponent<PlayerParams>().isDead) continue;
				
				PlayerParams tP = companions[j].GetComponent<PlayerParams>();
				tP.HealHP(healAmount);
				if(tP.type == 0)
				{
					companions[j].GetComponent<PlayerFSM>().ShowDamage(healAmount, 10);
				}
				else
				{
					companions[j].GetComponent<CompanionFSM>().ShowDamage(healAmount, 10);
				}
			}
			yield return delay;				//---delay - 대미지 숫자 설정////////////
		}
	}
	
	/// <summary>
	/// The shield lasts one delay interval (duration divided by count) and is then removed.
	/// </summary>
	IEnumerator ShieldPlay()
	{
		if(curTargetParams.isDead)
		{
			yield break;
		}
		// The caster's type is passed along, presumably so that BreakShield can remove the
		// matching shield.
		curTargetParams.GetShield(myParams.type, shieldAmount);
		yield return delay;				//---delay - 대미지 숫자 설정////////////
		if(curTargetParams.isDead)
		{
			StopCoroutine(ShieldPlay());
		}
		curTargetParams.BreakShield(myParams.type);
	}
	
	IEnumerator ShieldGroupPlay()
	{
		// Applies the shield to all living allies, waits one interval, then breaks it on those
		// still alive.
		for(int j=0;j<companions.Count;j++)
		{
			PlayerParams tP = companions[j].GetComponent<PlayerParams>();
			if(tP.isDead) continue;
			tP.GetShield(myParams.type, shieldAmount);
		}
		yield return delay;				//---delay - 대미지 숫자 설정////////////
		for(int j=0;j<companions.Count;j++)
		{
			PlayerParams tP = companions[j].GetComponent<PlayerParams>();
			if(tP.isDead) continue;
			tP.BreakShield(myParams.type);
		}
	}
	
	IEnumerator InvinciblePlay()
	{
		if(curTargetParams.isDead)
		{
			yield break;
		}
		// Invincibility is modelled as a shield of 999999 points for one delay interval.
		curTargetParams.GetShield(myParams.type, 999999);
		yield return delay;				//---delay - 대미지 숫자 설정////////////
		if(curTargetParams.isDead)
		{
			StopCoroutine(InvinciblePlay());
		}
		curTargetParams.BreakShield(myParams.type);
	}
	
	IEnumerator InvincibleGroupPlay()
	{
		for(int j=0;j<companions.Count;j++)
		{
			PlayerParams tP = companions[j].GetComponent<PlayerParams>();
			if(tP.isDead) continue;
			tP.GetShield(myParams.type, 999999);
		}
		yield return delay;				//---delay - 대미지 숫자 설정////////////
		for(int j=0;j<companions.Count;j++)
		{
			PlayerParams tP = companions[j].GetComponent<PlayerParams>();
			if(tP.isDead) continue;
			tP.BreakShield(myParams.type);
		}
	}
	
	IEnumerator ReflectPlay()
	{
		if(curTargetParams.isDead)
		{
			yield break;
		}
		// Turns reflect on with the skill's power for one delay interval, then turns it off with
		// power 0.
		curTargetParams.SetReflect(true, myParams.type, mySParams.power);
		yield return delay;				//---delay - 대미지 숫자 설정////////////
		if(curTargetParams.isDead)
		{
			StopCoroutine(ReflectPlay());
		}
		curTargetParams.SetReflect(false, myParams.type, 0);
	}
	
	IEnumerator ReflectGroupPlay()
	{
		for(int j=0;j<companions.Count;j++)
		{
			PlayerParams tP = companions[j].GetComponent<PlayerParams>();
			if(tP.isDead) continue;
			tP.SetReflect(true, myParams.type, mySParams.power);
		}
		yield return delay;				//---delay - 대미지 숫자 설정////////////
		for(int j=0;j<companions.Count;j++)
		{
			PlayerParams tP = companions[j].GetComponent<PlayerParams>();
			if(tP.isDead) continue;
			tP.SetReflect(false, myParams.type, 0);
		}
	}

	IEnumerator SummonPlay()
	{
		// Lifetime in seconds from duration in hundredths; for example, 500 gives 5.0.
		float sTimer = mySParams.duration * 0.01f;
		while(true)
		{
			// Stops the summon effect once the timer runs out or the target dies.
			if(curTargetParams.isDead || sTimer < 0)
			{
				myEffect.GetComponent<SkillAction>().StopEffect();
				break;
			}
			// Decrements once per fixed-update wait until the timer goes below zero.
			sTimer -= Time.deltaTime;
			yield return fixDelay;
		}
	}

	
	
	///--------------- additional effect - break stun ,dot damage, debuff
	void AddStun(GameObject enemy)
	{
		// Does nothing for a missing or dead enemy; the stun is halved on bosses.
		if(enemy == null || enemy.GetComponent<MonsterParams>().isDead) return;
		
		// For example, dDuration 200 gives 2.0 seconds, or 1.0 second on a boss.
		float sDuration = mySParams.dDuration * 0.01f;
		if(enemy.GetComponent<MonsterFSM>().monType == MonsterFSM.MonType.Boss)
		{
			sDuration *= 0.5f;
		}
		enemy.GetComponent<MonsterFSM>().SetStun(sDuration, ccType);
	}
	
	void AddDotDamage(GameObject enemy)
	{
		if(enemy == null || enemy.GetComponent<MonsterParams>().isDead) return;
		
		float sDuration = mySParams.dDuration * 0.01f;
		if(enemy.GetComponent<MonsterFSM>().monType == MonsterFSM.MonType.Boss)
		{
			sDuration *= 0.5f;
		}
		
		// Interval between ticks. For example, a 4.0-second effect with dCount 4 ticks every 1.0
		// second, or every 0.5 seconds on a boss.
		float loopT = sDuration / mySParams.dCount;
		
		enemy.GetComponent<MonsterFSM>().SetSelfDamage(loopT, dotDam, mySParams.dCount, ccType, myParams.type);
	}
	
	/// <summary>
	/// Darkness and faint both apply a cc state and damage over time, with the same boss halving.
	/// </summary>
	void AddCCState(GameObject enemy)
	{
		if(enemy == null || enemy.GetComponent<MonsterParams>().isDead) return;
		
		MonsterFSM mFSM = enemy.GetComponent<MonsterFSM>();
		
		float sDuration = mySParams.dDuration * 0.01f;
		if(mFSM.monType == MonsterFSM.MonType.Boss)
		{
			sDuration *= 0.5f;
		}
		mFSM.SetStun(sDuration, ccType);
		
		float loopT = sDuration / mySParams.dCount;
		
		mFSM.SetSelfDamage(loopT, dotDam, mySParams.dCount, ccType, myParams.type);
	}
	
	void CalEnchantSpec()
	{
		// dPower is a percentage bonus. For example, 30 gives a power rate of 1.3. This writes to
		// the target's enchant buff.
		curTargetParams.echBuff.powerRate = 1 + mySParams.dPower * 0.01f;
		// ccType comes from the enchant's typeDetail as mapped in GetSkillDetail; duTime converts
		// dDuration from hundredths to seconds.
		curTargetParams.echBuff.ccType = ccType;
		curTargetParams.echBuff.count = mySParams.dCount;
		curTargetParams.echBuff.duTime = mySParams.dDuration * 0.01f;
	}
}
