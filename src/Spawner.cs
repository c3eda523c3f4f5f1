using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Pools monsters created once and reactivated instead of destroyed; monsters[i] is always the
/// monster whose spawn ID is i, and reSpawnID holds the IDs currently inactive and waiting to come
/// back.
/// </summary>
public class Spawner : MonoBehaviour
{
    bool isBorn = true;

    /// <summary>
    /// Order matters: each spawn tick takes the first ID in this list, so IDs return in the order
    /// they died.
    /// </summary>
    List<int> reSpawnID = new List<int>(); // dead monster's ID list

    /// <summary>
    /// Linked mode only: IDs 0..spawnNumber-1 are leaders waiting to respawn.
    /// </summary>
    List<int> linkedID = new List<int>();

    /// <summary>
    /// Linked mode only: IDs from spawnNumber up are servants waiting to respawn.
    /// </summary>
    List<int> linkedServantID = new List<int>();

    public List<int> monsterIndexs = new List<int>(); // monster's index list
    public List<GameObject> monsterPrefabs = new List<GameObject>(); // prefabs
    public int spawnNumber = 5; // max spawn number

    public float respawnDelay = 1.0f; // interval of spawn

    public List<int> servantIndexs = new List<int>();
    public List<GameObject> servantPrefabs = new List<GameObject>();
    public int servantNumber = 10;

    SpawnType spawnType; // global, area, named
    LinkAction linkAction; // group attack, named monster's guard

    public int bossNum; // named monster index

    [System.NonSerialized]
    public bool isMissionNamed; // true when the monster is mission named

    [System.NonSerialized]
    public bool isDefense;

    int idNamed; // named monster index

    /// <summary>
    /// Counts down in Update; at or below zero one spawn step runs and the timer resets to
    /// respawnDelay.
    /// </summary>
    float waitTimer = 3.0f; // respawn initial delay

    float aRadius; // radius of region; if less than this distance, spawnable

    float spawnRadius;

    /// <summary>
    /// Saved in Start so the linked burst, which shortens respawnDelay, can restore it afterwards.
    /// </summary>
    float respawnDelayOri;

    /// <summary>
    /// Number of pooled monsters currently inactive; each monster a spawn step brings lowers it by
    /// one and RemoveMonster raises it.
    /// </summary>
    int deadMonsters; // dead monsters number

    /// <summary>
    /// Burst ticks left around the current leader, each placing a servant while one is down; when
    /// it reaches zero the burst ends and the normal delay comes back.
    /// </summary>
    int linkedServantNum; // required number of respawn servant monsters

    List<Vector3> spawnPos = new List<Vector3>(); // spawnable position list

    GameObject[] monsters; // array of monsters

    public Transform monContainer; // parent of monsters

    Transform player; // player object

    /// <summary>
    /// Position of the last spawned leader; its servants are placed around this point.
    /// </summary>
    Vector3 leaderPos;

    [System.NonSerialized]
    public List<GameObject> connectedSpawners = new List<GameObject>(); // connected named monster spawner

    bool isTuto;

    [System.NonSerialized]
    public RandomSetter randomSetter; // randomSetter of group monster spawner

    bool servantReady; // created named spawner only can

    bool namedAllSpawned; // setActive named spawner true has no repawn of butterfly

    bool runSpawnLinked; // run linked respawn (leader -> sevant)

    public enum LinkAction
    {
        GroupAttack, NamedGuard, Avoid, Help
    }

    public enum SpawnType // spawn strategy
    {
        Global, Area, Named, Linked
    }

