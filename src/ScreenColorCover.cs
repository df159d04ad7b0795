/*
 * Update eases the image colour from its value at the last Fade call toward a target over the
 * given seconds. Instant is Fade with zero time, and FadeIn is Fade to zero alpha.
 */
using UnityEngine;
using UnityEngine.UI;

// A full-screen colour over the game.
public class ScreenColorCover : MonoBehaviour {
  public static ScreenColorCover instance;
  public Image image;
  Color from;
  Color to;
  float duration;
  float time;

  void Awake() {
    instance = this;
  }

  public void Fade(Color color, float seconds) {
    from = image.color;
    to = color;
    duration = seconds;
    time = 0;
  }

  public void Instant(Color color) {
    Fade(color, 0);
    image.color = color;
  }

  public void FadeIn(float seconds) {
    Color clear = image.color;
    clear.a = 0;
    Fade(clear, seconds);
  }

  void Update() {
    // A zero duration returns here at once, so time / duration is not reached.
    if (time >= duration) {
      return;
    }
    time += Time.deltaTime;
    image.color = Color.Lerp(from, to, time / duration);
  }
}
