/*
 * Fades a UI Text's alpha from 0 to 1, holds it for 1.5 s, then fades back to 0. Requests are
 * ignored during the tutorial and while a fade is still running. With animTime 0.8 each fade lasts
 * about 0.8 s, for about 3.1 s in total.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ZoneNameTag : MonoBehaviour
{
    Text nameZone;
    bool isOpening;
    Color txtColor = Color.white;
    public float animTime = 0.8f;
    WaitForSeconds waitDelay = new WaitForSeconds(1.5f);

    void Start()
    {
        nameZone = GetComponent<Text>();
        //최초에는 존재하지 않게한다.
        Color color = nameZone.color;
        // The text starts fully transparent, with only alpha cleared and the original color kept.
        color.a = 0;
        nameZone.color = color;
    }
    public void InitNameTag(string _name)
    {
        if (TutorialMain.instance.CheckTutorial())
            return;

        if (isOpening)
            return;

        nameZone.text = _name;
        // Started by name, so StopCoroutine("ShowNameTag") could cancel it.
        StartCoroutine("ShowNameTag");
    }
    IEnumerator ShowNameTag()
    {
        isOpening = true;
        //String 페이드 인~~!!!!
        txtColor.a = 0;
        float start = 0;
        float end = 1;
        float timer = 0;
        while (txtColor.a < 1)
        {
            // Timer counts fractions of animTime. Lerp clamps at the end, so alpha lands exactly
            // on 1 or 0 and the loop exits.
            timer += Time.deltaTime / animTime;
            txtColor.a = Mathf.Lerp(start, end, timer);
            nameZone.color = txtColor;
            yield return null;
        }
        yield return waitDelay;
        //String 페이드 아웃~~!!!!
        timer = 0;
        while (txtColor.a > 0)
        {
            timer += Time.deltaTime / animTime;
            txtColor.a = Mathf.Lerp(end, start, timer);
            nameZone.color = txtColor;
            yield return null;
        }
        // Cleared only after the fade-out, so calls made during the whole sequence are dropped.
        isOpening = false;
    }
}
