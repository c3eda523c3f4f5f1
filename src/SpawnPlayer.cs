/*
 * Brings the main player and up to two companion characters into the scene in a fixed timed order.
 * Start builds the main player's body, skill slot and skill effect, then waits one second to apply
 * equipment and call InitSpawner. InitSpawner works out the companion count, hides unused
 * companion objects and has MakeCompanions prepare each one while inactive. DelaySpawnComp then
 * activates the companions one at a time and finally reports loading to GameManager and
 * TutorialMain. reSpawnID and deadCompanion together track which companion slots are inactive:
 * SpawnComp draws from them and RemoveCompanion refills them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpawnPlayer : MonoBehaviour
{
    /// <summary>
    /// InitSpawner indexes companionPlayers downward from this count, so that list needs at least
    /// this many entries.
    /// </summary>
    int maxCompNum = 2; // max companion number

    /// <summary>
    /// SpawnComp takes the first id in this list and RemoveCompanion appends to it, so ids come
    /// back in the order they were freed.
    /// </summary>
    List<int> reSpawnID = new List<int>(); // dead companion's ID list

    public GameObject mainPlayer; // mainPlayer object
    public List<GameObject> companionPlayers = new List<GameObject>(); // companion prefabs

    int spawnNumber; // max spawn number
    /// <summary>
    /// Rises in RemoveCompanion and falls in SpawnComp; SpawnComp does nothing while it is zero.
    /// </summary>
    int deadCompanion; // dead companion number

    List<Vector3> spawnPos = new List<Vector3>(); // spawnable position list

    GameObject[] companions; // array of companions

    Vector3 playerPos;

    GameObject effContainer;

    // Use this for initialization
    void Start()
    {
        mainPlayer.GetComponent<PlayerParams>().LoadParams();

        effContainer = GameObject.Find("EffectContainer");

        // The body comes from a Resources path held in PlayerParams.body, is placed at the "pos"
        // child and is parented to the player so it moves with it; InitAnimator runs only after it
        // exists.
        GameObject bodyObj = Instantiate(Resources.Load(mainPlayer.GetComponent<PlayerParams>().body) as GameObject, mainPlayer.transform.Find("pos").position, mainPlayer.transform.rotation, mainPlayer.transform);
        bodyObj.GetComponent<SpriteRenderer>().color = ZoneManager.instance.nextZoneColor;
        mainPlayer.GetComponent<PlayerAni>().InitAnimator();

        // Depends on child order: the third child of the player must carry BillboardStart.
        mainPlayer.transform.GetChild(2).GetComponent<BillboardStart>().mainPlayer = true;

        PlayerParams param = mainPlayer.GetComponent<PlayerParams>();
        param.bulletYOffset = bodyObj.GetComponent<AniEventControl>().yOffset;
        // Slot -1 is the main player's; DelaySpawnComp uses 0 and 1 for the companions.
        UIManager.instance.PlayerSkillSlotControl(-1, param);

        if(param.sPrefab != string.Empty)
        {
            GameObject skill = Instantiate(Resources.Load("Effect/skill/" + param.sPrefab) as GameObject, effContainer.transform);
            mainPlayer.GetComponent<SkillDefault>().InitEffector(skill);
            skill.GetComponent<SkillAction>().InitController(SkillAction.SlotType.Default, mainPlayer);
        }

        param.spawned = true;

        // Equipment and companion setup run one second later in WaitSpawn.
        StartCoroutine(WaitSpawn());
    }

    IEnumerator WaitSpawn()
    {
        yield return new WaitForSeconds(1.0f);

        SetEquipment(mainPlayer.GetComponent<PlayerParams>());

        InitSpawner();
    }

    public void InitSpawner()
    {
        // Every selected job after the first becomes a companion. For example, 3 jobs give 2
        // companions and 1 job gives 0.
        spawnNumber = DataManager.instance.selectedJob.Length - 1; // spawning pos is mainPlayer + 2;

        // With no companions DelaySpawnComp never starts, so the level average and the loaded task
        // are triggered here.
        if(spawnNumber == 0)
        {
            GameManager.instance.CalAverageLev();
            GameManager.instance.PlayerLoadedTask();
        }

        for (int i = 0; i < spawnNumber; i++) // just respawned id list
        {
            reSpawnID.Add(i);
        }

        deadCompanion = spawnNumber; // Spawner has companion, but its state is dead

        // Hides the companion objects that have no job. For example, spawnNumber 1 gives i = 2
        // only, which deactivates companionPlayers[1], and spawnNumber 0 hides [1] and [0].
        for (int i = maxCompNum; i > spawnNumber; i--)
        {
            companionPlayers[i - 1].SetActive(false);
        }

        if (spawnNumber > 0)
        {
            MakeCompanions();
            StartCoroutine(DelaySpawnComp());
        }
    }

    public void MakeCompanions()
    {
        Transform containter = GameObject.Find("CompanionGroup").GetComponent<Transform>();

        playerPos = GameObject.FindWithTag("Player").GetComponent<Transform>().position;

        companions = new GameObject[spawnNumber];

        // Companions wait 10 units below the player until SpawnComp moves them into place.
        Vector3 waitPos = playerPos - Vector3.up * 10;

        // create companion objects from prefabs beginning
        for (int i = 0; i < spawnNumber; i++)
        {
            // The objects in companionPlayers are set up in place, not copied, so slot i always
            // refers to companionPlayers[i].
            GameObject companion = companionPlayers[i]; //돌아가면서 번호에 맞는 플레이어 생성시키낟.

            companion.GetComponent<PlayerParams>().LoadParams();

            // spawn select job player in map current transform.
            companion.transform.position = waitPos;

            GameObject bodyObj = Instantiate(Resources.Load(companion.GetComponent<PlayerParams>().body) as GameObject, companion.transform.Find("pos").position, companion.transform.rotation, companion.transform);
            bodyObj.GetComponent<SpriteRenderer>().color = ZoneManager.instance.nextZoneColor;
            companion.GetComponent<PlayerAni>().InitAnimator();
            companion.transform.GetComponent<PlayerParams>().bulletYOffset = bodyObj.GetComponent<AniEventControl>().yOffset;

            companion.GetComponent<CompanionFSM>().Init();

            companion.GetComponent<CompanionFSM>().SetRespawnObj(gameObject, i); // monster's index and spawner object

            companion.SetActive(false); // all companions exist in spawner object, but deactivated

            companions[i] = companion; // store arrray fix companions
            GameManager.instance.AddNewCompanions(companion);
        }
    }

    void SpawnComp() // respawn companion after simple delay
    {
        if (deadCompanion > 0)
        {
            // Handles only the first free id. The break right after Remove activates one companion
            // per call and stops the loop before the modified list is enumerated again.
            foreach (int i in reSpawnID)
            {
                playerPos = GameObject.FindWithTag("Player").GetComponent<Transform>().position;

                companions[i].transform.position = GetSpawnPosition(playerPos, i); // decide random spawnable position 

                companions[i].SetActive(true); // companion activate

                companions[i].transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = false;

                companions[i].GetComponent<CompanionFSM>().AddToWorldAgain();

                reSpawnID.Remove(i);
                break;
            }

            deadCompanion--;
        }
    }

    // decide spawnable position to return vector3 value
    Vector3 GetSpawnPosition(Vector3 center, int slot)
    {
        // Slot 1 goes to the left and behind the center, and every other slot to the right and
        // behind. For example, center (3,0,5) gives (3.7,0,4.3) for slot 0 and (2.3,0,4.3) for
        // slot 1.
        Vector3 point = center + new Vector3(0.7f, 0, -0.7f);

        if(slot == 1)
        {
            point = center + new Vector3(-0.7f, 0, -0.7f);
        }

        return point;
    }

    /// <summary>
    /// Frees a slot by hiding its companion and queueing its id for SpawnComp.
    /// </summary>
    public void RemoveCompanion(int spawnID)
    {
        deadCompanion++;
        companions[spawnID].SetActive(false); // remove from system
        reSpawnID.Add(spawnID);
    }

    /// <summary>
    /// Timeline from the end of WaitSpawn: companion 0 appears after 0.5 s, companion 1 (if any)
    /// after another 1 s, PlayerLoadedTask runs 1 s after that and CheckLoaded 1 s later. The first
    /// SpawnComp call brings out slot 0 because reSpawnID starts as 0, 1.
    /// </summary>
    IEnumerator DelaySpawnComp()
    {
        yield return new WaitForSeconds(0.5f);

        SpawnComp();

        PlayerParams param = companions[0].GetComponent<PlayerParams>();
        UIManager.instance.PlayerSkillSlotControl(0, param);

        if (companions[0].GetComponent<PlayerParams>().sPrefab != string.Empty)
        {
            GameObject skill = Instantiate(Resources.Load("Effect/skill/" + companions[0].GetComponent<PlayerParams>().sPrefab) as GameObject, effContainer.transform);
            companions[0].GetComponent<SkillDefault>().InitEffector(skill);
            skill.GetComponent<SkillAction>().InitController(SkillAction.SlotType.Default, companions[0]);
        }

        param.spawned = true;

        // The level average is computed only once every companion is out: here for one companion,
        // or after the second one below.
        if (spawnNumber == 1)
        {
            GameManager.instance.CalAverageLev();
        }

        param.pTab.transform.GetComponent<MovePanel>().OrderMove(true, 0, false);

        SetEquipment(param);

        if (spawnNumber == 2)
        {
            yield return new WaitForSeconds(1.0f);

            SpawnComp();

            param = companions[1].GetComponent<PlayerParams>();

            UIManager.instance.PlayerSkillSlotControl(1, param);

            if (companions[1].GetComponent<PlayerParams>().sPrefab != string.Empty)
            {
                GameObject skill = Instantiate(Resources.Load("Effect/skill/" + companions[1].GetComponent<PlayerParams>().sPrefab) as GameObject, effContainer.transform);
                companions[1].GetComponent<SkillDefault>().InitEffector(skill);
                skill.GetComponent<SkillAction>().InitController(SkillAction.SlotType.Default, companions[1]);
            }

            param.spawned = true;

            GameManager.instance.CalAverageLev();

            param.pTab.transform.GetComponent<MovePanel>().OrderMove(true, 0, false);

            SetEquipment(param);
        }

        yield return new WaitForSeconds(1.0f);

        GameManager.instance.PlayerLoadedTask();

        yield return new WaitForSeconds(1.0f);

        TutorialMain.instance.CheckLoaded();
    }

    /// <summary>
    /// Self equipment is set before UpdateEquipment applies it.
    /// </summary>
    void SetEquipment(PlayerParams player)
    {
        player.SetEquipmentSelf();
        player.UpdateEquipment();
    }

    float GetDistance(Vector3 target, Vector3 origin)
    {
        return (target - origin).magnitude;
    }
}
