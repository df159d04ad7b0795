/*
 * Draws this object's mesh every frame, in edit mode too, either once as placed or as a grid of
 * rotated and mirrored copies laid out around the active KaleidoscopeRender. Copies are sorted by
 * the sign of their matrix diagonal into a plain batch and a flipped batch, and each batch is
 * drawn through GPU instancing per submesh. The flipped batch uses cull-adjusted material copies
 * and render.color2. Nothing is drawn while the render is active but CheckInside rejects the mesh
 * bounds.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class KaleidoscopeInstancedRenderer : MonoBehaviour
{
    private MeshFilter meshFilter;
    public Material[] materials;
    /// <summary>
    /// Per-renderer copies of materials at the same indices, built by CheckMaterial and used for
    /// the flipped batch.
    /// </summary>
    private Material[] materialsFlip;
    public ShadowCastingMode shadowCasting = ShadowCastingMode.On;
    private KaleidoscopeViewer viewer;
    private KaleidoscopeRender render;
    /// <summary>
    /// Refilled on each LateUpdate and sized for the largest possible count; only the first
    /// matricesCount or matricesFlipCount entries are passed to the draw calls.
    /// </summary>
    private Matrix4x4[] matrices;
    private Matrix4x4[] matricesFlip;
    int matricesCount;
    int matricesFlipCount;
    private void CheckMaterial()
    {
        // Rebuilds the copies when there are none, when materials has changed length, or when the
        // first copy has been destroyed, which Unity's null comparison reports as null.
        if (materialsFlip == null || materialsFlip.Length != materials.Length || materialsFlip[0] == null)
        {
            materialsFlip = new Material[materials.Length];
            for (int i = 0; i < materials.Length; i++)
            {
                Material material = materialsFlip[i] = UnityEngine.Object.Instantiate(materials[i]);
                // Read as UnityEngine.Rendering.CullMode, any nonzero culling becomes 1 (Front):
                // mirroring reverses triangle winding, so the visible faces would otherwise be
                // culled, while 0 (Off) needs no change.
                if (material.GetInt("_CullMode") != 0)
                {
                    material.SetInt("_CullMode", 1);
                }
            }
        }
    }

    private void LateUpdate()
    {
        CheckMaterial();
        if (meshFilter == null)
        {
            meshFilter = GetComponent<MeshFilter>();
        }
        render = KaleidoscopeRender.instance;
        viewer = KaleidoscopeViewer.instance;
        // Falls back to a single ordinary draw when there is no render, when it asks for the
        // original, or when it is disabled.
        if (render == null || render.showOriginal || !render.isActiveAndEnabled)
        {
            UpdateOriginal();
            return;
        }
        if (render.CheckInside(base.transform, meshFilter.sharedMesh.bounds))
        {
            if (render.patternType == KaleidoscopeRender.PatternType.Degree90)
            {
                Update90();
            }
            else if (render.patternType == KaleidoscopeRender.PatternType.Degree60)
            {
                Update60();
            }
        }
    }

    private void UpdateOriginal()
    {
        // The unmirrored case gets white and an all-zero _RefMatrix, with one draw per submesh
        // index matching the materials array.
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        mpb.SetColor("_Color", Color.white);
        mpb.SetMatrix("_RefMatrix", Matrix4x4.zero);
        for (int subMeshIndex = 0; subMeshIndex < materials.Length; subMeshIndex++)
        {
            Graphics.DrawMesh(meshFilter.sharedMesh, base.transform.localToWorldMatrix, materials[subMeshIndex], base.gameObject.layer, null, subMeshIndex, mpb);
        }
    }

    private void Update60()
    {
        // Upper bound of 6 per cell over a (2c+1)² square. The hex rows hold fewer cells, (2c+1)²
        // − c(c+1), so with c = 1 only 7 cells, 42 of the 54 slots, are filled.
        matrices = new Matrix4x4[6 * (2 * viewer.copyNumber + 1) * (2 * viewer.copyNumber + 1)];
        matricesFlip = new Matrix4x4[6 * (2 * viewer.copyNumber + 1) * (2 * viewer.copyNumber + 1)];
        matricesCount = 0;
        matricesFlipCount = 0;
        int copyNumber = viewer.copyNumber;
        // Maps unit space into world space, with every axis scaled by radius and x also by tan
        // 30°; its inverse times this object's matrix becomes _RefMatrix.
        Matrix4x4 refMatrix = render.transform.localToWorldMatrix * Matrix4x4.Scale(new Vector3(Mathf.Tan(30f * Mathf.Deg2Rad), 1f, 1f) * render.radius);
        for (int i = -copyNumber; i <= copyNumber; i++)
        {
            for (int j = 0; j < copyNumber * 2 - Mathf.Abs(i) + 1; j++)
            {
                // Hex lattice: row i sits i·cos 30° across and is shifted by half a cell. With c =
                // 1, row 0 gives yVec −1, 0 and 1, and row 1 gives xVec 0.866 with yVec −0.5 and
                // 0.5, so after scaling by 2·radius neighbouring centres are 2·radius apart.
                float xVec = i * Mathf.Cos(30f * Mathf.Deg2Rad);
                float yVec = j - copyNumber / 2f + (Mathf.Abs(i) - copyNumber) * 0.5f;
                bool gap = (xVec + yVec) % 2f != 0f;
                // Because gap ends up true, the copies at 0°, 120° and 240° keep x and those at
                // 60°, 180° and 300° mirror it, alternating wedge by wedge.
                gap = true;
                Matrix4x4[] matrix = new Matrix4x4[6] {
                    Matrix4x4.Translate(new Vector3(xVec, 0f, yVec) * 2f * render.radius) * Matrix4x4.Scale(new Vector3(gap ? 1 : (-1), 1f, 1f)),
                    Matrix4x4.Translate(new Vector3(xVec, 0f, yVec) * 2f * render.radius) * Matrix4x4.Rotate(Quaternion.Euler(0f, 60f, 0f)) * Matrix4x4.Scale(new Vector3(gap ? (-1) : 1, 1f, 1f)),
                    Matrix4x4.Translate(new Vector3(xVec, 0f, yVec) * 2f * render.radius) * Matrix4x4.Rotate(Quaternion.Euler(0f, 120f, 0f)) * Matrix4x4.Scale(new Vector3(gap ? 1 : (-1), 1f, 1f)),
                    Matrix4x4.Translate(new Vector3(xVec, 0f, yVec) * 2f * render.radius) * Matrix4x4.Rotate(Quaternion.Euler(0f, 180f, 0f)) * Matrix4x4.Scale(new Vector3(gap ? (-1) : 1, 1f, 1f)),
                    Matrix4x4.Translate(new Vector3(xVec, 0f, yVec) * 2f * render.radius) * Matrix4x4.Rotate(Quaternion.Euler(0f, 240f, 0f)) * Matrix4x4.Scale(new Vector3(gap ? 1 : (-1), 1f, 1f)),
                    Matrix4x4.Translate(new Vector3(xVec, 0f, yVec) * 2f * render.radius) * Matrix4x4.Rotate(Quaternion.Euler(0f, 300f, 0f)) * Matrix4x4.Scale(new Vector3(gap ? (-1) : 1, 1f, 1f))
                };
                for (int n = 0; n < matrix.Length; n++)
                {
                    // Composes render.L2W · copy · render.W2L · object.L2W: the object is taken
                    // into the render's local frame, rotated, mirrored and moved there, then
                    // brought back to world space.
                    Matrix4x4 newMatrix = render.transform.localToWorldMatrix * matrix[n];
                    // With an identity render transform, the product is the mirror sign times cos²
                    // of the angle; for example, 60° mirrored gives −0.25 and goes to the flipped
                    // batch, while 120° plain gives 0.25.
                    if (newMatrix.m00 * newMatrix.m11 * newMatrix.m22 < 0f)
                    {
                        matricesFlip[matricesFlipCount] = newMatrix * render.transform.worldToLocalMatrix * base.transform.localToWorldMatrix;
                        matricesFlipCount++;
                    }
                    else
                    {
                        matrices[matricesCount] = newMatrix * render.transform.worldToLocalMatrix * base.transform.localToWorldMatrix;
                        matricesCount++;
                    }
                }
            }
        }
        for (int i = 0; i < materials.Length; i++)
        {
            MaterialPropertyBlock mpb = new MaterialPropertyBlock();
            mpb.SetColor("_Color", render.color1);
            mpb.SetMatrix("_RefMatrix", refMatrix.inverse * base.transform.localToWorldMatrix);
            // Unity accepts at most 1023 instances per DrawMeshInstanced call and needs instancing
            // enabled on the material, which bounds how large copyNumber can be.
            Graphics.DrawMeshInstanced(meshFilter.sharedMesh, i, materials[i], matrices, matricesCount, mpb, shadowCasting, receiveShadows: true, base.gameObject.layer);
        }
        for (int i = 0; i < materialsFlip.Length; i++)
        {
            MaterialPropertyBlock mpbFlip = new MaterialPropertyBlock();
            mpbFlip.SetColor("_Color", render.color2);
            mpbFlip.SetMatrix("_RefMatrix", refMatrix.inverse * base.transform.localToWorldMatrix);
            Graphics.DrawMeshInstanced(meshFilter.sharedMesh, i, materialsFlip[i], matricesFlip, matricesFlipCount, mpbFlip, shadowCasting, receiveShadows: true, base.gameObject.layer);
        }
    }

    private void Update90()
    {
        // Exact size here: (2c+1)² square cells with four copies each fill every slot.
        matrices = new Matrix4x4[4 * (2 * viewer.copyNumber + 1) * (2 * viewer.copyNumber + 1)];
        matricesFlip = new Matrix4x4[4 * (2 * viewer.copyNumber + 1) * (2 * viewer.copyNumber + 1)];
        matricesCount = 0;
        matricesFlipCount = 0;
        int copyNumber = viewer.copyNumber;
        // Here unit space is the render's frame scaled uniformly by radius.
        Matrix4x4 refMatrix = render.transform.localToWorldMatrix * Matrix4x4.Scale(Vector3.one * render.radius);
        for (int i = -copyNumber; i <= copyNumber; i++)
        {
            for (int j = -copyNumber; j <= copyNumber; j++)
            {
                // Checkerboard parity decides which quarter-turn copies are mirrored; C#'s % keeps
                // the sign, so (−1+0)%2 is −1 (odd) and (−1,−1) gives 0 (even).
                bool gap1 = (i + j) % 2 == 0;
                Matrix4x4[] matrix = new Matrix4x4[4]{
                    Matrix4x4.Translate(new Vector3(i, 0f, j) * 2f * render.radius) * Matrix4x4.Scale(new Vector3(gap1 ? 1 : (-1), 1f, 1f)),
                    Matrix4x4.Translate(new Vector3(i, 0f, j) * 2f * render.radius) * Matrix4x4.Rotate(Quaternion.Euler(0f, 90f, 0f)) * Matrix4x4.Scale(new Vector3(gap1 ? (-1) : 1,1f,1f)),
                    Matrix4x4.Translate(new Vector3(i, 0f, j) * 2f * render.radius) * Matrix4x4.Rotate(Quaternion.Euler(0f, 180f, 0f)) * Matrix4x4.Scale(new Vector3(gap1 ? 1 : (-1), 1f, 1f)),
                    Matrix4x4.Translate(new Vector3(i, 0f, j) * 2f * render.radius) * Matrix4x4.Rotate(Quaternion.Euler(0f, 270f, 0f)) * Matrix4x4.Scale(new Vector3(gap1 ? (-1) : 1, 1f, 1f)) };
                MaterialPropertyBlock mpb = new MaterialPropertyBlock();
                for (int n = 0; n < matrix.Length; n++)
                {
                    Matrix4x4 newMatrix = render.transform.localToWorldMatrix * matrix[n];
                    if (newMatrix.m00 * newMatrix.m11 * newMatrix.m22 < 0f)
                    {
                        matricesFlip[matricesFlipCount] = newMatrix * render.transform.worldToLocalMatrix * base.transform.localToWorldMatrix;
                        matricesFlipCount++;
                    }
                    else
                    {
                        matrices[matricesCount] = newMatrix * render.transform.worldToLocalMatrix * base.transform.localToWorldMatrix;
                        matricesCount++;
                    }
                }
            }
        }
        for (int i = 0; i < materials.Length; i++)
        {
            MaterialPropertyBlock mpb = new MaterialPropertyBlock();
            mpb.SetColor("_Color", render.color1);
            mpb.SetMatrix("_RefMatrix", refMatrix.inverse * base.transform.localToWorldMatrix);
            Graphics.DrawMeshInstanced(meshFilter.sharedMesh, i, materials[i], matrices, matricesCount, mpb, shadowCasting, receiveShadows: true, base.gameObject.layer);
        }
        for (int i = 0; i < materialsFlip.Length; i++)
        {
            MaterialPropertyBlock mpbFlip = new MaterialPropertyBlock();
            mpbFlip.SetColor("_Color", render.color2);
            mpbFlip.SetMatrix("_RefMatrix", refMatrix.inverse * base.transform.localToWorldMatrix);
            Graphics.DrawMeshInstanced(meshFilter.sharedMesh, i, materialsFlip[i], matricesFlip, matricesFlipCount, mpbFlip, shadowCasting, receiveShadows: true, base.gameObject.layer);
        }
    }
}
