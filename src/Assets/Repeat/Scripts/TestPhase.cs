/*
 * Keeps the boss standing still and turned toward the player's actual position every frame. When
 * gizmos draw, it marks each position that RepeatMath.GetPositionAlternatives returns for the
 * player with a yellow wire sphere.
 */
using UnityEngine;

public class TestPhase : EnemyPhase
{
    private BossOliva boss;
    private PlayerCharacter player;

    private void Awake()
    {
        boss = GetComponentInParent<BossOliva>();
        player = GameMain.instance.player;
    }

    private void Update()
    {
        Vector3 bossPosition = boss.transform.position;
        Vector3 playerPosition = player.transform.position;
        float minimumDistance = float.MaxValue;
        foreach (var pos in RepeatMath.GetPositionAlternatives(player.transform.position))
        {
            float d = Vector3.Distance(bossPosition, pos);
            if (minimumDistance > d)
                minimumDistance = d;
        }
        Vector3 bossToPlayer = playerPosition - bossPosition;
        bossToPlayer.y = 0f;
        // Uses the raw player position rather than an alternative, without normalizing the
        // direction.
        boss.transform.forward = bossToPlayer;
        boss.animator.SetFloat("move", 0f);
        boss.animator.SetFloat("move h", 0f);
    }

    private void OnDrawGizmos()
    {
        PlayerCharacter player = GameMain.instance.player;
        Gizmos.color = Color.yellow;
        foreach (var pos in RepeatMath.GetPositionAlternatives(player.transform.position))
        {
            Gizmos.DrawWireSphere(pos, 1f);
        }
    }
}
