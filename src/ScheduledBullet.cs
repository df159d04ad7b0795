/*
 * Bullet scripted as a sequence of steps run in FixedUpdate. Each tick applies the step's actions,
 * wraps the position with RepeatMath.GetPositionInReal, and checks kaleidoscope physics and
 * RepeatHitCapsule targets before advancing the step. Passing the last step or hitting something
 * disposes it through BulletSystem, and trigger contacts can dispose it too.
 */
using UnityEngine;

public class ScheduledBullet : Bullet
{
    [System.NonSerialized]
    public int stepIndex;
    /// <summary>
    /// Ticks spent in the current step, also used as the phase of the sine moves.
    /// </summary>
    [System.NonSerialized]
    public int stepFrame;
    public Step[] steps;
    public AudioClip hurtSFX;
    [System.NonSerialized]
    public Object sender;

    protected virtual void Awake()
    {
    }

    protected virtual void FixedUpdate()
    {
        Step step = steps[stepIndex];
        int valueIndex = 0;
        StepAction[] actions = step.actions;
        // Each action consumes the next entry of step.values, so values needs one vector per
        // action, in the same order.
        foreach (StepAction action in actions)
        {
            if (action == StepAction.LocalMove)
            {
                base.transform.position += base.transform.rotation * (step.values[valueIndex] * Time.fixedDeltaTime);
                valueIndex++;
                continue;
            }
            if (action == StepAction.WorldMove)
            {
                base.transform.position += step.values[valueIndex] * Time.fixedDeltaTime;
                valueIndex++;
                continue;
            }
            if (action == StepAction.Rotate)
            {
                // Euler degrees per second, applied about the bullet's local axes.
                base.transform.rotation = base.transform.rotation * Quaternion.Euler(step.values[valueIndex] * Time.fixedDeltaTime);
                valueIndex++;
                continue;
            }
            if (action == StepAction.LocalSineMove)
            {
                // x and z are speeds and y is the sine period in ticks: with 20, speed is full at
                // tick 5, zero at 10 and fully reversed at 15.
                Vector3 localSpeed = step.values[valueIndex];
                localSpeed.y = 0f;
                localSpeed *= Mathf.Sin(Mathf.PI * 2f * stepFrame / step.values[valueIndex].y);
                base.transform.position += base.transform.rotation * (localSpeed * Time.fixedDeltaTime);
                valueIndex++;
                continue;
            }
            if (action == StepAction.WorldSineMove)
            {
                Vector3 worldSpeed = step.values[valueIndex];
                worldSpeed.y = 0f;
                worldSpeed *= Mathf.Sin(Mathf.PI * 2f * stepFrame / step.values[valueIndex].y);
                base.transform.position += worldSpeed * Time.fixedDeltaTime;
                valueIndex++;
            }
        }
        base.transform.position = RepeatMath.GetPositionInReal(base.transform.position);
        if (KaleidoscopePhysics.HitTest(base.transform.position, cullLayer.value, 0.1f))
        {
            Die();
            return;
        }
        foreach (RepeatHitCapsule hit in RepeatHitCapsule.list)
        {
            // Only targets on the same up layer whose layer is in cullLayer are checked.
            if (hit.isUpLayer != isUpLayer || (cullLayer.value & (1 << hit.gameObject.layer)) == 0)
            {
                continue;
            }
            Vector3 distance = RepeatMath.GetPositionInReal(hit.transform.position);
            distance -= base.transform.position;
            distance.y = 0f;
            // Distance is compared on the horizontal plane only.
            if (!(distance.magnitude >= radius + hit.radius))
            {
                IHittable hittable = hit.GetComponent<IHittable>();
                HitEvent info = new HitEvent();
                info.direction = base.transform.forward;
                hittable.OnHit(info);
                Die();
                return;
            }
        }
        stepFrame++;
        // A step lasts frame+1 ticks: with frame 2, the ticks at stepFrame 0, 1 and 2 run before
        // the next step starts.
        if (stepFrame <= step.frame)
        {
            return;
        }
        stepIndex++;
        if (stepIndex >= steps.Length)
        {
            Die();
        }
        else
        {
            stepFrame = 0;
        }
    }

    protected virtual void Die()
    {
        BulletSystem.Dispose(this);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // Colliders on this bullet's own layer are ignored.
        if (other.gameObject.layer == base.gameObject.layer)
        {
            return;
        }
        bool destroy = false;
        IHittable hittable = other.GetComponentInParent<IHittable>();
        // A hittable lets the bullet survive unless OnHit returns DMG_SUCCESS, while any collider
        // without IHittable destroys it.
        if (hittable != null)
        {
            HitEvent info = new HitEvent();
            if (hittable.OnHit(info) == HitResult.DMG_SUCCESS)
            {
                destroy = true;
            }
        }
        else
        {
            destroy = true;
        }
        if (destroy)
        {
            BulletSystem.Dispose(this, dropItem: false);
        }
    }
}
