/*
 * Holds the materials and optional property block that repeat renderers draw with.
 */
using UnityEngine;

public abstract class RepeatRendererBase : MonoBehaviour
{
    public Material[] materials;
    public MaterialPropertyBlock materialPropertyBlock;
}
