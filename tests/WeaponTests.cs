/*
 * Plays the full game after NewGame and drives the player with simulated keyboard and mouse input.
 * The tests check movement, aiming, each weapon's damage, ammo use and fire rate, weapon
 * switching, pickups, health, death and the won state. Take puts the player on a named pickup and
 * waits 15 frames. Shoot holds the left button for a given number of frames and then releases it.
 * State is read through GSM's player state, and every test begins with NewGame, so health, ammo
 * and positions start fresh.
 */
using System.Linq;
using CalviVex.EnemyAI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static Play;

public class WeaponTests
{
    /// <summary>
    /// Read on each use rather than cached, because each NewGame gives a new player state.
    /// </summary>
    static PlayerInventory Inventory => GSM.playerState.inventory;
    static WeaponType Weapon => GSM.playerState.weapon.CurrentWeaponType;

    static void Take(string pickup)
    {
        Player.position = GameObject.Find(pickup).transform.position;
        Frames(15);
    }

    /// <summary>
    /// The held frames decide how long the trigger is down. The closing frame lets the release
    /// register before the next press.
    /// </summary>
    static void Shoot(int frames = 1)
    {
        Mouse.current.leftButton.Press();
        Frames(frames);
        Mouse.current.leftButton.Release();
        Frames();
    }

    [Fact]
    public void MovementKeysMoveThePlayerAndTheMouseAims()
    {
        NewGame();
        var start = Player.position;
        var camera = Camera.main.transform.position;
        Keyboard.current[Key.W].Press();
        Seconds(1);
        Keyboard.current[Key.W].Release();
        Frames();
        // One second of W moves about 10 units along +Z with no drift in x. Two seconds later the
        // camera has followed by 9 to 11 units.
        Assert.InRange(Player.position.z - start.z, 9.5f, 10.5f);
        Assert.Equal(start.x, Player.position.x, 3);
        Seconds(2);
        Assert.InRange(Camera.main.transform.position.z - camera.z, 9, 11);

        Take("PistolPickup");
        var target = Player.position + new Vector3(5, 0, 0);
        Aim(target);
        var crosshair = Player.GetComponent<BirdsEyePlayerController>().crosshair.transform;
        Assert.True((crosshair.position - target).magnitude < 0.1f);
        Assert.True(Vector3.Distance(Player.forward, Vector3.right) < 0.01f);
        var cursor = UI.GetComponentInChildren<CrosshairController>();
        Assert.Same(cursor.dotCursorImage, Cursor.current);
        Assert.True(cursor.crosshairImage.enabled);
        Assert.Equal(GSM.playerState.crosshair2D, cursor.crosshairImage.rectTransform.position);

        // With the fist, aiming 8 units away leaves the crosshair 2 units from the player. A
        // ranged weapon instead shows the dot cursor; the fist shows the arrow cursor and the ring
        // crosshair.
        Tap(Key.Digit1);
        Aim(Player.position + new Vector3(-8, 0, 0));
        Assert.Equal(2, Vector3.Distance(crosshair.position, Player.position), 2);
        Frames(2);
        Assert.Same(cursor.arrowCursorImage, Cursor.current);
        Assert.True(cursor.ringCrosshairImage.enabled);
    }

    [Fact]
    public void PunchHitsWhatIsInFrontOnceItsCooldownAllows()
    {
        NewGame();
        var zombie = Find<Health>("Zombie1");
        zombie.transform.position = Player.position + new Vector3(0, 0, 1.5f);
        Aim(zombie.transform.position);
        // The second press falls inside the punch cooldown, so only one 20-point hit lands (100 →
        // 80). After 0.5 s a new punch lands (80 → 60).
        Shoot();
        Shoot();
        Frames(5);
        Assert.Equal(80, zombie.currentHealth);
        Seconds(0.5f);
        Shoot();
        Frames(5);
        Assert.Equal(60, zombie.currentHealth);
    }

