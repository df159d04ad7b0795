/*
 * Follows a single target with exponential damping, aiming at a point ahead of it and placing the
 * camera cameraDistance back along a fixed angle, plus a shake offset. Teleport events shift the
 * follow point so the jump isn't smoothed, and with zero or several targets the camera holds
 * still.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameCameraControl : MonoBehaviour {
  public Transform[] targets;
  public float damping = 1;
  public float characterForward = 5;
  public float cameraDistance = 20;
  public Vector3 angle;
  Vector3 targetPoint;
  public Vector3 shake;
  Vector3 tweenOffset;

  void OnEnable() {
    EventManager.AddListener("hardcode_teleport", OnTeleportCheck);
  }
  
  void OnDisable() {
    EventManager.RemoveListener("hardcode_teleport", OnTeleportCheck);
  }

  void OnTeleportCheck(object data) {
    targetPoint += (Vector3)data;
  }
  
  void LateUpdate() {
    if (targets.Length <= 1) {
      if (targets.Length == 1) {
        // Frame-rate independent smoothing: with damping 1 at 60 fps, p is about 0.0165, the share
        // of the remaining gap closed this frame.
        float p = 1 - Mathf.Exp(-damping * Time.deltaTime);
        targetPoint = Vector3.Lerp(targetPoint, targets[0].position + tweenOffset + targets[0].forward * characterForward, p);
        transform.rotation = Quaternion.Euler(angle);
        transform.position = targetPoint - transform.forward * cameraDistance + transform.rotation * shake;
        if (Time.timeScale > 0.1f) {
          // Flipping and shrinking the shake makes it oscillate and die out, and this is skipped
          // while time is nearly paused.
          shake = -shake * (1 - p);
        }
      }
    }
  }
  
  public void InstantMove() {
    targetPoint = targets[0].position + targets[0].forward * characterForward;
    transform.rotation = Quaternion.Euler(angle);
    transform.position = targetPoint - transform.forward * cameraDistance;
  }
  
  public void TweenToTarget(Transform newTarget) {
    StartCoroutine(DoTweenToTargets(new Transform[] { newTarget }));
  }

  public void TweenToTargets(Transform[] newTargets) {
    StartCoroutine(DoTweenToTargets(newTargets));
  }
  
  IEnumerator DoTweenToTargets(Transform[] newTargets) {
    targets = newTargets;
    
    yield return null;
  }
}
