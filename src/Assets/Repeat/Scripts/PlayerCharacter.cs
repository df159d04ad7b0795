/*
 * Simulates the player character. Each frame it combines the planar move input with a vertical
 * push from the jump flag and moves the capsule collider within heights 0 to 2. It spends MP while
 * floating and restores it otherwise. After moving, the position is passed through
 * RepeatMath.GetPositionInReal, and a jump of more than 0.1 is broadcast as hardcode_teleport.
 * Move, Look, the weapon calls and SuperSkill are ignored once hp reaches 0, but Jump is not.
 * OnHit subtracts damage, grants blinking invincibility and runs a hurt or death coroutine stored
 * in animatorOverride, which suspends the camera lean in LateUpdate while set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCharacter : CharacterBase, IHittable
{
    /// <summary>
    /// Planar input with a length of at most 1, set by Move.
    /// </summary>
    public Vector3 move { get; private set; }
    public bool onFloor { get; private set; }
    private bool jump;

    public PlayerWeapon weapon1;
    public PlayerWeapon weapon2;

    public int hpMax;
    public int mpMax;
    public KaleidoscopeCapsuleCollider collider;
    public RepeatHitCapsule hitCollider;
    public CharacterFace face;
    public AudioSource dieSFX;
    public AudioSource hurtSFX;

    public float speed = 10f;
    public float speedVertical = 10f;

    /// <summary>
    /// Seconds to regain one MP point; MP grows by deltaTime/mpRecoverTime, so 5 gives 0.2 MP per
    /// second.
    /// </summary>
    public float mpRecoverTime = 5f;

    public int hp { get; private set; }
    public float mp { get; private set; }
    /// <summary>
    /// Seconds of invincibility left, counted down in Update.
    /// </summary>
    public float invincible { get; private set; }
    /// <summary>
    /// Prevents HP loss only when running in the editor.
    /// </summary>
    public bool undead;

    /// <summary>
    /// MP spent per second while floating; with cost 1 and mpMax 10, a full bar floats for 10
    /// seconds.
    /// </summary>
    public float mpFloatCost;
    /// <summary>
    /// Non-null while a hurt or death coroutine controls the model rotation.
    /// </summary>
    private Coroutine animatorOverride;

    protected override void Awake()
    {
        base.Awake();
        hp = hpMax;
        mp = mpMax;
    }

    protected override void Update()
    {
        base.Update();
        // A dead player neither moves nor updates the blink state.
        if (hp <= 0)
            return;
        Vector3 velocity = move * speed;
        if (jump)
        {
            // With MP exhausted, holding jump no longer lifts and the player sinks, but MP also
            // does not recover until the key is released.
            if (mp <= 0f)
                velocity += Vector3.down * speedVertical;
            else
            {
                velocity += Vector3.up * speedVertical;
                mp = Mathf.Clamp(mp - Time.deltaTime * mpFloatCost, 0f, mpMax);
            }
        }
        else
        {
            velocity += Vector3.down * speedVertical;
            mp = Mathf.Clamp(mp + Time.deltaTime / mpRecoverTime, 0f, mpMax);
        }
        Vector3 position = transform.position;
        position += velocity * Time.deltaTime;
        // The floor and ceiling are hard clamps at 0 and 2.
        position.y = Mathf.Clamp(position.y, 0f, 2f);

        // When MoveTo returns false and the input is near zero, the animator gets move -1.
        // Otherwise it gets the input projected onto the facing and the right axis.
        if (!collider.MoveTo(position) && Mathf.Abs(move.x) < 0.1f && Mathf.Abs(move.z) < 0.1f)
        {
            animator.SetFloat("move", -1f);
            animator.SetFloat("move h", 0f);
        }
        else
        {
            animator.SetFloat("move", Vector3.Dot(move, transform.forward));
            animator.SetFloat("move h", Vector3.Dot(move, transform.right));
        }

        Vector3 before = transform.position;
        // GetPositionInReal can shift the player elsewhere; a shift over 0.1 is treated as a
        // teleport and its offset is broadcast.
        transform.position = position = RepeatMath.GetPositionInReal(transform.position);

        if (Vector3.Distance(position, before) > 0.1f)
        {
            EventManager.Trigger("hardcode_teleport", position - before);
        }

        if (invincible > 0f)
        {
            foreach (RepeatRendererBase render in renderers)
            {
                // The renderers blink with a 0.4 s period: on for the first 0.2 s, off for the
                // rest.
                bool enableRenderer = (Time.time % 0.4) < 0.2;
                if (render.enabled != enableRenderer)
                    render.enabled = enableRenderer;
            }
            invincible -= Time.deltaTime;
        }
        else
        {
            foreach (RepeatRendererBase render in renderers)
            {
                if (!render.enabled)
                    render.enabled = true;
            }
        }
    }

    protected override void LateUpdate()
    {
        // Tilts the model 40% of the way from world up toward the camera's up, unless a hurt or
        // death coroutine owns the rotation.
        if (animatorOverride == null && Camera.main)
            animator.transform.rotation = Quaternion.Lerp(Quaternion.identity, Quaternion.FromToRotation(Vector3.up, Camera.main.transform.up), 0.4f) * transform.rotation;
    }

    public void Move(float x, float z)
    {
        if (hp <= 0)
            return;
        Vector3 newMove = move;
        newMove.x = x;
        newMove.z = z;
        // Diagonal input (1,1) has a length of about 1.41 and is scaled down to 1; shorter inputs
        // keep their length.
        if (newMove.magnitude > 1f)
            newMove.Normalize();
        move = newMove;
    }

    public void Look(float x, float z)
    {
        if (hp <= 0)
            return;
        // Only the horizontal direction is used for facing.
        transform.forward = new Vector3(x, 0f, z);
    }

    public void Jump(bool jump)
    {
        this.jump = jump;
    }

    public void Weapon1(bool trigger)
    {
        if (hp <= 0) return;
        if (weapon1 == null || !weapon1.isActiveAndEnabled) return;
        if (trigger)
            weapon1.KeyDown();
        else
            weapon1.KeyUp();
    }

    public void Weapon2(bool trigger)
    {
        if (hp <= 0) return;
        if (weapon2 == null || !weapon2.isActiveAndEnabled) return;
        if (trigger)
            weapon2.KeyDown();
        else
            weapon2.KeyUp();
    }

    public void SuperSkill(bool trigger)
    {
        if (hp <= 0) return;
        Debug.Log("WIP");
    }

    public int OnHit(HitEvent hitEvent)
    {
        // Returns 0 when the hit is ignored because the player is invincible or dead, and 1 when
        // it lands.
        if (invincible > 0)
            return 0;
        if (hp <= 0)
            return 0;
        this.emissiveProgress = 1f;
        if (!undead || !Application.isEditor)
        {
            // Damage is rounded to whole points, so 2.4 becomes 2.
            hp -= Mathf.RoundToInt(hitEvent.damage);
        }
        // Sent even when undead kept the HP unchanged.
        EventManager.Trigger("player_hp", this);
        if (hp <= 0)
        {
            if (dieSFX)
                dieSFX.Play();
            animatorOverride = StartCoroutine("DoDie");
        }
        else
        {
            GameMain.instance.cameraControl.shake = new Vector3(0f, 2f, 0f);
            // Three seconds of invincibility, during which Update blinks the renderers.
            invincible = 3f;
            if (hurtSFX)
                hurtSFX.Play();
            animatorOverride = StartCoroutine("DoHurt");
        }
        return 1;
    }

    public void Heal(int points)
    {
        hp += points;
        if (hp > hpMax)
            hp = hpMax;
    }

    public void ConsumeMP(float value)
    {
        mp = Mathf.Clamp(mp - value, 0f, mpMax);
    }

    private IEnumerator DoHurt()
    {
        animator.SetBool("lock hands", true);
        animator.Play("none", 1);
        animator.Play("panic");
        face.ChangeFace("hurt");
        animator.transform.localPosition = new Vector3(0f, 0.1f, 0f);
        for (float t = 0f; t < 1f; t += Time.deltaTime)
        {
            yield return null;
            Vector3 dir = Camera.main.transform.forward;
            dir.y = 0f;
            // Tilts the model 40 degrees to one side, with the side picked by whether the
            // remaining hp is even or odd.
            animator.transform.rotation = Quaternion.Lerp(Quaternion.identity, Quaternion.FromToRotation(Vector3.up, Camera.main.transform.up), 0.4f) * Quaternion.LookRotation(-dir) * Quaternion.Euler(0f, 0f, hp % 2 == 0 ? 40f : -40f);
        }
        animator.transform.localPosition = new Vector3(0f, 0f, 0f);
        animator.Play("idle");
        face.ChangeFace("normal");
        animator.SetBool("lock hands", false);
        // Clearing this hands the rotation back to LateUpdate.
        animatorOverride = null;
    }

    private IEnumerator DoDie()
    {
        Vector3 dir = Camera.main.transform.forward;
        dir.y = 0f;
        // Turns the model to face the camera, leaning with it like LateUpdate does.
        animator.transform.rotation = Quaternion.Lerp(Quaternion.identity, Quaternion.FromToRotation(Vector3.up, Camera.main.transform.up), 0.4f) * Quaternion.LookRotation(-dir);
        // Releases any held weapon triggers so they stop firing after death.
        if (weapon1)
            weapon1.KeyUp();
        if (weapon2)
            weapon2.KeyUp();
        jump = false;
        animator.SetBool("lock hands", true);
        animator.Play("none", 1);
        animator.Play("panic");
        face.ChangeFace("dead");
        for (float t = 0; t < 1f; t += Time.deltaTime)
        {
            yield return null;
            // The model hops, rising to 2 at t=0.5 and landing at t=1.
            animator.transform.localPosition = new Vector3(0f, 2f * Mathf.Sin(Mathf.PI * t), 0f);
        }
        // The final facing is 45 degrees around from the direction toward the camera.
        transform.forward = Quaternion.Euler(0f, 45f, 0f) * -dir;
        LeanToCamera();
        animator.Play("fell");
        yield return new WaitForSeconds(1f);
        // player_die is sent one second after the fall pose starts.
        EventManager.Trigger("player_die", this);
    }
}
