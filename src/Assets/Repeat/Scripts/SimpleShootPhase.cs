/*
 * Runs a repeating boss cycle. With 70% chance the boss glances in a random direction for half a
 * second, then with 40% chance glances once more. It walks in a random heading for walkTime, faces
 * the nearest copy of the player and fires a fan of bulletNumber bullets spread over deflectRange
 * degrees. After waitTime it starts itself again by name, and OnDisable stops it by that name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleShootPhase : EnemyPhase
{
    private BossOliva boss;
    private PlayerCharacter player;

    public float moveSpeed = 10f;
    public float deflectRange = 20f;
    public float walkTime = 1f;
    public float waitTime = 1f;
    public int bulletNumber = 4;

    public AudioSource shootSFX;

    public ScheduledBullet bulletSource;
    public Vector3 shootPoint;

    private void Awake()
    {
        boss = GetComponentInParent<BossOliva>();
        player = GameMain.instance.player;
    }

    private void OnEnable()
    {
        StartCoroutine("MoveAndShoot");
    }

    private void OnDisable()
    {
        StopCoroutine("MoveAndShoot");
    }

    private IEnumerator MoveAndShoot()
    {
        // The second glance happens with an overall chance of 0.7 × 0.4 = 0.28.
        if (Random.value < 0.7f)
        {
            boss.transform.forward = Quaternion.Euler(0f, Random.value * 360f, 0f) * Vector3.forward;
            yield return new WaitForSeconds(0.5f);

            if (Random.value < 0.4f)
            {
                boss.transform.forward = Quaternion.Euler(0f, Random.value * 360f, 0f) * Vector3.forward;
                yield return new WaitForSeconds(0.5f);
            }
        }
        // Walk to random direction
        {
            Vector3 dir = Quaternion.Euler(0f, Random.Range(0, 360), 0f) * Vector3.forward;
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
        boss.animator.SetFloat("move", 0f);
        boss.animator.SetFloat("move h", 0f);
        Vector3 bossPosition = boss.transform.position;
        Vector3 playerPosition = boss.GetClosestPosition();
        Vector3 bossToPlayer = playerPosition - bossPosition;
        bossToPlayer.y = 0f;
        bossToPlayer.Normalize();
        boss.transform.forward = bossToPlayer;
        yield return null;

        // Deflect
        if (shootSFX)
            shootSFX.Play();
        for (int i = 0; i < bulletNumber; i++)
        {
            boss.animator.Play("shoot", 1);
            // The spawn point is 0.5 up and 1.2 ahead in the boss's local space; all bullets spawn
            // in the same frame.
            Bullet bullet = BulletSystem.Shoot(bulletSource, boss.transform.TransformPoint(new Vector3(0f, 0.5f, 1.2f)));
            // Angles run from -deflectRange/2 in equal steps; with 4 bullets and range 20 they are
            // -10, -5, 0 and 5 degrees.
            bullet.transform.forward = Quaternion.Euler(0f, (i * 1f / bulletNumber - 0.5f) * deflectRange, 0f) * bossToPlayer;
        }

        {
            var wait = Misc.WaitSeconds(waitTime);
            while (wait.MoveNext())
                yield return null;
        }

        // A fresh copy of the cycle starts by name and this run ends.
        StartCoroutine("MoveAndShoot");
    }
}
