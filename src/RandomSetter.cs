using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 무리 스포너의 위치를 setPoints 중 하나로 무작위로 정한다. 같은 오브젝트의 Spawner 에 자신을 등록하고,
/// 그 스포너의 몬스터가 풀로 돌아올 때마다 (Spawner.RemoveMonster) 다시 고른다.
/// </summary>
public class RandomSetter : MonoBehaviour {

    public List<Transform> setPoints = new List<Transform>();

    void Awake()
    {
        GetComponent<Spawner>().randomSetter = this;
    }

    void Start()
    {
        RandomSelect();
    }

    public void RandomSelect()
    {
        transform.position = setPoints[Random.Range(0, setPoints.Count)].position;
    }
}
