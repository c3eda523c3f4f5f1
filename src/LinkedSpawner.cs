using UnityEngine;

/// <summary>
/// 리더 몬스터가 나오면 부하들이 리더 주변(spawnRadius)에 연달아 나오는 스포너.
/// 플레이어가 areaRadius 안에 있을 때만 스폰하고, 한 마리가 맞으면 주변 무리가 같이 공격한다 (LinkReaction).
/// </summary>
public class LinkedSpawner : Spawner {

    public Color areaColor = new Color(0, 0, 1, 0.5f);
    public float areaRadius = 10f;
    public float spawnRadius = 2f;

    void OnDrawGizmos()
    {
        Gizmos.color = areaColor;
        Gizmos.DrawSphere(transform.position, areaRadius);
    }

    /// <summary>
    /// InitLinked must run before MakeLinkedMonsters, which builds the servants only once it has.
    /// </summary>
    public override void InitSpawner()
    {
        base.InitSpawner();
        InitLinked();

        MakeLinkedMonsters(SpawnType.Linked, areaRadius, spawnRadius);
    }
}
