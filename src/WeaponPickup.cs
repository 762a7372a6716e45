/*
 * Base for weapon pickups: each subclass sets the weapon type and sound in Awake, and touching the
 * player adds ammo, equips that weapon, plays the sound and destroys the pickup.
 */
using UnityEngine;


public abstract class WeaponPickup : MonoBehaviour
{
    protected WeaponType weaponType;
    protected SoundEffect soundEffect;

    public int ammo;

    protected abstract void Awake();

    private void OnTriggerEnter(Collider other)
    {
        // A pickup whose weaponType is None is ignored and stays in the scene.
        if (other.tag == "Player" && weaponType != WeaponType.None)
        {
            GameSystemManager GSM = FindObjectOfType<GameSystemManager>();
            GSM.playerState.inventory.AddAmmo(weaponType, ammo);
            GSM.playerState.weapon.SelectWeapon(weaponType);
            GSM.soundManager.PlaySoundEffect(soundEffect);
            Destroy(this.gameObject);
        }
    }
}
