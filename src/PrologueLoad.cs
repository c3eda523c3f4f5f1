/*
 * Plays a three-page intro by fading a full-screen cover in and out, then loads the Loby scene. A
 * step counter, raised at the start of each FadeIn and FadeOut, picks the action: odd steps follow
 * a fade-in and unlock the next button after five seconds, step 2 swaps the text for the first
 * image, step 4 swaps in the second image, and step 6 loads the scene. GotoNext starts each
 * fade-out, and the run flag ends whichever fade loop is active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PrologueLoad : MonoBehaviour {
  public Sprite nextImg;
  public Sprite curEng;
  public Sprite nextEng;
  public Sprite curJpn;
  public Sprite nextJpn;
  public Image curImg;
  public Text firstWord;
  public Text secondWord;
  public Image fCover;
  public GameObject nextBtn;

  WaitForFixedUpdate fDelay = new WaitForFixedUpdate();
  WaitForSeconds endDelay = new WaitForSeconds(0.5f);
  WaitForSeconds viewDelay = new WaitForSeconds(5.0f);
  bool run;

  bool isLock;
  int step;

  public Text nextT;

  void Start() {
    nextT.text = TextManager.instance.GetLocalText(163);
    int nation = TextManager.instance.GetLocalNation();
    // Nation values 3 and 2 swap in their own sprite pair; any other value keeps the sprites
    // assigned in the inspector.
    if (nation == 3) {
      curImg.sprite = curEng;
      nextImg = nextEng;
    }
    else if (nation == 2) {
      curImg.sprite = curJpn;
      nextImg = nextJpn;
    }
    isLock = true;
    ColorReset(false);
    run = true;
    curImg.enabled = false;
    firstWord.text = TextManager.instance.GetLocalText(3058);
    secondWord.text = TextManager.instance.GetLocalText(3059);
    secondWord.enabled = false;
    StartCoroutine("FadeIn");
    Invoke("SecondWordShow", 2.0f);
  }
  void SecondWordShow() {
    secondWord.enabled = true;
    StartCoroutine("SecondWord");
  }
  IEnumerator SecondWord() {
    bool isSecond = true;
    Color ca = secondWord.color;
    ca.a = 0;
    while (isSecond) {
      secondWord.color = ca;
      if (ca.a >= 1) {
        isSecond = false;
        break;
      }
      // At 0.03 per fixed step the alpha reaches 1 after about 34 steps, and the loop then stops.
      ca.a += 0.03f;
      yield return fDelay;
    }
  }
  void ColorReset(bool opaque) {
    Color c = nextT.color;
    if (opaque)
      c.a = 1;
    else
      c.a = 0;
    nextT.color = c;
  }
  IEnumerator FadeIn() {
    step++;
    yield return fDelay;
    Color coverC = fCover.color;
    while (run) {
      coverC.a -= Time.deltaTime;
      fCover.color = coverC;
      if (coverC.a < 0) {
        StartCoroutine("FadeEnd");
        break;
      }
      yield return fDelay;
    }
  }
  IEnumerator FadeEnd() {
    // Odd steps hold the shown page for five seconds before unlocking; even steps wait half a
    // second and then fade the cover away again.
    if (step == 1 || step == 3 || step == 5) {
      yield return viewDelay;
    } else {
      yield return endDelay;
    }
    run = false;
    if (step == 1 || step == 3 || step == 5) {
      RestartButton(); // 버튼 사용 가능 상태 변경
    }
    else if (step == 2 || step == 4) {
      run = true;
      StartCoroutine("FadeIn");
    }
  }
  void RestartButton() {
    isLock = false;
    nextT.GetComponent<SimpleBlink>().BlinkStart(false);
  }
  void ReHoldButton() {
    isLock = true;
    nextT.GetComponent<SimpleBlink>().EndBlink(false);
  }
  IEnumerator FadeOut() {
    step++;
    yield return fDelay;
    Color coverC = fCover.color;
    while (run) {
      coverC.a += Time.deltaTime;
      fCover.color = coverC;
      // Content is swapped only once the cover is fully opaque, so the change is hidden from view.
      if (coverC.a > 1f) {
        if (step == 2) {
          firstWord.enabled = false;
          secondWord.enabled = false;
          curImg.enabled = true;
          StartCoroutine("FadeEnd"); // fade in으로 이동
        }
        else if (step == 4) {
          curImg.sprite = nextImg;
          StartCoroutine("FadeEnd");
        }
        else if (step == 6) {
          SceneManager.LoadScene("Loby");
        }
        break;
      }
      yield return fDelay;
    }
  }
  public void GotoNext() {
    // Ignored while locked, so a press during a fade cannot start a second FadeOut and skip a
    // step.
    if (isLock)
      return;
    run = true;
    ReHoldButton(); // 버튼 사용 불가능 상태로 변화
    StartCoroutine("FadeOut");
  }
}
