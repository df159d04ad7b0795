/*
 * A looping boss attack phase: while enabled, the boss walks in a random horizontal direction for
 * walkTime seconds, turns toward the nearest repeated copy of the player, fires shootNumber
 * bullets fanned across shootAngle degrees over shootTime seconds, waits waitTime, then starts
 * over. It drives the parent BossOliva's collider, animator and transform directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArcBrustPhase : EnemyPhase {
  public float moveSpeed = 10;
  public float deflectRange = 20;
  BossOliva boss;
  

  PlayerCharacter player;
  
  public float walkTime = 1;
  public float shootTime = 1;
  public float waitTime = 1;
  public float shootAngle = 180;
  public int shootNumber = 15;
  public AudioSource shootSFX;
  public ScheduledBullet bulletSource;
  public Vector3 shootPoint;
  
  void Awake() {
    boss = GetComponentInParent<BossOliva>();
    player = GameMain.instance.player;
  }

  void OnEnable() {
    // Starting the coroutine by name lets OnDisable stop it with the matching string call.
    StartCoroutine("MoveAndShoot");
  }
  
  void OnDisable() {
    StopCoroutine("MoveAndShoot");
  }
  
  IEnumerator MoveAndShoot() {
    IEnumerator wait;
    // Acq direction, than
    var shootDir = Quaternion.Euler(0, Random.Range(0, 360), 0) * Vector3.forward;
    for (float time = walkTime;time > 0;time -= Time.deltaTime) {
      boss.transform.forward = shootDir;
      boss.collider.MoveTo(boss.transform.position + shootDir * moveSpeed * Time.deltaTime);
      boss.animator.SetFloat("move", 1);
      boss.animator.SetFloat("move h", 0);
      yield return null;
    }
    boss.animator.SetFloat("move", 0);
    boss.animator.SetFloat("move h", 0);
    Vector3 shootFrom = boss.transform.position;
    Vector3 shootTo = boss.GetClosestPosition();
    shootDir = shootTo - shootFrom;
    shootDir.y = 0;
    shootDir.Normalize();
    yield return null;
    for (int i = 0;i < shootNumber;i++) {
      boss.animator.Play("shoot", 1);
      if (shootSFX) {
        shootSFX.Play();
      }
      // Spreads shots evenly around the aim: with shootNumber 15 and shootAngle 180, i=0 gives -90
      // degrees, i=7 gives 0 and i=14 gives +90.
      boss.transform.forward = Quaternion.Euler(0, shootAngle * (i / (shootNumber - 1f) - 0.5f), 0) * shootDir;
      BulletSystem.Shoot(bulletSource, boss.transform.TransformPoint(new Vector3(0, 0.5f, 1.2f)), null).transform.forward = boss.transform.forward;
      wait = Misc.WaitSeconds(shootTime / shootNumber);
      while (wait.MoveNext()) {
        yield return null;
      }
    }
    wait = Misc.WaitSeconds(waitTime);
    while (wait.MoveNext()) {
      yield return null;
    }
    // Each restart is a fresh cycle with a new random walk direction, and this run then ends.
    StartCoroutine("MoveAndShoot");
  }
}
