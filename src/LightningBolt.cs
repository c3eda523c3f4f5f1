using UnityEngine;

/// <summary>
/// 두 오브젝트 사이의 번개. 같은 오브젝트의 LineRenderer 점을 duration 마다 지그재그로 다시 잡고,
/// 텍스처 프레임(rows 줄)을 animationMode 대로 넘긴다. 시작 오브젝트가 없으면 자기 위치에서 시작.
/// </summary>
public class LightningBolt : MonoBehaviour {

    public int segments = 8;            // 번개 마디 수
    public float chaosFactor = 0.1f;    // 꺾임 폭 (두 점 거리 비율)
    public float duration = 0.05f;      // 모양 갱신 간격(초)
    public int rows = 1;                // 텍스처 세로 프레임 수
    public LightningBoltAnimationMode animationMode = LightningBoltAnimationMode.PingPong;

    LineRenderer lineRenderer;
    GameObject startObj;
    GameObject endObj;
    bool isRun;
    float timer;
    int frame;
    int frameDir = 1;

    public void InitActor()
    {
        StopLightning();
    }

    public void SetLightning(GameObject from, GameObject to)
    {
        startObj = from;
        endObj = to;
        isRun = true;
        timer = duration;
        GetLine().enabled = true;
        Trigger();
    }

    public void StopLightning()
    {
        isRun = false;
        GetLine().positionCount = 0;
        lineRenderer.enabled = false;
    }

    void Update()
    {
        if (!isRun)
        {
            return;
        }
        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            timer = duration;
            Trigger();
        }
    }

    void Trigger()
    {
        Vector3 start = startObj != null ? startObj.transform.position : transform.position;
        Vector3 end = endObj.transform.position;
        float chaos = Vector3.Distance(start, end) * chaosFactor;

        lineRenderer.positionCount = segments + 1;
        for (int i = 0; i <= segments; i++)
        {
            Vector3 p = Vector3.Lerp(start, end, (float)i / segments);
            // 양 끝점은 고정, 가운데 점만 흔든다.
            if (i > 0 && i < segments)
            {
                p += new Vector3(Random.Range(-chaos, chaos), Random.Range(-chaos, chaos), Random.Range(-chaos, chaos));
            }
            lineRenderer.SetPosition(i, p);
        }

        SelectFrame();
    }

    void SelectFrame()
    {
        switch (animationMode)
        {
            case LightningBoltAnimationMode.None:
                frame = 0;
                break;
            case LightningBoltAnimationMode.Random:
                frame = Random.Range(0, rows);
                break;
            case LightningBoltAnimationMode.Loop:
                frame = (frame + 1) % rows;
                break;
            case LightningBoltAnimationMode.PingPong:
                if (frame + frameDir >= rows || frame + frameDir < 0)
                {
                    frameDir *= -1;
                }
                frame = Mathf.Clamp(frame + frameDir, 0, rows - 1);
                break;
        }
        lineRenderer.material.mainTextureOffset = new Vector2(0f, (float)frame / rows);
    }

    LineRenderer GetLine()
    {
        // BulletIntercept 는 InitActor 를 부르지 않으므로 처음 쓸 때 찾는다.
        if (lineRenderer == null)
        {
            lineRenderer = GetComponent<LineRenderer>();
        }
        return lineRenderer;
    }
}
