/*
 * Follows the target flat at y = 0.01, using the upper materials above height 1 and the lower ones
 * otherwise, then draws through the base renderer.
 */
using UnityEngine;

public class RepeatDumbShadow : RepeatRenderer
{
    public Transform target;

    public Material[] upperMaterials;
    public Material[] lowerMaterials;

    protected override void LateUpdate()
    {
        Vector3 pos = target.position;

        materials = pos.y > 1f ? upperMaterials : lowerMaterials;

        pos.y = 0.01f;
        transform.position = pos;

        base.LateUpdate();
    }
}
