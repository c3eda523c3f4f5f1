/*
 * Sets up a zone scene's lighting, fog and screen weather, switching to night values when the zone
 * is not in daytime. Awake swaps in night colours and fog distances and toggles the day and night
 * spawn, portal and wall objects; Start then pushes the fog settings to RenderSettings, so the
 * night values are the ones applied. Start also attaches a rain or snow effect under the main
 * camera's first child and advances the zone's local mission step for the current time of day.
 */
using UnityEngine;

public class EnvWeather : MonoBehaviour
{
    #region 환경 변수들
    public bool isScrWeather;           //카메라 앞 화면 날씨가 켜져있는지?
    public ScreenWeather scrWeather;    //어떤 종류를 켜는지? Rain or Snow or Sunny

    public bool isFogOnOff;     //월드에 Fog가 켜져있는지?
    public Color RkFogColor;    //Fog 색깔
    public RkFogMode RkFogModeEnum;     //FogMode 바꾸기(Linear, Expotential, ExpotentialSquared)
    public float LinearStart;       //Linear Start
    public float LinearEnd = 10f;    //Linear End
    public float ExpotentialDensity = 0.01f;        // Expotential & ExpotentialSquared Density

    private GameObject scrBoard;

    public enum ScreenWeather      //ScreenWeather의 종류
    {
        Sunny, Rain, Snow
    }
    public enum RkFogMode               //RkFogMode의 종류
    {
        Linear, Expotential, ExpotentialSquared
    }
    #endregion

    #region night
    public Color nightColor;
    public Color nightFog;
    public float nightFogStart;
    public float nightFogEnd;
    public GameObject spawnDay;
    public GameObject spawnNight;
    public GameObject portalDay;
    public GameObject wallNight;
    #endregion

    private void Awake()
    {
        // The night branch uses all four objects without null checks, so they must be assigned
        // where night can occur; the day branch allows any of them to be missing.
        if (!ZoneManager.instance.dayTime)      //밤이면 변경
        {
            GetComponent<Light>().color = nightColor;
            RkFogColor = nightFog;
            LinearStart = nightFogStart;
            // Only the linear distances change; exponential density keeps its day value at night.
            LinearEnd = nightFogEnd;

            spawnDay.SetActive(false);
            spawnNight.SetActive(true);
            portalDay.SetActive(false);
            wallNight.SetActive(true);
        }
        else
        {
            if (spawnDay != null)
            {
                spawnDay.SetActive(true);
            }
            if (spawnNight != null)
            {
                spawnNight.SetActive(false);
            }
            if (portalDay != null)
            {
                portalDay.SetActive(true);
            }
            if (wallNight != null)
            {
                wallNight.SetActive(false);
            }
        }
    }

    private void Start()
    {
        if (isFogOnOff)     //Fog 켜버리기
        {
            RenderSettings.fog = true;
            RenderSettings.fogColor = RkFogColor;
            // Linear uses the start and end distances; both exponential modes use
            // ExpotentialDensity only.
            switch (RkFogModeEnum)
            {
                case RkFogMode.Linear:
                    RenderSettings.fogMode = UnityEngine.FogMode.Linear;
                    RenderSettings.fogStartDistance = LinearStart;
                    RenderSettings.fogEndDistance = LinearEnd;
                    break;
                case RkFogMode.Expotential:
                    RenderSettings.fogMode = UnityEngine.FogMode.Exponential;
                    RenderSettings.fogDensity = ExpotentialDensity;
                    break;
                case RkFogMode.ExpotentialSquared:
                    RenderSettings.fogMode = UnityEngine.FogMode.ExponentialSquared;
                    RenderSettings.fogDensity = ExpotentialDensity;
                    break;
                default:
                    break;
            }
        }
        else
        {
            RenderSettings.fog = false;
        }

        if (isScrWeather)
        {
            // The main camera needs at least one child; the effect is attached to the first.
            Transform playerBoard = Camera.main.transform.GetChild(0);
            switch (scrWeather)
            {
                case ScreenWeather.Rain:
                    // Prefabs are loaded by path from a Resources folder; Sunny and any other
                    // value spawn nothing and leave scrBoard null.
                    scrBoard = Instantiate(Resources.Load<GameObject>("Env/scrEffect/rain"), playerBoard);
                    break;
                case ScreenWeather.Snow:
                    scrBoard = Instantiate(Resources.Load<GameObject>("Env/scrEffect/snow"), playerBoard);
                    break;
                case ScreenWeather.Sunny:
                    break;
                default:
                    break;
            }

            if (scrBoard != null)
            {
                // Placed at the child's position and turned like the camera's local rotation, then
                // tilted 30 degrees about X.
                scrBoard.transform.position = playerBoard.transform.position;
                scrBoard.transform.rotation = Camera.main.transform.localRotation;
                scrBoard.transform.Rotate(-30f, 0f, 0f);
                scrBoard.transform.parent = playerBoard;
            }
        }

        CheckDailyNight();         //하루치 밤 미션 진행
    }

    /// <summary>
    /// Advances the zone's local mission once per phase: at night from step 1, in daytime from step
    /// 3, each time opening the matching panel, 2 or 4, on the ButtonPanel of the inventory's
    /// parent. Other steps leave the mission as it is.
    /// </summary>
    private void CheckDailyNight()
    {
        int zid = ZoneManager.instance.curZoneID;

        if (!ZoneManager.instance.dayTime)              //밤이고 밤 시작 플래그    
        {
            if(MissionManager.instance.CheckLocalMissionStep(zid) == 1)             //1단계이면
            {
                MissionManager.instance.SetLocalMissionNext(zid);          //단계 1증가
                UIManager.instance.inventory.transform.parent.GetComponent<ButtonPanel>().SetLocalMissionPanel(2);     //새벽 순찰 시작
            }
        }
        else        //낮 마무리 플래그
        {
            if(MissionManager.instance.CheckLocalMissionStep(zid) == 3)
            {
                MissionManager.instance.SetLocalMissionNext(zid);
                UIManager.instance.inventory.transform.parent.GetComponent<ButtonPanel>().SetLocalMissionPanel(4);
            }
        }
    }
}