    // Use this for initialization
    void Start()
    {
        // In the tutorial, named monsters flagged as tutorial monsters may spawn; outside it they
        // are skipped.
        if(TutorialMain.instance.CheckTutorial())
        {
            isTuto = true;
        }

        for (int i = 0; i < monsterIndexs.Count; i++)
        {
            string body = "Monsters/" + DataManager.instance.LoadMonsterBodyFromCSV(monsterIndexs[i]);
            GameObject monPrefab = Resources.Load(body) as GameObject;
            // Writes the index onto the loaded prefab asset itself, so every instance cloned from
            // it carries that index.
            monPrefab.GetComponent<MonsterParams>().index = monsterIndexs[i];
            monsterPrefabs.Add(monPrefab);
        }

        for (int i = 0; i < servantIndexs.Count; i++)
        {
            string body = "Monsters/" + DataManager.instance.LoadMonsterBodyFromCSV(servantIndexs[i]);
            GameObject monPrefab = Resources.Load(body) as GameObject;
            monPrefab.GetComponent<MonsterParams>().index = servantIndexs[i];
            servantPrefabs.Add(monPrefab);
        }

        respawnDelayOri = respawnDelay;

        StartCoroutine(WaitSpawn());

        player = GameObject.FindWithTag("Player").transform;
    }

    IEnumerator WaitSpawn()
    {
        // The 3 s wait runs before the ID lists are filled, so nothing spawns until then even when
        // the timer has already run out.
        yield return new WaitForSeconds(3.0f);

        InitSpawner();
    }

    public virtual void InitSpawner()
    {
        // Every ID starts out dead, so the first spawn steps bring the pool in one monster per
        // tick.
        for (int i = 0; i < spawnNumber; i++) // just respawned id list
        {
            reSpawnID.Add(i);
        }

        deadMonsters = spawnNumber; // Spawner has monster, but its state is dead
    }

    public void InitServant()
    {
        // Servant IDs follow the named monster IDs, so monsters[] has to be sized spawnNumber +
        // servantNumber.
        for (int i = spawnNumber; i < spawnNumber + servantNumber; i++)
        {
            reSpawnID.Add(i);
        }

        deadMonsters = spawnNumber + servantNumber;

        servantReady = true;
    }

    public void InitLinked()
    {
        for (int i = 0; i < spawnNumber; i++)
        {
            linkedID.Add(i);
        }

        // Each leader has servantNumber servants, so with 2 leaders and 3 servants the IDs run 0-1
        // for leaders and 2-7 for servants, 8 in total.
        for (int i = spawnNumber; i < spawnNumber * (servantNumber + 1); i++)
        {
            reSpawnID.Add(i);
            linkedServantID.Add(i);
        }

        deadMonsters = spawnNumber * (servantNumber + 1);

        // If only one of the two prefab lists was filled, each fills the other so leaders and
        // servants can still be built.
        if(monsterPrefabs.Count == 0)
        {
            monsterPrefabs.Add(servantPrefabs[0]);
        }

        if (servantPrefabs.Count == 0)
        {
            servantPrefabs.Add(monsterPrefabs[0]);
        }

        servantReady = true;
    }

    public void MakeMonsters(SpawnType _type, float _areaRadius)
    {
        spawnType = _type;
        aRadius = _areaRadius;
        monsters = new GameObject[spawnNumber];

        for (int i = 0; i < spawnNumber; i++)
        {
            // Random.Range with ints excludes the upper bound, so every prefab in the list can be
            // picked.
            int nPrefab = Random.Range(0, monsterPrefabs.Count);

            GameObject mon = Instantiate(monsterPrefabs[nPrefab], Vector3.zero, Quaternion.identity, monContainer); // create monster objects from prefabs beginning
            mon.GetComponent<MonsterFSM>().SetRespawnObj(gameObject, i, spawnType); // monster's index and spawner object
            mon.GetComponent<MonsterParams>().LoadParams(false);

            if(isDefense)
            {
                mon.GetComponent<MonsterParams>().sightRange = 120;
            }

            // Monsters start inactive and only come into play through a spawn step.
            mon.SetActive(false); // all monsters exist in Spawner object, but decativated

            monsters[i] = mon; // stored arrray fix monsters
            GameManager.instance.AddNewMonsters(mon);
        }
    }

