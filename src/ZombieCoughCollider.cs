/*
 * Damages the parent Health when particles hit this object, at most once per
 * timeBetweenParticleEffectDamage seconds, measured on the wall clock.
 */
using UnityEngine;

public class ZombieCoughCollider : MonoBehaviour
{
    public float timeBetweenParticleEffectDamage = 2;
    public int damagePerParticleEffectHit = 10;

    private System.DateTime lastTimeParticleHit;
    public Health health;

    void Awake()
    {
        // Starting the timer here means no particle damage lands during the first interval after
        // Awake.
        lastTimeParticleHit = System.DateTime.Now;
        health = GetComponentInParent<Health>();
    }

    void OnParticleCollision(GameObject other)
    {
        // The comparison is strict, so with an interval of 2 a hit exactly 2 seconds after the
        // last one does nothing.
        if((System.DateTime.Now - lastTimeParticleHit).TotalSeconds > timeBetweenParticleEffectDamage)
        {
            health.Damage(damagePerParticleEffectHit);
            lastTimeParticleHit = System.DateTime.Now;
        }
    }


}
