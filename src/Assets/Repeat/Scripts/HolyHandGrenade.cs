/*
 * Flies a thrown grenade toward a target over flyTime seconds while spinning its display. After a
 * one-second delay it flashes the screen white and spawns an explosion at ground level beneath it.
 * While enabled it listens for end_game and destroys itself when that event fires. The flight
 * starts only when SetDestination is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HolyHandGrenade : MonoBehaviour
{
    public float flyTime = 1f;
    public Transform display;
    public HolyHandGrenadeExplosion explosionSource;
    public AudioSource explosionSFX;

    private void OnEnable()
    {
        EventManager.AddListener("end_game", OnEnd);
    }

    private void OnEnd(object data)
    {
        Destroy(gameObject);
    }

    private void OnDisable()
    {
        EventManager.RemoveListener("end_game", OnEnd);
    }

    public void SetDestination(Vector3 position)
    {
        StartCoroutine(Progress(position));
    }

    private IEnumerator Progress(Vector3 position)
    {
        Vector3 axis = Random.onUnitSphere;
        // The velocity is the whole offset divided by flyTime with the height removed, so the
        // grenade keeps its launch height; a target 20 units away with flyTime 1 moves it 20 units
        // per second.
        Vector3 dir = (position - transform.position) / flyTime;
        display.transform.rotation = Random.rotation;
        dir.y = 0f;
        for (float t = 0f; t < flyTime; t += Time.deltaTime)
        {
            yield return null;
            Vector3 p = RepeatMath.GetPositionInReal(transform.position + dir * Time.deltaTime);
            transform.position = p;
            display.rotation = Quaternion.AngleAxis(Time.deltaTime * 360f, axis) * display.rotation;
        }
        // If the kaleidoscope renderer is off, the coroutine ends here and the grenade object
        // remains.
        if (!KaleidoscopeRender.instance.isActiveAndEnabled) yield break;
        // Detaching the sound lets it keep playing after the grenade is destroyed; it is removed
        // five seconds later.
        explosionSFX.transform.parent = null;
        explosionSFX.Play();
        Destroy(explosionSFX.gameObject, 5f);
        {
            var wait = Misc.WaitSeconds(1f);
            while (wait.MoveNext())
                yield return null;
        }
        ScreenColorCover.instance.Instant(Color.white);
        ScreenColorCover.instance.FadeIn(0.2f);
        HolyHandGrenadeExplosion explosion = Instantiate(explosionSource);
        Vector3 center = RepeatMath.GetPositionInReal(transform.position);
        center.y = 0f;
        explosion.transform.position = center;
        Destroy(gameObject);
    }
}
