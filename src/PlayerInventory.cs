/*
 * Per-weapon ammo and cooldown bookkeeping for the player. Ammo and cooldown live in two
 * dictionaries with different weapon sets. A weapon absent from a dictionary counts as unlimited
 * or always ready there: Fist has no ammo entry, Rifle has no cooldown, and Grenade has neither.
 * Update advances every cooldown each frame, and ammo changes raise onInventoryChange.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInventory : MonoBehaviour
{
    public float fistCooldown;
    public float pistolCooldown;
    public float serumGunCooldown;
    public float noiseMakerCooldown;
    public float shotgunCooldown;

    private Dictionary<WeaponType, Ammo> ammo;
    private Dictionary<WeaponType, WeaponCooldown> cooldown;

    public event System.Action onInventoryChange;

    void DispatchInventoryChange()
    {
        onInventoryChange?.Invoke();
    }

    private void Awake()
    {
        ammo = new Dictionary<WeaponType, Ammo>()
        {
            { WeaponType.Pistol, new Ammo() },
            { WeaponType.Rifle, new Ammo() },
            { WeaponType.SerumGun, new Ammo() },
            { WeaponType.NoiseMaker, new Ammo() },
            { WeaponType.Shotgun, new Ammo() },
        };

        // Cooldown lengths are copied from the inspector fields here, so changing those fields
        // after Awake has no effect.
        cooldown = new Dictionary<WeaponType, WeaponCooldown>()
        {
            { WeaponType.Fist, new WeaponCooldown(fistCooldown) },
            { WeaponType.Pistol, new WeaponCooldown(pistolCooldown) },
            { WeaponType.SerumGun, new WeaponCooldown(serumGunCooldown) },
            { WeaponType.NoiseMaker, new WeaponCooldown(noiseMakerCooldown) },
            { WeaponType.Shotgun, new WeaponCooldown(shotgunCooldown) },
        };
    }

    private void Update()
    {
        foreach (KeyValuePair<WeaponType, WeaponCooldown> kvp in cooldown)
        {
            kvp.Value.IncrementElapsedTime(Time.deltaTime);
        }
    }

    public int GetAmmo(WeaponType weaponType)
    {
        if (ammo.ContainsKey(weaponType))
        {
            return ammo[weaponType].ammo;
        }
        else
        {
            // Weapons without an ammo entry report 0 here even though HasAmmo treats them as
            // having ammo.
            return 0;
        }
    }

    public void SetAmmo(WeaponType weaponType, int amount)
    {
        if (ammo.ContainsKey(weaponType))
        {
            ammo[weaponType].SetAmmo(amount);
            DispatchInventoryChange();
        }
    }

    public void AddAmmo(WeaponType weaponType, int amount)
    {
        if (ammo.ContainsKey(weaponType))
        {
            ammo[weaponType].AddAmmo(amount);
            DispatchInventoryChange();
        }
    }

    public bool CanFire(WeaponType weaponType)
    {
        return IsReady(weaponType) && HasAmmo(weaponType);
    }

    /// <summary>
    /// Does not check CanFire itself; it restarts the cooldown and spends one round for whichever
    /// of the two the weapon has.
    /// </summary>
    public void Fire(WeaponType weaponType)
    {
        if (cooldown.ContainsKey(weaponType))
        {
            cooldown[weaponType].Fire();
        }

        if (ammo.ContainsKey(weaponType))
        {
            ammo[weaponType].UseAmmo();
            DispatchInventoryChange();
        }
    }

    public bool HasAmmo(WeaponType weaponType)
    {
        // Example: Fist is not in the ammo dictionary, so this returns true for it with no rounds.
        return !ammo.ContainsKey(weaponType) || ammo[weaponType].HasAmmo();
    }

    private bool IsReady(WeaponType weaponType)
    {
        return !cooldown.ContainsKey(weaponType) || cooldown[weaponType].IsReady();
    }
}
