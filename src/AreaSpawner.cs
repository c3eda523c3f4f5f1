/*
 * Spawner whose editor gizmo shows its spawn radius and whose init spawns Area-type monsters
 * within that same radius.
 */
using UnityEngine;

public class AreaSpawner : Spawner {

    public Color areaColor = new Color(1,0,0,0.5f);
    public float areaRadius = 10f;
    void OnDrawGizmos()
    {
        Gizmos.color = areaColor;
        Gizmos.DrawSphere(transform.position, areaRadius);
    }

    public override void InitSpawner()
    {
        base.InitSpawner();

        MakeMonsters(SpawnType.Area, areaRadius);
    }
}
