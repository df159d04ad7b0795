/*
 * Draws flat instanced shadows on the ground under every registered HasCircularShadow, grouped by
 * material. Static Add and Remove keep a dictionary from each material to the objects that use it.
 * Each LateUpdate walks every group, moves each object to y = 0, shrinks its shadow as it rises,
 * and issues one instanced draw per material. A single matrix buffer is shared across groups and
 * only grows.
 */
using System.Collections.Generic;
using UnityEngine;

public class RepeatCircularShadow : MonoBehaviour
{
    KaleidoscopeViewer viewer;
    KaleidoscopeRender render;

    public int loop = 3;
    public Mesh mesh;
    Matrix4x4[] matrixList = new Matrix4x4[0];

    public static Dictionary<Material, List<HasCircularShadow>> list = new Dictionary<Material, List<HasCircularShadow>>();
    public static void Add(HasCircularShadow target)
    {
        if (target.material == null)
            print(target);
        // A material's list is created on its first Add, and an emptied list stays in the
        // dictionary after Remove.
        if (!list.ContainsKey(target.material))
            list.Add(target.material, new List<HasCircularShadow>());
        list[target.material].Add(target);
    }
    public static void Remove(HasCircularShadow target)
    {
        if (list.ContainsKey(target.material))
            list[target.material].Remove(target);
    }
    public float heightScale = 2;

    void LateUpdate()
    {
        foreach (var item in list)
        {
            var l = item.Value;
            // For a smaller group, entries past l.Count are left over from earlier groups, but the
            // draw count of l.Count ignores them.
            if (l.Count > matrixList.Length)
                matrixList = new Matrix4x4[l.Count];
            for (int i = 0; i < l.Count; i++)
            {
                var pos = l[i].transform.position;
                float height = pos.y;
                pos.y = 0;
                // Example: size 1 at height 2 with heightScale 2 gives 1 / (1 + 1) = 0.5, and at
                // height 0 the shadow is full size.
                float scale = l[i].size / (1 + height / heightScale);
                matrixList[i] = Matrix4x4.TRS(pos, Quaternion.identity, Vector3.one * scale);
            }
            Graphics.DrawMeshInstanced(mesh, 0, item.Key, matrixList, l.Count);
        }
    }


    private void AddOneToList(HasCircularShadow target)
    {
        if (render == null || render.showOriginal || !render.isActiveAndEnabled)
            AddOneToListOriginal(target);
        else if (render.patternType == KaleidoscopeRender.PatternType.Degree90)
            AddOneToList90(target);
        else if (render.patternType == KaleidoscopeRender.PatternType.Degree60)
            AddOneToList60(target);
    }

    private void AddOneToListOriginal(HasCircularShadow target)
    {
    }

    private void AddOneToList90(HasCircularShadow target)
    {
    }

    private void AddOneToList60(HasCircularShadow target)
    {
    }
}
