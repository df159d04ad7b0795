/*
 * Runs a repeating boss cycle. The boss walks in a random heading, turns toward the nearest copy
 * of the player, plays the aim animation and fires one bullet chosen by the player's height. When
 * the player is above height 1, the boss first rises from 0 to 2 over jumpTime; otherwise it waits
 * the same time. After the shot and another jumpTime wait, a raised boss descends to the ground,
 * otherwise it waits again. The cycle then restarts itself by name, and OnDisable stops it by that
 * name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoveJumpBrustPhase : EnemyPhase
{
    private BossOliva boss;
    private PlayerCharacter player;

    public float moveSpeed = 10f;
    public float walkTime = 1f;
    public float jumpTime = 1f;

    public AudioSource drawSFX;
    public AudioSource shootSFX;
    public AudioSource jumpSFX;

    public ScheduledBullet bulletSourceUp;
    public ScheduledBullet bulletSourceDown;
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
        Vector3 bossPosition = boss.transform.position;
        Vector3 playerPosition = boss.GetClosestPosition();
        Vector3 bossToPlayer = playerPosition - bossPosition;
        bossToPlayer.y = 0f;
        bossToPlayer.Normalize();
        boss.transform.forward = bossToPlayer;

        boss.animator.SetFloat("move", 0f);
        boss.animator.SetFloat("move h", 0f);
        boss.animator.Play("aim", 1);
        drawSFX.Play();
        // Jump
        Vector3 position;
        // Height 1 splits the player's 0 to 2 range into low and high.
        if (player.transform.position.y > 1f)
        {
            jumpSFX.Play();
            position = boss.transform.position;
            Vector3 target = boss.transform.position;
            position.y = 0f;
            target.y = 2f;
            float time = 0f;
            while (time < jumpTime)
            {
                yield return null;
                // time/jumpTime runs from 0 toward 1; with jumpTime 1 and 0.25 s elapsed, the boss
                // is at height 0.5.
                boss.collider.MoveTo(Vector3.Lerp(position, target, time / jumpTime));
                time += Time.deltaTime;
            }
            yield return null;
            // The loop stops before the fraction reaches 1, so the final height of 2 is set here.
            boss.collider.MoveTo(target);
        }
        else
        {
            var wait = Misc.WaitSeconds(jumpTime);
            while (wait.MoveNext())
                yield return null;
        }

        boss.animator.Play("shoot", 1);
        drawSFX.Stop();
        shootSFX.Play();

        // The player's height is tested again at fire time, so a player who dropped after the boss
        // rose gets the low bullet. The spawn point is 0.5 up and 1.2 ahead in the boss's local
        // space.
        Bullet bullet = BulletSystem.Shoot(player.transform.position.y > 1f ? bulletSourceUp : bulletSourceDown, boss.transform.TransformPoint(new Vector3(0f, 0.5f, 1.2f)));
        bullet.transform.forward = boss.transform.forward;

        {
            var wait = Misc.WaitSeconds(jumpTime);
            while (wait.MoveNext())
                yield return null;
        }

        // Keyed on the boss's own height, so the descent runs only if the jump above happened.
        if (boss.transform.position.y > 1f)
        {
            Vector3 target = boss.transform.position;
            position = boss.transform.position;
            target.y = 2f;
            position.y = 0f;
            float time = 0f;
            while (time < jumpTime)
            {
                yield return null;
                // Lerping from target to position reverses the jump, taking the boss from height 2
                // down to 0.
                boss.collider.MoveTo(Vector3.Lerp(target, position, time / jumpTime));
                time += Time.deltaTime;
            }
            boss.collider.MoveTo(position);
            yield return null;
        }
        else
        {
            var wait = Misc.WaitSeconds(jumpTime);
            while (wait.MoveNext())
                yield return null;
        }

        // A fresh copy of the cycle starts by name and this run ends.
        StartCoroutine("MoveAndShoot");
    }
}
