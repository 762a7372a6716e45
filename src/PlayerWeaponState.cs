/*
 * Tracks which weapon the player holds, cycling through a fixed order of six types.
 * ForceSelectWeapon sets the type without checks. SelectWeapon allows Fist or any weapon the
 * inventory reports ammo for and plays a swap sound, and SelectNextWeapon walks forward to the
 * next usable entry. Each successful change raises onWeaponSelected.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerWeaponState : MonoBehaviour, IPlayerWeaponState
{
    public event System.Action onWeaponSelected;

    void DispatchWeaponSelected()
    {
        onWeaponSelected?.Invoke();
    }

    public List<WeaponType> WeaponList { get; private set; }
    public WeaponType CurrentWeaponType { get; private set; }

    int currentWeaponIndex;
    private GameSystemManager GSM;

    void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();

        WeaponList = new List<WeaponType>();
        WeaponList.Add(WeaponType.Fist);
        WeaponList.Add(WeaponType.Pistol);
        WeaponList.Add(WeaponType.Rifle);
        WeaponList.Add(WeaponType.Shotgun);
        WeaponList.Add(WeaponType.SerumGun);
        WeaponList.Add(WeaponType.NoiseMaker);

        ForceSelectWeapon(WeaponType.Fist);
    }

    public bool IsWeaponSelected(WeaponType weaponType)
    {
        return CurrentWeaponType == weaponType;
    }

    public void ForceSelectWeapon(WeaponType weaponType)
    {
        CurrentWeaponType = weaponType;
        // IndexOf gives -1 for a type not in the list, such as Grenade; the next SelectNextWeapon
        // then starts its search at index 0.
        currentWeaponIndex = WeaponList.IndexOf(CurrentWeaponType);
        DispatchWeaponSelected();
    }

    public bool SelectWeapon(WeaponType weaponType)
    {
        // Needs GSM.playerState.inventory, which is set only after PlayerState finds the player.
        if (weaponType == WeaponType.Fist ||
            GSM.playerState.inventory.HasAmmo(weaponType))
        {
            ForceSelectWeapon(weaponType);
            PlayWeaponSwapSound(weaponType);
            return true;
        }

        return false;
    }

    public bool SelectNextWeapon()
    {
        int previousWeaponIndex = currentWeaponIndex;
        // Wraps around: from NoiseMaker at index 5 the search starts at Fist, index 0.
        currentWeaponIndex = (currentWeaponIndex + 1) % WeaponList.Count;
        while (currentWeaponIndex != previousWeaponIndex)
        {
            // Fist has no ammo entry, so it always passes. From any other weapon the loop at worst
            // lands on Fist, and it returns false only when starting from Fist with nothing else
            // loaded.
            if (GSM.playerState.inventory.HasAmmo(WeaponList[currentWeaponIndex]))
            {
                CurrentWeaponType = WeaponList[currentWeaponIndex];
                PlayWeaponSwapSound(CurrentWeaponType);
                DispatchWeaponSelected();
                return true;
            }
            else
            {
                currentWeaponIndex = (currentWeaponIndex + 1) % WeaponList.Count;
            }
        }

        return false;
    }

    void PlayWeaponSwapSound(WeaponType weaponType)
    {
        SoundEffect soundEffect = GetWeaponSoundEffect(weaponType);
        GSM.soundManager.PlaySoundEffect(soundEffect);
    }

    SoundEffect GetWeaponSoundEffect(WeaponType weaponType)
    {
        switch (weaponType)
        {
            case WeaponType.Fist: return SoundEffect.PlayerPunch;
            case WeaponType.Pistol: return SoundEffect.PickupPistol;
            case WeaponType.Rifle: return SoundEffect.PickupRifle;
            case WeaponType.Shotgun: return SoundEffect.PickupShotgun;
            case WeaponType.SerumGun: return SoundEffect.PickupSerumGun;
            case WeaponType.NoiseMaker: return SoundEffect.PickupNoiseMaker;
            default: return SoundEffect.None;
        }
    }
}
