using System.Collections.Generic;
using UnityEngine;

public static class BulletSystem {
  // The heights of the bullets' two planes: shots leave 0.5 above feet on the floor (0) or the upper layer (2).
  public const float BulletLowY = 0.5f;
  public const float BulletHighY = 2.5f;

  // The free bullets of one source.
  public class Pool<T> : List<T> {
  }

  /// <summary>
  /// Reuses a pooled instance of source when one is left, else clones source; either way the bullet
  /// is reset, placed and returned.
  /// </summary>
  public static T Shoot<T>(T source, Vector3 position, Transform parent = null) where T : Bullet {
    T bullet = null;
    // The pool is made on the first pooled shot.
    if (source.usePool && source.pool == null) {
      source.pool = new Pool<object>();
    }
    // A pooled bullet that a scene load destroyed is dropped.
    while (source.usePool && source.pool.Count > 0 && bullet == null) {
      // Taken from the end so the removal shifts nothing.
      bullet = (T)source.pool[source.pool.Count - 1];
      source.pool.RemoveAt(source.pool.Count - 1);
    }
    if (bullet) {
      bullet.gameObject.SetActive(true);
    } else {
      bullet = Object.Instantiate(source);
    }
    var scheduled = bullet as ScheduledBullet;
    if (scheduled != null) {
      // A reused scheduled bullet restarts from its first step.
      scheduled.stepIndex = 0;
      scheduled.stepFrame = 0;
    }
    bullet.transform.parent = parent;
    bullet.transform.position = position;
    bullet.source = source;
    // Dispose returns the bullet to this pool when set and destroys it otherwise.
    bullet.pool = source.usePool ? source.pool : null;
    foreach (var effect in source.deployEffects) {
      Object.Instantiate(effect).transform.position = position;
    }
    return bullet;
  }

  public static void Dispose(Bullet bullet, bool dropItem = true) {
    // dropItem false skips the kill effect.
    if (dropItem && bullet.killEffect) {
      Object.Instantiate(bullet.killEffect).transform.position = bullet.transform.position;
    }
    if (bullet.pool != null) {
      bullet.gameObject.SetActive(false);
      bullet.pool.Add(bullet);
    } else {
      Object.Destroy(bullet.gameObject);
    }
  }
}
