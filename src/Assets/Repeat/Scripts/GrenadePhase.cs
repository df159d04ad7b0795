/*
 * Runs a repeating boss attack cycle. The boss walks in a random heading, turns toward the nearest
 * copy of the player and plays the grenade animation on layer 1, waiting until it ends. It then
 * pauses and starts the cycle again by name. OnBite, OnBlow and OnThrow do nothing while the
 * component is disabled; otherwise they hide the pull and body props, launch a spinning pull
 * object and spawn a grenade aimed along the boss's facing. The pull field keeps the launched pull
 * so OnDisable can destroy it while stopping both coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrenadePhase : EnemyPhase
{
    private BossOliva boss;
    private PlayerCharacter player;

    public float moveSpeed = 10f;
    public float walkTime = 1f;
    public float waitTime = 0.5f;
    public float pullFlyTime = 1f;

    public HolyHandGrenade grenadeSource;
    public Transform pullSource;

    public Vector3 shootPoint;
    public Vector3 pullPoint;

    public AudioSource biteSFX;
    public AudioSource throwSFX;

    private void Awake()
    {
        boss = GetComponentInParent<BossOliva>();
        player = GameMain.instance.player;
    }

    private void OnEnable()
    {
        // Started by string name so that StopCoroutine with the same name in OnDisable can stop
        // this run and the copies it restarts.
        StartCoroutine("MoveAndShoot");
    }

    private void OnDisable()
    {
        StopCoroutine("MoveAndShoot");
        StopCoroutine("BlowPull");
        // A pull still in flight is destroyed here, because stopping BlowPull means it never
        // reaches its own Destroy.
        if (pull)
            Destroy(pull.gameObject);
    }

    private IEnumerator MoveAndShoot()
    {
        // Walk to random direction
        {
            Vector3 dir = Quaternion.Euler(0f, Random.Range(0, 360), 0f) * Vector3.forward;
            // Counts down frame time, so the walk lasts about walkTime seconds; with moveSpeed 10
            // and walkTime 1 the boss covers roughly 10 units.
            for (float time = walkTime; time > 0f; time -= Time.deltaTime)
            {
                boss.transform.forward = dir;
                boss.collider.MoveTo(boss.transform.position + dir * moveSpeed * Time.deltaTime);
                boss.animator.SetFloat("move", 1f);
                boss.animator.SetFloat("move h", 0f);
                yield return null;
            }
        }

        // Look at player
        Vector3 bossPosition = boss.transform.position;
        Vector3 playerPosition = boss.GetClosestPosition();
        Vector3 bossToPlayer = playerPosition - bossPosition;
        // Dropping the height keeps the boss level when the player floats above it.
        bossToPlayer.y = 0f;
        bossToPlayer.Normalize();
        boss.transform.forward = bossToPlayer;

        boss.animator.SetFloat("move", 0f);
        boss.animator.SetFloat("move h", 0f);
        boss.grenadeBody.SetActive(true);
        boss.grenadePull.SetActive(true);
        boss.animator.Play("grenade", 1);
        boss.FaceCamera();
        // One frame passes so the Play call takes effect before the clip name on layer 1 is
        // checked.
        yield return null;
        while (boss.animator.GetCurrentAnimatorClipInfo(1)[0].clip.name == "grenade")
        {
            yield return null;
        }
        {
            // The enumerator is advanced once per frame and this coroutine yields each time, so
            // the pause lasts as long as that enumerator keeps returning true.
            var wait = Misc.WaitSeconds(waitTime);
            while (wait.MoveNext())
                yield return null;
        }

        // A new copy of the cycle starts under the same name and this one then ends, so runs do
        // not stack.
        StartCoroutine("MoveAndShoot");
    }

    private Transform pull;
    private IEnumerator BlowPull()
    {
        Transform tr = pull = Instantiate(pullSource);
        tr.position = boss.transform.TransformPoint(pullPoint);
        tr.rotation = Random.rotation;
        Vector3 axis = Random.onUnitSphere;
        // The launch heading is the diagonal between the boss's local right and forward axes.
        Vector3 dir = boss.transform.TransformVector(new Vector3(1f, 0f, 1f)).normalized;
        for (float t = 0f; t < pullFlyTime; t += Time.deltaTime)
        {
            yield return null;
            // Moves 4 units per second through RepeatMath.GetPositionInReal; the height is
            // replaced on the next line.
            Vector3 p = RepeatMath.GetPositionInReal(tr.position + dir * 4f * Time.deltaTime);
            // At t=0 both sine terms cancel, so the height is pullPoint.y. It peaks about 0.29
            // higher at a quarter of pullFlyTime, is back at pullPoint.y at half, and ends about
            // 1.41 lower.
            p.y = pullPoint.y + Mathf.Sin((t / pullFlyTime + 0.25f) * Mathf.PI) - Mathf.Sin(Mathf.PI * 0.25f);
            tr.position = p;
            // Spins one full turn per second around a random axis.
            tr.rotation = Quaternion.AngleAxis(Time.deltaTime * 360f, axis) * tr.rotation;
        }
        Destroy(tr.gameObject);
    }

    public void OnBite()
    {
        if (!this.enabled)
            return;
        boss.grenadePull.SetActive(false);
        biteSFX.Play();
    }

    public void OnBlow()
    {
        if (!this.enabled)
            return;
        StartCoroutine("BlowPull");
    }

    public void OnThrow()
    {
        if (!this.enabled)
            return;
        throwSFX.Play();
        boss.grenadeBody.SetActive(false);
        HolyHandGrenade grenade = Instantiate(grenadeSource);
        // shootPoint is given in the boss's local space.
        grenade.transform.position = boss.transform.TransformPoint(shootPoint);
        // The target is measured from the world origin, the render radius along the boss's facing,
        // not from the boss's position.
        grenade.SetDestination(boss.transform.forward * KaleidoscopeRender.instance.radius);
    }
}
