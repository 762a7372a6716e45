/*
 * Runs end-to-end xUnit tests that drive the whole game through the static Play helpers. They
 * place the player, press keys and mouse buttons, click named menu buttons and let frames or
 * seconds pass, then check the game state manager, UI panels, scene index and saves. Local saving
 * is checked through the save file in persistent data. Remote saving is checked through rows in
 * the saved-game repository for a freshly registered user. The helpers at the top set up shared
 * situations: taking the pistol and firing one shot, or healing a human with the serum gun.
 */
using System;
using System.IO;
using System.Linq;
using CalviVex.Models;
using CalviVex.SavingSystem;
using CalviVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

public class FlowTests
{
    /// <summary>
    /// Path of the local save file; tests delete it so that a later check can prove a step wrote it
    /// anew.
    /// </summary>
    static string SaveFile => Path.Combine(Application.persistentDataPath, "save.sav");
    /// <summary>
    /// Pistol ammo in the player's inventory; after the single shot from TakePistolAndFire the
    /// tests expect 11.
    /// </summary>
    static int Ammo => GSM.playerState.inventory.GetAmmo(WeaponType.Pistol);

    /// <summary>
    /// Moves the player onto the pistol pickup and lets three frames pass for the pickup to
    /// register. It then aims six units along +z and clicks once, holding the button for one frame.
    /// </summary>
    static void TakePistolAndFire()
    {
        Player.position = GameObject.Find("PistolPickup").transform.position;
        Frames(3);
        Aim(Player.position + new Vector3(0, 0, 6));
        Mouse.current.leftButton.Press();
        Frames();
        Mouse.current.leftButton.Release();
        Frames();
    }

    /// <summary>
    /// Collects the serum gun, moves the given human four units in front of the player and holds
    /// fire for 20 frames. Both callers damage the human first and then expect one heal to be
    /// counted.
    /// </summary>
    static void ShootSerumAt(Health human)
    {
        Player.position = GameObject.Find("SerumGunPickup").transform.position;
        Frames(3);
        human.transform.position = Player.position + new Vector3(0, 0, 4);
        Aim(human.transform.position);
        Mouse.current.leftButton.Press();
        Frames(20);
        Mouse.current.leftButton.Release();
        Frames();
    }

    [Fact]
    public void NewGameShowsTheControlsThenStartsLevelOneAfresh()
    {
        // Dirties the game first (pistol taken, player hurt, a zombie killed) so the checks below
        // can tell a fresh level from a carried-over one.
        NewGame();
        TakePistolAndFire();
        Player.GetComponent<Health>().Damage(50);
        Find<Health>("Zombie2").Damage(100);
        Tap(Key.Escape);
        Click(UI.inGameMenu, "Quit");
        Click(UI.startMenu, "Demo");
        Click(UI.localLoad, "NewGame");
        Assert.True(UI.CharacterControls.activeSelf);
        // Removing the save before Continue makes the later File.Exists check prove that starting
        // the new game wrote it.
        File.Delete(SaveFile);
        Click(UI.CharacterControls, "Continue");
        Assert.True(UI.introduction.activeSelf);
        // Twelve seconds lets the introduction run out; the other tests wait the same before play
        // starts.
        Seconds(12);

        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.True(UI.HUD.activeSelf && UI.isPlaying && !GSM.gameState.isPaused);
        // A fresh state means fist with no pistol ammo, full 200 health and no kills under the
        // stats key "0", used for the first level.
        Assert.Equal((WeaponType.Fist, 0), (GSM.playerState.weapon.CurrentWeaponType, Ammo));
        Assert.Equal(200, GSM.playerState.health.currentHealth);
        Assert.Equal(0, GSM.GetGameStats()["0"].zombiesKilled);
        Assert.True(File.Exists(SaveFile));
        Assert.Equal("level1Music", GSM.soundManager.currentMusicTrack.name);
    }

