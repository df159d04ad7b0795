/*
 * The Oliva boss adds a hurt sound to counted hits. When changing to any phase but 0, it plays a
 * one-second panic sequence before the next phase is enabled, dropping the boss from height 2 to
 * the ground. It also lets attack phases aim at either a random or the nearest of the player's
 * repeated positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossOliva : BossBase {
  public CharacterFace face;
  
  public override int OnHit(HitEvent hitEvent) {
    int h = base.OnHit(hitEvent);
    // Only hits that base.OnHit counted, shown by its return of 1, play the sound.
    if (h == 1 && hurtSFX) {
      hurtSFX.Play();
    }
    return h;
  }

  public void FaceCamera() {
    Vector3 forward = Camera.main.transform.forward;
    forward.y = 0;
    transform.forward = -forward;
  }

  public AudioSource hurtSFX;
  public AudioSource shoutSFX;

  public GameObject grenadeBody;
  public GameObject grenadePull;
  
  protected override void GoPhaseProgress(Action onDone) {
    grenadeBody.SetActive(false);
    grenadePull.SetActive(false);
    if (phase == 0) {
      onDone();
    } else {
      StartCoroutine(HurtAndGoPhase(onDone));
    }
  }

  IEnumerator HurtAndGoPhase(Action onDone) {
    shoutSFX.Play();
    FaceCamera();
    face.ChangeFace("panic");
    animator.Play("panic");
    animator.SetBool("lock hands", true);
    animator.Play("null", 1);
    // ここからしばらくステート変更しないように
    foreach (var p in phases) {
      p.enabled = false;
    }
    // 落とす
    Vector3 up = transform.position, down = transform.position;
    up.y = 2;
    down.y = 0;
    for (float time = 0;time < 0.1f;time += Time.deltaTime) {
      yield return null;
      // Lerps the collider from height 2 to 0 over 0.1 seconds.
      collider.MoveTo(Vector3.Lerp(up, down, time / 0.1f));
    }
    // Snaps to the ground, since the last fraction usually stays below 1.
    collider.MoveTo(down);
    for (float time = 0;time < 0.9f;time += Time.deltaTime) {
      yield return null;
    }
    face.ChangeFace("normal");
    animator.SetBool("lock hands", true);
    animator.Play("idle");
    onDone();
  }

  public Vector3 GetRandomPlayerPosition() {
    var alts = RepeatMath.GetPositionAlternatives(GameMain.instance.player.transform.position);
    return alts[UnityEngine.Random.Range(0, alts.Count)];
  }
  
  public Vector3 GetClosestPosition() {
    Vector3 b = GameMain.instance.player.transform.position;
    var alts = RepeatMath.GetPositionAlternatives(GameMain.instance.player.transform.position);
    // Starting at float.MaxValue lets the first candidate win, and an empty list returns the
    // player's raw position.
    float closestDis = float.MaxValue;
    Vector3 closest = b;
    foreach (var alt in alts) {
      float dis = Vector3.Distance(transform.position, alt);
      if (closestDis > dis) {
        closestDis = dis;
        closest = alt;
      }
    }
    return closest;
  }
}
