/*
 * Moves the object to a requested position, pushing it out of colliders found around each
 * kaleidoscope copy of that position, and reports whether any contact lay less than 0.1 above the
 * lower sphere centre.
 */
using System.Collections.Generic;
using UnityEngine;

public class KaleidoscopeCapsuleCollider : MonoBehaviour
{
    public Vector3 center;
    public float radius;
    public float height;
    public LayerMask cullLayer;
    /// <summary>
    /// Contact points from the last MoveTo, drawn by OnDrawGizmos.
    /// </summary>
    private List<Vector3> test = new List<Vector3>();
    /// <summary>
    /// 回位
    /// </summary>
    /// <returns>返回True表示碰到地面</returns>
    public bool MoveTo(Vector3 idealPos)
    {
        bool isTouchWall = false;
        KaleidoscopeRender render = KaleidoscopeRender.instance;
        // With no KaleidoscopeRender, the position is taken as is and false is returned.
        if (render == null)
        {
            transform.position = idealPos;

            return false;
        }
        Vector3 localPos = idealPos;
        localPos = render.transform.InverseTransformPoint(RepeatMath.GetPositionInReal(localPos));
        Matrix4x4 renderBounder = Matrix4x4.identity;
        if (render.patternType == KaleidoscopeRender.PatternType.Degree60)
        {
            // Scales the render's local space to unit space, with x also divided by tan 30°, so a
            // point is in the base cell when z ≤ 1 and |x| ≤ z: a 60° sector here and a 90° sector
            // for the 90° pattern.
            renderBounder = (Matrix4x4.Scale(new Vector3(Mathf.Tan(30f * Mathf.Deg2Rad), 1f, 1f) * render.radius)).inverse;
        }
        else if (render.patternType == KaleidoscopeRender.PatternType.Degree90)
        {
            renderBounder = (Matrix4x4.Scale(Vector3.one * render.radius)).inverse;
        }
        test = new List<Vector3>();
        foreach (var item in render.GetBaseMatrices())
        {
            Vector3 pt = item.inverse.MultiplyPoint(localPos);
            Vector3 unitPoint = renderBounder.MultiplyPoint(pt);
            if (unitPoint.z > 1f || Mathf.Abs(unitPoint.x) > unitPoint.z)
            {
                continue;
            }
            // The capsule ends are offset from the copy's world point by center ± height/2 along
            // the world axes.
            Vector3 pointStart = render.transform.TransformPoint(pt) + (center + new Vector3(0, -height / 2, 0));
            Vector3 pointEnd = render.transform.TransformPoint(pt) + (center + new Vector3(0, height / 2, 0));

            foreach (var hit in Physics.OverlapCapsule(pointStart, pointEnd, radius, cullLayer))
            {
                Vector3 closestPoint = hit.ClosestPoint(pointStart);
                test.Add(closestPoint);
                closestPoint -= pointStart;
                if (closestPoint.y < 0.1f)
                {
                    isTouchWall = true;
                }
                // Pushes back by the overlap: with radius 0.5 and a contact 0.3 away, the shift is
                // 0.2 opposite the contact, turned by the copy's matrix.
                idealPos -= item.MultiplyVector(closestPoint.normalized * (radius - closestPoint.magnitude));
            }
        }
        transform.position = idealPos;
        // A height of exactly zero also counts as a touch.
        if (idealPos.y == 0)
        {
            isTouchWall = true;
        }
        return isTouchWall;
    }
    private void OnDrawGizmos()
    {
        DrawWireCapsule(transform.TransformPoint(center + new Vector3(0, -height / 2, 0)), transform.TransformPoint(center + new Vector3(0, height / 2, 0)), radius);
        foreach (var item in test)
        {
            Gizmos.DrawWireSphere(item, radius);
        }
    }
    /// <summary>
    /// Gizmo capsule made of spheres at both ends joined by four lines along the world x and z
    /// axes.
    /// </summary>
    public static void DrawWireCapsule(Vector3 p1, Vector3 p2, float radius)
    {
        Gizmos.DrawWireSphere(p1, radius);
        Gizmos.DrawWireSphere(p2, radius);
        foreach (Vector3 side in new Vector3[] { Vector3.right, -Vector3.right, Vector3.forward, -Vector3.forward })
            Gizmos.DrawLine(p1 + side * radius, p2 + side * radius);
    }
}
