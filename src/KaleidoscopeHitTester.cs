/*
 * Scene-view marker: a sphere of the given radius, red when KaleidoscopePhysics.HitTest finds a
 * hit here at radius 0.1, otherwise white.
 */
using UnityEngine;

public class KaleidoscopeHitTester : MonoBehaviour
{
    public LayerMask layers;
    public float radius = 0.2f;
    private void OnDrawGizmos()
    {
        Gizmos.color = KaleidoscopePhysics.HitTest(base.transform.position, layers, 0.1f) ? Color.red : Color.white;
        Gizmos.DrawSphere(base.transform.position, radius);
    }
}
