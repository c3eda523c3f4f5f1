/*
 * Per-zone bootstrap. On Start it places the player at ZoneManager's current entrance and
 * registers its AudioSource and itself with SoundManager and GameManager. It then loads this
 * zone's ZoneParam from the CSV and sets up the camera, minimap, night portal and a delayed name
 * tag. It also maps entrance objects to indices for portals. Through ResumeGame it reloads the
 * zone at the entrance nearest a given position.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoneInit : MonoBehaviour {

    Transform player;
    ZoneParam param;
    AudioSource bgmSource;

    public List<GameObject> entrances = new List<GameObject>();
    public GameObject tutoObj;
    public GameObject tutoBlock;

    public GameObject nightPortal;

    int curID;

    void Start()
    {
        if (ConfigManager.instance.checkDay == 0)
        {
            TutorialMain.instance.SetTutorialObj(this);
        }

        player = GameObject.FindWithTag("Player").transform;
        // curEntrance must be a valid index into entrances.
        player.position = FindEntrance(ZoneManager.instance.curEntrance);

        param = GetComponent<ZoneParam>();
        bgmSource = GetComponent<AudioSource>();
        SoundManager.instance.sndBGM = bgmSource;
        GameManager.instance.SetCurZoneBase(this);

        curID = ZoneManager.instance.curZoneID;
        // Must run before InitMinimap and ShowNameTag, which read miniMap and nameIndex from
        // param.
        ZoneManager.instance.LoadZoneParamsFromCSV(curID, param);
        Camera.main.GetComponent<CameraControl>().InitFollowCamera();
        
        if (curID > 2000)
        {
            // Zone IDs above 2000 also call ConfigManager.SetDungeonTime.
            ConfigManager.instance.SetDungeonTime(curID);
        }

        InitMinimap();

        CheckNightPortal();

        Invoke("ShowNameTag", 1f);
    }

    public void CheckNightPortal()
    {
        // Shown when the local mission step for this zone is above 0; a missing nightPortal is
        // skipped.
        if (MissionManager.instance.CheckLocalMissionStep(curID) > 0)
        {
            if (nightPortal != null)
            {
                nightPortal.SetActive(true);
            }
        }
        else
        {
            if (nightPortal != null)
            {
                nightPortal.SetActive(false);
            }
        }
    }

    public int FindEntrance(GameObject obj)
    {
        for (int i = 0; i < entrances.Count; i++)
        {
            if (obj == entrances[i])
            {
                return i;
            }
        }

        // 0 also means not found, which cannot be told apart from the first entrance.
        return 0;
    }

    public void ResumeGame(Vector3 player)
    {
        float dist = 1000f;
        int nearest = 0;
        // Index 0 is never measured; it is chosen only when no other entrance is within 1000
        // units.
        for (int i = 1; i < entrances.Count; i++)
        {
            float d = Vector3.Distance(entrances[i].transform.position, player);
            if (d < dist)
            {
                dist = d;
                nearest = i;
            }
        }
        
        int curZone = ZoneManager.instance.curZoneID;
        ZoneManager.instance.LoadPortalParamsFromCSV(curZone, param, ZoneManager.instance.dayTime);
        // Reloads the current zone in the main scene at that entrance, with portal parameters for
        // the current time of day.
        ZoneManager.instance.MoveScene("main", param.nextScene, nearest, curZone);
    }

    Vector3 FindEntrance(int id)
    {
        return entrances[id].transform.position;
    }

    void InitMinimap()
    {
        UIManager.instance.InitMinimap(param.miniMap);
    }

    void ShowNameTag()
    {
        string text = TextManager.instance.GetLocalText(param.nameIndex);
        
        GameManager.instance.zoneName.GetComponent<ZoneNameTag>().InitNameTag(text);
    }

    public void LateShowNameTag()
    {
        string text = TextManager.instance.GetLocalText(param.nameIndex);

        GameManager.instance.zoneName.GetComponent<ZoneNameTag>().InitNameTag(text);
    }
}
