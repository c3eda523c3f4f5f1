/*
 * Trigger volume that moves the player when an object tagged Player enters it. It dispatches on
 * portalType to a zone change, a fade to the Loby scene, or a reload of the current zone and
 * entrance. Night portals flip the day flag passed to LoadPortalParamsFromCSV. Shortly after Start
 * they also aim themselves back into the current zone, at nightEntrance's index.
 */
using UnityEngine;

public class PortalTrigger : MonoBehaviour {

    public enum PortalType
    {
        Default,
        Loby,
        Save
    }

    public enum NightPortal
    {
        None,
        NightPortal
    }

    public PortalType portalType;

    public NightPortal nightPortal;

    bool isDay;

    public string mainScene;

    public int nextZoneID;

    public int entrance;

    GameObject mainPlayer;

    ZoneParam zParam;

    public GameObject dayEff;
    public GameObject nightEff;

    public GameObject nightEntrance;
    ZoneInit zoneBase;

    void Start()
    {
        if (nightPortal == NightPortal.NightPortal)
        {
            // isDay is the opposite of ZoneManager.dayTime, so a night portal loads the other time
            // of day's parameters. In daytime the day effect is hidden; otherwise the night effect
            // is hidden.
            if (ZoneManager.instance.dayTime)
            {
                dayEff.SetActive(false);
                isDay = false;
            }
            else
            {
                nightEff.SetActive(false);
                isDay = true;
            }
        }
        
        zParam = GetComponent<ZoneParam>();

        if (nightPortal == NightPortal.NightPortal)
        {
            // Delayed so it runs after this frame's Start calls, including ZoneInit's, which
            // registers the zone base with GameManager.
            Invoke("FindEntrance", 0.2f);
        }
    }

    void FindEntrance()
    {
        zoneBase = GameManager.instance.FindZoneBase();
        // FindEntrance returns 0 when nightEntrance is not in the zone's list, so the player then
        // arrives at the first entrance.
        entrance = zoneBase.FindEntrance(nightEntrance);
        nextZoneID = ZoneManager.instance.curZoneID;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            mainPlayer = other.gameObject;

            if (portalType == PortalType.Default)
            {
                MoveScene();
            }
            else if (portalType == PortalType.Loby)
            {
                MoveLoby();
            }
            else if (portalType == PortalType.Save)
            {
                MoveSave();
            }
        }
    }

    void MoveScene()
    {
        if (mainScene == string.Empty)
        {
            return;
        }
        if (nextZoneID.ToString() == string.Empty)
        {
            return;
        }

        mainPlayer.GetComponent<PlayerFSM>().SetTeleport();
        if (nightPortal == NightPortal.NightPortal)
        {
            // Parameters must be loaded into zParam before its nextScene is passed to MoveScene
            // below.
            ZoneManager.instance.LoadPortalParamsFromCSV(nextZoneID, zParam, isDay);
        }
        else
        {
            ZoneManager.instance.LoadPortalParamsFromCSV(nextZoneID, zParam, true);
        }

        // Only the Default path calls CheckNewZone; the Save path reloads the current zone without
        // it.
        ZoneManager.instance.CheckNewZone(nextZoneID);
        ZoneManager.instance.MoveScene(mainScene, zParam.nextScene, entrance, nextZoneID);
    }

    void MoveLoby()
    {
        mainPlayer.GetComponent<PlayerFSM>().SetTeleport();
        // The Loby path only fades out and loads no portal parameters.
        Camera.main.GetComponent<FadeInOut>().ChangeState(false, "Loby");
    }

    void MoveSave()
    {
        int curID = ZoneManager.instance.curZoneID;
        int curEntrance = ZoneManager.instance.curEntrance;

        if (nightPortal == NightPortal.NightPortal)
        {
            ZoneManager.instance.LoadPortalParamsFromCSV(curID, zParam, isDay);
        }
        else
        {
            ZoneManager.instance.LoadPortalParamsFromCSV(curID, zParam, true);
        }

        ZoneManager.instance.MoveScene(mainScene, zParam.nextScene, curEntrance, curID);
    }
}
