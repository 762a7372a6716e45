/*
 * An area attack that may broadcast one AttractSource at its position to humans, zombies or both
 * when it spawns, then starts self-destructing. While it is alive, every trigger it touches is
 * pushed away and handed its payload.
 */
using UnityEngine;

public class BlastAttacker : Attacker
{
    public bool humansAttract = false;
    public bool zombiesAttract = false;
    public float attractRadius = 0f;
    public float attractDuration = 0f;

    void Start()
    {
        // A radius of zero or less disables the attract broadcast entirely.
        if (attractRadius > 0)
        {
            LevelSystemManager LSM = FindObjectOfType<LevelSystemManager>();
            AttractSource attractSource = new AttractSource(gameObject.transform.position, attractRadius, attractDuration);
            if (humansAttract)
            {
                LSM.attacker.DispatchHumanAttractSource(attractSource);
            }
            if (zombiesAttract)
            {
                LSM.attacker.DispatchZombieAttractSource(attractSource);
            }
        }

        BeginSelfDestruct();
    }

    protected override void OnTriggerEnter(Collider other)
    {
        if (knockbackForce != 0)
        {
            Rigidbody rigidbody = other.gameObject.GetComponent<Rigidbody>();
            if (rigidbody)
            {
                // Not normalized: a target 3 units away with knockbackForce 2 gets a velocity
                // change of 6, so farther targets are pushed harder.
                var dir = (other.gameObject.transform.position - gameObject.transform.position) * knockbackForce;
                rigidbody.AddForceAtPosition(dir, gameObject.transform.position, ForceMode.VelocityChange);
            }
        }

        other.gameObject.GetComponent<Health>()?.DeliverPayload(this, other.gameObject.layer);
    }
}
