/*
 * Pins a particle system to the point where the camera's forward ray meets a horizontal plane at
 * the system's starting height.
 */
using UnityEngine;

public class AshParticle : MonoBehaviour
{
    public new Camera camera;
    public ParticleSystem particleSystem;
    public Transform transformReference;
    private Vector3 cachePos;

    private void Awake()
    {
        cachePos = particleSystem.transform.position;
    }
    private void OnEnable()
    {
        EventManager.AddListener("hardcode_teleport", OnTeleportCheck);
    }
    private void OnDisable()
    {
        EventManager.RemoveListener("hardcode_teleport", OnTeleportCheck);
    }
    private void OnTeleportCheck(object data)
    {
        Vector3 pos = (Vector3)data;
        // Only the horizontal part of a teleport shift is added, so the plane height stays the
        // same.
        pos.y = 0f;
        cachePos += pos;
    }
    private void LateUpdate()
    {
        // Solves camera.y + forward.y·t = plane y along the forward ray; for example, camera y 10,
        // forward.y −0.5 and plane y 0 give t = 20 along forward.
        Vector3 offsetByPlayer = camera.transform.position - camera.transform.forward / camera.transform.forward.y * (camera.transform.position.y - cachePos.y);
        particleSystem.transform.position = offsetByPlayer;
    }
}
