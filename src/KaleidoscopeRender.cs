using System.Collections.Generic;
using UnityEngine;

public class KaleidoscopeRender : MonoBehaviour
{
    public static KaleidoscopeRender instance;

    public enum PatternType { Degree90, Degree60 }

    public PatternType patternType;
    public float radius = 10f;
    public Color color1 = Color.white;
    public Color color2 = Color.gray;
    public bool showOriginal;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The matrices, in local space, that carry the base triangle onto each triangle of the real field.
    /// </summary>
    public Matrix4x4[] GetBaseMatrices()
    {
        List<Matrix4x4> matrices = new List<Matrix4x4>();
        if (patternType == PatternType.Degree60)
        {
            for (int k = 0; k < 6; k++)
                matrices.Add(Matrix4x4.Rotate(Quaternion.Euler(0f, 60f * k, 0f)) * Matrix4x4.Scale(new Vector3(k % 2 == 0 ? 1 : (-1), 1f, 1f)));
            return matrices.ToArray();
        }
        // The 4 triangles of cell (0, 0), then the triangle of each neighbouring cell that faces the centre.
        for (int k = 0; k < 4; k++)
            matrices.Add(Cell90(0, 0, k));
        matrices.Add(Cell90(1, 0, 3));
        matrices.Add(Cell90(-1, 0, 1));
        matrices.Add(Cell90(0, 1, 2));
        matrices.Add(Cell90(0, -1, 0));
        return matrices.ToArray();
    }

    private Matrix4x4 Cell90(int i, int j, int k)
    {
        // Checkerboard parity of the cell; each cell is 2 * radius wide.
        bool flip = (i + j) % 2 == 0;
        // For example Cell90(0, 0, 0) is unmirrored and Cell90(1, 0, 3) is too, since both parity
        // and k are odd.
        return Matrix4x4.Translate(new Vector3(i, 0f, j) * 2f * radius) * Matrix4x4.Rotate(Quaternion.Euler(0f, 90f * k, 0f))
            * Matrix4x4.Scale(new Vector3(flip == (k % 2 == 0) ? 1 : (-1), 1f, 1f));
    }

    /// <summary>
    /// Whether bounds placed by the transform overlap the base triangle (a box test in local space).
    /// </summary>
    public bool CheckInside(Transform target, Bounds bounds)
    {
        // Half the triangle's width at distance radius: tan 30° or tan 45°; with radius 10, about
        // 5.77 or 10.
        float halfWidth = radius * Mathf.Tan((patternType == PatternType.Degree60 ? 30f : 45f) * Mathf.Deg2Rad);
        Vector3 min = Vector3.one * float.MaxValue;
        Vector3 max = -min;
        // Each of the 8 corners goes from target space through world into this object's space; y
        // is dropped, so the test is on the floor plane.
        for (int corner = 0; corner < 8; corner++)
        {
            Vector3 offset = new Vector3((corner & 1) == 0 ? -0.5f : 0.5f, (corner & 2) == 0 ? -0.5f : 0.5f, (corner & 4) == 0 ? -0.5f : 0.5f);
            Vector3 size = bounds.size;
            Vector3 p = transform.InverseTransformPoint(target.TransformPoint(bounds.center + new Vector3(offset.x * size.x, offset.y * size.y, offset.z * size.z)));
            min = new Vector3(Mathf.Min(min.x, p.x), 0f, Mathf.Min(min.z, p.z));
            max = new Vector3(Mathf.Max(max.x, p.x), 0f, Mathf.Max(max.z, p.z));
        }
        // The corners' box is compared with the triangle's box, x within ±halfWidth and z in [0,
        // radius], not with its slanted edges.
        return min.x <= halfWidth && max.x >= -halfWidth && min.z <= radius && max.z >= 0f;
    }
}
