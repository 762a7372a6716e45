/*
 * Keeps the in-game HUD in step with player and level state. Health, damage flash, weapon icons
 * and avatar head react to events on GameSystemManager. Zombie, human and ammo counters and the
 * low-human warning are refreshed every frame. DisplayMessage shows a timed message panel.
 * OnDestroy removes the scene, weapon, health and avatar handlers.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HudController : MonoBehaviour
{
    public Slider playerHealthSlider;

    public GameObject damageOverlay;

    public GameObject weaponContainer;
    public GameObject weaponFist;
    public GameObject weaponPistol;
    public GameObject weaponRifle;
    public GameObject weaponChemical;
    public GameObject weaponNoisemaker;
    public GameObject weaponShotgun;

    public TMP_Text zombieCount;
    public TMP_Text humanCount;
    public TMP_Text bulletCount;

    public Image fader;

    public GameObject maleHead;
    public GameObject femaleHead;

    public GameObject messageCenter;
    public GameObject messageSender;
    public TMP_Text messageText;

    public GameObject Warning;
    public GameObject WarningCount;

    public Sprite politicianHead;


    LevelSystemManager LSM;
    GameSystemManager GSM;




    Color white;
    Color black;
    /// <summary>
    /// Character 0 swaps the portrait to the politician sprite; any other value keeps the current
    /// sprite. The hide timer starts only while this object is active, because Unity cannot start a
    /// coroutine on an inactive GameObject, so otherwise the panel stays open.
    /// </summary>
    public void DisplayMessage(int character, string message, float displayTime)
    {
        messageCenter.SetActive(true);

        if (character == 0)
        {
            // Politician
            messageSender.GetComponent<Image>().sprite = politicianHead;
        }

        messageText.text = message;

        if (gameObject.activeSelf)
        {
            StartCoroutine("TurnOffMessageWithDelay", displayTime);
        }
    }
    IEnumerator TurnOffMessageWithDelay(float displayTime)
    {
        yield return new WaitForSeconds(displayTime);
        messageCenter.SetActive(false);
    }



    /// <summary>
    /// Subscribed in Awake, before Start runs. The scene event is static, so OnDestroy must remove
    /// it.
    /// </summary>
    private void Awake()
    {
        SceneManager.activeSceneChanged += onSceneChange;
    }

    /// <summary>
    /// Looks up LevelSystemManager again after each scene switch, so UpdateGameStats reads the
    /// instance that exists now.
    /// </summary>
    private void onSceneChange(Scene previousScene, Scene newScene)
    {
        LSM = FindObjectOfType<LevelSystemManager>();
    }

    void Start()
    {
        LSM = FindObjectOfType<LevelSystemManager>();
        GSM = FindObjectOfType<GameSystemManager>();

        white = new Color(1f, 1, 1f);
        black = new Color(0f, 0f, 0f);

        GSM.settings.onAvatarSelected += SetAvatar;
        // Subscribing and also calling the listener directly fills the HUD whether player state
        // initializes before or after this Start.
        GSM.playerState.onPlayerStateInitialized += myPlayerStateInitializedListener;

        myPlayerStateInitializedListener();
    }

    /**
     * These stats depend on player state, needs to correctly initalized
     */
    void myPlayerStateInitializedListener()
    {
        // The range comes from maxHealth and SetHealth then moves the value: max 100 with current
        // 60 leaves the bar at 60 of 100.
        SetMaxHealth(GSM.playerState.health.maxHealth);

        GSM.playerState.weapon.onWeaponSelected += onWeaponStateChange;
        GSM.playerState.health.onActionDamage += TakeDamage;
        GSM.playerState.health.onActionHeal += SetHealth;
        GSM.playerState.health.onActionDie += SetHealth;

SetHealth();
        onWeaponStateChange();
        SetAvatar();
    }


    void SetAvatar()
    {
        if (GSM.settings.IsFemaleAvatar())
        {
            maleHead.SetActive(false);
            femaleHead.SetActive(true);
            return;
        }

        maleHead.SetActive(true);
        femaleHead.SetActive(false);
    }

    void UpdateGameStats()
    {
        zombieCount.text = LSM.score.zombiesKilled.ToString();

        humanCount.text = LSM.roomManager.GetHumanNPCCount().ToString();

        // If inventory or weapon is missing, the last ammo text stays shown.
        if (GSM.playerState.inventory != null &&
         GSM.playerState.weapon != null)
        {
            bulletCount.text =
                GSM.playerState.inventory.GetAmmo(GSM.playerState.weapon.CurrentWeaponType).ToString();
        }

        // 1 to 3 humans shows the warning with that count. 0 or more than 3 hides it. Because 3 is
        // caught here, the next branch only sees counts above 3.
        if (LSM.roomManager.GetHumanNPCCount() <= 3 && LSM.roomManager.GetHumanNPCCount() > 0)
        {
            Warning.SetActive(true);
            WarningCount.GetComponent<TextMeshProUGUI>().text = (LSM.roomManager.GetHumanNPCCount()).ToString();
        }
        else if (LSM.roomManager.GetHumanNPCCount() >= 3)
        {
            Warning.SetActive(false);
        }
        else
        {
            Warning.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateGameStats();
    }

    /// <summary>
    /// While the HUD is inactive, neither the slider nor the overlay changes, because the coroutine
    /// could not start.
    /// </summary>
    void TakeDamage()
    {
        if (this.gameObject.activeSelf == false)
        {
            return;
        }
        playerHealthSlider.value = GSM.playerState.health.currentHealth;
        StartCoroutine("DisplayDamageOverlay");
    }

    IEnumerator DisplayDamageOverlay()
    {
        damageOverlay.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        damageOverlay.SetActive(false);
        yield return null;
    }

    public void SetMaxHealth(int health)
    {
        playerHealthSlider.maxValue = health;
        playerHealthSlider.value = health;
    }

    public void SetHealth()
    {
        playerHealthSlider.value = GSM.playerState.health.currentHealth;
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the old icons still exist while the new ones
    /// are added.
    /// </summary>
    public void onWeaponStateChange()
    {

        // Delete all children
        foreach (Transform child in weaponContainer.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        List<WeaponType> weaponTypeList = GSM.playerState.weapon.WeaponList;

        List<GameObject> weaponIcons = new List<GameObject>();
        List<GameObject> weaponIconInstances = new List<GameObject>();

        // The fist icon comes first. Each Pistol, Rifle, SerumGun, Shotgun or NoiseMaker entry
        // then adds one icon in list order. Any other entry, Fist included, adds none.
        weaponIcons.Add(weaponFist);
        foreach (WeaponType weaponType in weaponTypeList)
        {
            if (weaponType == WeaponType.Pistol)
            {
                weaponIcons.Add(weaponPistol);
            }
            else if (weaponType == WeaponType.Rifle)
            {
                weaponIcons.Add(weaponRifle);
            }
            else if (weaponType == WeaponType.SerumGun)
            {
                weaponIcons.Add(weaponChemical);
            }
            else if (weaponType == WeaponType.Shotgun)
            {
                weaponIcons.Add(weaponShotgun);
            }
            else if (weaponType == WeaponType.NoiseMaker)
            {
                weaponIcons.Add(weaponNoisemaker);
            }
        }

        // Re-instantiate

        foreach (GameObject weapon in weaponIcons)
        {
            GameObject weaponIconInstance = Instantiate(weapon, weaponContainer.transform.position, Quaternion.identity, weaponContainer.transform);
            weaponIconInstance.GetComponent<Image>().color = Color.gray;
            weaponIconInstances.Add(weaponIconInstance);
        }

        // The index counts positions in WeaponList while the icons begin with the fist, so the two
        // line up when WeaponList starts with Fist. Example: [Fist, Pistol, Rifle] with Rifle
        // gives index 2, the rifle icon.
        int index = weaponTypeList.IndexOf(GSM.playerState.weapon.CurrentWeaponType);

        weaponIconInstances[index].GetComponent<Image>().color = Color.white;
    }

    private void OnDestroy()
    {
        SceneManager.activeSceneChanged -= onSceneChange;
        GSM.playerState.weapon.onWeaponSelected -= onWeaponStateChange;
        GSM.playerState.health.onActionDamage -= TakeDamage;
        GSM.playerState.health.onActionHeal -= SetHealth;
        GSM.playerState.health.onActionDie -= SetHealth;
        GSM.settings.onAvatarSelected -= SetAvatar;
    }
}