    [Fact]
    public void PistolBulletDamagesTheZombieItHits()
    {
        NewGame();
        Take("PistolPickup");
        Assert.Equal(WeaponType.Pistol, Weapon);
        // The pickup gives 12 rounds. Holding the trigger for 20 frames spends only one of them,
        // and one bullet takes 25 health (100 → 75).
        Assert.Equal(12, Inventory.GetAmmo(WeaponType.Pistol));

        var zombie = Find<Health>("Zombie1");
        zombie.transform.position = Player.position + new Vector3(0, 0, 5);
        Aim(zombie.transform.position);
        Mouse.current.leftButton.Press();
        Frames();
        Assert.Single(GameObject.FindObjectsOfType<MuzzleFlash>());
        Assert.True(GSM.soundManager.sounds.First(s => s.name == "shotPistol").source.isPlaying);
        Frames(20);
        Mouse.current.leftButton.Release();
        Frames();
        Assert.Equal(75, zombie.currentHealth);
        Assert.Equal(11, Inventory.GetAmmo(WeaponType.Pistol));
        Assert.Empty(GameObject.FindObjectsOfType<MuzzleFlash>());

        var smoke = GameObject.Find("Smoke").transform.position;
        // The second shot is fired from beside the Smoke object and still lands: 75 → 50.
        Player.position = smoke + new Vector3(0, 0, -3);
        Seconds(2);
        zombie.transform.position = smoke + new Vector3(0, 0, 4);
        Aim(zombie.transform.position);
        Shoot(20);
        Assert.Equal(50, zombie.currentHealth);
    }

    [Fact]
    public void SerumHealsHumansAndHurtsZombies()
    {
        NewGame();
        Take("SerumGunPickup");
        var civilian = Find<Health>("Civilian");
        civilian.Damage(50);
        civilian.transform.position = Player.position + new Vector3(0, 0, 4);
        Aim(civilian.transform.position);
        Shoot(20);
        // The civilian, damaged to 50, is healed by 25. The serum later takes 25 from the zombie.
        Assert.Equal(75, civilian.currentHealth);
        Assert.Equal(1, GameObject.FindObjectOfType<LevelSystemManager>().score.humansHealed);

        var zombie = Find<Health>("Zombie1");
        // The civilian is moved behind the player so the second shot can only reach the zombie.
        // The 0.5 s wait lets the serum gun fire again.
        civilian.transform.position = Player.position + new Vector3(0, 0, -6);
        zombie.transform.position = Player.position + new Vector3(4, 0, 0);
        Aim(zombie.transform.position);
        Seconds(0.5f);
        Shoot(20);
        Assert.Equal(75, zombie.currentHealth);
    }

    [Fact]
    public void ShotgunFiresFivePelletsAndTheRifleFiresWhileHeld()
    {
        NewGame();
        Take("ShotgunPickup");
        Aim(Player.position + new Vector3(0, 0, 8));
        Mouse.current.leftButton.Press();
        Frames();
        // The pellets are counted by their clone name.
        Assert.Equal(5, GameObject.FindObjectsOfType<Attacker>().Count(a => a.name == "ShotgunBullet(Clone)"));
        Mouse.current.leftButton.Release();
        Assert.Equal(9, Inventory.GetAmmo(WeaponType.Shotgun));

        Take("RiflePickup");
        Assert.Equal(WeaponType.Rifle, Weapon);
        Aim(Player.position + new Vector3(0, 0, 8));
        Mouse.current.leftButton.Press();
        Seconds(1);
        Mouse.current.leftButton.Release();
        Frames();
        int left = Inventory.GetAmmo(WeaponType.Rifle);
        // Holding the trigger for one second spends 9 to 12 of the rifle's 60 rounds, and nothing
        // more is spent after release.
        Assert.InRange(60 - left, 9, 12);
        Seconds(1);
        Assert.Equal(left, Inventory.GetAmmo(WeaponType.Rifle));

        // Pressing again within one shot's interval keeps the rifle's rate, and switching weapons
        // while firing ends its attack animation.
        Mouse.current.leftButton.Press();
        Frames();
        Mouse.current.leftButton.Release();
        Frames();
        Mouse.current.leftButton.Press();
        Seconds(1);
        Assert.InRange(left - Inventory.GetAmmo(WeaponType.Rifle), 10, 13);
        Tap(Key.Digit1);
        Mouse.current.leftButton.Release();
        Frames();
        // Switching to the fist while the trigger is held clears the rifle's attack animation
        // flag.
        Assert.False(GameObject.FindObjectOfType<WeaponController>().GetComponent<Animator>().GetBool("attackRifle"));
    }

