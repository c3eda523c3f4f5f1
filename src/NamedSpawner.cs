using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 네임드(보스) 몬스터와 부하를 spawnRadius 안에 한 번 소환하는 스포너. 맞으면 주변 호위가 같이 공격한다
/// (LinkReaction). 연결된 스포너(connectSpawners)는 네임드가 나온 곳으로 옮겨진다.
/// 던전(존 2000 초과)에서는 bossNum 이 보스 타이머 칸: 처치하면 잠기고, 잠긴 채 들어오면 소환을 멈추고
/// 던전 리셋 창을 띄운다. 리셋하면 SetResetNamed 로 다시 소환한다.
/// </summary>
public class NamedSpawner : Spawner {

    public Color areaColor = new Color(1, 0, 1, 0.5f);
    public float spawnRadius = 5f;
    public bool missionNamed;       // 지역 미션의 네임드
    public List<GameObject> connectSpawners = new List<GameObject>();

    void OnDrawGizmos()
    {
        Gizmos.color = areaColor;
        Gizmos.DrawSphere(transform.position, spawnRadius);
    }

    /// <summary>
    /// InitServant must run before MakeNamedMonsters, which builds the servants only once it has.
    /// </summary>
    public override void InitSpawner()
    {
        base.InitSpawner();
        InitServant();

        isMissionNamed = missionNamed;
        connectedSpawners.AddRange(connectSpawners);
        MakeNamedMonsters(SpawnType.Named, spawnRadius, spawnRadius);
        GameManager.instance.targetNamed.Add(this);

        if (IsDungeon() && !ConfigManager.instance.CheckBossTime(bossNum))
        {
            // 쿨타임 중인 보스: 스폰 타이머(Update)를 멈추고 리셋 여부를 묻는다.
            enabled = false;
            GameManager.instance.SetDungeonBox();
        }
    }

    public void SetBossDie()
    {
        if (IsDungeon())
        {
            ConfigManager.instance.SetBossTime(bossNum);
        }
    }

    /// <summary>
    /// 던전 리셋 후 (GameManager.CheckDungeonReset) 멈춰 있던 소환을 다시 시작한다.
    /// </summary>
    public void SetResetNamed()
    {
        enabled = true;
    }

    bool IsDungeon()
    {
        return ZoneManager.instance.curZoneID > 2000;
    }
}