    [Fact]
    public void LocalLoadRestoresTheSavedLevel()
    {
        NewGame();
        // The civilian is hurt and then healed with serum so one heal is saved. Human1 is killed,
        // and six seconds later it has risen as a zombie marked isTransitioned; that zombie's
        // identifier is kept to find it after loading.
        var civilian = Find<Health>("Civilian");
        civilian.Damage(50);
        ShootSerumAt(civilian);
        TakePistolAndFire();
        Player.position = new Vector3(-5, 0, 2);
        GSM.playerState.health.Damage(50);
        Find<Health>("Human1").Damage(100);
        Seconds(6);
        var risen = GameObject.FindObjectsOfType<Enemy1Controller>().Single(z => z.isTransitioned);
        string risenId = risen.GetComponent<SaveableEntity>().GetUniqueIdentifier();
        // A changed master volume checks that settings are restored along with the save.
        UI.settings.transform.Find("MasterVolume").GetComponent<UnityEngine.UI.Slider>().value = 0.3f;
        Tap(Key.Escape);
        // Captured after Escape has paused the game, so nothing moves or takes damage between
        // these values and the save.
        var (position, health) = (Player.position, GSM.playerState.health.currentHealth);
        Click(UI.inGameMenu, "Save");
        Click(UI.inGameMenu, "Quit");

        // Restarts with keepData set, so the save file written above is there to load.
        Start(keepData: true);
        Click(UI.startMenu, "Demo");
        Click(UI.localLoad, "Load");
        // Position, health, weapon and ammo are checked 0.3 s in; the HUD and unpaused state are
        // checked only after a further 1.5 s.
        Seconds(0.3f);
        Assert.Equal(position, Player.position);
        Assert.Equal((health, WeaponType.Pistol, 11), (GSM.playerState.health.currentHealth, GSM.playerState.weapon.CurrentWeaponType, Ammo));
        Seconds(1.5f);
        Assert.True(UI.HUD.activeSelf && !GSM.gameState.isPaused);
        // The killed human stays gone and the risen zombie keeps its identifier. The room count is
        // 2: three humans less Human1, with the healed civilian still counted.
        Assert.Null(GameObject.Find("Human1"));
        Assert.Contains(GameObject.FindObjectsOfType<SaveableEntity>(), e => e.GetUniqueIdentifier() == risenId);
        Assert.Equal(0.3f, GSM.settings.masterVolume);
        Assert.Equal(1, GSM.GetGameStats()["0"].humansHealed);
        Assert.Equal(2, GameObject.FindObjectOfType<RoomManager>().GetHumanNPCCount());
    }

