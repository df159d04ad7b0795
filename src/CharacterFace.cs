/*
 * Swaps the face texture of one material slot by key, and an unknown key falls back to the first
 * face.
 */
using UnityEngine;

public class CharacterFace : MonoBehaviour {
  [System.Serializable]
  public class Face {
    public string key;
    public Texture2D texture;
  }
  
  public Face[] faces;
  public RepeatRendererBase renderer;
  public int materialIndex;
  
  Material material;
  
  void Awake() {
    // A per-character material copy keeps face changes off the shared asset.
    material = renderer.materials[materialIndex] = Material.Instantiate(renderer.materials[materialIndex]);
  }

  public void ChangeFace(string key) {
    Face face = null;
    foreach (var f in faces) {
      if (f.key == key) {
        face = f;
        break;
      }
    }
    if (face == null) face = faces[0];
    material.SetTexture("_MainTex", face.texture);
  }
}
