/*
 * Contract for spawning attacks from a prefab at a position and direction: projectiles, melee
 * contacts, muzzle flashes.
 */
using UnityEngine;

public interface IAttackerSystem
{
    void FireLinearProjectile(Attacker attackerPrefab, Vector3 position, Vector3 direction);

    void FireMeleeContact(Attacker attackerPrefab, Vector3 position, Vector3 direction);

    void CreateMuzzleFlash(MuzzleFlash muzzleFlashPrefab, Vector3 position, Vector3 direction);
}
