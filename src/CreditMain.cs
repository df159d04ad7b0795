/*
 * Credits screen: it fades the canvas in over about a second and shows the prompt a second later,
 * after which any key loads nextScene and Escape quits.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditMain : MonoBehaviour {
  public CanvasGroup canvasGroup;
  public GameObject pressMessage;
  public string nextScene;
  
  IEnumerator Start() {
    canvasGroup.alpha = 0;
    for (float t = 0;t < 1;t += Time.deltaTime) {
      yield return null;
      canvasGroup.alpha = t;
    }
    yield return null;
    // Forces alpha to exactly 1, since the loop's last value stays below 1.
    canvasGroup.alpha = 1;
    yield return new WaitForSeconds(1);
    pressMessage.gameObject.SetActive(true);
  }

  void Update() {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      Application.Quit();
      return;
    }
    if (pressMessage.activeSelf && Input.anyKeyDown) {
      SceneManager.LoadScene(nextScene);
    }
  }
}