    public void MakeNamedMonsters(SpawnType _type, float _areaRadius, float _spawnRadius)
    {
        spawnType = _type;
        aRadius = _areaRadius;
        spawnRadius = _spawnRadius;

        monsters = new GameObject[spawnNumber + servantNumber];

        idNamed = monsterIndexs[0];

        if(isMissionNamed)
        {
            MissionManager.instance.SetCurZoneNamed(idNamed);
        }

        for (int i = 0; i < spawnNumber; i++)
        {
            // Uses the prefab with the same index as the slot, so monsterPrefabs needs at least
            // spawnNumber entries.
            GameObject mon = Instantiate(monsterPrefabs[i], Vector3.zero, Quaternion.identity, monContainer); // create monster objects from prefabs beginning
            mon.GetComponent<MonsterFSM>().SetRespawnObj(gameObject, i, spawnType); // monster's index and spawner object
            mon.GetComponent<MonsterParams>().LoadParams(true); //named

            mon.SetActive(false); // all monsters exist in Spawner object, but decativated

            monsters[i] = mon; // store arrray fix monsters
            GameManager.instance.AddNewMonsters(mon);
        }

        // Without InitServant only the named monsters are built and the servant slots stay empty.
        if (!servantReady)
        {
            return;
        }

        for (int i = spawnNumber; i < spawnNumber + servantNumber; i++)
        {
            int nPrefab = Random.Range(0, servantPrefabs.Count);

            GameObject mon = Instantiate(servantPrefabs[nPrefab], Vector3.zero, Quaternion.identity, monContainer); // create monster objects from prefabs beginning
            mon.GetComponent<MonsterFSM>().SetRespawnObj(gameObject, i, spawnType); // monster's index and spawner object
            mon.GetComponent<MonsterParams>().LoadParams(false);

            mon.SetActive(false); // all monsters exist in Spawner object, but decativated

            monsters[i] = mon; // store arrray fix monsters
            GameManager.instance.AddNewMonsters(mon);
        }
    }

    public void MakeLinkedMonsters(SpawnType _type, float _areaRadius, float _spawnRadius)
    {
        spawnType = _type;
        aRadius = _areaRadius;
        spawnRadius = _spawnRadius;

        monsters = new GameObject[spawnNumber * (servantNumber + 1)];

        for (int i = 0; i < spawnNumber; i++)
        {
            int nPrefab = Random.Range(0, monsterPrefabs.Count);

            GameObject mon = Instantiate(monsterPrefabs[nPrefab], Vector3.zero, Quaternion.identity, monContainer); // create monster objects from prefabs beginning
            mon.GetComponent<MonsterFSM>().SetRespawnObj(gameObject, i, spawnType); // monster's index and spawner object
            mon.GetComponent<MonsterParams>().LoadParams(false);

            mon.SetActive(false); // all monsters exist in Spawner object, but decativated

            monsters[i] = mon; // store arrray fix monsters
            GameManager.instance.AddNewMonsters(mon);
        }

        if (!servantReady)
        {
            return;
        }

        for (int i = spawnNumber; i < spawnNumber * (servantNumber + 1); i++)
        {
            int nPrefab = Random.Range(0, servantPrefabs.Count);

            GameObject mon = Instantiate(servantPrefabs[nPrefab], Vector3.zero, Quaternion.identity, monContainer); // create monster objects from prefabs beginning
            mon.GetComponent<MonsterFSM>().SetRespawnObj(gameObject, i, spawnType); // monster's index and spawner object
            mon.GetComponent<MonsterParams>().LoadParams(false);

            mon.SetActive(false); // all monsters exist in Spawner object, but decativated

            monsters[i] = mon; // store arrray fix monsters
            GameManager.instance.AddNewMonsters(mon);
        }
    }

