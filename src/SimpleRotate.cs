/*
 * Spins by rotation degrees per second about the parent's axes, since the delta is multiplied on
 * the left.
 */
using UnityEngine;

public class SimpleRotate : MonoBehaviour
{
    public Vector3 rotation;

    private void Update()
    {
        base.transform.localRotation = Quaternion.Euler(rotation * Time.deltaTime) * base.transform.localRotation;
    }
}
