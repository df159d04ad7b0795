using UnityEngine;

public class KaleidoscopeViewer : MonoBehaviour
{
    public static KaleidoscopeViewer instance;

    /// <summary>
    /// How many cells out the renderers draw.
    /// </summary>
    public int copyNumber = 2;

    private void Awake()
    {
        instance = this;
    }
}
