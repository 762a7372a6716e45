/*
 * Pickup that gives grenade ammo through the shared WeaponPickup trigger logic.
 */
using UnityEngine;

public class GrenadePickup : WeaponPickup
{
    protected override void Awake()
    {
        weaponType = WeaponType.Grenade;
        soundEffect = SoundEffect.PickupPistol;
    }
}
