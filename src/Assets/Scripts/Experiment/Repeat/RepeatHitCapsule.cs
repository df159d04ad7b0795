/*
 * Keeps a static list of every enabled capsule, added on enable and removed on disable, plus a
 * test for height above 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class RepeatHitCapsule : MonoBehaviour
{
    public float radius;
    public static List<RepeatHitCapsule> list = new List<RepeatHitCapsule>();

    public bool isUpLayer
    {
        get { return transform.position.y > 1f; }
    }

    private void OnEnable()
    {
        list.Add(this);
    }

    private void OnDisable()
    {
        list.Remove(this);
    }
}
