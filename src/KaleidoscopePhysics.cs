/*
 * Tests a point against physics in every kaleidoscope copy. The point is carried into each base
 * cell through the inverse base matrices, and a sphere overlap runs only where it lands inside the
 * unit sector.
 */
using UnityEngine;
public class KaleidoscopePhysics
{
    public static bool HitTest(Vector3 position, int layers, float radius = 0.1f)
    {
        // Needs a KaleidoscopeRender instance, since there is no fallback here.
        KaleidoscopeRender render = KaleidoscopeRender.instance;
        Vector3 locatePos = render.transform.InverseTransformPoint(RepeatMath.GetPositionInReal(position));
        bool isHit = false;
        Matrix4x4 renderBounder = Matrix4x4.identity;
        if (render.patternType == KaleidoscopeRender.PatternType.Degree60)
        {
            renderBounder = Matrix4x4.Scale(new Vector3(Mathf.Tan(30f * Mathf.Deg2Rad), 1f, 1f) * render.radius).inverse;
        }
        else if (render.patternType == KaleidoscopeRender.PatternType.Degree90)
        {
            renderBounder = Matrix4x4.Scale(Vector3.one * render.radius).inverse;
        }
        foreach (Matrix4x4 item in render.GetBaseMatrices())
        {
            Vector3 pt = item.inverse.MultiplyPoint(locatePos);
            Vector3 unitPoint = renderBounder.MultiplyPoint(pt);
            // For the 90° pattern with radius 2, (1, 0, 1.5) becomes (0.5, 0, 0.75) and is tested,
            // while (2, 0, 1) becomes (1, 0, 0.5) and is skipped.
            if (!(unitPoint.z > 1f || Mathf.Abs(unitPoint.x) > unitPoint.z))
            {
                Collider[] hits = Physics.OverlapSphere(render.transform.TransformPoint(pt), radius, layers);
                isHit |= (hits.Length != 0);
            }
        }
        return isHit;
    }
}