    [Fact]
    public void RemoteSavesAddRowsAndAPickedSaveIsRestored()
    {
        // A random ten-character suffix keeps this user apart from users left in the store by
        // earlier runs.
        string name = "player" + Guid.NewGuid().ToString("N").Substring(0, 10);
        var user = new ApplicationUser { Username = name, Password = "secret", CreationDate = DateTime.Now, IsActive = true };
        new ApplicationUserRepository().Add(user).Wait();
        // Counts this user's rows in the remote store; each call makes a new repository and blocks
        // on the result.
        int Rows() => new SavedGameRepository().GetUserSavedGames(user.Id).Result.Count();

        void StartAndLogIn()
        {
            Start();
            var login = UI.startMenu.GetComponent<StartMenuController>();
            login.userName.Type(name);
            login.password.Type("secret");
            Click(UI.startMenu, "Login");
        }
        // The row with the highest Id is taken as the most recent save.
        SavedGame Newest() => new SavedGameRepository().GetUserSavedGames(user.Id).Result.OrderBy(g => g.Id).Last();
        Transform List() => UI.remoteLoad.transform.Find("Panel");
        // Walks onto the level-one exit and continues past the level-over screen. It waits until
        // scene 1 shows the HUD, then gives three more seconds for the level to settle.
        void OnToLevelTwo()
        {
            Player.position = GameObject.Find("Level1End").transform.position;
            Until(() => UI.sceneOver1.activeSelf);
            Click(UI.sceneOver1, "Continue");
            Until(() => SceneManager.GetActiveScene().buildIndex == 1 && UI.HUD.activeSelf);
            Seconds(3);
        }

        StartAndLogIn();
        Until(() => UI.introduction.activeSelf);
        Seconds(12);
        // Starting play with a logged-in user writes the first remote row; the manual save below
        // writes the second.
        Until(() => Rows() == 1);
        TakePistolAndFire();
        Player.position = new Vector3(4, 0, -2);
        RealSeconds(1.1f);
        Tap(Key.Escape);
        Click(UI.inGameMenu, "Save");
        Until(() => Rows() == 2);
        var newest = Newest();
        // The saved JSON is expected to contain the player's entity identifier.
        Assert.Contains("player-0", newest.GameData);
        // Ten dummy saves a day apart bury the real save in the list, so picking it by its text is
        // really tested.
        for (int i = 0; i < 10; i++)
            new SavedGameRepository().Add(new SavedGame { GameId = 1, UserId = user.Id, SaveTime = new DateTime(2020, 1, 1).AddDays(i), GameData = "{}" }).Wait();

        StartAndLogIn();
        Until(() => List().childCount == 11);
        // List items show the save time as text, so the newest save is found by matching
        // SaveTime.ToString() on a cloned menu item.
        void PickNewest() => List().Cast<Transform>().First(t => t.name == "MenuItem(Clone)" && t.Find("Text").GetComponent<TMP_Text>().text == newest.SaveTime.ToString())
            .GetComponent<UnityEngine.UI.Button>().Click();
        PickNewest();
        // Ammo back at 11 signals that the picked save has been applied.
        Until(() => Ammo == 11);
        Assert.Equal(new Vector3(4, 0, -2), Player.position);
        Assert.True(UI.HUD.activeSelf && UI.isPlaying && !UI.remoteLoad.activeSelf);
        Tap(Key.Escape);
        // Loading from the in-game menu opens the same save list as logging in.
        Click(UI.inGameMenu, "Load");
        Until(() => List().childCount == 11);

        PickNewest();
        Until(() => Ammo == 11);
        Seconds(1);
        OnToLevelTwo();
        Player.position += new Vector3(-2, 0, -4);
        // Zombie1 takes 40 of its 100 health, leaving the 60 checked after the final load.
        GSM.playerState.health.Damage(30);
        Find<Health>("Zombie1").Damage(40);
        var (position, health) = (Player.position, GSM.playerState.health.currentHealth);
        RealSeconds(1.1f);
        int rows = Rows();
        Tap(Key.Escape);
        Click(UI.inGameMenu, "Save");
        Until(() => Rows() == rows + 1);
        newest = Newest();

        // A new game forgets the levels played before it: level 2 opens fresh.
        Click(UI.inGameMenu, "Quit");
        Click(UI.homeMenu, "NewGame");
        Click(UI.CharacterControls, "Continue");
        Seconds(12);
        OnToLevelTwo();
        // Fresh level two: Zombie1 has its full 100 health again.
        Assert.Equal(100, Find<Health>("Zombie1").currentHealth);
        // The level change's saves land before the restart, as they would before a player quits.
        RealSeconds(1.1f);

        StartAndLogIn();
        Until(() => List().childCount == 11);
        PickNewest();
        // The picked save reopens scene 1 on its own, with the player's state and Zombie1's 60
        // health.
        Until(() => SceneManager.GetActiveScene().buildIndex == 1 && Ammo == 11);
        Assert.Equal(position, Player.position);
        Assert.Equal((health, WeaponType.Pistol), (GSM.playerState.health.currentHealth, GSM.playerState.weapon.CurrentWeaponType));
        Assert.Equal(60, Find<Health>("Zombie1").currentHealth);
    }

    [Fact]
    public void FinishingALevelCarriesThePlayerIntoTheNext()
    {
        NewGame();
        TakePistolAndFire();
        GSM.playerState.health.Damage(50);
        Player.position = GameObject.Find("Level1End").transform.position;
        Seconds(1);
        Assert.True(UI.HUD.GetComponent<HudController>().fader.color.a > 0.5f);
        Until(() => UI.sceneOver1.activeSelf);
        Assert.True(GSM.gameState.isPaused);
        Assert.Equal("level1EndMusic", GSM.soundManager.currentMusicTrack.name);
        Click(UI.sceneOver1, "Continue");
        Assert.True(UI.level1Ending.activeSelf);
        Until(() => SceneManager.GetActiveScene().buildIndex == 1);
        Seconds(3);
        // The player arrives at the spawn point for scene 1 and keeps the pistol; 200 health less
        // the 50 damage taken in level one gives 150.
        Assert.Equal(Host.Scenes.Spawns[1], Player.position);
        Assert.Equal((150, WeaponType.Pistol, 11), (GSM.playerState.health.currentHealth, GSM.playerState.weapon.CurrentWeaponType, Ammo));
        Assert.Equal("level2Music", GSM.soundManager.currentMusicTrack.name);
        Assert.True(UI.HUD.activeSelf && !GSM.gameState.isPaused);
    }

