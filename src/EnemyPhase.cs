/*
 * Base boss phase holding its starting hp and a per-frame wait coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyPhase : MonoBehaviour {
  public float hpMax;
  public IEnumerator WaitSeconds(float duration) {
    for (float time = 0;time < duration;time += Time.deltaTime) {
      yield return null;
    }
  }
}
