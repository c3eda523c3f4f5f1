/*
 * Drives the player character each frame as a state machine. Update calls UpdateState, which
 * dispatches on currentState to a per-state handler, and then runs HP regeneration, potion use,
 * buff expiry and a periodic time save. Public entry points from input and UI (MoveTo,
 * AttackEnemy, the Select and Auto skill methods, CastResurrection, CastReturnStone) set
 * curTargetPos, curEnemy or curTarget and the pending skill fields, then switch to Move.
 * MoveToDestination then decides when to cast or attack once the target is in range. Skills are
 * coordinated through skillReserved and castOver: SkillReady sets both, SetCasting on
 * CastController clears castOver, and CastOver sets it again so CastingState can play the skill
 * motion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerFSM :MonoBehaviour {
	/// <summary>
	/// Patrol wanders to random points in auto mode. NoState follows SetTeleport and hides the
	/// sprite after teleportTimer runs out. Dead sinks and shrinks the body.
	/// </summary>
	public enum State {
		Idle,		//idle
		Move,		//move
		Patrol,		//move for patrol
		Casting,	//skill casting
		Attack,
		AttackWait,
		Dead,
		NoState
	}
	public State currentState;
	/// <summary>
	/// Last animation passed to ChangeState, excluding HIT, so ShowHitColor can restore the motion
	/// that was playing before the hit.
	/// </summary>
	private int currentAni =PlayerAni.STOP;
		
	private Vector3 curTargetPos;
	private Vector3 playerPos;
	
	private float aniDirX;
	private float aniDirY;
	/// <summary>
	/// Direction from the previous ChangeState, reused when the new animation is STOP so an idle
	/// character keeps its facing.
	/// </summary>
	private float lastAniDirX;
	private float lastAniDirY;

	public GameObject curEnemy;
	private GameObject curTarget;
	
	/// <summary>
	/// Scales assigned to child 2 by CheckFlipSprite; leftWay mirrors the sprite on x.
	/// </summary>
	private Vector3 rightWay = Vector3.one;
	private Vector3 leftWay = new Vector3(-1f,1f,1f);
	/// <summary>
	/// Tint restored on child 2 after each hit or drain flash; read from ZoneManager in Start.
	/// </summary>
	private Color originC;
	public ParticleSystem nightLight;
	
	//component
	private PlayerAni myAni;
	private PlayerParams myParams;
	private CastController myCast;
	
	//setting
	[System.NonSerialized]
	public List <GameObject> companions = new List <GameObject>();
	
	/// <summary>
	/// Seconds that attackTimer must exceed before a basic attack starts; InitStatus overwrites
	/// this default.
	/// </summary>
	private float attackDelay =4f;
	/// <summary>
	/// Counts down only while in NoState; once below zero the sprite of child 2 is disabled.
	/// </summary>
	private float teleportTimer =0.3f;
	private float attackDistance =1.5f;
	/// <summary>
	/// Vector3.zero means no patrol point has been chosen yet, so MovePatrol picks one.
	/// </summary>
	private Vector3 rndPatrolPoint =new Vector3();
	
	private SkillParams firstSkill;
	private SkillParams secondSkill; 
	private SkillParams thirdSkill;
	
	public ParticleSystem levUpEff;
	public ParticleSystem teleportEff;
	public ParticleSystem footstepEff;
	public ParticleSystem itemGetEff;
	public ParticleSystem portionEff;
	public ParticleSystem bloodEff;
	
	/// <summary>
	/// True from SkillReady until the skill motion is played in AttackWaitState or the skill is
	/// cancelled by InitCast.
	/// </summary>
	private bool skillReserved =false;
	/// <summary>
	/// False while CastController is casting; CastOver sets it back to true.
	/// </summary>
	private bool castOver =true;
	private bool skillMotionF =true;
	/// <summary>
	/// The skill fields below are copied from SkillParams when a skill is queued; cast time and
	/// distance are scaled by 0.1.
	/// </summary>
	private float skillCastTime;
	private float castAdvantage;
	private float skillDistance;
	private int slotType;
	private int skillType;
	private bool skillTarget;
	private float skillTerm;
	private float lastTimer;
	
	/// <summary>
	/// Seconds between regeneration ticks in CheckHP; Start sets it to 5.
	/// </summary>
	public float regenHpT{get;set;}
	
	private MonsterParams curEnemyParams;
	private float moveSpeed;
	//attack
	private float attackTimer;
	private float regenHpTimer;
	private float portionTimer;
	//move
	private float chaseTimer;
	private float searchTimer;
	private float drainTimer;
	/// <summary>
	/// x stays at 90 so the map icon lies flat; y is set in MoveToDestination to face the movement
	/// direction.
	/// </summary>
	private Vector3 mapIconRot =new Vector3(90f,0f);
	private bool isTuto;
	private bool isHold;
	public bool isAuto;
	/// <summary>
	/// Countdown in Idle before auto mode searches or starts patrolling.
	/// </summary>
	private float waitPatrol;
	public Transform mapIcon;
	
	private int mHitRate;
	
	/// <summary>
	/// 0.25 s length of the hit and drain flashes.
	/// </summary>
	private WaitForSeconds hitDelay =new WaitForSeconds(0.25f);
	/// <summary>
	/// 0.5 s during which a repeated resurrection request is ignored.
	/// </summary>
	private WaitForSeconds reDelay =new WaitForSeconds(0.5f);
	private bool isRebirthWait;
	
	/// <summary>
	/// Gap between the hits of one multi-hit attack, built in InitStatus as atkFrequency*0.01, so a
	/// value of 25 gives 0.25 s.
	/// </summary>
	private WaitForSeconds atkFrequency;
	/// <summary>
	/// Hits per basic attack; the attack's damage is split evenly across them.
	/// </summary>
	private int atkCount;
	private bool isAtkBuff;
	/// <summary>
	/// Each buff has a flag, a duration in seconds and an elapsed timer; SetBuff starts them and
	/// CheckBuff advances and ends them.
	/// </summary>
	private float atkBDuration;
	private float atkBTimer;
	private bool isDefenseBuff;
	private float defBDuration;
	private float defBTimer;
	private bool isSpeedBuff;
	private float speedBDuration;
	private float speedBTimer;
	private bool isCriBuff;
	private float criBDuration;
	private float criBTimer;
	private bool isFleeBuff;
	private float fleeBDuration;
	private float fleeBTimer;
	private bool isRegenBuff;
	private float regenBDuration;
	private float regenBTimer;
	private bool isEnchantBuff;
	private float enchantBDuration;
	private float enchantBTimer;
	
	private ActionSkillIcon asIcon;
	
	[System.NonSerialized]
	public bool pStop;
	private float pStopTimer;
	
	//initial in start
	void Start () {
		// In the tutorial, isTuto blocks auto play, and isHold enables a one-time skill guide in
		// AttackCalculate.
		if(TutorialMain.instance.CheckTutorial()){
			isTuto =true;
			isHold =true;
		}
		
		originC = ZoneManager.instance.nextZoneColor;
		// Zone IDs above 2000 get the night light even in daytime; OnAutoPlay uses the same
		// threshold to refuse auto play.
		if(!ZoneManager.instance.dayTime || ZoneManager.instance.curZoneID> 2000){
			nightLight.Play();
		}
		
		myAni = GetComponentInChildren <PlayerAni>();
		myParams = GetComponentInParent <PlayerParams>();
		myCast = GetComponent <CastController>();
		asIcon = GetComponent <ActionSkillIcon>();
		
		// Type 0 is the id this character reports to DpsCalculator.AddDps.
		myParams.type =0;
		regenHpT =5f;

		// The player reacts to its own death, hits and drains through events raised by
		// PlayerParams.
		myParams.deadEvent.AddListener(ChangeToPlayerDead);
		myParams.hitEvent.AddListener(HitEvent);
		myParams.shieldEvent.AddListener(ShieldEvent);
		myParams.drainEvent.AddListener(DrainEvent);
		
		levUpEff.Stop();
		footstepEff.Stop();
		
		// Runs last because it reads myParams, which is cached above.
		InitStatus();
	}
	
	public void TutorialEnd(){
		isTuto =false;
		isHold =false;
	}
	
	/// <summary>
	/// Halves the attack delay when sPrefab is empty, which is the path where AttackCalculate deals
	/// damage itself. Animation speed is 1/attackDelay, capped at 1: a delay of 0.5 plays at speed
	/// 2, and a delay of 2 plays at speed 1.
	/// </summary>
	public void InitStatus(){
		if(myParams.sPrefab == string.Empty){
			attackDelay = myParams.atkSpeed*0.5f;
		}
		else{
			attackDelay =myParams.atkSpeed;
		}
		if(attackDelay >1f){
			GetComponent <PlayerAni>().ChangeAtkSpeed (1f);
		}
		else{
			GetComponent <PlayerAni>().ChangeAtkSpeed (1f/attackDelay);
		}
		moveSpeed = myParams.moveSpeed;
		attackDistance =myParams.attackRange;
		
		atkCount =myParams.atkCount;
		atkFrequency =new WaitForSeconds(myParams.atkFrequency*0.01f);
		GetComponent <SkillDefault>().Init();
	}
	
	/// <summary>
	/// Slot 1 and 2 go to their own fields, and any other number lands in thirdSkill. InitCast
	/// dereferences all three, so they must be set before a reserved skill is cancelled.
	/// </summary>
	public void InitSkill(int num, SkillParams param){
		if(num ==1){
			firstSkill = param;
		}
		else if(num ==2){
			secondSkill = param;
		}
		else{
			thirdSkill = param;
		}
	}
	
	/// <summary>
	/// Stops auto play, skill loops, camera follow and effects, then applies the exp penalty and
	/// teleports each companion. StopAllMonsters sits inside the loop, so it runs once per
	/// companion and not at all when the list is empty.
	/// </summary>
	public void ChangeToPlayerDead(){ //event from PlayerParams
		ChangeState (State.Dead, PlayerAni.DEAD);
		myParams.SetHitFace (true);
		UIManager.instance.ShowGameOver (myParams);
		
		isAuto = false;
		//check skill loop
		GetComponent <SkillDefault>().AllLoopStop ();
		
		//camera follow on/off
		Camera.main.GetComponent <CameraControl>().OnOffFollow ();
		footstepEff.Stop();
		nightLight.Stop();
		
		myParams.ExpPenalty();
		
		foreach (GameObject crew in companions){
			crew.GetComponent <CompanionFSM>().SetTeleport ();
			crew.GetComponent <SkillDefault>().AllLoopStop ();
			
			GameManager.instance.StopAllMonsters();
			crew.GetComponent <CompanionFSM>().CrewUIControl (false, true);
			crew.GetComponent <CompanionFSM>().CrewDeadAction();
		}
	}
	
	/// <summary>
	/// Resurrects companions[0].
	/// </summary>
	public void CrewAResurrection(){
		CastResurrection (true);
	}

	/// <summary>
	/// Resurrects companions[1].
	/// </summary>
	public void CrewBResurrection(){
		CastResurrection (false);
	}

	/// <summary>
	/// Shows the hit motion only when no attack or skill motion is playing; the state itself is
	/// kept.
	/// </summary>
	public void HitEvent(){
		if(currentAni != PlayerAni.ATTACK && currentAni != PlayerAni.SKILLA && currentAni !=PlayerAni.SKILLB){
			ChangeState(currentState, PlayerAni.HIT);
		}
		StartCoroutine ("ShowHitColor");
	}
	
	public void DrainEvent(){
		StartCoroutine ("ShowDrain");
	}
	
	public void ShieldEvent(){
	}
	
	public void ShowLevUpEffect(){
		levUpEff.Play ();
	}
	
	public void ShowGetEffect(){
		itemGetEff.Play ();
	}
	
	public void ShowPortionEffect(){
		portionEff.Play ();
	}

	void ShowStepEffect(bool run){
		if(run){
			footstepEff.Play ();
		}
		else{
			footstepEff.Stop ();
		}
	}

	/// <summary>
	/// Flashes child 2, waits hitDelay, then restores the tint and replays currentAni. Because HIT
	/// is never stored there, this returns to the motion from before the hit. The hit face stays on
	/// if the player died meanwhile.
	/// </summary>
	private IEnumerator ShowHitColor(){
		myParams.SetHitFace (true);
		transform.GetComponent <ActionSkillIcon>().ShowHitAction ();
		transform.GetChild (2).GetComponent <SpriteRenderer>().color = new Color(5,0,0,0.7f);
		
		//hp
		yield return hitDelay;
		if(!myParams.isDead){
			myParams.SetHitFace (false);
		}
		transform.GetChild (2).GetComponent <SpriteRenderer>().color = originC;
		
		ChangeState(currentState, currentAni);
	}
	
	/// <summary>
	/// The same flash as ShowHitColor, but the animation is left untouched.
	/// </summary>
	private IEnumerator ShowDrain(){
		myParams.SetHitFace (true);
		transform.GetComponent <ActionSkillIcon>().ShowDrainAction ();
		transform.GetChild (2).GetComponent <SpriteRenderer>().color = new Color(5,0,0,0.7f);
		
		yield return hitDelay;
		if(!myParams.isDead){
			myParams.SetHitFace (false);
		}
		transform.GetChild (2).GetComponent <SpriteRenderer>().color = originC;
	}
	
	/// <summary>
	/// Cancels any pending skill and stops companion attacks. Unless the player is walking (Move)
	/// or dead, it goes Idle with a 0.1 s wait so auto mode resumes quickly.
	/// </summary>
	public void CurrentEnemyDead(){
		if(isTuto){
			TutorialMain.instance.SetInventory ();
		}
		GameManager.instance.StopAttackCompanion ();
		InitCast ();
		if(currentState != State.Move && !myParams.isDead){
			waitPatrol =0.1f;
			ChangeState (State.Idle, PlayerAni.STOP);
		}
		curEnemy =null;
	}
	
	/// <summary>
	/// Resolves one basic attack on curEnemy: a hit roll via GetHitResult, then damage split by
	/// atkCount with a minimum of 1. For example, atk 50 with atkCount 3 gives atkP 16, and the
	/// path with an empty sPrefab passes 8 per hit to AttackPlay. A miss reports -1, -1.
	/// </summary>
	public void AttackCalculate(){
		if(curEnemy == null){
			InitCast ();
			return;
		}
		
		curEnemyParams = curEnemy.GetComponent <MonsterParams>();
		bool hitResult = true;
		
		if(isTuto && isHold && curEnemyParams.curHp <100){
			TutorialMain.instance.GuideSkill ();
			isHold =false;
		}
		
		curTargetPos = curEnemy.transform.position;
		if(!myParams.GetHitResult (curEnemyParams.fleeRate, curEnemyParams.level)){
			hitResult = false;
		}
		if(hitResult){
			int atk = myParams.AttackValue (curEnemyParams);
			int atkP = atk/atkCount;
			if(atkP <1){
				atkP =1;
			}
			
			if(myParams.sPrefab == string.Empty){
				StartCoroutine(AttackPlay (atkP/2));
			}
			else{
				GetComponent <SkillDefault>().SetDefaultAttack (atkP, myParams.mHitState, curEnemy, attackDelay);
			}
		}
		else{
			if(myParams.sPrefab == string.Empty){ //normal attack
				curEnemy.GetComponent <MonsterFSM>().ShowDamage (-1, -1);
			}
			else{ //skill attack
				GetComponent <SkillDefault>().SetDefaultAttack (-1, -1, curEnemy, attackDelay);
			}
		}
	}
	
	/// <summary>
	/// Targeted attack skill on curEnemy; castOver stays false until CastController calls CastOver.
	/// </summary>
	void SkillAttackCalculate(){
		if(curEnemy == null){
			InitCast ();
			return;
		}
		castOver = false;
		myCast.SetCasting(slotType, skillCastTime, curEnemy, true);
	}
	
	/// <summary>
	/// Same as above, with false passed as SetCasting's last argument.
	/// </summary>
	void SkillLocalAttackCalculate(){
		if(curEnemy == null){
			InitCast ();
			return;
		}
		castOver = false;
		myCast.SetCasting(slotType, skillCastTime, curEnemy, false);
	}
	
	/// <summary>
	/// Non-attack skills are cast on curTarget, which the buff, resurrection and return stone paths
	/// set.
	/// </summary>
	void SkillNoAtkCalculate(){
		if(curTarget == null){
			InitCast ();
			return;
		}
		castOver = false;
		myCast.SetCasting(slotType, skillCastTime, curTarget, false);
	}
	
	/// <summary>
	/// Deals one hit per iteration, separated by atkFrequency. Each hit is displayed before the
	/// check for a switched or dead enemy, and only hits that pass the check are applied and
	/// counted for DPS.
	/// </summary>
	private IEnumerator AttackPlay(int atkP){
		GameObject oldEnemy = curEnemy;
		
		for(int i=0; i<atkCount;i++){
			if(curEnemy == null){
				break;
			}
			curEnemy.GetComponent <MonsterFSM>().ShowDamage (atkP, myParams.mHitState);
			curEnemy.GetComponent <MonsterFSM>().ShowHitEffect ();
			
			if(myParams.bloodHp >0){
				// Life steal is bloodHp percent of each hit: atkP 8 with bloodHp 25 heals 2.
				int bloodP = (int)(atkP*myParams.bloodHp*0.01f);
				myParams.GetHealPortion(bloodP);
				ShowDamage (bloodP,10);
				bloodEff.Play ();
			}
			
			// mHitState values 3 to 5 are handled as critical hits, with a camera shake and the
			// critical sound.
			if(myParams.mHitState >2 && myParams.mHitState <6){
				Camera.main.GetComponent <CameraControl>().ShakeCamera (-0.10f, 0.1f);
				SoundManager.instance.PlayCriticalHit();
			}
			else{
				SoundManager.instance.PlayHitSound();
			}
			
			if((oldEnemy != curEnemy) || curEnemy.GetComponent <MonsterParams>().isDead) {
				break;
			}
			curEnemyParams.SetEnemyAttack (atkP);
			DpsCalculator.instance.AddDps (myParams.type, atkP);
			
			yield return atkFrequency;
		}  
			
	}
	
	/// <summary>
	/// Splits a given total across atkCount like AttackCalculate, but with no hit roll, and only on
	/// the path with an empty sPrefab.
	/// </summary>
	public void FastAttack(int totalAtk){  //when monster just recognize player
		if(curEnemy == null){
			return;
		}
		int atkP = totalAtk/atkCount;
		if(atkP <1){
			atkP =1;
		}
		if(myParams.sPrefab == string.Empty){
			StartCoroutine(FastAttackPlay (atkP/2));
		}
	}
	
	/// <summary>
	/// Same loop as AttackPlay, without ShowHitEffect.
	/// </summary>
	private IEnumerator FastAttackPlay(int atkP){
		GameObject oldEnemy = curEnemy;
		
		for(int i=0; i<atkCount;i++){
			if(curEnemy == null){
				break;
			}
			curEnemy.GetComponent <MonsterFSM>().ShowDamage (atkP, myParams.mHitState);
			if(myParams.bloodHp >0){
				int bloodP = (int)(atkP*myParams.bloodHp*0.01f);
				myParams.GetHealPortion(bloodP);
				ShowDamage (bloodP,10);
				bloodEff.Play ();
			}
			
			if(myParams.mHitState >2 && myParams.mHitState <6){
				Camera.main.GetComponent <CameraControl>().ShakeCamera (-0.10f, 0.1f);
				SoundManager.instance.PlayCriticalHit();
			}
			else{
				SoundManager.instance.PlayHitSound();
			}
			
			if((oldEnemy != curEnemy) || curEnemy.GetComponent <MonsterParams>().isDead) {
				break;
			}
			curEnemyParams.SetEnemyAttack (atkP);
			DpsCalculator.instance.AddDps (myParams.type, atkP);
			
			yield return atkFrequency;
		}  
			
	}
	
	/// <summary>
	/// Ignored when dead or when the enemy is already current. A live enemy becomes the target for
	/// the player and companions and the player walks toward it; a dead one clears curEnemy. Any
	/// pending skill is cancelled either way.
	/// </summary>
	public void AttackEnemy(GameObject enemy){
		if(currentState == State.Dead){
			return;
		}
		if(curEnemy != null && curEnemy == enemy){
			return;
		}
		curEnemyParams = enemy.GetComponent <MonsterParams>();
		if(!curEnemyParams.isDead){
			GameManager.instance.AttackCompanion (enemy);
			
			curEnemy = enemy;
			curTargetPos = curEnemy.transform.position;
			GameManager.instance.ChangeCurrentTarget (curEnemy);
			
			ShowStepEffect (true);
			ChangeState (State.Move, PlayerAni.WALK);
		}
		else{
			curEnemy = null;
		}
		InitCast ();
	}
	
	/// <summary>
	/// Directs companions only; the player's own curEnemy changes only when the enemy is dead.
	/// </summary>
	public void HelperAttack(GameObject enemy){		//attack target by crew
		if(currentState == State.Dead){
			return;
		}
		if(curEnemy != null && curEnemy == enemy){
			return;
		}
		if(!enemy.GetComponent <MonsterParams>().isDead){
			GameManager.instance.AttackCompanion (enemy);
		}
		else{
			curEnemy = null;
		}
	}
	
	/// <summary>
	/// Needs a current enemy, otherwise it clears autoLock. A castTime of 15 becomes 1.5 s.
	/// typeDetail 0 selects the targeted cast in MoveToDestination.
	/// </summary>
	public void AutoSkillAttack(SkillParams param,int num){
		if(curEnemy == null){
			param.autoLock =false;
			return;
		}
		Debug.Log ("run skill button");
		
		SkillReady();
		attackTimer =0f;
		skillCastTime =param.castTime*0.1f;
		skillDistance =param.distance*0.1f;
		slotType =num;
		skillMotionF =param.motionFirst;
		skillType = param.type;
			if(param.typeDetail ==0){   //target
				skillTarget=true;
			}
			else{
				skillTarget = false;
			}
		ChangeState (State.Move, PlayerAni.WALK);
	}
	
	/// <summary>
	/// Picks the buff target by typePart. Each failed condition clears autoLock and returns before
	/// SkillReady, so the current state is kept.
	/// </summary>
	public void AutoSkillBuff(SkillParams param,int num){
		Debug.Log ("run buff skill button");
		
		switch (param.typePart){
		case 1: //target low Hp
			GameObject curLowP = GameManager.instance.SelectLowHp ();
			// Case 1 buffs the ally chosen by SelectLowHp only when that ally is below 70% HP.
			if(curLowP.GetComponent <PlayerParams>().GetHpRate() <0.7f){
				curTarget = curLowP;
				curTargetPos = curTarget.transform.position;
			}
			else{
				param.autoLock =false;
				return;
			}
			break;
		case 2: //self target
			if(curEnemy != null && !curEnemyParams.isDead){
				curTarget = gameObject;
				curTargetPos = transform.position;
			}
			else{
				param.autoLock =false;
				return;
			}
			break;
		case 3: //self target
			curTarget = gameObject;
			curTargetPos = transform.position;
			break;
		case 6: //heal many
			// Case 6 requires SurchNear to succeed within 3 units.
			if(!GameManager.instance.SurchNear (this.gameObject,3f)){
				param.autoLock =false;
				return;
			}
			curTarget = gameObject;
			curTargetPos = transform.position;
			break;
		default: //nothing
			curTarget = gameObject;
			curTargetPos = transform.position;
			break;
		}
		SkillReady();
		attackTimer =0f;
		skillCastTime =param.castTime*0.1f;
		skillDistance =param.distance*0.1f;
		slotType =num;
		skillMotionF =param.motionFirst;
		skillType = param.type;
		skillTarget =false;
		
		ChangeState(State.Move, PlayerAni.WALK);
	}
	
	/// <summary>
	/// True only when no skill is reserved and no cast is running.
	/// </summary>
	public bool GetAutoSkillReady(){
		if(!castOver || skillReserved){
			return false;
		}
		else{
			return true;
		}
	}
	
	/// <summary>
	/// Type 1 skills make the enemy the new curEnemy and companion target; other types only set
	/// curTarget. A dead enemy clears curEnemy and nothing is cast.
	/// </summary>
	public void SelectSkillAttack(SkillParams param,int num,GameObject enemy){
		
		MonsterParams enemyParams = enemy.GetComponent <MonsterParams>();
		
		if(!enemyParams.isDead){
			SkillReady();
			curTargetPos = enemy.transform.position;
			if(param.type == 1){
				curEnemy = enemy;
				curEnemyParams = enemyParams;
				GameManager.instance.AttackCompanion (enemy);
				GameManager.instance.ChangeCurrentTarget (enemy);
			}
			else{
				curTarget = enemy;
			}
			attackTimer =0f;
			skillCastTime =param.castTime*0.1f;
			skillDistance =param.distance*0.1f;
			slotType =num;
			skillMotionF =param.motionFirst;
			skillType = param.type;
			
			if(param.typeDetail ==0){   //target
				skillTarget=true;
			}
			else{
				skillTarget = false;
			}
			
			ChangeState (State.Move, PlayerAni.WALK);
		}
		else{
			curEnemy =null;
		}
	}
	
	/// <summary>
	/// Typepart 6 has the same 3-unit SurchNear requirement as in AutoSkillBuff.
	/// </summary>
	public void SelectSkillBuff(SkillParams param,int num, GameObject target){
		if(param.typePart ==6 && !GameManager.instance.SurchNear (this.gameObject,3f)){
			param.autoLock =false;
			return;
		}
		
		SkillReady();
		//change target position
		curTarget = target;
		curTargetPos = target.transform.position;
		
		attackTimer =0f;
		skillCastTime =param.castTime*0.1f;
		skillDistance =param.distance*0.1f;
		slotType =num;
		skillMotionF =param.motionFirst;
		skillType = param.type;
		skillTarget =false;
		
		ChangeState(State.Move, PlayerAni.WALK);
	}
	
	/// <summary>
	/// isRebirthWait blocks repeats for reDelay, and it is also set when resources are lacking. The
	/// cast happens at the player's own position with distance 0, so MoveToDestination starts
	/// casting on the next frame.
	/// </summary>
	public void CastResurrection(bool first){  
		if(isRebirthWait){
			return;
		}
		
		int eleLev =1;
		if(first){
			eleLev = companions[0].GetComponent <PlayerParams>().elementLev;
		}
		else{
			eleLev = companions[1].GetComponent <PlayerParams>().elementLev;
		}
		
		if(!ItemManager.instance.CheckResurrectionResource (eleLev)){		//resource is absent
			isRebirthWait =true;
			StartCoroutine ("WaitRebirth");
			return;
		}
		
		SkillReady();
		if(first){
			curTarget = companions[0];
		}
		else{
			curTarget = companions[1];
		}
		
		curTargetPos = gameObject.transform.position;
		
		attackTimer =0f;
		skillCastTime =1f;
		skillDistance =0f;
		// -3 is passed to SetCasting as the slot for resurrection; -2 is used for the return
		// stone.
		slotType =-3;
		skillMotionF =myParams.sMotion;
		skillType = 2;
		skillTarget =false;
		
		ChangeState(State.Move, PlayerAni.WALK);
		isRebirthWait =true;
		StartCoroutine ("WaitRebirth");
	}
	
	private IEnumerator WaitRebirth(){
		yield return reDelay;
		isRebirthWait =false;
	}
	
	/// <summary>
	/// A 2.2 s self-cast with distance 0. If auto mode is on, OnAutoPlay toggles it off, subject to
	/// that method's guards.
	/// </summary>
	public void CastReturnStone(){		//run when return stone button
		//set return stone
		SkillReady();
		curTarget = gameObject;
		curTargetPos = gameObject.transform.position;
		
		attackTimer =0f;
		skillCastTime =2.2f;
		skillDistance =0f;
		slotType =-2;
		skillMotionF =myParams.sMotion;
		skillType = 2;
		skillTarget =false;
		
		if(isAuto){
			OnAutoPlay();
		}
		
		ChangeState(State.Move, PlayerAni.WALK);
	}
	
	public void CastOver(){
		castOver =true;
	}
	
	public void ShowDamage(int damage, int hitStatus){
		ObjectManager.instance.ShowDamagePosition ((transform.position + Vector3.up), damage, hitStatus);
	}
	
	/// <summary>
	/// Facing is the x/z offset to curTargetPos, except that STOP keeps the last facing. The offset
	/// is stored as lastAniDir for the next call.
	/// </summary>
	void ChangeState(State newState, int aniNumber){
		aniDirX =(curTargetPos.x - transform.position.x);
		aniDirY =(curTargetPos.z - transform.position.z);
		
		if(aniNumber ==PlayerAni.STOP){
			aniDirX = lastAniDirX;
			aniDirY = lastAniDirY;
		}
		
		CheckFlipSprite ();
		myAni.ChangeAni(aniNumber, aniDirX, aniDirY);
		currentState = newState;
		if(aniNumber != PlayerAni.HIT){
			currentAni = aniNumber;
		}
		lastAniDirX = aniDirX;
		lastAniDirY =  aniDirY;
	}
	
	/// <summary>
	/// Returns zero when standing exactly on the target, otherwise the normalized facing.
	/// </summary>
	public Vector3 GetPlayerDir(){// for camera smooth follow
		if(curTargetPos == transform.position){
			return Vector3.zero;
		}
		return new Vector3(aniDirX, 0f, aniDirY).normalized;
	}
	
	public Vector2 GetPlayerDir2(){ // need for monster follow direction
		return new Vector2(aniDirX, aniDirY);
	}

	/// <summary>
	/// attackTimer grows until it passes 5 s and is frozen while a skill is reserved.
	/// </summary>
	void UpdateState(){
		if(attackTimer <5f && !skillReserved){ //attack timer limit
			attackTimer +=Time.deltaTime;
		}
		if(currentState ==State.Idle){
			pStopTimer +=Time.deltaTime;
			if(pStopTimer >7f){
				pStop =true;
			}
		}
		else{
			pStopTimer =0f;
			pStop =false;
		}
		
		switch(currentState){
		case State.Idle:
			IdleState ();
			break;
		case State.Patrol:
			PatrolState ();
			break;
		case State.Move:
			MoveState ();
			break;
		case State.Casting:
			CastingState ();
			break;
		case State.Attack:
			AttackState ();
			break;
		case State.AttackWait:
			AttackWaitState ();
			break;
		case State.Dead:
			DeadState ();
			break;
		case State.NoState:
			NoState ();
			break;
		} 
	}
	
	/// <summary>
	/// Does nothing outside auto mode. In auto mode it counts down waitPatrol, engages a nearby
	/// enemy if CheckAround finds one, and otherwise starts patrolling.
	/// </summary>
	void IdleState(){
		if(!isAuto){
			return;
		}
		if(waitPatrol >0){
			waitPatrol -=Time.deltaTime;
		}
		else{
			if(curEnemy == null && CheckAround ()){
				return;
			}
			ShowStepEffect (true);
			ChangeState(State.Patrol, PlayerAni.WALK);
		}
	}
	
	void PatrolState(){
		MovePatrol ();
	}
	
	void MoveState(){
		MoveToDestination ();
	}
	
	/// <summary>
	/// Waits for castOver. castAdvantage carries the cast time into AttackState's attackTimer.
	/// </summary>
	void CastingState(){
		if(skillReserved && castOver){
			castAdvantage =skillCastTime;
			if(skillMotionF){
				ChangeState(State.Attack, PlayerAni.SKILLA);
			}
			else{
				ChangeState(State.Attack, PlayerAni.SKILLB);
			}
		}
		else if(!skillReserved){
			// The reserved skill was dropped (its target lost), so the cast is over.
			ChangeState(State.Idle, PlayerAni.STOP);
		}
	}
	
	/// <summary>
	/// Lasts a single frame. attackTimer is reset to cast time plus skillTerm, so after a 1.5 s
	/// cast the next basic attack needs 1.5 s less waiting. A basic attack restarts it from
	/// castAdvantage, which is 0.
	/// </summary>
	void AttackState(){ 
		attackTimer =castAdvantage+skillTerm; //skillTerm is value for skill
		castAdvantage =0;
		
		//plus attack
		GetComponentInChildren <AniEventControl>().sumP =0;
		
		if(curEnemy !=null){
			curTargetPos = curEnemy.transform.position;
		}
		
		ChangeState (State.AttackWait, PlayerAni.ATKIDLE);
	}
		
	/// <summary>
	/// With a pending skill, it stays put if in range and otherwise returns to Move, where the cast
	/// is triggered. Without one, it chases once out of range or attacks when attackTimer exceeds
	/// attackDelay.
	/// </summary>
	void AttackWaitState(){
		if(curEnemy ==null){
			skillReserved =false;
			ChangeState(State.Idle, PlayerAni.STOP);
			return;
		}
		if(skillReserved){
			skillReserved =false;
			if(Vector3.Distance(transform.position, curTargetPos) <attackDistance){
				ChangeState (State.AttackWait, PlayerAni.ATKIDLE);
			}
			else{
				ChangeState(State.Move, PlayerAni.WALK);
			}
		}
		else{
			if(Vector3.Distance(transform.position, curTargetPos) >attackDistance){
				ChangeState(State.Move, PlayerAni.WALK);
			}
			else{
				if(attackTimer >attackDelay){
					ChangeState(State.Attack, PlayerAni.ATTACK);
				}
			}
		}
	}
	
	/// <summary>
	/// Child 2 sinks about 1 unit/s while the object shrinks about 50% per second, until local y
	/// reaches -3; then the object is deactivated.
	/// </summary>
	void DeadState(){
		if(transform.GetChild (2).localPosition.y > -3){
			transform.GetChild (2).position +=Vector3.down * Time.deltaTime;
			transform.localScale *= (1-0.5f*Time.deltaTime);
		}
		else{
			transform.gameObject.SetActive (false);
		}
	}
	
	void NoState(){
		teleportTimer -=Time.deltaTime;
		if(teleportTimer <0){
			transform.GetChild (2).GetComponent <SpriteRenderer>().enabled = false;
		}
	}
		
	public void SetTeleport(){
		curTargetPos = transform.position;
		ChangeState(State.NoState, PlayerAni.STOP);
		teleportEff.Play ();
		SoundManager.instance.PlayTeleportSound();
	}
	
	/// <summary>
	/// castOver is set to true so CastingState does not stall before SetCasting clears it.
	/// </summary>
	void SkillReady(){
		skillReserved =true;
		castOver =true;
	}
	
	/// <summary>
	/// Acts only when a skill is reserved; it also turns off auto casting on all three slots.
	/// </summary>
	public void InitCast(){
		if(skillReserved){
			skillReserved =false;
			castOver =true;
			//automatic cast skill off
			firstSkill.autoLock =false;
			secondSkill.autoLock =false;
			thirdSkill.autoLock =false;
		}
	}
	
	/// <summary>
	/// Manual movement drops the current enemy and any pending skill. Patrol uses it too, which
	/// puts the player in Move.
	/// </summary>
	public void MoveTo(Vector3 tPos){
		if(currentState == State.Dead){
			return;
		}
		curEnemy =null;
		playerPos = transform.position;
		
		curTargetPos = tPos;
		
		
		InitCast();
		
		ShowStepEffect (true);
		ChangeState (State.Move, PlayerAni.WALK);
	}
	
	/// <summary>
	/// When no point is set or the point is reached, it picks the next one and idles 0.2 to 1 s;
	/// otherwise it walks there through MoveTo.
	/// </summary>
	void MovePatrol(){
		if(transform.position == rndPatrolPoint || rndPatrolPoint ==Vector3.zero){
			Debug.Log ("--------no monster in around.");
			GetPatrolPosition ();
			waitPatrol =Random.Range (0.2f, 1f);
			ShowStepEffect (false);
			ChangeState(State.Idle, PlayerAni.STOP);
		}
		else{
			MoveTo (rndPatrolPoint);
		}
	}
	
	/// <summary>
	/// Engages the nearest target within 10 units unless it is already current, with a 0.1 to 0.3 s
	/// wait; returns whether it did.
	/// </summary>
	bool CheckAround(){
		
		GameObject nearEnemy = GameManager.instance.SelectNearTarget (this.gameObject, 10f);
		if(nearEnemy != null && curEnemy != nearEnemy){
			waitPatrol =Random.Range (0.1f, 0.3f);
			AttackEnemy (nearEnemy);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Tries random points within ±4 on x and ±3 on z, casting down from 5 units above, and repeats
	/// until a hit is not tagged Obstacle. Both a miss and an obstacle retry. y is left as it was.
	/// </summary>
	Vector3 GetPatrolPosition(){
		RaycastHit hit;
		
		bool searching =true;
		
		while(searching){
			rndPatrolPoint.x = Random.Range (transform.position.x-4, transform.position.x +4);
			rndPatrolPoint.z = Random.Range (transform.position.z-3, transform.position.z +3);
			
			//check raycast point
			if(Physics.Raycast (rndPatrolPoint+Vector3.up*5f, -transform.up, out hit)){
				if(hit.collider.gameObject.tag != "Obstacle"){
					break;
				}
			}
		}
		return rndPatrolPoint;
	}
	
	void MoveToDestination(){
		// With no enemy and no skill, the player only walks and goes Idle on arrival.
		if(curEnemy == null && !skillReserved){ //patrol
			if(transform.position == curTargetPos){
				ShowStepEffect (false);
				ChangeState(State.Idle, PlayerAni.STOP);
			}
		}
		else{
			if(skillReserved){ // skill on
				// A skillDistance of 0 casts immediately wherever the player stands.
				if(Vector3.Distance(transform.position, curTargetPos) <skillDistance || skillDistance == 0){ //target within skill distance
					ShowStepEffect (false);
					ChangeState(State.Casting, PlayerAni.ATKIDLE);
					if(skillType == 1){	//attack
						if(skillTarget){
							SkillAttackCalculate();
						}
						else{
							SkillLocalAttackCalculate();
						}
					}
					else{	//others
						SkillNoAtkCalculate();
					}
					
					return;
				}
			}
			else{ //after kill monster or no skill
				// The chase target position is refreshed from the enemy every 0.3 s, not every
				// frame.
				chaseTimer +=Time.deltaTime;
				if(chaseTimer >0.3f){
					if(curEnemy != null){
						curTargetPos = curEnemy.transform.position;
					}
					
					chaseTimer =0f;
					
					if(isAuto){
						searchTimer +=Time.deltaTime;
						
						if(searchTimer >1f){
							searchTimer =0f;
							if(CheckAround ()){
								Debug.Log ("---find more approaching monster.");
								return;
							}
						}
					}
				}
				
				// In range, the player attacks if the delay has passed, otherwise it waits in
				// AttackWait.
				if(Vector3.Distance(transform.position, curTargetPos) <attackDistance){
					ShowStepEffect (false);
					if(attackTimer >attackDelay)		//decide attack motion when timer over
					{
						
						ChangeState(State.Attack, PlayerAni.ATTACK);
					}
					else{  
						ChangeState(State.AttackWait, PlayerAni.ATKIDLE);
					}
					return;
				}
			}
		}
		// MoveTowards never overshoots, so the position can become exactly equal to curTargetPos,
		// which the arrival check above relies on.
		transform.position = Vector3.MoveTowards (transform.position, curTargetPos, moveSpeed * Time.deltaTime);
		
		if(transform.position != curTargetPos){
			
			// The icon's yaw is the rotation from Vector3.back to the movement direction.
			mapIconRot.y = Quaternion.FromToRotation (Vector3.back, curTargetPos - transform.position).eulerAngles.y;
			mapIcon.rotation = Quaternion.Euler (mapIconRot);
		}
	}
	
	/// <summary>
	/// A positive x direction mirrors the sprite using leftWay.
	/// </summary>
	void CheckFlipSprite(){
		if(aniDirX >0){
			transform.GetChild (2).localScale = leftWay;
		}
		else{
			transform.GetChild (2).localScale = rightWay;
		}
	}
	
	/// <summary>
	/// Toggles auto play unless the player is dead, in the tutorial, in a zone above 2000 (message
	/// 8) or outside a peace area (message 3).
	/// </summary>
	public void OnAutoPlay(){			//button UI run
		if(currentState == State.Dead){
			return;
		}
		if(isTuto){
			return;
		}
		if(ZoneManager.instance.curZoneID >2000){
			UIManager.instance.ShowMessage(8);
			return;
		}
		if(!GameManager.instance.CalPeaceArea (transform.position)){
			UIManager.instance.ShowMessage(3);
			return;
		}
		
		if(!isAuto){
			isAuto =true;
		}
		else{
			isAuto =false;
		}
		GameManager.instance.SetAutoButton (isAuto);
	}
	
	/// <summary>
	/// dTime is in hundredths of a second, so 500 lasts 5 s; reapplying a buff restarts its timer.
	/// Details above 10 set the enchant rate. Every other detail goes to myParams.SetBuff, though
	/// only 1 to 6 get a timer to undo it.
	/// </summary>
	public void SetBuff(int detail, int power, int dTime, Sprite bIcon){
		switch(detail){
		case 1:		//power
			atkBDuration =dTime*0.01f;
			atkBTimer =0;
			isAtkBuff =true;
			asIcon.SetBuffIcon(bIcon, atkBDuration);
			break;
		case 2:		//defence
			defBDuration =dTime*0.01f;
			defBTimer =0;
			isDefenseBuff =true;
			asIcon.SetBuffIcon(bIcon, defBDuration);
			break;
		case 3:		//speed
			speedBDuration =dTime*0.01f;
			speedBTimer =0;
			isSpeedBuff =true;
			asIcon.SetBuffIcon(bIcon, speedBDuration);
			break;
		case 4:		//cri
			criBDuration =dTime*0.01f;
			criBTimer =0;
			isCriBuff =true;
			asIcon.SetBuffIcon(bIcon, criBDuration);
			break;
		case 5:		//flee
			fleeBDuration =dTime*0.01f;
			fleeBTimer =0;
			isFleeBuff =true;
			asIcon.SetBuffIcon(bIcon, fleeBDuration);
			break;
		case 6:		//heal
			regenBDuration =dTime*0.01f;
			regenBTimer =0;
			isRegenBuff =true;
			asIcon.SetBuffIcon(bIcon, regenBDuration);
			break;
		}
		if(detail >10){	//strenth
			enchantBDuration =dTime*0.01f;
			enchantBTimer =0;
			isEnchantBuff =true;
			myParams.echBuff.rate = power;
			asIcon.SetBuffIcon(bIcon, enchantBDuration);
		}
		else{
			myParams.SetBuff (true, detail, power);
		}
	}
	
	/// <summary>
	/// Each active buff expires once its timer reaches its duration; SetBuff(false, detail, 0) or a
	/// zero enchant rate then undoes it.
	/// </summary>
	void CheckBuff(){
		if(isAtkBuff){
			if(atkBTimer <atkBDuration){
				atkBTimer +=Time.deltaTime;
			}
			else{
				Debug.Log ("move speed turn to orginal");
				myParams.SetBuff (false, 1, 0);
				isAtkBuff =false;
			}
		}
		if(isDefenseBuff){
			if(defBTimer <defBDuration){
				defBTimer +=Time.deltaTime;
			}
			else{
				Debug.Log ("defense turn to orginal");
				myParams.SetBuff (false, 2, 0);
				isDefenseBuff =false;
			}
		}
		if(isSpeedBuff){
			if(speedBTimer <speedBDuration){
				speedBTimer +=Time.deltaTime;
			}
			else{
				Debug.Log ("move speed turn to orginal");
				myParams.SetBuff (false, 3, 0);
				isSpeedBuff =false;
			}
		}
		
		if(isCriBuff){
			if(criBTimer <criBDuration){
				criBTimer +=Time.deltaTime;
			}
			else{
				Debug.Log ("cri rate turn to orginal");
				myParams.SetBuff (false, 4, 0);
				isCriBuff =false;
			}
		}
		
		if(isFleeBuff){
			if(fleeBTimer <fleeBDuration){
				fleeBTimer +=Time.deltaTime;
			}
			else{
				Debug.Log ("flee turn to orginal");
				myParams.SetBuff (false, 5, 0);
				isFleeBuff =false;
			}
		}
		
		if(isRegenBuff){
			if(regenBTimer <regenBDuration){
				regenBTimer +=Time.deltaTime;
			}
			else{
				Debug.Log ("regen turn to orginal");
				myParams.SetBuff (false, 6, 0);
				isRegenBuff =false;
			}
		}
		
		if(isEnchantBuff){
			if(enchantBTimer <enchantBDuration){
				enchantBTimer +=Time.deltaTime;
			}
			else{
				myParams.echBuff.rate =0;
				isEnchantBuff =false;
			}
		}
	}
	
	/// <summary>
	/// Regenerates every regenHpT while below max, and applies drain every 3.17 s while drainHp is
	/// positive. Potions are checked at most once a second, and only at or below half HP. Above
	/// half HP the method returns without resetting portionTimer, so a potion fires on the first
	/// frame HP falls to half. A zero from UsePortion means none was used and shows message 2.
	/// </summary>
	void CheckHP(){
		if(myParams.curHp <0 || myParams.isDead ){
			return;
		}
		if(myParams.maxHp != myParams.curHp ){
			if(regenHpTimer <regenHpT){
				regenHpTimer +=Time.deltaTime;
			}
			else{
				myParams.GetRegenHP ();
				ShowDamage (myParams.regenHp, 10);
				
				regenHpTimer =0;
			}
		}
		
		if(myParams.drainHp >0){
			if(drainTimer <3.17f){
				drainTimer +=Time.deltaTime;
			}
			else{
				drainTimer =0;
				myParams.GetDrainHP ();
				ShowDamage (myParams.drainHp, 0);
			}
		}
		
		if(portionTimer <1f){
			portionTimer +=Time.deltaTime;
		}
		else{
			if(myParams.curHp >myParams.maxHp*0.5f){
				return;
			}
			portionTimer =0;
			int healPortion = ItemManager.instance.UsePortion ();
			if(healPortion ==0){
				UIManager.instance.ShowMessage(2);
				return;
			}
			myParams.GetHealPortion (healPortion);
			ShowDamage (healPortion,10);
			ShowPortionEffect();
		}
	}
	
	/// <summary>
	/// The state step runs before HP and buff upkeep within each frame.
	/// </summary>
	void Update () {
		UpdateState ();
		
		CheckHP ();
		CheckBuff ();
		
		//store last time
		CheckLastTime ();
	}
	
	/// <summary>
	/// Every 10 s, stores the time from ConfigManager in myParams.lastTime.
	/// </summary>
	void CheckLastTime(){
		if(lastTimer <10f){
			lastTimer +=Time.deltaTime;
		}
		else{
			lastTimer =0;
			myParams.lastTime = ConfigManager.instance.GetCurTime();
		}
	}
}
