/*
 * Serializable float range whose Random returns UnityEngine.Random.Range(min, max), 0 to 1 by
 * default.
 */
using System;
using UnityEngine;

[Serializable]
public class MinMax
{
    public float min;
    public float max = 1f;
    public float Random()
    {
        return UnityEngine.Random.Range(min, max);
    }
}
