/*
 * Grows and shrinks the explosion over lifespan seconds following scaleCurve with a sine wobble.
 * It scrolls the fire texture and destroys itself at the end of its lifespan or on end_game.
 * During the first damageTime seconds, it tests each position alternative of the player's hit
 * capsule against a flat circle of damageRadius, and stops testing after the frame in which a hit
 * lands.
 */
using UnityEngine;

public class HolyHandGrenadeExplosion : MonoBehaviour
{
    public RepeatRenderer fireRenderer;

    public float offsetSpeed = 2f;
    public float lifespan = 2f;

    public AnimationCurve scaleCurve;
    public Vector2 vibrate;

    public float damageRadius = 10f;
    public float damageTime = 1f;
    private float timer;
    private bool damagedOnce;

    private void OnEnable()
    {
        // A fresh property block is made each time the object is enabled; Update writes the
        // texture offset into it.
        fireRenderer.materialPropertyBlock = new MaterialPropertyBlock();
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

    private void Update()
    {
        if (!damagedOnce)
        {
            if (timer < damageTime)
            {
                PlayerCharacter player = GameMain.instance.player;
                var hitter = player.GetComponent<RepeatHitCapsule>();
                foreach (Vector3 p in RepeatMath.GetPositionAlternatives(RepeatMath.GetPositionInReal(hitter.transform.position)))

                {
                    Vector3 direction = p - transform.position;
                    direction.y = 0f;
                    // Distance is measured on the ground plane and includes the capsule radius, so
                    // at the default radius a capsule of radius 0.5 is hit within 10.5 units.
                    if (direction.magnitude < damageRadius + hitter.radius)
                    {
                        var hittable = hitter.GetComponent<IHittable>();
                        HitEvent hitEvent = new HitEvent();
                        // Points from the explosion centre toward the hit copy of the player.
                        hitEvent.direction = direction.normalized;
                        hittable.OnHit(hitEvent);
                        damagedOnce = true;
                    }
                }
            }
        }
        // vibrate.x is the wobble amplitude and vibrate.y the wobble rate per second; (0.1, 5)
        // swings the scale by ±10% five times a second.
        transform.localScale = scaleCurve.Evaluate(timer / lifespan) * Vector3.one * (1f + vibrate.x * Mathf.Sin(Time.time * vibrate.y * Mathf.PI * 2f));
        // Tiles the texture 2×2 and scrolls its vertical offset by offsetSpeed per second.
        fireRenderer.materialPropertyBlock.SetVector("_MainTex_ST", new Vector4(2f, 2f, 0f, offsetSpeed * Time.time));
        this.timer += Time.deltaTime;
        // The timer also drives the scale curve, so the explosion is removed once the curve's
        // input passes 1.
        if (timer > lifespan)
        {
            Destroy(gameObject);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, damageRadius);
    }
}
