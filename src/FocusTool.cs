using System.Collections;
using UnityEngine;

/// <summary>
/// 튜토리얼 포커스. delay 뒤에 나타나 moveTime 동안 target 으로 이동하고, 그 뒤로 target 을 따라간다.
/// 설명은 자식 TextBoxTool 로 (gDir 1~4 화살표 방향, 5 는 고정 배치).
/// 시간 정지 중(스킬 안내)에도 움직이도록 실제 시간을 쓴다.
/// </summary>
public class FocusTool : MonoBehaviour {

    public GameObject focusImg;     // 포커스 링 (size 로 크기 조절)
    public TextBoxTool textBox;     // 설명 상자, 이 오브젝트의 자식

    void Awake()
    {
        focusImg.SetActive(false);
        textBox.gameObject.SetActive(false);
    }

    public void DelayMoveFocus(float delay, float size, Transform target, float moveTime, int gDir, int comId)
    {
        OffFocus();
        StartCoroutine(MoveFocus(delay, size, target, moveTime, gDir, comId));
    }

    IEnumerator MoveFocus(float delay, float size, Transform target, float moveTime, int gDir, int comId)
    {
        yield return new WaitForSecondsRealtime(delay);

        focusImg.transform.localScale = Vector3.one * size;
        focusImg.SetActive(true);
        textBox.gameObject.SetActive(true);
        if (gDir == 5)
            textBox.SetTextBoxEx(comId);
        else
            textBox.SetTextBox(gDir, size, comId);

        Vector3 from = transform.position;
        float timer = 0f;
        while (true)
        {
            // 메인 튜토리얼: 튜토리얼 몬스터 지점을 화면 좌표로 갱신 (TutorialMain.fPos[1]).
            if (TutorialMain.instance != null && TutorialMain.instance.CheckTutorial())
            {
                TutorialMain.instance.ChaseTMon();
            }
            timer += Time.unscaledDeltaTime;
            transform.position = Vector3.Lerp(from, target.position, moveTime > 0f ? timer / moveTime : 1f);
            yield return null;
        }
    }

    public void OffFocus()
    {
        StopAllCoroutines();
        textBox.AnimateEnd();
        focusImg.SetActive(false);
        textBox.gameObject.SetActive(false);
    }
}