    [Fact]
    public void ARevisitedLevelIsRestoredFromTheSave()
    {
        ReachLevel(1);
        Find<Health>("Zombie1").Damage(100);
        Seconds(1);
        // Builds a trigger three units from the player whose TestSceneManager leads back into
        // scene 1. Zombie1, killed before leaving, must come back dead at 0 health rather than
        // fresh.
        var back = new GameObject("ReplayLevel");
        back.transform.position = Player.position + new Vector3(3, 0, 0);
        back.AddComponent<BoxCollider>().isTrigger = true;
        back.AddComponent<TestSceneManager>().nextScene = 1;
        Player.position = back.transform.position;
        Until(() => UI.sceneOver1.activeSelf);
        Click(UI.sceneOver1, "Continue");
        Until(() => SceneManager.GetActiveScene().buildIndex == 1);
        Seconds(3);
        Assert.True(Find<Enemy1Controller>("Zombie1").isDead);
        Assert.Equal(0, Find<Health>("Zombie1").currentHealth);
    }

    [Fact]
    public void PlayerDeathShowsTheDeathScreenAfterItsWait()
    {
        NewGame();
        GSM.playerState.health.Damage(500);
        Assert.True(GSM.gameState.isDead);
        Assert.False(GSM.playerInput.PlayerControls.enabled);
        // The death screen must not appear within 6 s but must appear by 7.5 s.
        Seconds(6);
        Assert.False(UI.gameOverPlayerDeath.activeInHierarchy);
        Seconds(1.5f);
        Assert.True(UI.gameOverPlayerDeath.activeInHierarchy && GSM.gameState.isPaused);
        Assert.Equal("gameOverPlayerDeath", GSM.soundManager.currentMusicTrack.name);
    }

    [Fact]
    public void LosingEveryHumanShowsTheHumansDeadScreen()
    {
        NewGame();
        foreach (var human in new[] { "Human1", "Human2", "Civilian" }) Find<Health>(human).Damage(100);
        // Killing all three humans empties the room count and ends the game; the humans-dead
        // screen appears within a further 7.5 s.
        Seconds(6);
        Assert.Equal(0, GameObject.FindObjectOfType<RoomManager>().GetHumanNPCCount());
        Assert.True(GSM.gameState.isGameOver);
        Seconds(7.5f);
        Assert.True(UI.gameOverHumansDead.activeInHierarchy);
        Assert.Equal("gameOverFriendlyDeath", GSM.soundManager.currentMusicTrack.name);
    }

    [Fact]
    public void WinningTheGameShowsTheEndingThenTheFinalWinScreen()
    {
        NewGame();
        GSM.GameWon();
        Assert.True(GSM.gameState.isGameOver);
        // The ending appears within 7.5 s of the win and the final win screen within 11 s after
        // that.
        Seconds(7.5f);
        Assert.True(UI.level3Ending.activeSelf);
        Seconds(11);
        Assert.True(UI.gameOverPlayerWins.activeInHierarchy);
        Assert.Equal("level3EndMusic", GSM.soundManager.currentMusicTrack.name);
    }

    [Fact]
    public void KillsAndHealsAreCountedPerLevelAndShownInTheMenu()
    {
        NewGame();
        Find<Health>("Zombie2").Damage(100);
        var human = Find<Health>("Civilian");
        human.Damage(40);
        ShootSerumAt(human);
        Find<Health>("Human1").Damage(100);
        // One zombie killed, one human healed and one human killed. The six-second wait lets the
        // killed human finish turning before the score is read.
        Seconds(6);
        var score = GameObject.FindObjectOfType<LevelSystemManager>().score;
        Assert.Equal((1, 1, 1), (score.zombiesKilled, score.humansHealed, score.humansKilled));
        Tap(Key.Escape);
        Assert.Equal("1", UI.levelZombiesKilled.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("1", UI.gameHumansHealed.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("1", UI.gameHumansKilled.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(1, GSM.GetGameStats()["0"].humansHealed);
    }
}
