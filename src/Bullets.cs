/*
 * Per-bullet settings (radius, pooling flag, kill and deploy effects, cull layers), with the
 * radius drawn as an editor gizmo.
 */
using UnityEngine;
using UnityEngine.UI;


public class Bullet : MonoBehaviour {
  public bool usePool = true;
  public float radius = 0.1f;
  [System.NonSerialized]
  public Bullet source; // One that spawned this.
  public GameObject killEffect; // VFX
  public BulletSystem.Pool<object> pool; // Reference
  public GameObject[] deployEffects;
  public LayerMask cullLayer; // Enemychar: walls + attackbox
  public bool isUpLayer;
  void OnDrawGizmos() {
    Gizmos.DrawWireSphere(transform.position, radius);
  }
}
