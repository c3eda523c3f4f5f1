/*
 * Runs inside the "Loading" scene. The static LoadScene overloads store the target scene names and
 * open that scene, and Start then picks a coroutine that loads the target asynchronously while
 * easing a progress bar. Scene activation is held back until the bar is full. The single-scene
 * path then unloads the scene that was active when loading began. The additive path instead
 * activates the target and additively loads the extra scene kept in ZoneManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingSceneManager : MonoBehaviour {

  public static string nextScene;
  public static string addNextScene;
  [SerializeField]
  Slider progressBar;

  public Image loadImg;

  /// <summary>
  /// An empty addNextScene, as the one-argument LoadScene sets it, selects the plain load; any
  /// other value selects the additive one.
  /// </summary>
  private void Start() {
    if (addNextScene == string.Empty) {
      StartCoroutine(LoadScene());
    } else {
      StartCoroutine(LoadSceneAdd());
    }

    loadImg.sprite = MissionManager.instance.SelectRandomLoadingImg();
  }

  public static void LoadScene(string sceneName) {
    nextScene = sceneName;
    addNextScene = string.Empty;
    SceneManager.LoadScene("Loading");
  }
  public static void LoadScene(string sceneName, string addScene) {
    nextScene = sceneName;
    // The extra scene name is also handed to ZoneManager here; the additive path loads it beside
    // nextScene.
    ZoneManager.instance.addScene = addNextScene = addScene;
    SceneManager.LoadScene("Loading");
  }

  //씬 비동기 전환
  IEnumerator LoadScene() {

    yield return null;

    Scene originalScene = SceneManager.GetActiveScene();

    //씬 로드
    AsyncOperation op = SceneManager.LoadSceneAsync(nextScene);

    //씬이 로드되자마자 바로 활성화 하지 않음
    op.allowSceneActivation = false;

    float timer = 0.0f;

    //씬이 로드될 때까지 반복
    while (!op.isDone) {
      yield return null;

      timer += Time.deltaTime;

      //로딩 완료시
      if (op.progress >= 0.9f) {
        // With allowSceneActivation false, Unity holds progress at 0.9 until activation is
        // allowed, so 0.9 counts as loaded. Because timer keeps growing, Lerp's t reaches 1 and
        // returns exactly 1f, which is what lets the equality test below pass.
        progressBar.value = Mathf.Lerp(progressBar.value, 1f, timer);

        if (progressBar.value == 1.0f) {
          op.allowSceneActivation = true;
        }
      } else {  //로딩 진행시
        // Eases toward op.progress: bar 0.2, progress 0.5 and timer 0.1 give 0.2 + 0.3 × 0.1 =
        // 0.23. When the bar catches up, timer resets so the next step eases from the start again.
        progressBar.value = Mathf.Lerp(progressBar.value, op.progress, timer);

        if (progressBar.value >= op.progress) {
          timer = 0f;

        }
      }
    }

    // Only reached after activation.
    AsyncOperation sceneUnloading = SceneManager.UnloadSceneAsync(originalScene);

    while (!sceneUnloading.isDone) {
      yield return null;
    }
  }
  IEnumerator LoadSceneAdd() {

    yield return null;

    Scene originalScene = SceneManager.GetActiveScene();

    float timer = 0.0f;

    //씬 로드
    AsyncOperation op = SceneManager.LoadSceneAsync(nextScene);

    //씬이 로드되자마자 바로 활성화 하지 않음
    op.allowSceneActivation = false;
    //씬이 로드될 때까지 반복
    while (!op.isDone) {
      yield return null;

      timer += Time.deltaTime;

      if (op.progress < 0.9f) {
        progressBar.value = Mathf.Lerp(progressBar.value, op.progress, timer);

        if (progressBar.value >= op.progress) {
          timer = 0f;
        }
      } else {
        progressBar.value = Mathf.Lerp(progressBar.value, 1f, timer);

        if (progressBar.value == 1.0f) {
          op.allowSceneActivation = true;
          // Starts the extra scene additively right after allowing activation, then leaves the
          // loop without waiting for either load or unloading anything.
          SceneManager.LoadSceneAsync(ZoneManager.instance.addScene, LoadSceneMode.Additive);
          break;
        }
      }
    }
  }
}
