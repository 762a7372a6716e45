/*
 * Holds shared player references and per-weapon crosshair settings. Update polls each frame until
 * a GameObject tagged Player exists. It then caches that object's Health and Transform plus the
 * weapon and inventory components on this object, and raises onPlayerStateInitialized. Because a
 * destroyed player compares equal to null in Unity, a replacement player is picked up the same way
 * and the event fires again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerState : MonoBehaviour
{
    public event System.Action onPlayerStateInitialized;

    [HideInInspector] public PlayerWeaponState weapon;
    [HideInInspector] public PlayerInventory inventory;
    [HideInInspector] public Health health;
    [HideInInspector] public Transform playerTransform;
    private GameObject playerGameObject;

    private GameSystemManager GSM;

    private Dictionary<WeaponType, float> weaponCrosshairDistance = new Dictionary<WeaponType, float>() {
        { WeaponType.None, 2f },
        { WeaponType.Fist, 2f },
        { WeaponType.Pistol, 15f },
        { WeaponType.Rifle, 15f },
        { WeaponType.Grenade, 15f },
        { WeaponType.SerumGun, 15f },
        { WeaponType.NoiseMaker, 15f },
        { WeaponType.Shotgun, 15f },
    };

    private Dictionary<WeaponType, CrosshairType> weaponCrosshairType = new Dictionary<WeaponType, CrosshairType>() {
        { WeaponType.None, CrosshairType.None },
        { WeaponType.Fist, CrosshairType.Ring },
        { WeaponType.Pistol, CrosshairType.Crosshair },
        { WeaponType.Rifle, CrosshairType.Crosshair },
        { WeaponType.Grenade, CrosshairType.Crosshair },
        { WeaponType.SerumGun, CrosshairType.Crosshair },
        { WeaponType.NoiseMaker, CrosshairType.Crosshair },
        { WeaponType.Shotgun, CrosshairType.Crosshair },
    };

    public Vector3 crosshair2D { get; private set; }
    public Vector3 cursor2D { get; private set; }

    public void DispatchPlayerStateInitialized()
    {
        onPlayerStateInitialized?.Invoke();
    }

    void Update()
    {
        // Cheap while the player exists; only a missing or destroyed player triggers the tag
        // search.
        if (!playerGameObject)
        {
            Initialize();
        }
    }

    public float GetCrosshairDistance(WeaponType weaponType)
    {
        if (weaponCrosshairDistance.ContainsKey(weaponType))
        {
            return weaponCrosshairDistance[weaponType];
        }

        // Fallback of 1 for weapon types missing from the table.
        return 1.0f;
    }

    public CrosshairType GetCurrentWeaponCrosshairType()
    {
        // Needs weapon, which is set only once Initialize has found the player.
        if (weaponCrosshairType.ContainsKey(weapon.CurrentWeaponType))
        {
            return weaponCrosshairType[weapon.CurrentWeaponType];
        }
        return CrosshairType.None;
    }

    public void SetCrosshair2D(Vector3 pos)
    {
        crosshair2D = pos;
    }

    public void SetMouseCursor2D(Vector3 pos)
    {
        cursor2D = pos;
    }

    private void Initialize()
    {
        // The tag search runs every frame while no player is found, not just once.
        playerGameObject = GameObject.FindGameObjectWithTag("Player");
        if (playerGameObject)
        {
            health = playerGameObject.GetComponent<Health>();
            playerTransform = playerGameObject.transform;
            weapon = GetComponent<PlayerWeaponState>();
            inventory = GetComponent<PlayerInventory>();

            // Raised only after all four references are set, so listeners can use them at once.
            DispatchPlayerStateInitialized();
        }
    }
}
