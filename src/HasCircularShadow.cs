/*
 * Registers the object with RepeatCircularShadow while enabled, and removes it when disabled.
 */
using UnityEngine;

public class HasCircularShadow : MonoBehaviour
{
    public Material material;
    public float size = 1f;

    private void OnEnable()
    {
        RepeatCircularShadow.Add(this);
    }

    private void OnDisable()
    {
        RepeatCircularShadow.Remove(this);
    }
}
