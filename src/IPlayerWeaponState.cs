/*
 * Contract for checking and changing the selected weapon, forcibly or reporting success.
 */
using UnityEngine;

public interface IPlayerWeaponState
{
     bool IsWeaponSelected(WeaponType weaponType);

    void ForceSelectWeapon(WeaponType selectWeapon);

    bool SelectWeapon(WeaponType selectWeapon);

    bool SelectNextWeapon();
}
