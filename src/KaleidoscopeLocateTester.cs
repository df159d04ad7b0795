/*
 * In the scene view, draws a red 3-unit vertical line topped by a small sphere at this object's
 * RepeatMath.GetPositionInReal position, and draws nothing without a KaleidoscopeRender instance.
 */
using UnityEngine;
[ExecuteInEditMode]
public class KaleidoscopeLocateTester : MonoBehaviour
{
    private KaleidoscopeRender render;
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        render = KaleidoscopeRender.instance;
        if (render == null)
        {
            return;
        }
        Vector3 testPosOnReal = RepeatMath.GetPositionInReal(transform.position);
        Gizmos.DrawLine(testPosOnReal, testPosOnReal + Vector3.up * 3f);
        Gizmos.DrawSphere(testPosOnReal + Vector3.up * 3f, 0.1f);
    }
}
