/*
 * Pickup that gives shotgun ammo through the shared WeaponPickup trigger logic.
 */
using UnityEngine;

public class ShotgunPickup : WeaponPickup
{
    protected override void Awake()
    {
        weaponType = WeaponType.Shotgun;
        soundEffect = SoundEffect.PickupShotgun;
    }
}
