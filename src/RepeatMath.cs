using System.Collections.Generic;
using UnityEngine;

public static class RepeatMath
{
    /// <summary>
    /// The two periods of the pattern, in the render's local space.
    /// </summary>
    private static void GetPeriods(KaleidoscopeRender render, out Vector3 t1, out Vector3 t2)
    {
        float r = render.radius;
        if (render.patternType == KaleidoscopeRender.PatternType.Degree60)
        {
            t1 = new Vector3(0f, 0f, 2f * r);
            t2 = new Vector3(Mathf.Sqrt(3f) * r, 0f, r);
        }
        else
        {
            t1 = new Vector3(2f * r, 0f, 2f * r);
            t2 = new Vector3(2f * r, 0f, -2f * r);
        }
    }

    /// <summary>
    /// Moves p by whole periods into the real field: the area nearer the render's origin than any other period point.
    /// </summary>
    public static Vector3 GetPositionInReal(Vector3 p)
    {
        KaleidoscopeRender render = KaleidoscopeRender.instance;
        if (render == null)
            return p;
        Vector3 t1, t2;
        GetPeriods(render, out t1, out t2);
        Vector3 local = render.transform.InverseTransformPoint(p);
        float det = t1.x * t2.z - t1.z * t2.x;
        float a = Mathf.Floor((local.x * t2.z - local.z * t2.x) / det);
        float b = Mathf.Floor((t1.x * local.z - t1.z * local.x) / det);
        Vector3 best = local;
        float bestDistance = float.MaxValue;
        for (int i = 0; i <= 1; i++)
        {
            for (int j = 0; j <= 1; j++)
            {
                Vector3 q = local - t1 * (a + i) - t2 * (b + j);
                float d = q.x * q.x + q.z * q.z;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = q;
                }
            }
        }
        return render.transform.TransformPoint(best);
    }

    /// <summary>
    /// p moved by a * t1 + b * t2 for a and b from -copies to copies.
    /// </summary>
    public static List<Vector3> GetPositionAlternatives(Vector3 p, int copies = 1)
    {
        List<Vector3> alternatives = new List<Vector3>();
        KaleidoscopeRender render = KaleidoscopeRender.instance;
        if (render == null)
        {
            alternatives.Add(p);
            return alternatives;
        }
        Vector3 t1, t2;
        GetPeriods(render, out t1, out t2);
        for (int a = -copies; a <= copies; a++)
            for (int b = -copies; b <= copies; b++)
                alternatives.Add(p + render.transform.TransformVector(t1 * a + t2 * b));
        return alternatives;
    }
}
