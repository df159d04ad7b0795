/*
 * Static helpers for setting a layer down a hierarchy and for a frame-by-frame timed wait.
 */
using System.Collections;
using UnityEngine;

public class Misc
{
    /// <summary>
    /// 递归组件设置层级
    /// </summary>
    public static void SetLayer(GameObject obj, int newLayer)
    {
        // The result includes obj's own Transform and inactive descendants, so the whole hierarchy
        // changes.
        Transform[] children = obj.GetComponentsInChildren<Transform>(includeInactive: true);
        foreach (Transform child in children)
        {
            child.gameObject.layer = newLayer;
        }
    }
    public static IEnumerator WaitSeconds(float duration)
    {
        // Yields one frame at a time until the summed deltaTime reaches duration; a duration of
        // zero or less finishes at once.
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            yield return null;
        }
    }
}
