/*
 * Draws the attached mesh many times to tile a kaleidoscope pattern, and also runs in the editor.
 * Each Update reads the shared KaleidoscopeRender and KaleidoscopeViewer instances and picks a
 * square grid (90 degrees) or a hexagonal grid (60 degrees). Each cell is drawn as rotated copies
 * that are mirrored on x in alternate copies. For each copy, the inverse of its placement matrix
 * is sent to the shader as _MaskMatrix, and mirrored copies use duplicate materials with a
 * different _CullMode.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class KaleidoscopeRenderer : MonoBehaviour
{
    MeshFilter meshFilter;
    public Material[] materials;
    Material[] materialsFlip;

    KaleidoscopeRender render;
    KaleidoscopeViewer viewer;

    void CheckMaterial()
    {
        // Instantiate gives separate copies, so setting _CullMode leaves the shared assets
        // unchanged; this runs on the first Update because materialsFlip starts null.
        materialsFlip = new Material[materials.Length];
        for (int i = 0; i < materials.Length; i++)
        {
            materialsFlip[i] = Instantiate(materials[i]);
            materialsFlip[i].SetInt("_CullMode", 1);
        }
    }

    private void Update()
    {
        if (materialsFlip == null) CheckMaterial();

        if (meshFilter == null)
            meshFilter = GetComponent<MeshFilter>();

        this.render = KaleidoscopeRender.instance;
        this.viewer = KaleidoscopeViewer.instance;

        if (render == null) return;

        if (render.patternType == KaleidoscopeRender.PatternType.Degree90)
            Update90();

        if (render.patternType == KaleidoscopeRender.PatternType.Degree60)
            Update60();
    }

    void Update60()
    {
        int loop = viewer.copyNumber;
        // Row i holds 2*loop - |i| + 1 cells, which builds a hexagon of cells; for loop = 1 the
        // rows hold 2, 3 and 2 cells.
        for (int i = -loop; i <= loop; i++)
            for (int j = 0; j < loop * 2 - Mathf.Abs(i) + 1; j++)
            {
                float x = i * Mathf.Cos(30f * Mathf.Deg2Rad);
                // Rows are cos 30° apart in x and are shifted by half a cell per |i|, so that
                // cells interleave; with loop 1, row 0 starts at y = -1 and row 1 at y = -0.5.
                float y = j - loop / 2f + (Mathf.Abs(i) - loop) * 0.5f;

                bool flip = true;
                var matrices = new Matrix4x4[]{
                Matrix4x4.Translate(new Vector3(x, 0, y) * 2 * render.radius)*Matrix4x4.Scale(new Vector3(flip?1:-1,1,1)),
                Matrix4x4.Translate(new Vector3(x, 0, y) * 2 * render.radius)*Matrix4x4.Rotate(Quaternion.Euler(0,60,0))*Matrix4x4.Scale(new Vector3(flip?-1:1,1,1)),
                Matrix4x4.Translate(new Vector3(x, 0, y) * 2 * render.radius)*Matrix4x4.Rotate(Quaternion.Euler(0,120,0))*Matrix4x4.Scale(new Vector3(flip?1:-1,1,1)),
                Matrix4x4.Translate(new Vector3(x, 0, y) * 2 * render.radius)*Matrix4x4.Rotate(Quaternion.Euler(0,180,0))*Matrix4x4.Scale(new Vector3(flip?-1:1,1,1)),
                Matrix4x4.Translate(new Vector3(x, 0, y) * 2 * render.radius)*Matrix4x4.Rotate(Quaternion.Euler(0,240,0))*Matrix4x4.Scale(new Vector3(flip?1:-1,1,1)),
                Matrix4x4.Translate(new Vector3(x, 0, y) * 2 * render.radius)*Matrix4x4.Rotate(Quaternion.Euler(0,300,0))*Matrix4x4.Scale(new Vector3(flip?-1:1,1,1)),
            };

                // This scales x by tan 30° and all axes by radius, so the inverted mask maps a
                // copy back into a frame where radius is 1.
                var fix = Matrix4x4.Scale(new Vector3(Mathf.Tan(30f * Mathf.Deg2Rad), 1, 1) * render.radius);
                var pros = new MaterialPropertyBlock();

                for (int k = 0; k < matrices.Length; k++)
                {
                    var mat2 = (matrices[k] * fix);
                    var mat = mat2.inverse;

                    // The sign of the inverse's diagonal product picks the material set and
                    // colour; for example, an unrotated copy mirrored on x has a negative m00, so
                    // it gets materialsFlip and color2.
                    Material[] setting = mat.m00 * mat.m11 * mat.m22 > 0 ? materials : materialsFlip;

                    pros.SetMatrix("_MaskMatrix", mat);
                    pros.SetColor("_Color", (mat.m00 * mat.m11 * mat.m22 > 0) ? render.color1 : render.color2);

                    var s = mat.lossyScale;
                    GL.invertCulling = Mathf.Sign(s.x * s.y * s.z) < 0;
                    for (int l = 0; l < materials.Length; l++)
                        Graphics.DrawMesh(meshFilter.sharedMesh, matrices[k] * transform.localToWorldMatrix, setting[l], gameObject.layer, null, l, pros);
                }
            }
        // invertCulling is set for each copy, so it is cleared once all cells are done.
        GL.invertCulling = false;
    }

    void Update90()
    {
        int loop = viewer.copyNumber;
        // This covers (2*loop+1)^2 cells with four copies at 90° steps; loop 2 gives 25 cells and
        // 100 copies per submesh.
        for (int i = -loop; i <= loop; i++)
            for (int j = -loop; j <= loop; j++)
            {
                // The checkerboard parity makes neighbouring cells mirror opposite copies; for a
                // negative odd sum, C# % gives -1, which still counts as odd.
                bool flip = (i + j) % 2 == 0;
                var matrices = new Matrix4x4[]{
                Matrix4x4.Translate(new Vector3(i, 0, j) * 2 * render.radius)*Matrix4x4.Scale(new Vector3(flip?1:-1,1,1)),
                Matrix4x4.Translate(new Vector3(i, 0, j) * 2 * render.radius)*Matrix4x4.Rotate(Quaternion.Euler(0,90,0))*Matrix4x4.Scale(new Vector3(flip?-1:1,1,1)),
                Matrix4x4.Translate(new Vector3(i, 0, j) * 2 * render.radius)*Matrix4x4.Rotate(Quaternion.Euler(0,180,0))*Matrix4x4.Scale(new Vector3(flip?1:-1,1,1)),
                Matrix4x4.Translate(new Vector3(i, 0, j) * 2 * render.radius)*Matrix4x4.Rotate(Quaternion.Euler(0,270,0))*Matrix4x4.Scale(new Vector3(flip?-1:1,1,1)),
            };

                var pros = new MaterialPropertyBlock();
                for (int k = 0; k < matrices.Length; k++)
                {
                    var mat2 = (matrices[k] * Matrix4x4.Scale(Vector3.one * render.radius));
                    var mat = mat2.inverse;

                    Material[] setting = mat.m00 * mat.m11 * mat.m22 > 0 ? materials : materialsFlip;

                    pros.SetMatrix("_MaskMatrix", mat);
                    pros.SetColor("_Color", (mat.m00 * mat.m11 * mat.m22 > 0) ? Color.white : Color.gray);

                    for (int l = 0; l < materials.Length; l++)
                        Graphics.DrawMesh(meshFilter.sharedMesh, matrices[k] * transform.localToWorldMatrix, setting[l], gameObject.layer, null, l, pros);
                }
            }
    }
}
