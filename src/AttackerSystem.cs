/*
 * Spawns attack objects from prefabs and relays AI stimulus events. Each Fire/Lob method
 * instantiates an Attacker facing its direction, then either sets its Rigidbody velocity or starts
 * its self-destruct. LobProjectile gets its launch velocity from the level's ThrowingPhysics. The
 * Dispatch methods forward attract and flee sources to separate human and zombie subscribers, and
 * other objects such as BlastAttacker raise them.
 */
using UnityEngine;

public class AttackerSystem : MonoBehaviour, IAttackerSystem
{
    public Attacker playerPunchSelf;
    public Attacker playerPunch;
    public Attacker playerPistolBullet;
    public Attacker playerRifleBullet;
    public Attacker playerChemicalBullet;
    public Attacker playerGrenade;
    public Attacker playerShotgunBullet;
    public Attacker zombiePunchSelf;
    public Attacker zombiePunch;
    public Attacker playerPistolBulletMed;
    public Attacker playerRifleBulletMed;

    public MuzzleFlash muzzleFlashPrefab;

    private LevelSystemManager LSM;

    public event System.Action<AttractSource> onHumanAttractSource;
    public event System.Action<AttractSource> onZombieAttractSource;
    public event System.Action<FleeSource> onHumanFleeSource;
    public event System.Action<FleeSource> onZombieFleeSource;

    void Start()
    {
        // Looked up in Start, so LobProjectile depends on Start having run first.
        LSM = FindObjectOfType<LevelSystemManager>();
    }

    public void FireLinearProjectile(Attacker attackerPrefab, Vector3 position, Vector3 direction)
    {
        Attacker attacker = CreateAttacker(attackerPrefab, position, direction);
        Rigidbody rb = attacker.GetComponent<Rigidbody>();
        if (rb)
        {
            // The direction is not normalized here, so its length scales the speed: a direction of
            // length 2 with projectileSpeed 10 gives a speed of 20.
            rb.velocity = direction * attacker.projectileSpeed;
        }
    }

    public void LobProjectile(Attacker attackerPrefab, Vector3 position, Vector3 targetPos)
    {
        Vector3 velocity = LSM.throwingPhysics.InitialVelocityCalculationWithConstantHeight(position, targetPos);
        // A zero vector from the solver is treated as an unreachable target, and nothing is
        // spawned.
        if (velocity != Vector3.zero)
        {
            Attacker attacker = CreateAttacker(attackerPrefab, position, velocity);
            Rigidbody rb = attacker.GetComponent<Rigidbody>();
            if (rb)
            {
                rb.velocity = velocity;
            }
        }
        else
        {
            Debug.Log("out of range");
        }
    }

    public void FireMeleeContact(Attacker attackerPrefab, Vector3 position, Vector3 direction)
    {
        Attacker attacker = CreateAttacker(attackerPrefab, position, direction);
        // Melee hits get no velocity; the attacker stays where it was created until its
        // self-destruct removes it.
        attacker.BeginSelfDestruct();
    }

    /// <summary>
    /// Uses its muzzleFlashPrefab parameter, not the field of the same name.
    /// </summary>
    public void CreateMuzzleFlash(MuzzleFlash muzzleFlashPrefab, Vector3 position, Vector3 direction)
    {
        Quaternion rotation;
        rotation = new Quaternion();
        rotation.SetLookRotation(direction, Vector3.up);
        Instantiate(muzzleFlashPrefab, position, rotation);
    }

    public void DispatchHumanFleeSource(FleeSource fleeSource)
    {
        // Skipped when nothing is subscribed, so a dispatch with no listeners does nothing.
        if (onHumanFleeSource != null)
        {
            onHumanFleeSource(fleeSource);
        }
    }

    public void DispatchZombieFleeSource(FleeSource fleeSource)
    {
        if (onZombieFleeSource != null)
        {
            onZombieFleeSource(fleeSource);
        }
    }

    public void DispatchHumanAttractSource(AttractSource attractSource)
    {
        if (onHumanAttractSource != null)
        {
            onHumanAttractSource(attractSource);
        }
    }

    public void DispatchZombieAttractSource(AttractSource attractSource)
    {
        if (onZombieAttractSource != null)
        {
            onZombieAttractSource(attractSource);
        }
    }

    private Attacker CreateAttacker(Attacker attackerPrefab, Vector3 position, Vector3 direction)
    {
        Quaternion rotation;
        rotation = new Quaternion();
        // Up is world up, so the spawned object's forward axis points along direction.
        rotation.SetLookRotation(direction, Vector3.up);
        return Instantiate(attackerPrefab, position, rotation);
    }

    private float SpreadAngleOffset(float maxSpreadAngle)
    {
        return 0; // just shoot straight
    }
}
