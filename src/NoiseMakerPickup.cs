/*
 * Pickup that gives noise maker ammo through the shared WeaponPickup trigger logic.
 */
using UnityEngine;

public class NoiseMakerPickup : WeaponPickup
{
    protected override void Awake()
    {
        weaponType = WeaponType.NoiseMaker;
        soundEffect = SoundEffect.PickupNoiseMaker;
    }
}
