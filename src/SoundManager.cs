using UnityEngine;

/// <summary>
/// 효과음 매니저, 씬 이동시 유지. 효과음은 같은 오브젝트의 AudioSource 로 재생하고,
/// 배경음(sndBGM, ZoneInit)과 환경음(sndAmbient, ReloadShaderToEditor)은 씬이 등록한다.
/// 볼륨은 PlayerPrefs 에 저장된 값 (배경음은 BGMControler 와 같은 키).
/// </summary>
public class SoundManager : MonoBehaviour {

    public static SoundManager instance;

    // A scene's music or ambience takes the saved volume as it registers.
    AudioSource bgm, ambient;
    public AudioSource sndBGM { get { return bgm; } set { bgm = value; InitSndOption(); } }
    public AudioSource sndAmbient { get { return ambient; } set { ambient = value; InitSndOption(); } }

    public AudioClip criticalHit;
    public AudioClip hitSound;
    public AudioClip teleport;
    public AudioClip enemyAttack;
    public AudioClip enemyDie;
    public AudioClip enemyDisappear;
    public AudioClip pickUp;
    public AudioClip levelUp;

    AudioSource sndEffect;

    public float sndBGMVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("sndBGMVolume", 0.5f);
        }
        set
        {
            PlayerPrefs.SetFloat("sndBGMVolume", value);
        }
    }

    public float sndEffVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("sndEffVolume", 1f);
        }
        set
        {
            PlayerPrefs.SetFloat("sndEffVolume", value);
        }
    }

    void Awake()
    {
        // Only the first instance becomes the singleton. Later copies are destroyed.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
        sndEffect = GetComponent<AudioSource>();
    }

    void Start()
    {
        InitSndOption();
    }

    /// <summary>
    /// 저장된 볼륨 적용 (옵션창 닫을 때). 배경음/환경음은 현재 씬이 등록한 것만.
    /// </summary>
    public void InitSndOption()
    {
        sndEffect.volume = sndEffVolume;
        if (sndBGM != null)
        {
            sndBGM.volume = sndBGMVolume;
        }
        if (sndAmbient != null)
        {
            sndAmbient.volume = sndBGMVolume;
        }
    }

    public void PlayCriticalHit() { sndEffect.PlayOneShot(criticalHit); }
    public void PlayHitSound() { sndEffect.PlayOneShot(hitSound); }
    public void PlayTeleportSound() { sndEffect.PlayOneShot(teleport); }
    public void PlayEnemyAttack() { sndEffect.PlayOneShot(enemyAttack); }
    public void PlayEnemyDie() { sndEffect.PlayOneShot(enemyDie); }
    public void PlayEnemyDisappear() { sndEffect.PlayOneShot(enemyDisappear); }
    public void PlayPickUpSound() { sndEffect.PlayOneShot(pickUp); }
    public void PlayLevelUpSound() { sndEffect.PlayOneShot(levelUp); }
}
