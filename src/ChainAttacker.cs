/*
 * A tumbling projectile that knocks back and damages whatever it touches. On its first contact it
 * spawns an optional BlastAttacker and BlastEffect at its position, then starts to self-destruct.
 */
using UnityEngine;

public class ChainAttacker : Attacker
{
    public BlastAttacker blastAttacker;
    public BlastEffect blastEffect;
    public float rotationDegsPerSec;
    public bool matchBlastEffectRotation;

    private bool hasCollided = false;

    void Start()
    {
        Rigidbody rb = gameObject.GetComponent<Rigidbody>();
        if (rb)
        {
            // Random axis in the XY plane with non-negative parts; the rate is converted from
            // degrees to radians per second. If both picks are zero the normalized axis is zero
            // and it does not spin.
            var axis = new Vector3(Random.Range(0f, 1f), Random.Range(0f, 1f), 0f);
            rb.angularVelocity = axis.normalized * (rotationDegsPerSec * Mathf.Deg2Rad);
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        if (knockbackForce != 0)
        {
            Rigidbody rigidbody = other.gameObject.GetComponent<Rigidbody>();
            if (rigidbody)
            {
                var dir = gameObject.transform.forward * knockbackForce;
                rigidbody.AddForceAtPosition(dir, gameObject.transform.position, ForceMode.VelocityChange);
            }
        }

        other.gameObject.GetComponent<Health>()?.DeliverPayload(this, other.gameObject.layer);

        // Stops later triggers before destruction from spawning more blasts; those triggers still
        // get the knockback and payload above.
        if (!hasCollided)
        {
            hasCollided = true;
            SpawnBlastAttacker();
            SpawnBlastEffect();
            BeginSelfDestruct();
        }
    }

    void SpawnBlastAttacker()
    {
        if (blastAttacker)
        {
            Instantiate(blastAttacker, gameObject.transform.position, Quaternion.identity);
        }
    }

    void SpawnBlastEffect()
    {
        if (blastEffect)
        {
            BlastEffect effect = Instantiate(blastEffect, transform.position, Quaternion.identity);
            if (matchBlastEffectRotation)
            {
                effect.SetInitialRotation(gameObject.transform.rotation);
            }
        }
    }


}
