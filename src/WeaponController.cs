/*
 * Connects player input and player-state events to the held weapon models, the animator and the
 * attack calls on LevelSystemManager's attacker. Start subscribes to input, and further
 * subscriptions are added once the player state reports it is initialized. Selecting a weapon
 * stops any rifle loop, hides every model, sets the animator's weapon type, and shows the new
 * model 0.2 seconds later. An attack checks inventory CanFire for the weapon in hand, then fires,
 * plays a sound and consumes ammo. The rifle keeps firing through a coroutine that restarts
 * itself. The noise maker moves through isPreLob and isMidLob, which ThrowingIndicator and
 * BirdsEyePlayerController read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Guarantees an Animator on the same object for the GetComponent call in Start.
/// </summary>
[RequireComponent(typeof(Animator))]
public class WeaponController : MonoBehaviour
{
    public GameObject helmetHead;

    public GameObject maleHead;
    public GameObject femaleHead;
    public GameObject maleBody;
    public GameObject femaleBody;


    /// <summary>
    /// isPreLob is true while the noise maker is shown and ready to throw. isMidLob is true for the
    /// first 0.33 seconds of a throw. Only DelayShowWeapon and ThrowGrenade set them.
    /// </summary>
    public bool isPreLob { get; private set; }
    public bool isMidLob { get; private set; }

    //weapons object for the hands
    public GameObject pistolObject;
    public GameObject rifleObject;
    public GameObject grenadeObject;
    public GameObject chemicalGunObject;
    public GameObject shotgunObject;

    //bullet prefabs spawn location at tip of gun
    public GameObject pistolMuzzle; //on gun
    public GameObject rifleMuzzle; 
    public GameObject shotgunMuzzle;

    public GameObject pistolMuzzleOffset; //off of gun
    /// <summary>
    /// The first rifle shot uses the offset muzzle when standing still and the on-gun muzzle
    /// otherwise. Continuous shots always use the on-gun muzzle.
    /// </summary>
    public GameObject rifleMuzzleOffset;
    public GameObject chemicalGunMuzzleOffset;

    public GameObject crossHair;

    private LevelSystemManager LSM;
    private GameSystemManager GSM;
    private Health health;

    private Animator anim;

    /// <summary>
    /// None and Fist map to no model. Grenade and NoiseMaker share grenadeObject, so showing or
    /// hiding either affects the same object.
    /// </summary>
    private Dictionary<WeaponType, GameObject> weaponObjects;
    private GameObject muzzleFlash;
    /// <summary>
    /// Captured when the throw is accepted and read after ThrowGrenade's first wait, so crosshair
    /// moves in between do not change the landing point.
    /// </summary>
    private Vector3 lobTargetPosition;

    /// <summary>
    /// Shots per second for the rifle loop. A value of 10 gives a 0.1 second wait between shots.
    /// </summary>
    public float fireRate = 10f;
    public int shotgunBulletsPerShot = 5;
    public float maxShotgunSpreadAngle = 20f;
    public float maxRifleSpreadAngle = 10f;

    /// <summary>
    /// The rifle coroutine checks this flag before each shot. continuousFiring holds the handle of
    /// the pending iteration so it can be stopped.
    /// </summary>
    private bool isContinuousFiring;
    private Coroutine continuousFiring;


    private void Start()
    {
        LSM = FindObjectOfType<LevelSystemManager>();
        GSM = FindObjectOfType<GameSystemManager>();

        //Initialize input events
        GSM.playerInput.PlayerControls.NextWeapon.performed += NextWeaponPerformed;
        GSM.playerInput.PlayerControls.Weapon1.performed += Weapon1Performed;
        GSM.playerInput.PlayerControls.Weapon2.performed += Weapon2Performed;
        GSM.playerInput.PlayerControls.Weapon3.performed += Weapon3Performed;
        GSM.playerInput.PlayerControls.Weapon4.performed += Weapon4Performed;
        GSM.playerInput.PlayerControls.Weapon5.performed += Weapon5Performed;
        GSM.playerInput.PlayerControls.Weapon6.performed += Weapon6Performed;
        GSM.playerInput.PlayerControls.Attack.started += AttackStarted;
        GSM.playerInput.PlayerControls.Attack.canceled += AttackCanceled;

        GSM.playerState.onPlayerStateInitialized += OnPlayerStateInitialized;
        GSM.settings.onAvatarSelected += OnAvatarSelected;
        GSM.onWinGame += OnWinGame;

        // Health is looked up on a parent, so this component sits on a child of the player's body.
        health = GetComponentInParent<Health>();
        anim = GetComponent<Animator>();
        weaponObjects = new Dictionary<WeaponType, GameObject> {
            { WeaponType.None, null },
            { WeaponType.Fist, null },
            { WeaponType.Pistol, pistolObject },
            { WeaponType.Rifle, rifleObject },
            { WeaponType.Grenade, grenadeObject },
            { WeaponType.SerumGun, chemicalGunObject},
            { WeaponType.NoiseMaker, grenadeObject},
            { WeaponType.Shotgun, shotgunObject}
        };
    }

    /// <summary>
    /// These subscriptions happen each time the event fires, and += does not skip duplicates. A
    /// repeated event therefore adds the handlers again.
    /// </summary>
    private void OnPlayerStateInitialized()
    {
        GSM.playerState.weapon.onWeaponSelected += OnWeaponSelected;
        health.onActionDamage += DamagePlayerHandler;
        health.onActionDie += KillPlayerHandler;

        SetAvatar(); 
        // Clears the die and winDance flags so a re-initialized player stands normally.
        RezPlayerHandler();
        anim.SetBool("winDance", false);
    }

    private void OnWinGame()
    {
        // Ends any rifle loop before forcing the fist, so no shots continue during the win
        // animation.
        StopContinuousFiringWeapon();
        GSM.playerState.weapon.ForceSelectWeapon(WeaponType.Fist);

        if(anim != null)
        {
            anim.SetBool("winDance", true);
        }
    }

    /// <summary>
    /// The die flag stays set until RezPlayerHandler clears it.
    /// </summary>
    public void KillPlayerHandler()
    {
        anim.SetBool("die", true);
        GSM.soundManager.PlaySoundEffect(SoundEffect.PlayerDie);
        StopContinuousFiringWeapon();
    }

    public void RezPlayerHandler()
    {
        anim.SetBool("die", false);
    }

    public void DamagePlayerHandler()
    {
        anim.SetTrigger("getHit");
        GSM.soundManager.PlaySoundEffect(SoundEffect.PlayerGetHit);
    }

    public void OnWeaponSelected()
    {
        // Stopping first matters because FireRifle checks only rifle ammo, not the weapon in hand.
        // Without this, a running loop would keep firing rifle bullets after a switch.
        StopContinuousFiringWeapon();
        HideAllHeldWeapons();
        SetWeapon();
    }

    private void OnAvatarSelected()
    {
        SetAvatar();
    }

    private void SetAvatar()
    {
        helmetHead.SetActive(false);

        femaleHead.SetActive(false);
        femaleBody.SetActive(false);

        maleHead.SetActive(false);
        maleBody.SetActive(false);

        // All five parts are hidden first and then one head and body pair is shown. helmetHead
        // always ends up hidden.
        if (GSM.settings.IsFemaleAvatar())
        {
            femaleHead.SetActive(true);
            femaleBody.SetActive(true);
        }
        else
        {
            maleHead.SetActive(true);
            maleBody.SetActive(true);
        }
    }

    #region Input

    void NextWeaponPerformed(InputAction.CallbackContext context)
    {
        if (!health.IsDead())
        {
            GSM.playerState.weapon.SelectNextWeapon();
        } 
    }
    void Weapon1Performed(InputAction.CallbackContext context)
    {
        // Hotkeys map to zero-based list positions, so key 1 selects WeaponList[0].
        WeaponHotKey(0);
    }
    void Weapon2Performed(InputAction.CallbackContext context)
    {
        WeaponHotKey(1);
    }

    void Weapon3Performed(InputAction.CallbackContext context)
    {
        WeaponHotKey(2);
    }

    void Weapon4Performed(InputAction.CallbackContext context)
    {
        WeaponHotKey(3);
    }

    void Weapon5Performed(InputAction.CallbackContext context)
    {
        WeaponHotKey(4);
    }

    void Weapon6Performed(InputAction.CallbackContext context)
    {
        WeaponHotKey(5);
    }

    void WeaponHotKey(int index)
    {
        if (!health.IsDead())
        {
            WeaponType weapon = GSM.playerState.weapon.WeaponList[index];
            GSM.playerState.weapon.SelectWeapon(weapon);
        }
    }

    void InitializeWeapons()
    {
        weaponObjects = new Dictionary<WeaponType, GameObject> {
                { WeaponType.None, null },
                { WeaponType.Fist, null },
                { WeaponType.Pistol, pistolObject },
                { WeaponType.Rifle, rifleObject },
                { WeaponType.Grenade, grenadeObject },
                { WeaponType.SerumGun, chemicalGunObject},
                { WeaponType.NoiseMaker, grenadeObject},
                { WeaponType.Shotgun, shotgunObject}
            };
    }

    void HideAllHeldWeapons()
    {
        // Unity's == reports a destroyed component as null. This guards calls that arrive through
        // an event after the object is gone.
        if (this == null)
        {
            return;
        }

        foreach (KeyValuePair<WeaponType, GameObject> entry in weaponObjects)
        {
            entry.Value?.SetActive(false);
        }
    }

    void SetWeapon()
    {
        if (this == null)
        {
            return;
        }

        // The animator receives the enum's numeric value as its weapon type.
        anim.SetInteger("weaponType", (int)GSM.playerState.weapon.CurrentWeaponType);
        StartCoroutine(DelayShowWeapon());

    }

    void AttackStarted(InputAction.CallbackContext context)
    {
        //don't attack if dead
        if (health.IsDead())
        {
            return;
        }

        // Each case checks CanFire before doing anything and calls Fire afterwards.
        // WeaponType.Grenade has no case here, so it falls to default like None.
        WeaponType weaponType = GSM.playerState.weapon.CurrentWeaponType;

        switch(weaponType)
        {
            case WeaponType.Fist:
                if (GSM.playerState.inventory.CanFire(WeaponType.Fist)) 
                {
                    anim.SetTrigger("attackFist");
                    LSM.attacker.FireMeleeContact(
                        LSM.attacker.playerPunch,
                         transform.position,
                         transform.forward
                     );
                    GSM.soundManager.PlaySoundEffect(SoundEffect.PlayerPunch);
                    GSM.playerState.inventory.Fire(WeaponType.Fist);
                } break;

            case WeaponType.Pistol:
                if (GSM.playerState.inventory.CanFire(WeaponType.Pistol))
                {
                    anim.SetTrigger("attackPistol");
                    LSM.attacker.FireLinearProjectile(
                        LSM.attacker.playerPistolBullet,
                        pistolMuzzleOffset.transform.position,
                        transform.forward
                    );
                    LSM.attacker.CreateMuzzleFlash(
                        LSM.attacker.muzzleFlashPrefab,
                        pistolMuzzleOffset.transform.position,
                        transform.forward
                    );
                    GSM.soundManager.PlaySoundEffect(SoundEffect.PlayerFirePistol);
                    GSM.playerState.inventory.Fire(WeaponType.Pistol);
                } break;

            // The serum gun reuses the pistol animation but fires the playerPistolBulletMed prefab
            // from its own muzzle.
            case WeaponType.SerumGun:
                if (GSM.playerState.inventory.CanFire(WeaponType.SerumGun))
                {
                    anim.SetTrigger("attackPistol");
                    LSM.attacker.FireLinearProjectile(
                        LSM.attacker.playerPistolBulletMed,
                        chemicalGunMuzzleOffset.transform.position,
                        transform.forward
                    );
                    LSM.attacker.CreateMuzzleFlash(
                        LSM.attacker.muzzleFlashPrefab,
                        chemicalGunMuzzleOffset.transform.position,
                        transform.forward
                    );
                    GSM.soundManager.PlaySoundEffect(SoundEffect.PlayerFireSerumGun);
                    GSM.playerState.inventory.Fire(WeaponType.SerumGun);
                } break;

            case WeaponType.NoiseMaker:
                if(GSM.playerState.inventory.CanFire(WeaponType.NoiseMaker))
                {  
                    // The lob is aimed 0.7 units above the crosshair.
                    float throwingHeight = 0.7f;

                    //set target to crosshair position
                    lobTargetPosition = crossHair.transform.position + Vector3.up * throwingHeight;
                    // A zero initial velocity from the physics helper marks the target as
                    // unreachable. Then nothing is animated or thrown, and no ammo is spent. Ammo
                    // is taken in ThrowGrenade, not here.
                    if (LSM.throwingPhysics.InitialVelocityCalculationWithConstantHeight(
                            grenadeObject.transform.position,
                            lobTargetPosition) != Vector3.zero)
                    {
                        anim.SetTrigger("attackGrenade");
                        StartCoroutine(ThrowGrenade());
                    }
                    else
                    {
                        Debug.Log("Prediction out of range");
                    }

                } break;
            case WeaponType.Shotgun:
                if (GSM.playerState.inventory.CanFire(WeaponType.Shotgun))
                {
                    anim.SetTrigger("attackShotgun");

                    // Each pellet gets its own random spread. The shot still produces one muzzle
                    // flash along forward and one Fire call in total.
                    for (int i = 0; i < shotgunBulletsPerShot; ++i)
                    {
                        Vector3 randomSpread = SpreadVector(transform.forward, maxShotgunSpreadAngle);
                        LSM.attacker.FireLinearProjectile(
                            LSM.attacker.playerShotgunBullet,
                            shotgunMuzzle.transform.position,
                            randomSpread
                        );
                    }

                    LSM.attacker.CreateMuzzleFlash(
                        LSM.attacker.muzzleFlashPrefab,
                        shotgunMuzzle.transform.position,
                        transform.forward
                    );
                    GSM.soundManager.PlaySoundEffect(SoundEffect.PlayerFireShotgun);
                    GSM.playerState.inventory.Fire(WeaponType.Shotgun);
                }
                break;

            case WeaponType.Rifle:
                if (GSM.playerState.inventory.CanFire(WeaponType.Rifle))
                {
                    anim.SetBool("attackRifle", true);
                    // The flag is raised before the first shot so the coroutine it starts will
                    // keep looping.
                    isContinuousFiring = true;

                    // BirdsEyePlayerController zeroes velx and vely when there is no movement
                    // input, so zero values here mean the player is standing still.
                    if (anim.GetFloat("velx") == 0 && anim.GetFloat("vely") == 0)
                    {
                        FireRifle(rifleMuzzleOffset.transform.position);
                    }
                    else
                    {
                        FireRifle(rifleMuzzle.transform.position);
                    }
                    continuousFiring = StartCoroutine(StartContinuousFiringWeapon());
                }
                break;

            default: break;
        }
    }

    Vector3 SpreadVector(Vector3 original, float maxSpreadAngle)
    {
        // Subtracting two uniform values gives a spread in (-max, max) that clusters near 0. For
        // example, draws of 0.7 and 0.2 with a 20 degree maximum give 10 degrees. The rotation is
        // about y only, so shots stay horizontal.
        float differential1 = Random.Range(0.0f, 1.0f);
        float differential2 = Random.Range(0.0f, 1.0f);

        float spreadAngle = (differential1 - differential2) * maxSpreadAngle;

        return Quaternion.Euler(0, spreadAngle, 0) * original;
    }

    void AttackCanceled(InputAction.CallbackContext context)
    {
        StopContinuousFiringWeapon();
    }

    private void StopContinuousFiringWeapon()
    {
        // anim is assigned in Start, so this returns quietly for any call made before then.
        if (anim == null)
        {
            return;
        }

        isContinuousFiring = false;
        // A firing loop still waiting for its next shot ends here, so pressing again starts one
        // loop, not a second beside it.
        if (continuousFiring != null)
        {
            // Stopping a handle that has already finished has no effect, so this is safe to reach
            // after the loop ended on its own.
            StopCoroutine(continuousFiring);
        }
        // Only the rifle sets the held attack flag. A switch calls this after the weapon changed,
        // so the flag itself is checked, not the weapon in hand.
        if (anim.GetBool("attackRifle"))
        {
            anim.SetBool("attackRifle", false);
        }
    }

    private void FireRifle(Vector3 muzzlePosition)
    {
        //only fire if we have ammo
        if (GSM.playerState.inventory.CanFire(WeaponType.Rifle))
        {
            Vector3 randomSpread = SpreadVector(transform.forward, maxRifleSpreadAngle);

            LSM.attacker.FireLinearProjectile(
                LSM.attacker.playerRifleBullet,
                muzzlePosition,
                randomSpread
            );
            LSM.attacker.CreateMuzzleFlash(
                LSM.attacker.muzzleFlashPrefab,
                muzzlePosition,
                randomSpread
            );
            // The rifle plays the pistol's firing sound.
            GSM.soundManager.PlaySoundEffect(SoundEffect.PlayerFirePistol);
            GSM.playerState.inventory.Fire(WeaponType.Rifle);
        }
        else
        {
            StopContinuousFiringWeapon();
        }
    }

    IEnumerator StartContinuousFiringWeapon()
    {
        // Each iteration waits, fires and then starts a fresh coroutine, storing its handle so
        // continuousFiring always points at the pending one.
        yield return new WaitForSeconds(1.0f / fireRate);

        if (isContinuousFiring)
        {
            FireRifle(rifleMuzzle.transform.position);
        }

        // The flag is checked again because the shot may have run out of ammo and cleared it.
        if (isContinuousFiring)
        {
            continuousFiring = StartCoroutine(StartContinuousFiringWeapon());
        }
    }
    #endregion

    IEnumerator DelayShowWeapon()
    {
        // If the weapon changes again within the 0.2 seconds, both delayed calls run, and each
        // shows whatever weapon is current when it fires.
        yield return new WaitForSeconds(0.2f);
        weaponObjects[GSM.playerState.weapon.CurrentWeaponType]?.SetActive(true);

        // isPreLob turns on only once the noise maker model is visible, which is what makes the
        // indicator appear.
        isPreLob = GSM.playerState.weapon.CurrentWeaponType == WeaponType.NoiseMaker;
    }

    IEnumerator ThrowGrenade()
    {
        // These flags hide the trajectory line and freeze the crosshair in
        // BirdsEyePlayerController while the throw plays out.
        isPreLob = false;
        isMidLob = true;

        GSM.playerState.inventory.Fire(WeaponType.NoiseMaker);
        GSM.soundManager.PlaySoundEffect(SoundEffect.PlayerNoiseMaker);

        yield return new WaitForSeconds(0.33f);
        // The held grenade is hidden at release. Its position is still read next as the spawn
        // point for the thrown projectile.
        grenadeObject?.SetActive(false);
        isMidLob = false;


        LSM.attacker.LobProjectile(
                LSM.attacker.playerGrenade,
                grenadeObject.transform.position,
                lobTargetPosition
            );

        yield return new WaitForSeconds(0.33f);
        // After another 0.33 seconds the current weapon's model is shown again. It is hidden right
        // away if the noise maker is still selected but has no ammo left.
        weaponObjects[GSM.playerState.weapon.CurrentWeaponType]?.SetActive(true);
        if(GSM.playerState.weapon.CurrentWeaponType == WeaponType.NoiseMaker && !GSM.playerState.inventory.CanFire(WeaponType.NoiseMaker))
        {
            weaponObjects[GSM.playerState.weapon.CurrentWeaponType]?.SetActive(false);
        }
        // isPreLob is restored only if the noise maker is still selected, so switching away during
        // the throw leaves it false.
        isPreLob = GSM.playerState.weapon.CurrentWeaponType == WeaponType.NoiseMaker;
    }

    private void OnDestroy()
    {
        // GSM is null only if Start never ran, in which case nothing was subscribed.
        if (GSM == null)
        {
            return;
        }

        GSM.playerInput.PlayerControls.NextWeapon.performed -= NextWeaponPerformed;
        GSM.playerInput.PlayerControls.Weapon1.performed -= Weapon1Performed;
        GSM.playerInput.PlayerControls.Weapon2.performed -= Weapon2Performed;
        GSM.playerInput.PlayerControls.Weapon3.performed -= Weapon3Performed;
        GSM.playerInput.PlayerControls.Weapon4.performed -= Weapon4Performed;
        GSM.playerInput.PlayerControls.Weapon5.performed -= Weapon5Performed;
        GSM.playerInput.PlayerControls.Weapon6.performed -= Weapon6Performed;
        GSM.playerInput.PlayerControls.Attack.started -= AttackStarted;
        GSM.playerInput.PlayerControls.Attack.canceled -= AttackCanceled;

        GSM.playerState.weapon.onWeaponSelected -= OnWeaponSelected;
        GSM.playerState.onPlayerStateInitialized -= OnPlayerStateInitialized;
        GSM.settings.onAvatarSelected -= OnAvatarSelected;
        GSM.onWinGame -= OnWinGame;

        health.onActionDamage -= DamagePlayerHandler;
        health.onActionDie -= KillPlayerHandler;
    }

}
