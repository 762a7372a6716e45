/*
 * Pickup that gives pistol ammo through the shared WeaponPickup trigger logic.
 */
using UnityEngine;

public class PistolPickup : WeaponPickup
{
    protected override void Awake()
    {
        weaponType = WeaponType.Pistol;
        soundEffect = SoundEffect.PickupPistol;
    }
}
