using UnityEngine;

/// <summary>
/// 평화 지역. areaRadius 안에서는 몬스터가 스폰되지 않고 자동전투가 거부된다 (GameManager.CalPeaceArea).
/// </summary>
public class NoSpawn : MonoBehaviour {

    public Color areaColor = new Color(0, 1, 0, 0.5f);
    public float areaRadius = 5f;

    [System.NonSerialized]
    public Vector3 pos;

    void OnDrawGizmos()
    {
        Gizmos.color = areaColor;
        Gizmos.DrawSphere(transform.position, areaRadius);
    }

    void Start()
    {
        // GameManager.instance is set in its Awake, so registering here is safe.
        pos = transform.position;
        GameManager.instance.AddNoSpawnArea(this);
    }
}
