/*
 * Wanders the object around centerPoint at the distance it started from. Each move rotates the
 * current offset about the world Y axis by a random angle, glides there in a straight line over
 * period seconds, then starts the next move.
 */
using System.Collections;
using UnityEngine;

public class CircleZoneWander : MonoBehaviour
{
    public MinMax angle;
    public float period = 4f;
    public Transform centerPoint;
    private float radius;

    private void Awake()
    {
        radius = Vector3.Distance(base.transform.position, centerPoint.position);
    }

    private void OnEnable()
    {
        StartCoroutine("Move");
    }

    private void OnDisable()
    {
        StopCoroutine("Move");
    }

    private IEnumerator Move()
    {
        Vector3 ori = base.transform.position;
        Vector3 target = Quaternion.Euler(0f, angle.Random(), 0f) * (base.transform.position - centerPoint.position);
        target = target.normalized * radius + centerPoint.position;
        for (float t = 0f; t < period; t += Time.deltaTime)
        {
            yield return null;
            base.transform.position = Vector3.Lerp(ori, target, t / period);
        }
        yield return null;
        base.transform.position = target;
        // Restarted by string name so that StopCoroutine("Move") in OnDisable can end the chain.
        StartCoroutine("Move");
    }
}