    [Fact]
    public void TheNoiseMakerIsLobbedAndItsBlastLuresZombies()
    {
        NewGame();
        Take("NoiseMakerPickup");
        Assert.Equal(WeaponType.NoiseMaker, Weapon);
        var zombie = Find<EnemyNpcControllerBase>("Zombie2");
        var spot = Player.position + new Vector3(6, 0, 0);
        zombie.transform.position = spot + new Vector3(10, 0, 0);
        Aim(spot);
        Seconds(0.3f);
        Shoot();
        Assert.Equal(2, Inventory.GetAmmo(WeaponType.NoiseMaker));
        Seconds(0.5f);
        // About half a second after the throw there is one blast. The zombie, 10 units past the
        // landing spot, enters the Attractor state with its attract point within 1.5 of that spot.
        // Half a second later it is closer and the blast object is gone.
        Assert.Single(GameObject.FindObjectsOfType<ChainAttacker>());
        Until(() => zombie.currentState is Attractor, 5);
        Assert.True((zombie.attractPoint - spot).magnitude < 1.5f);
        Seconds(0.5f);
        Assert.True((zombie.transform.position - spot).magnitude < 9);
        Assert.Empty(GameObject.FindObjectsOfType<ChainAttacker>());
    }

    [Fact]
    public void WeaponKeysSwitchAmongWeaponsWithAmmo()
    {
        NewGame();
        Take("PistolPickup");
        Take("RiflePickup");
        // Digit4 leaves the fist selected. Space cycles fist → pistol → rifle → fist through
        // weapons with ammo, and Digit3 picks the rifle.
        Tap(Key.Digit1);
        Assert.Equal(WeaponType.Fist, Weapon);
        Tap(Key.Digit4);
        Assert.Equal(WeaponType.Fist, Weapon);
        Tap(Key.Space);
        Assert.Equal(WeaponType.Pistol, Weapon);
        Tap(Key.Space);
        Assert.Equal(WeaponType.Rifle, Weapon);
        Tap(Key.Space);
        Assert.Equal(WeaponType.Fist, Weapon);
        Tap(Key.Digit3);
        Assert.Equal(WeaponType.Rifle, Weapon);
        Frames();
        var hud = UI.HUD.GetComponent<HudController>();
        var icons = hud.weaponContainer.transform.Cast<Transform>().ToList();
        Assert.Equal(6, icons.Count);
        // Of the six HUD icons, only the rifle's is white, and the bullet count shows its 60
        // rounds.
        Assert.Equal("RifleIcon(Clone)", icons.Single(i => i.GetComponent<Image>().color.Equals(Color.white)).name);
        Assert.Equal("60", hud.bulletCount.text);
    }

    [Fact]
    public void HealthPacksHealAndTheRespawningOneComesBack()
    {
        NewGame();
        // Starting from 200, the damage leaves 80. Each pack heals 50, giving 130 and then 180.
        GSM.playerState.health.Damage(120);
        Take("HealthPickup");
        Assert.Equal(130, GSM.playerState.health.currentHealth);
        Assert.Null(GameObject.Find("HealthPickup"));
        Take("HealthPickupWithRespawn");
        Assert.Equal(180, GSM.playerState.health.currentHealth);
        // The player is moved away so the respawned pack is not taken at once. After 5.5 s a new
        // clone sits under HealthRespawn.
        Player.position = Vector3.zero;
        Seconds(5.5f);
        var respawned = GameObject.Find("HealthRespawn").transform.GetChild(0);
        Assert.Equal("HealthPickupWithRespawn(Clone)", respawned.name);
    }

    [Fact]
    public void DamageShowsOnTheHudAndDeathStopsThePlayer()
    {
        NewGame();
        var hud = UI.HUD.GetComponent<HudController>();
        var animator = Player.GetComponent<Animator>();
        // Standing 1.2 units in front of Zombie1 lets it attack. One hit costs 10, and the damage
        // overlay clears within 0.3 s.
        Player.position = Find<Transform>("Zombie1").position + new Vector3(0, 0, -1.2f);
        Until(() => GSM.playerState.health.currentHealth < 200, 5);
        Assert.Equal(190, GSM.playerState.health.currentHealth);
        Assert.Equal(190, hud.playerHealthSlider.value);
        Assert.True(hud.damageOverlay.activeSelf);
        Seconds(0.3f);
        Assert.False(hud.damageOverlay.activeSelf);

        GSM.playerState.health.Damage(500);
        Assert.True(animator.GetBool("die"));
        var at = Player.position;
        Keyboard.current[Key.W].Press();
        Seconds(0.5f);
        Assert.Equal(at, Player.position);
    }

    [Fact]
    public void AWonGameMakesThePlayerDance()
    {
        NewGame();
        Take("PistolPickup");
        // Winning sets the dance flag and switches back to the fist even though the pistol was
        // held.
        GSM.GameWon();
        Assert.True(Player.GetComponent<Animator>().GetBool("winDance"));
        Assert.Equal(WeaponType.Fist, Weapon);
    }
}
