using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 같은 오브젝트의 Graphic(Image, Text) 알파를 EndBlink 까지 깜빡인다.
/// BlinkStart(true) 는 보이는 상태에서, false 는 안 보이는 상태에서 시작.
/// EndBlink(true) 는 보이게, false 는 안 보이게 멈춘다.
/// </summary>
public class SimpleBlink : MonoBehaviour {

    public float speed = 2f;        // 초당 알파 변화량 (2 = 1초에 한 번 깜빡임)

    Graphic graphic;
    bool isBlink;
    float alpha;
    float dir;

    public void BlinkStart(bool fromShown)
    {
        // 이미 깜빡이는 중이면 그대로 둔다 (BoostManager 는 10초마다 다시 부른다).
        if (isBlink)
        {
            return;
        }
        isBlink = true;
        alpha = fromShown ? 1f : 0f;
        dir = fromShown ? -1f : 1f;
        SetAlpha(alpha);
    }

    public void EndBlink(bool show)
    {
        isBlink = false;
        SetAlpha(show ? 1f : 0f);
    }

    void Update()
    {
        if (!isBlink)
        {
            return;
        }
        alpha += dir * speed * Time.unscaledDeltaTime;
        if (alpha >= 1f)
        {
            alpha = 1f;
            dir = -1f;
        }
        else if (alpha <= 0f)
        {
            alpha = 0f;
            dir = 1f;
        }
        SetAlpha(alpha);
    }

    void SetAlpha(float a)
    {
        if (graphic == null)
        {
            graphic = GetComponent<Graphic>();
        }
        Color c = graphic.color;
        c.a = a;
        graphic.color = c;
    }
}
