/*
 * Weapon that spends main's MP to fire ScheduledBullets: one shot on a fresh press, then one every
 * period seconds while the key is held.
 */
using UnityEngine;

public class PlayerScheduledShooter : PlayerWeapon
{
    public Vector3 offset;
    public ScheduledBullet bullet;
    private float timer;
    public AudioSource[] shootSounds;
    public float mpCost;
    private float last;
    public float period = 0.5f;

    public override void KeyDown()
    {
        // keyDown is still false on a fresh press because base.KeyDown runs afterwards; MP must
        // exceed mpCost, not just equal it.
        if (!keyDown && main.mp > mpCost)
        {
            Shoot();
            timer = period;
        }
        base.KeyDown();
    }

    public override void KeyUp()
    {
        base.KeyUp();
    }

    private void Update()
    {
        // The timer resets even when MP is short, so the next attempt waits a full period; a
        // period of zero or less stops repeat fire.
        if (timer <= 0f && period > 0f)
        {
            if (keyDown)
            {
                if (main.mp > mpCost)
                {
                    Shoot();
                }
                timer = period;
            }
        }
        else
        {
            timer -= Time.deltaTime;
        }
    }

    private void Shoot()
    {
        last = Time.time;
        main.ConsumeMP(mpCost);
        if (!main.animator.GetBool("hold") && !main.animator.GetBool("lock hands"))
        {
            main.animator.Play("shoot");
        }
        shootSounds[Random.Range(0, shootSounds.Length)].Play();
        ScheduledBullet shootBullet = BulletSystem.Shoot(bullet, base.transform.TransformPoint(offset));
        shootBullet.transform.rotation = base.transform.rotation;
        shootBullet.sender = main;
    }
}