    void SpawnMonster() // respawn monster after simple delay
    {
        // No respawn outside the area CalPeaceArea accepts or while the player is stopped, and the
        // timer still resets.
        if(!GameManager.instance.CalPeaceArea(player.position) || player.GetComponent<PlayerFSM>().pStop)
        {
            return;
        }

        if (deadMonsters > 0)
        {
            // Handles at most one ID per call because of the break; the list is changed only just
            // before breaking, so the foreach does not go on after it.
            foreach (int i in reSpawnID)
            {
                // deadMonsters goes down only for a monster that spawned this tick.
                if (player.GetComponent<PlayerParams>().isDead) // if player is dead, don't spawn
                {
                    break;
                }

                monsters[i].transform.position = GetSpawnPosition(player.position, 6.0f); // decide random spawnable position
                monsters[i].GetComponent<MonsterFSM>().AddToWorldAgain();
                monsters[i].SetActive(true); // monster activate
                reSpawnID.Remove(i); // remove spawnable monster number
                deadMonsters--;
                break;
            }
        }
    }

    void SpawnNamedMonster() // respawn monster after simple delay
    {
        if (deadMonsters > 0)
        {
            foreach (int i in reSpawnID)
            {
                // Tutorial named monsters spawn only during the tutorial; other named monsters are
                // skipped once CheckDailyMonster reports them for today.
                if (monsters[i].GetComponent<MonsterFSM>().IsTutorial())
                {
                    if(!isTuto)
                    {
                        continue;
                    }
                }

                else
                {
                    if (DataManager.instance.CheckDailyMonster(idNamed))
                    {
                        continue;
                    }
                }

                if (player.GetComponent<PlayerParams>().isDead) // if player is dead, don't spawn
                {
                    break;
                }

                monsters[i].transform.position = GetDistancedSpawnPosition(transform.position, spawnRadius); // decide random spawnable position

                // Moves the connected spawners to where the named monster appears, so their groups
                // come in around it.
                for(int j=0;j<connectedSpawners.Count;j++)
                {
                    connectedSpawners[j].transform.localPosition = monsters[i].transform.position;
                }

                monsters[i].GetComponent<MonsterFSM>().AddToWorldAgain();
                monsters[i].SetActive(true); // monster activate
                reSpawnID.Remove(i); // remove spawnable monster number
                deadMonsters--;

                break;
            }

            // Once every slot has spawned, TypeCheck stops calling this spawner's named spawn
            // path.
            if(deadMonsters == 0)
            {
                namedAllSpawned = true;
            }
        }
    }

    void SpawnLinkedMonster()
    {
        if (!GameManager.instance.CalPeaceArea(player.position) || player.GetComponent<PlayerFSM>().pStop)
        {
            return;
        }

        // While a burst is running, each tick places one servant rather than a new leader.
        if (runSpawnLinked)
        {
            SpawnLinkedServant();
            return;
        }

        if (deadMonsters > 0 && linkedID.Count > 0)
        {
            foreach (int i in linkedID)
            {
                if (player.GetComponent<PlayerParams>().isDead) // if player is dead, don't spawn
                {
                    return;
                }

                // Also kept in leaderPos so the servants that follow gather around this leader.
                monsters[i].transform.position = leaderPos = GetSpawnPosition(player.position, 6.0f); // decide random spawnable position
                monsters[i].GetComponent<MonsterFSM>().AddToWorldAgain();
                monsters[i].SetActive(true); // monster activate

                reSpawnID.Remove(i); // remove spawnable monster number
                linkedID.Remove(i); // remove linkedID

                break;
            }

            deadMonsters--;

            runSpawnLinked = true;
            // Servants appear about every 0.03 s right after their leader; SpawnLinkedServant puts
            // the normal delay back.
            respawnDelay = waitTimer = 0.03f; // spedo respawn
            linkedServantNum = servantNumber;
        }
    }

    void SpawnLinkedServant()
    {
        if(linkedServantNum == 0)
        {
            runSpawnLinked = false;
            respawnDelay = waitTimer = respawnDelayOri;
            return;
        }

        if (deadMonsters > 0)
        {
            foreach (int i in linkedServantID)
            {
                if (player.GetComponent<PlayerParams>().isDead) // if player is dead, don't spawn
                {
                    break;
                }

                monsters[i].transform.position = GetDistancedSpawnPosition(leaderPos, spawnRadius);
                monsters[i].GetComponent<MonsterFSM>().AddToWorldAgain();
                monsters[i].SetActive(true); // monster activate

                reSpawnID.Remove(i); // remove spawnable monster number
                linkedServantID.Remove(i);
                deadMonsters--;

                break;
            }
        }

        linkedServantNum--;
    }

