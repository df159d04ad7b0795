/*
 * Draws the object's mesh each LateUpdate through Graphics.DrawMesh, one call per material with
 * material i on submesh i. It draws in place when no active KaleidoscopeRender is shown, and
 * otherwise at every period offset RepeatMath returns.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class RepeatRenderer : RepeatRendererBase
{
    private MeshFilter meshFilter;

    /// <summary>
    /// Draws the mesh where it stands and at each period copy out to KaleidoscopeViewer.copyNumber.
    /// </summary>
    protected virtual void LateUpdate()
    {
        if (meshFilter == null)
            meshFilter = GetComponent<MeshFilter>();
        KaleidoscopeRender render = KaleidoscopeRender.instance;
        if (render == null || render.showOriginal || !render.isActiveAndEnabled)
        {
            Draw(transform.localToWorldMatrix);
            return;
        }
        // The offset is applied after the object's own matrix, so each copy keeps its rotation and
        // scale and moves by p minus position.
        foreach (Vector3 p in RepeatMath.GetPositionAlternatives(transform.position, KaleidoscopeViewer.instance.copyNumber))
            Draw(Matrix4x4.Translate(p - transform.position) * transform.localToWorldMatrix);
    }

    private void Draw(Matrix4x4 matrix)
    {
        for (int i = 0; i < materials.Length; i++)
            Graphics.DrawMesh(meshFilter.sharedMesh, matrix, materials[i], gameObject.layer, null, i, materialPropertyBlock);
    }
}
