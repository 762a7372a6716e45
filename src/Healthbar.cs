using UnityEngine;
using UnityEngine.UI;

// The player healthbar at topleft, controls the weapon icon images for player along with fist
public class Healthbar : MonoBehaviour
{
    public Slider slider;
    public Health health;
    public GameObject weaponFist;
    public GameObject weaponPistol;
    public GameObject weaponRifle;

    LevelSystemManager LSM;
    GameSystemManager GSM;

    void Start()
    {
        LSM = FindObjectOfType<LevelSystemManager>();
        GSM = FindObjectOfType<GameSystemManager>();

        /**
         * Set the health of the player
         */
        SetHealth();

        // activate the correct icon for player weapons
        onWeaponStateChange();

        // set the maximum health bar as current health in the beginning of game
        SetMaxHealth(GSM.playerState.health.currentHealth);

        // Each subscription here must have a matching removal in OnDestroy.
        GSM.playerState.weapon.onWeaponSelected += onWeaponStateChange;
        GSM.playerState.health.onActionDamage += SetHealth;
        GSM.playerState.health.onActionHeal += SetHealth;
        GSM.playerState.health.onActionDie += SetHealth;

        GSM.gameState.onGameStateChange += onMenuOpen;
    }

    /// <summary>
    /// Sets the maximum health bar as current health in the beginning of game
    /// </summary>
    /// <param name="health"></param>
    public void SetMaxHealth(int health)
    {
        // The slider clamps value to maxValue, so the maximum is set first; passing current health
        // makes the bar start full.
        slider.maxValue = health;
        slider.value = health;
    }

    /// <summary>
    /// sets the value of the player health - so when health changes, updates health value in UI
    /// </summary>
    public void SetHealth()
    {
        slider.value = GSM.playerState.health.currentHealth;
    }

    /// <summary>
    /// If one opens the  pause menu, the main menu or ends the tutorial, the player healthbar is 
    /// closed to make it less disturbing, not to clutter ui screen too much 
    /// </summary>
    public void onMenuOpen()
    {
        // Deactivating this object stops its own Update, so after a menu opens only the
        // onGameStateChange event can show it again.
        if (GSM.gameState.isMenuOpen == true)
        {
            weaponFist.SetActive(false);
            weaponPistol.SetActive(false);
            weaponRifle.SetActive(false);
            gameObject.SetActive(false);
            return;
        }

        onWeaponStateChange();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Makes sure to show the correct icon for player weapon, either fist, pistol or rifle
    /// </summary>
    public void onWeaponStateChange()
    {
        // A weapon type other than these three leaves the icons as they were.
        if (GSM.playerState.weapon.CurrentWeaponType == WeaponType.Fist)
        {
            weaponFist.SetActive(true);
            weaponPistol.SetActive(false);
            weaponRifle.SetActive(false);
        }

        if (GSM.playerState.weapon.CurrentWeaponType == WeaponType.Pistol)
        {
            weaponPistol.SetActive(true);
            weaponFist.SetActive(false);
            weaponRifle.SetActive(false);
        }

        if (GSM.playerState.weapon.CurrentWeaponType == WeaponType.Rifle)
        {
            weaponRifle.SetActive(true);
            weaponFist.SetActive(false);
            weaponPistol.SetActive(false);
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // This polls every frame as well as reacting to the onGameStateChange event.
        onMenuOpen();
    }

    /// <summary>
    /// unsub - avoiding memory leak
    /// </summary>
    private void OnDestroy()
    {
        // These removals must mirror the subscriptions in Start exactly.
        GSM.playerState.weapon.onWeaponSelected -= onWeaponStateChange;
        GSM.playerState.health.onActionDamage -= SetHealth;
        GSM.playerState.health.onActionHeal -= SetHealth;
        GSM.playerState.health.onActionDie -= SetHealth;

        GSM.gameState.onGameStateChange -= onMenuOpen;
    }
}