    // decide spawnable position to return vector3 value
    Vector3 GetSpawnPosition(Vector3 center, float _range)
    {
        Vector3 point = center;

        RaycastHit hit;

        bool searching = true;

        int failNum = 0;

        bool front = false;

        // About 30% of calls try a spot in front of the player first, 7 units along their facing;
        // only the first try does this.
        if(Random.Range(0,100) < 30)
        {
            front = true;
        }

        while (searching)
        {
            float x = 0, z = 0;

            if(front)
            {
                point = center + player.GetComponent<PlayerFSM>().GetPlayerDir() * 7.0f;
                point.x += Random.Range(-2.0f, 2.0f);
                point.z += Random.Range(-1.2f, 1.2f);
                front = false;
            }

            else
            {
                // The box is wider in x than in z: with range 6 that is ±3.6 in x and ±2.4 in z.
                x = Random.Range(center.x - _range * 0.6f, center.x + _range * 0.6f);
                z = Random.Range(center.z - _range * 0.4f, center.z + _range * 0.4f);

                point.x = x;
                point.z = z;
            }            

            // Points closer than _range are pushed out by _range along the same direction, so
            // monsters do not appear on top of the center.
            if (GetDistance(point, center) < _range)
            {
                point = point + (point - center).normalized * _range;
            }

            // Casts down from 5 units above the point to find out what the point stands on.
            if (Physics.Raycast(point + (Vector3.up * 5), -transform.up, out hit) && (hit.collider.gameObject.tag != "Obstacle") && (hit.collider.gameObject.tag != "Wall") && GameManager.instance.CalPeaceArea(point)) // find obstacle or wall by raycast
            {
                searching = false;
            }

            else
            {
                // Obstacle or wall hits, misses and points in a peace area count as failures;
                // after 12 of them the last point is returned as it is.
                if (failNum > 10) // not found
                {
                    searching = false;
                    break;
                }

                failNum++;
            }
        }

        return point;
    }

    // decide spawnable position to return vector3 value
    Vector3 GetDistancedSpawnPosition(Vector3 center, float _range)
    {
        Vector3 point = center;

        RaycastHit hit;

        bool searching = true;

        int failNum = 0;

        while (searching)
        {
            float x = Random.Range(center.x - _range, center.x + _range);
            float z = Random.Range(center.z - _range, center.z + _range);

            point.x = x;
            point.z = z;

            // Keeps the spawn point at least 8 units from the player where it can, by pushing it
            // outward from the player.
            if (GetDistance(point, player.position) < 8.0f)
            {
                point = point + (point - player.position).normalized * _range;
            }

            if (Physics.Raycast(point + (Vector3.up * 5), -transform.up, out hit) && (hit.collider.gameObject.tag != "Obstacle") && (hit.collider.gameObject.tag != "Wall") && GameManager.instance.CalPeaceArea(point)) // find obstacle or wall by raycast
            {
                searching = false;
            }

            else
            {
                // After 12 refused tries it falls back to the center itself.
                if (failNum > 10) // not found
                {
                    point = center;
                    searching = false;
                    break;
                }

                failNum++;
            }
        }

        return point;
    }

