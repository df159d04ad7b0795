/*
 * Data passed to OnHit describing a hit's damage, sender, direction and push.
 */
using UnityEngine;

public class HitEvent {
  public float damage = 1;
  public Object sender;
  public Vector3 direction;
  public Vector3 push;
}
