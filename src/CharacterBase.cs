/*
 * Base for characters. Each frame it fades a hit flash by writing a scaled emissive colour into
 * every repeat renderer's property block, and after animation it tilts the animator's transform
 * 40% of the way toward the camera's up.
 */
using UnityEngine;

public class CharacterBase : MonoBehaviour {
  public Color hitEmissive = Color.gray;
  protected RepeatRendererBase[] renderers;
  protected float emissiveProgress;
  public Animator animator;
  
  protected virtual void Awake() {
    renderers = animator.GetComponentsInChildren<RepeatRendererBase>();
  }

  protected virtual void Update() {
    if (emissiveProgress > 0) {
      // Falls by 10 per second, so a flash set to 1 is gone after 0.1 seconds, and it can end just
      // below zero.
      emissiveProgress -= Time.deltaTime / 0.1f;
    }
    foreach (var r in renderers) {
      if (r.materialPropertyBlock == null) {
        r.materialPropertyBlock = new MaterialPropertyBlock();
      }
      r.materialPropertyBlock.SetColor("_Emissive", hitEmissive * emissiveProgress);
    }
  }

  protected virtual void LateUpdate() {
    if (animator && Camera.main) {
      animator.transform.rotation = Quaternion.Lerp(
        Quaternion.identity,
        Quaternion.FromToRotation(Vector3.up, Camera.main.transform.up),
        0.4f) * transform.rotation;
    }
  }

  public void LeanToCamera() {
    if (Camera.main) {
    animator.transform.localEulerAngles = new Vector3(0, 0, 0);
    animator.transform.rotation = Quaternion.Lerp(
      Quaternion.identity,
      Quaternion.FromToRotation(Vector3.up, Camera.main.transform.up),
      0.4f) * transform.rotation;
    }
  }
  
  protected virtual void OnDisable() {
  }
}
