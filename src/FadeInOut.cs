using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 메인 카메라의 화면 페이드. ChangeState 는 (_fadeOut 이면) 화면을 어둡게(false) 또는 밝게(true) 한 뒤
/// LoadingSceneManager 로 씬을 넘긴다. StartShadow 는 게임오버 때 화면을 반쯤 어둡게.
/// 일시정지 중에도 진행되도록 실제 시간을 쓴다.
/// </summary>
public class FadeInOut : MonoBehaviour {

    public Image fadeImg;                   // 화면 전체를 덮는 검은 이미지
    public FadeSetting fadeSetting = new FadeSetting();     // _fadeIn: 씬 시작 때 검은 화면에서 밝아짐, _fadeOut: 씬을 넘기기 전에 페이드
    public float fadeTime = 0.5f;
    public float shadowAlpha = 0.6f;

    bool isChange;

    void Start()
    {
        SetAlpha(fadeSetting._fadeIn ? 1f : 0f);
        if (fadeSetting._fadeIn)
        {
            StartCoroutine(Fade(0f, null, null));
        }
    }

    public void ChangeState(bool fadeIn, string scene)
    {
        ChangeState(fadeIn, scene, string.Empty);
    }

    public void ChangeState(bool fadeIn, string scene, string addScene)
    {
        // 이미 씬 이동 중이면 무시 (포탈에 여러 번 닿는 경우).
        if (isChange)
        {
            return;
        }
        isChange = true;
        StopAllCoroutines();
        if (fadeSetting._fadeOut)
            StartCoroutine(Fade(fadeIn ? 0f : 1f, scene, addScene));
        else
            Load(scene, addScene);
    }

    public void StartShadow()
    {
        StartCoroutine(Fade(shadowAlpha, null, null));
    }

    IEnumerator Fade(float to, string scene, string addScene)
    {
        float from = fadeImg.color.a;
        float timer = 0f;
        while (timer < fadeTime)
        {
            timer += Time.unscaledDeltaTime;
            SetAlpha(Mathf.Lerp(from, to, timer / fadeTime));
            yield return null;
        }
        SetAlpha(to);

        if (scene != null)
        {
            Load(scene, addScene);
        }
    }

    void Load(string scene, string addScene)
    {
        if (addScene == string.Empty)
            LoadingSceneManager.LoadScene(scene);
        else
            LoadingSceneManager.LoadScene(scene, addScene);
    }

    void SetAlpha(float a)
    {
        Color c = fadeImg.color;
        c.a = a;
        fadeImg.color = c;
    }
}
