/*
 * Pickup that gives rifle ammo through the shared WeaponPickup trigger logic.
 */
using UnityEngine;

public class RiflePickup : WeaponPickup
{
    protected override void Awake()
    {
        weaponType = WeaponType.Rifle;
        soundEffect = SoundEffect.PickupRifle;
    }
}
