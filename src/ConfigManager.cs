/*
 * Scene-persistent singleton that keeps the game's clock state: day count, offline time, auto-play
 * purchase time, dungeon boss timers and boost timers. Persistent values live in PlayerPrefs
 * behind properties, so every read and write goes to storage, while the daily flags and tutoDay
 * last only for the session. All times count from the fixed baseTime, in whole days, seconds or
 * minutes depending on the value. checkDay 0 marks a player who has not finished the tutorial;
 * SetStartTime and TutorialEnd move it into and out of that state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConfigManager : MonoBehaviour
{
    public static ConfigManager instance;       //싱글톤 함수

    private DateTime loginTime;
    [NonSerialized]
    public bool dGift;
    [NonSerialized]
    public bool dMon;
    [NonSerialized]
    public bool isFirstLoby;        //게임 시작시 최초 입장시 true
    [NonSerialized]
    public int tutoDay;
    private bool boostLock;

    /// <summary>
    /// Set at local midnight, so timeSpan.Days from it rolls over at each local midnight.
    /// </summary>
    private DateTime baseTime = new DateTime(2018, 5, 16, 00, 00, 00);
    /// <summary>
    /// Working copy of bossTimer, refilled from storage before each edit and written back whole.
    /// </summary>
    private List<int> bossTContainer = new List<int>();
    /// <summary>
    /// Each of these boss slots leads a block of four slots that belong to one dungeon.
    /// </summary>
    private int[] dungeonSection = new int[] {0, 4, 8};     //던전별 보스 인덱스번호
    /// <summary>
    /// Working copy of boostTimer, one slot per boost type.
    /// </summary>
    private List<int> boostContainer = new List<int>();

    /// <summary>
    /// Seconds since baseTime at the last SetCurTime call; 0 means never stamped.
    /// </summary>
    public int battleOffTime
    {
        get
        {
            return PlayerPrefs.GetInt("battleOffTime", 0);
        }
        set
        {
            PlayerPrefs.SetInt("battleOffTime", value);
        }
    }

    public int startTime                //최초 설치 시작 시간 체크
    {
        get
        {
            return PlayerPrefs.GetInt("startTime", 0);
        }
        set
        {
            PlayerPrefs.SetInt("startTime", value);
        }
    }

    public int checkDay         //첫 시작 날짜 체크
    {
        get
        {
            return PlayerPrefs.GetInt("checkDay", 0);
        }
        set
        {
            PlayerPrefs.SetInt("checkDay", value);
        }
    }

    /// <summary>
    /// Seconds since baseTime when auto play was bought, read by GetRemainAutoTime.
    /// </summary>
    public int buyAutoTime
    {
        get
        {
            return PlayerPrefs.GetInt("buyAutoTime", 0);
        }
        set
        {
            PlayerPrefs.SetInt("buyAutoTime", value);
        }
    }

    /// <summary>
    /// Read fresh from PlayerPrefs on every access, so loops over it re-read storage; slots 0 to 11
    /// are used.
    /// </summary>
    public int[] bossTimer
    {
        get
        {
            return PlayerPrefsX.GetIntArray("bossTimer", 0, 12);
        }
        set
        {
            PlayerPrefsX.SetIntArray("bossTimer", value);
        }
    }

    /// <summary>
    /// Slots 0 to 3 hold the Exp, Speed, Lucky and Power boost times.
    /// </summary>
    public int[] boostTimer
    {
        get
        {
            return PlayerPrefsX.GetIntArray("boostTimer", 0, 4);
        }
        set
        {
            PlayerPrefsX.SetIntArray("boostTimer", value);
        }
    }

    private void Awake()
    {
        // The first instance wins. A later one, from the scene loaded again, is destroyed.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// SetStartTime runs first, so a first-run wipe of PlayerPrefs happens before crews are set up
    /// and daily flags are checked.
    /// </summary>
    private void Start()
    {
        Application.targetFrameRate = 30;
        DontDestroyOnLoad(gameObject);        //씬 이동시 지속
        Screen.SetResolution(1280, 720, true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;          //모바일 절전모드 해제

        loginTime = DateTime.Now;       //로그인(게임 진입) 시각                        
        Debug.Log("login time: " + loginTime);

        SetStartTime();             //시작 시각 체크             

        TextManager.instance.MakeTutorialComment();

        // Still 0 after SetStartTime for a player who has not finished the tutorial.
        if (checkDay == 0)
        {
            MissionManager.instance.InitCrews();
        }

        UpdateDailyGift();          //하루 지나면 테이블 초기화
        Debug.Log("daily gift: " + dGift);

        // Logs minutes offline since the last stamp, only when one exists.
        if (battleOffTime != 0)
        {
            Debug.Log("rest time: " + CalOffBattleTime());
        }
    }

    /// <summary>
    /// Acts only while checkDay is 0 and clears every PlayerPrefs key, so until TutorialEnd each
    /// launch starts from empty storage. The day count goes into checkDay only to be copied into
    /// tutoDay, then checkDay is set back to 0. Example: 2000 whole days past baseTime gives
    /// tutoDay 2000.
    /// </summary>
    public void SetStartTime()
    {
        if (checkDay != 0)          // 체크데이 없으면 최초 실행.
            return;
        PlayerPrefs.DeleteAll();

        DateTime curTime = DateTime.Now;        //오늘 시각
        TimeSpan timeSpan = curTime - baseTime;

        checkDay = timeSpan.Days;
        dGift = true;
        dMon = true;
        isFirstLoby = true;
        startTime = (int)timeSpan.TotalSeconds; 

        tutoDay = checkDay;
        checkDay = 0;
    }

    private void SetTestMode()
    {
        isFirstLoby = false;
        checkDay = 190;
        MissionManager.instance.AddAllCrew();
        ZoneManager.instance.OpenAllZone();
    }

    /// <summary>
    /// Stamps battleOffTime with the current seconds, advances checkDay when a new day has begun,
    /// then runs the daily mission checks for whichever flags are set. Example: checkDay 2000 and
    /// now 2001 whole days past baseTime sets checkDay to 2001 and both flags.
    /// </summary>
    public void SetCurTime()        //메인 현재시간 처리
    {
        if (checkDay == 0)       //게임 최초 실행으로 로비 안들어감 = startDay 만 들어감.
            return;

        DateTime curTime = DateTime.Now;        //오늘 시각
        TimeSpan timeSpan = curTime - baseTime;

        battleOffTime = (int)timeSpan.TotalSeconds;     //기준 시각부터 지나간 초
        Debug.Log("time stamp: " + battleOffTime);

        int nextDay = timeSpan.Days;

        if (nextDay - checkDay > 0)
        {
            checkDay = nextDay;
            dGift = true;
            dMon = true;
        }

        if (dGift)          //매일 첫 1회만 로딩
        {
            MissionManager.instance.CheckTimeMission();     //하루 지났으면 데일리 미션중 7일차 미션 체크
        }

        if (dMon)
        {
            DataManager.instance.ResetDailyMon();
            MissionManager.instance.ResetLocalMission();
        }
    }

    /// <summary>
    /// Same day check as SetCurTime, without stamping the time or running missions.
    /// </summary>
    private void UpdateDailyGift()
    {
        if (checkDay == 0)       //게임 최초 실행으로 로비 안들어감 = startDay 만 들어감.
            return;

        DateTime curTime = DateTime.Now;        //오늘 시각
        TimeSpan timeSpan = curTime - baseTime;

        int nextDay = timeSpan.Days;        

        if (nextDay - checkDay > 0)
        {
            checkDay = nextDay;
            dGift = true;
            dMon = true;
        }
    }

    /// <summary>
    /// Whole seconds since baseTime.
    /// </summary>
    public int GetCurTime()
    {
        DateTime curTime = DateTime.Now;        //오늘 시각
        TimeSpan timeSpan = curTime - baseTime;

        return (int)timeSpan.TotalSeconds;
    }

    /// <summary>
    /// Returns -1 once the 12 hours since buyAutoTime are over, -2 in the last minute, otherwise
    /// whole minutes left. Example: 2400 seconds after purchase leaves 40800 seconds, returned as
    /// 680. With buyAutoTime 0 the elapsed time is the whole span since baseTime, giving -1.
    /// </summary>
    public int GetRemainAutoTime()
    {
        int autoPlayMaxTime = 720 * 60;     //12시간
        DateTime curTime = DateTime.Now;        //오늘 시각
        TimeSpan timeSpan = curTime - baseTime;

        int time = (int)timeSpan.TotalSeconds - buyAutoTime;
        if (time > autoPlayMaxTime)
        {
            return -1;
        }
        else if (time > autoPlayMaxTime - 60)
        {
            return -2;
        }
        else
        {
            int restTime = autoPlayMaxTime - time;       //잔여 시간(초)

            return restTime / 60;         //잔여시간(분)   
        }
    }

    /// <summary>
    /// Clears the current dungeon's boss slot, so SetDungeonTime stamps it afresh with the current
    /// minute and zeroes that dungeon's other three slots. Zones other than 2001 to 2003 leave the
    /// slots as they are.
    /// </summary>
    public void ResetCurDungeon()
    {
        int curZoneID = ZoneManager.instance.curZoneID;

        bossTContainer.Clear();
        bossTContainer.AddRange(bossTimer);

        switch (curZoneID)      //보스 몬스터 처치 후 실패한 경우
        {
            case 2001:
                bossTContainer[0] = 0;
                break;
            case 2002:
                bossTContainer[4] = 0;
                break;
            case 2003:
                bossTContainer[8] = 0;
                break;
        }

        bossTimer = bossTContainer.ToArray();       //리스트를 배열로 변환해서 저장

        SetDungeonTime(curZoneID);
    }

    /// <summary>
    /// First clears any boss slot stamped more than 360 minutes ago, then, if the entered dungeon's
    /// boss slot is 0, stamps it with the current minute and zeroes its three following slots.
    /// Example: zone 2002 entered at minute 500000 with slot 4 at 0 sets slot 4 to 500000 and slots
    /// 5 to 7 to 0; entering at 500200 changes nothing, at 500400 the slot is cleared and stamped
    /// again.
    /// </summary>
    public void SetDungeonTime(int zid)         //첫 입장시 시간 저장후 리셋, 다리건너기 시 리셋
    {
        DateTime curTime = DateTime.Now;        //오늘 시각
        TimeSpan timeSpan = curTime - baseTime;

        int curTm = (int)timeSpan.TotalMinutes;
        bossTContainer.Clear();
        bossTContainer.AddRange(bossTimer);

        bool isExist = false;
        // Reads the stored array, so the age check sees values from before this call's resets.
        for(int i = 0; i < bossTimer.Length; i ++)
        {
            isExist = false;

            for(int k = 0; k < dungeonSection.Length; k ++)
            {
                if(i == dungeonSection[k])
                {
                    isExist = true;
                    break;
                }
            }

            if(!isExist)        //인덱스는 단계이므로 array 사용
                continue;

            if (curTm - bossTimer[i] > 360)         //지정된 초과 시간 있으면 리셋
            {
                bossTContainer[i] = 0;
            }
        }

        switch (zid)            //보스 몬스터 처치 완료후 시간 저장
        {
            case 2001:
                if (bossTContainer[0] == 0)
                {
                    bossTContainer[0] = curTm;              //처치 시각 저장
                    for (int i = 1; i < 4; i++)            //현 dungeon 행동력 다시 채우기                                                          
                    {
                        bossTContainer[i] = 0;
                    }
                }
                break;
            case 2002:
                if (bossTContainer[4] == 0)
                {
                    bossTContainer[4] = curTm;
                    for (int i = 5; i < 8; i++)
                    {
                        bossTContainer[i] = 0;
                    }
                }
                break;
            case 2003:
                if (bossTContainer[8] == 0)
                {
                    bossTContainer[8] = curTm;
                    for (int i = 9; i < 12; i++)
                    {
                        bossTContainer[i] = 0;
                    }
                }
                break;
        }

        bossTimer = bossTContainer.ToArray();       //리스트를 배열로 변환해서 저장
    }

    /// <summary>
    /// True when the slot is 0; any stamp, or the 1 set by SetBossTime, makes it false.
    /// </summary>
    public bool CheckBossTime(int boss)
    {
        if(bossTimer[boss] == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Marks a slot with 1, which CheckBossTime reads as taken.
    /// </summary>
    public void SetBossTime(int boss)           //보스 처치 후 1회
    {
        bossTContainer.Clear();
        bossTContainer.AddRange(bossTimer);

        bossTContainer[boss] = 1;

        bossTimer = bossTContainer.ToArray();       //리스트를 배열로 변환해서 저장
    }

    /// <summary>
    /// Replaces the given type's slot with t; a type not listed leaves every slot unchanged.
    /// </summary>
    public void AddBoostTime(BoostManager.BoostType type, int t)
    {
        boostContainer.Clear();
        boostContainer.AddRange(boostTimer);

        switch (type)
        {
            case BoostManager.BoostType.Exp:
                boostContainer[0] = t;
                break;
            case BoostManager.BoostType.Speed:
                boostContainer[1] = t;
                break;
            case BoostManager.BoostType.Lucky:
                boostContainer[2] = t;
                break;
            case BoostManager.BoostType.Power:
                boostContainer[3] = t;
                break;
        }

        boostTimer = boostContainer.ToArray();
    }

    /// <summary>
    /// Takes 10 from every slot and floors at 0, e.g. 25 becomes 15, 5, then 0. Does nothing while
    /// BoostLock(true) is in effect.
    /// </summary>
    public void CalAllBoostTime()
    {
        if (boostLock)      //부스트 타임 터치 시 리턴
            return;

        boostContainer.Clear();
        boostContainer.AddRange(boostTimer);

        for (int i = 0; i < boostTimer.Length; i ++)
        {
            boostContainer[i] -= 10;        //10초씩

            if (boostContainer[i] <= 0)
            {
                boostContainer[i] = 0;
            }
        }

        boostTimer = boostContainer.ToArray();
    }

    /// <summary>
    /// Minutes, rounded down, since battleOffTime; e.g. 3659 seconds gives 60.
    /// </summary>
    private int CalOffBattleTime()
    {
        int curTime = GetCurTime();
        return (curTime - battleOffTime) / 60;      //분으로 변환

    }

    public void BoostLock(bool isLock)
    {
        boostLock = isLock;
    }

    /// <summary>
    /// Moves the day count computed by SetStartTime into checkDay, ending first-run state. tutoDay
    /// is not stored, but SetStartTime refills it on every launch while checkDay is 0.
    /// </summary>
    public void TutorialEnd()
    {
        checkDay = tutoDay;
    }
}
