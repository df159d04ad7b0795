/*
 * Shared boss logic: it keeps the boss inside the original field while the kaleidoscope view is
 * active, subtracts rounded hit damage from hp, and switches phases by disabling every phase
 * component and enabling only the new one once GoPhaseProgress calls back.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

public class BossBase : CharacterBase, IHittable {
  public KaleidoscopeCapsuleCollider collider;
  public RepeatHitCapsule hitCollider;
  public float hp;
  public EnemyPhase[] phases;
  public int phase;
  public bool isDefeated;

  void Start() {
  }

  protected override void Update() {
    KaleidoscopeRender k = KaleidoscopeRender.instance;
    if (k == null || k.showOriginal || !k.isActiveAndEnabled) {
      // Returning here also skips base.Update, so the hit flash doesn't fade in that view.
      return;
    }
    // Move to the place in the original field.
    collider.MoveTo(transform.position = RepeatMath.GetPositionInReal(transform.position));
    base.Update();
  }
  
  public virtual int OnHit(HitEvent hitEvent) {
    if (!isActiveAndEnabled) {
      return 0;
    }
    // Damage is rounded first, so 0.4 counts as nothing and 1.6 removes 2 hp.
    if (Mathf.RoundToInt(hitEvent.damage) <= 0) {
      return 0;
    }
    emissiveProgress = 1;
    hp -= Mathf.RoundToInt(hitEvent.damage);
    return 1;
  }

  public void GoPhase(int newPhase) {
    phase = newPhase;
    if (newPhase >= 0) {
      // Only a non-negative phase resets hp to that phase's hpMax.
      hp = phases[phase].hpMax;
    }
    print("GoPhase " + newPhase + " " + hp);
    foreach (var p in phases) {
      p.enabled = false;
    }
    GoPhaseProgress(() => {
      phases[phase].enabled = true;
    });
  }

  protected virtual void GoPhaseProgress(Action onDone) {
    onDone();
  }
  
  public virtual void Defeat() {
    if (isDefeated) {
      return;
    }
    isDefeated = true;
    foreach (var p in phases) {
      p.enabled = false;
    }
    print("defeat");
  }
}
