/*
 * Title screen: one second in, it shows the click prompt and starts music. The first key press
 * then plays a click, fades to white over one second and loads nextScene, and Escape quits.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CoverMain : MonoBehaviour {
  public GameObject clickMessage;
  public string nextScene;
  bool go;
  
  IEnumerator Start() {
    clickMessage.SetActive(false);
    yield return new WaitForSeconds(1);
    clickMessage.SetActive(true);
    music1.Play();
  }

  public AudioSource clickSFX;
  public AudioSource music1;
  public AudioSource music2;
  
  void Update() {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      Application.Quit();
      return;
    }
    if (!go && clickMessage.activeSelf && Input.anyKeyDown) {
      clickSFX.Play();
      StartCoroutine("GoNext");
      // go stops later presses from starting the transition again.
      go = true;
    }
  }

  IEnumerator GoNext() {
    ScreenColorCover.instance.Fade(Color.white, 1);
    yield return new WaitForSeconds(1);
    SceneManager.LoadScene(nextScene);
  }
}
