/*
 * Deals 10 damage to the linked Health on particle collisions, at most once per two wall-clock
 * seconds, then has the FriendlyNpcController on that Health's object update its skin tone.
 */
using System;
using UnityEngine;

public class ParticleDamageHandler : MonoBehaviour
{
    public Health health;
    private float timeBetweenParticleEffectDamage = 2;
    private int damagePerParticleEffectHit = 10;
    private DateTime lastTimeParticleHit;

    private void Awake()
    {
        lastTimeParticleHit = DateTime.Now;
    }

    void OnParticleCollision(GameObject other)
    {
        if ((DateTime.Now - lastTimeParticleHit).TotalSeconds > timeBetweenParticleEffectDamage)
        {
            health.Damage(damagePerParticleEffectHit);
            lastTimeParticleHit = DateTime.Now;
            health.gameObject.GetComponent<FriendlyNpcController>().SetSkinTone();
        }
    }
    
}
