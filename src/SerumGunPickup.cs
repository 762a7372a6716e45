/*
 * Pickup that gives serum gun ammo through the shared WeaponPickup trigger logic.
 */
using UnityEngine;

public class SerumGunPickup : WeaponPickup
{
    protected override void Awake()
    {
        weaponType = WeaponType.SerumGun;
        soundEffect = SoundEffect.PickupSerumGun;
    }
}
