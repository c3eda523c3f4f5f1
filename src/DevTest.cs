/*
 * Developer helpers: one erases all saved PlayerPrefs; the other opens every zone, adds every crew
 * member, sets the day counter to 200 and turns the first-lobby flag off.
 */
using UnityEngine;


public class DevTest : MonoBehaviour {

    public void InitPlayerPrefs()
    {

        PlayerPrefs.DeleteAll();
        Debug.Log("All Save Data Deleted.");
    }
    /// <summary>
    /// 개발자 모드.
    /// </summary>
    public void DevMode()
    {
        ZoneManager.instance.OpenAllZone();
        MissionManager.instance.AddAllCrew();
        ConfigManager.instance.checkDay = 200;
        ConfigManager.instance.isFirstLoby = false;
        
    }

}