    public void RemoveMonster(int spawnID)
    {        
        deadMonsters++;
        monsters[spawnID].SetActive(false);//remove from system

        // Turns the child sprite back on when the monster is returned to the pool, so a later
        // respawn shows it again.
        monsters[spawnID].transform.GetChild(0).GetChild(0).gameObject.GetComponent<SpriteRenderer>().enabled = true;

        reSpawnID.Add(spawnID);

        if (spawnType == SpawnType.Linked)
        {
            // Puts the ID back in the leader or servant list according to its range.
            if (spawnID < spawnNumber)
            {
                linkedID.Add(spawnID);
            }
                        
            else
            {
                linkedServantID.Add(spawnID);
            }
        }

        else if(spawnType == SpawnType.Named)
        {
            // Only the kill of the named monster itself, not a servant, counts for the daily
            // record and the mission.
            if (monsters[spawnID].GetComponent<MonsterParams>().index == idNamed) // check kill
            {
                DataManager.instance.SetDailyMonDead(idNamed);
                MissionManager.instance.CheckLocalNamedClear();

                //move connected named

                for(int i=0;i<connectedSpawners.Count;i++)
                {
                    // Sends connected spawners back to the origin once the named monster is dead.
                    connectedSpawners[i].transform.position = Vector3.zero;
                }
            }
        }


        // When the whole pool is dead one spawn step runs right away and the full respawn delay
        // starts again.
        if (deadMonsters == monsters.Length) // after all monsters ore dead, run repawn timer
        {
            TypeCheck();
            waitTimer = respawnDelay;
        }

        if (randomSetter != null)
        {
            randomSetter.RandomSelect();
        } // random group spawner can
    }

    /// <summary>
    /// Wakes nearby pooled monsters when one of them is hit: 4.5 units for a group, 10 for a named
    /// monster's guards; Avoid and Help do nothing.
    /// </summary>
    public void LinkReaction(LinkAction action, GameObject actor)
    {
        float reactRange = 0.0f;

        switch(action)
        {
            case LinkAction.GroupAttack:
                reactRange = 4.5f;
                break;

            case LinkAction.NamedGuard:
                reactRange = 10.0f;
                break;

            case LinkAction.Avoid:
                return;

            case LinkAction.Help:
                return;
        }

        // Loops over the pool, so only monsters from this spawner react.
        for(int i=0;i<monsters.Length;i++)
        {
            if (!monsters[i].activeSelf)
            {
                continue;
            }

            if(monsters[i] == actor)
            {
                continue;
            }

            if (monsters[i].GetComponent<MonsterParams>().isDead)
            {
                continue;
            }

            float distance = GetDistance(monsters[i].transform.position, actor.transform.position);

            if(distance > reactRange)
            {
                continue;
            }

            monsters[i].GetComponent<MonsterFSM>().SetAggressive(false, false);
        }
    }

    void AreaSpawnCheck()
    {
        if (spawnType == SpawnType.Named)
        {
            SpawnNamedMonster();
            return;
        }

        // Area and Linked spawners only bring in monsters while the player is within aRadius of
        // the spawner.
        if (GetDistance(player.position, transform.position) < aRadius) // if player enter a certain area 
        {
            if (spawnType == SpawnType.Area) // if zone type is "Area"
            {
                SpawnMonster(); // spawn monster
            }

            else if (spawnType == SpawnType.Linked)
            {
                SpawnLinkedMonster();
            }
        }
    }

    float GetDistance(Vector3 target, Vector3 origin)
    {
        return (target - origin).magnitude;
    }

    void TypeCheck()
    {
        switch (spawnType)
        {
            case SpawnType.Global: // if zone type is "Global"
                if(GameManager.instance.CalPeaceArea(player.position))
                {
                    SpawnMonster(); // spawn monster
                }
                
                break;

            case SpawnType.Area: // if zone type is "Area"
                AreaSpawnCheck();
                break;

            case SpawnType.Named:
                if(namedAllSpawned)
                {
                    return;
                }

                AreaSpawnCheck();             

                break;

            case SpawnType.Linked:
                AreaSpawnCheck();
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Once the timer reaches zero a spawn step runs every respawnDelay for as long as the
        // spawner exists.
        if (waitTimer > 0)
        {
            waitTimer -= Time.deltaTime;
        }

        else
        {
            waitTimer = respawnDelay;
            TypeCheck();
        }
    }
}
