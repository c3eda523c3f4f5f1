/*
 * Keeps a pool of projectile or effect actors for one skill slot, fires them at targets and routes
 * hits back to the slot's controller. InitController binds the owner and its controller, sets the
 * vertical launch offset and, one second later, InitBullet builds the pool under the shared effect
 * container. Each Run method stores its target, list, position and loop time in shared fields and
 * starts a coroutine that places idle actors at the start position and starts them, waiting
 * delayTime between shots or rounds. Those coroutines read the shared fields again after each
 * wait, so a new Run call changes the rest of a volley already under way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillAction : MonoBehaviour {
  public enum ActorType { TargetFollower, TargetBoomelang, TargetBuffAttatch, TargetChain, LocalPiercing, LocalPoint, LocalAround, TargetLightning,
    InterceptForward, InterceptAround, SummonFollow, TargetAttach };
  public enum SlotType { Default, First, Second, MonsterDefault, MonsterSkillA, MonsterSkillB, Third, MonsterSkillC}; // 스킬 타입

[System.NonSerialized]
  public SlotType slotType; // 스킬을 사용하는 Actor 타입
  public ActorType actorType; // 액터 타입
  public GameObject actorObj; // 생성될 액터의 프리팹 정보
  int actorTypeNum; // 1 일경우 타겟을 쫓아가는 액터, 2 일경우 대상과 적 사이에 돌아오는 형태
  GameObject target; // 대상
  GameObject player;
  float loopTime; // 일정시간 발사 할 경우의 시간 값
  bool isBuff; // 버프인지 디버프인지 판별
  Vector3 startPos; // 대상 위치
  List<GameObject> myActors = new List<GameObject>(); // 스킬이 가진 액터를 담는 리스트
  GameObject effContainer; // 액터의 부모 오브젝트

  public int actorCount; // 스킬을 발동 하면 생성되는 액터의 수
  public bool linearBoomerang; // 부메랑 액터의 경우 직선 운동 또는 곡선 운동
  public int maxChainHit = 1; // 체인 히트시 최대 가능 횟수

  SkillDefault mySkillDefault;
  SkillControlFirst mySkillFirst;
  SkillControlSecond mySkillSecond;
  SkillMonsterDefault mySkillMonDefault;
  SkillMonsterA mySkillMon;
  SkillControlThird mySkillThird;

  Vector3 StartOffset = Vector3.zero;
  float yOffset;

  public float delayTime; // 탄마다 발사 딜레이
  /// <summary>
  /// Built once in InitController, so a later change to delayTime does not alter the wait.
  /// </summary>
  WaitForSeconds delayRun;
  bool isMiss;

  List<GameObject> targets = new List<GameObject>();

  /// <summary>
  /// The owner may be a player or a monster; monster skill slots A, B and C read SkillMonsterA from
  /// the owner's children 5, 6 and 7, so that child order matters.
  /// </summary>
  public void InitController(SkillAction.SlotType type, GameObject player) {
    this.player = player;
    delayRun = new WaitForSeconds(delayTime);

    slotType = type;
    // 각 스킬에 맞는 Y축 보정 설정
    if (slotType == SlotType.Default) {
      mySkillDefault = player.GetComponent<SkillDefault>();
      yOffset = player.GetComponent<PlayerParams>().bulletYOffset;

    } else if (slotType == SlotType.First) {
      mySkillFirst = player.GetComponent<SkillControlFirst>();
      yOffset = player.GetComponent<PlayerParams>().bulletYOffset;

    } else if (slotType == SlotType.Second) {
      mySkillSecond = player.GetComponent<SkillControlSecond>();
      yOffset = player.GetComponent<PlayerParams>().bulletYOffset;

    } else if (slotType == SlotType.MonsterDefault) {
      // Monster slots leave yOffset at 0, so their actors start exactly at the given position.
      mySkillMonDefault = player.GetComponent<SkillMonsterDefault>();

    } else if (slotType == SlotType.MonsterSkillA) {
      mySkillMon = player.transform.GetChild(5).GetComponent<SkillMonsterA>();

    } else if (slotType == SlotType.MonsterSkillB) {
      mySkillMon = player.transform.GetChild(6).GetComponent<SkillMonsterA>();

    } else if (slotType == SlotType.MonsterSkillC) {
      mySkillMon = player.transform.GetChild(7).GetComponent<SkillMonsterA>();

    } else if (slotType == SlotType.Third) {
      mySkillThird = player.GetComponent<SkillControlThird>();
      yOffset = player.GetComponent<PlayerParams>().bulletYOffset;

    }

    if (yOffset != 0) {
      StartOffset = new Vector3(0, yOffset, 0);
    }

    // Until InitBullet runs the pool is empty, and every fire coroutine then finds no actors and
    // fires nothing.
    Invoke("InitBullet", 1.0f);
  }
  void InitBullet() {
    effContainer = GameManager.instance.GetEffContainer();
    // A TargetBuffAttatch actor type overrides the slot factor: actorCount 3 gives 6 actors on the
    // Default slot, 9 for that type, and 3 otherwise.
    int poolFactor = 1; // 총기 일경우 본체 + 이펙트 값 적용
    if (slotType == SlotType.Default) {
      poolFactor = 2;
    }
    if (actorType == ActorType.TargetBuffAttatch) {
      poolFactor = 3;
    }
    for (int i = 0; i < actorCount * poolFactor; i++) {
      // 파라미터 만큼 액터 생성
      GameObject myActor = Instantiate(actorObj, effContainer.transform);
      // Only the MonsterDefault slot marks its actors as Monster; the monster skill slots pass
      // Player.
      if (slotType == SlotType.MonsterDefault) {
        myActor.GetComponent<BulletAction>().InitActor(this, actorType, BulletAction.UserType.Monster);
      } else {
        myActor.GetComponent<BulletAction>().InitActor(this, actorType, BulletAction.UserType.Player);
      }
      myActors.Add(myActor);
    }
  }
  public void RunEffect(GameObject obj, Vector3 pos, bool miss) {
    // SkillDefault과 SkilControlXX에서 호출하는 함수
    isMiss = miss;
    target = obj;
    startPos = pos + StartOffset;
    StartCoroutine("FireEffect");
  }
  public void RunRayEffect(List<GameObject> objs, Vector3 pos, float dTime) {
    targets = objs;
    startPos = pos + StartOffset;
    loopTime = dTime;
    StartCoroutine("FireRayEffect");
  }
  public void RunAroundEffect(GameObject obj, Vector3 pos, float dTime) {
    target = obj;
    startPos = pos + StartOffset;
    loopTime = dTime;
    StartCoroutine("FireAroundEffect");
  }
  public void RunNearEffect(List<GameObject> objs, Vector3 pos, float dTime) {
    targets = objs;
    startPos = pos + StartOffset;
    loopTime = dTime;
    StartCoroutine("FireNearEffect");
  }
  public void RunSummonEffect(GameObject obj, Vector3 pos, float dTime) {
    target = obj;
    startPos = pos + StartOffset;
    loopTime = dTime;
    StartCoroutine("FireSummonEffect");
  }
  public void StopEffect() {
    for (int i = 0; i < myActors.Count; i++) {
      if (!myActors[i].GetComponent<BulletAction>().fire)
        continue;
      myActors[i].GetComponent<BulletAction>().StopAction();
    }
  }

  /// <summary>
  /// Walks the pool in order, skipping actors still flying, and fires up to actorCount idle ones;
  /// actNum numbers the shots within this volley. If fewer are idle, it fires those and ends.
  /// </summary>
  IEnumerator FireEffect() {
    int toFire = actorCount;
    int actNum = 0;
    for (int i = 0; i < myActors.Count; i++) {
      if (myActors[i].GetComponent<BulletAction>().fire == false) {
        myActors[i].transform.position = startPos;
        myActors[i].GetComponent<BulletAction>().RunAction(target, actNum, isMiss);
        actNum++;
        toFire--;
        yield return delayRun;
      }
      if (toFire <= 0)
        break;
    }
  }
  IEnumerator FireRayEffect() {
    int toFire;
    // The count is capped by the number of targets, so the loop stops before indexing past the
    // target list (and does not run for an empty one).
    if (targets.Count < actorCount)
      toFire = targets.Count;
    else
      toFire = actorCount;

    int actNum = 0;
    // Ignores the fire flag and uses the first actors in pool order to build a chain: the first
    // link runs from the owner to targets[0], each next one from the previous target. With 4
    // targets and actorCount 3, the links are owner to t0, t0 to t1 and t1 to t2.
    for (int i = 0; i < myActors.Count && toFire > 0; i++) {
      myActors[i].transform.position = startPos;
      if (i == 0) {
        myActors[i].GetComponent<BulletAction>().loopTimer = loopTime;
        myActors[i].GetComponent<BulletAction>().RunRayAction(targets[0], player, actNum);
      } else {
        myActors[i].GetComponent<BulletAction>().loopTimer = loopTime;
        myActors[i].GetComponent<BulletAction>().RunRayAction(targets[i], targets[i-1], actNum);
      }
      actNum++;
      toFire--;
      yield return delayRun;
      if (toFire <= 0)
        break;
    }
  }
  IEnumerator FireAroundEffect() {
    int toFire = actorCount;
    int actNum = 0;
    for (int i = 0; i < myActors.Count; i++) {
      if (myActors[i].GetComponent<BulletAction>().fire == false) {
        myActors[i].transform.position = startPos;
        myActors[i].GetComponent<BulletAction>().loopTimer = loopTime;
        myActors[i].GetComponent<BulletAction>().RunAction(target, actNum, false);
        actNum++;
        toFire--;
        yield return delayRun;
      }
      if (toFire <= 0)
        break;
    }
  }
  IEnumerator FireNearEffect() {
    int toFire = actorCount;
    int actNum = 0;
    for (int i = 0; i < myActors.Count; i++) {
      if (myActors[i].GetComponent<BulletAction>().fire == false) {
        myActors[i].transform.position = startPos;
        // Targets are chosen by pool index rather than by shot count, so with 2 targets actors 0,
        // 1 and 2 hit t0, t1 and t0, and a skipped busy actor shifts that pattern.
        int targetIndex = i % targets.Count;
        myActors[i].GetComponent<BulletAction>().RunNearAction(targets[targetIndex], actNum);
        actNum++;
        toFire--;
        yield return delayRun;
      }
      if (toFire <= 0)
        break;
    }
  }
  IEnumerator FireSummonEffect() {
    int toFire = actorCount;
    int actNum = 0;
    for (int i = 0; i < myActors.Count; i++) {
      if (myActors[i].GetComponent<BulletAction>().fire == false) {
        myActors[i].transform.position = startPos;
        myActors[i].GetComponent<BulletAction>().loopTimer = loopTime;
        myActors[i].GetComponent<BulletAction>().RunSummonAction(target, actNum);
        actNum++;
        toFire--;
        yield return delayRun;
      }
      if (toFire <= 0)
        break;
    }
  }
  // 버프 이펙트 생성
  public void RunBuffEffect(List<GameObject> objs) {
    // RunBuffEffect leaves loopTime and isBuff as the last RunLoopEffect set them.
    targets = objs;
    StartCoroutine("FireBuffEffect");
  }
  public void RunLoopEffect(List<GameObject> objs, float _time, bool loopType) {
    targets = objs;
    loopTime = _time;
    isBuff = loopType;
    StartCoroutine("FireBuffEffect");
  }
  IEnumerator FireBuffEffect() {
    int roundsLeft = actorCount;
    int actNum = 0;
    // Each outer pass is one round that gives consecutive idle actors one per target: i advances
    // after every target but the last, and the loop's own i++ covers that one. With 2 targets and
    // actorCount 2, round one sends actors 0 and 1 to t0 and t1, round two actors 2 and 3, then
    // roundsLeft reaches 0. A busy actor is skipped without advancing i, so the next target tries
    // the same actor.
    for (int i = 0; i < myActors.Count * targets.Count; i++) {
      roundsLeft--;
      for (int a = 0; a < targets.Count; a++) {
        if (myActors[i].GetComponent<BulletAction>().fire == false) {
          myActors[i].transform.position = targets[a].transform.position;
          // A nonzero loopTime also registers the actor with the target's SkillDefault, passing
          // isBuff.
          if (loopTime != 0) {
            targets[a].GetComponent<SkillDefault>().AddLoopActor(myActors[i], isBuff);
            myActors[i].GetComponent<BulletAction>().loopTimer = loopTime;
          }
          myActors[i].GetComponent<BulletAction>().RunAction(targets[a], actNum, false);
          actNum++;
          if (a == targets.Count - 1)
            continue;
          i++;
        }
      }
      if (roundsLeft == 0)
        break;
      yield return delayRun;
    }
  }

  /// <summary>
  /// Default and monster slots ignore the target and pass only actorCount; the player skill slots
  /// also pass the target.
  /// </summary>
  public void SendHit(GameObject _target) { // 대상을 지정하는 스킬에서 함수 호출하는 스킬 효과
    if (slotType == SlotType.Default) {
      mySkillDefault.PlayAttack(actorCount);
    } else if (slotType == SlotType.First) {
      mySkillFirst.PlayAttack(actorCount, _target);
    } else if (slotType == SlotType.Second) {
      mySkillSecond.PlayAttack(actorCount, _target);
    } else if (slotType == SlotType.MonsterDefault) {
      mySkillMonDefault.PlayAttack(actorCount);
    } else if (slotType == SlotType.MonsterSkillA) {
      mySkillMon.PlayAttack(actorCount);
    } else if (slotType == SlotType.MonsterSkillB) {
      mySkillMon.PlayAttack(actorCount);
    } else if (slotType == SlotType.MonsterSkillC) {
      mySkillMon.PlayAttack(actorCount);
    } else if (slotType == SlotType.Third) {
      mySkillThird.PlayAttack(actorCount, _target);
    }
  }
  /// <summary>
  /// Only the First, Second and Third slots handle a position hit; any other slot does nothing
  /// here.
  /// </summary>
  public void SendHit(Vector3 _tPos) { // 지역성 스킬에서 함수 호출하는 스킬 효과
    if (slotType == SlotType.First) {
      mySkillFirst.PlayLocalAttack(actorCount, _tPos);
    } else if (slotType == SlotType.Second) {
      mySkillSecond.PlayLocalAttack(actorCount, _tPos);
    } else if (slotType == SlotType.Third) {
      mySkillThird.PlayLocalAttack(actorCount, _tPos);
    }
  }
}
