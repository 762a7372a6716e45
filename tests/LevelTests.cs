/*
 * Tests level props, triggers and sound; each test starts a new game or jumps to a later level,
 * then moves the player onto named scene objects. Short properties reach the HUD, the tutorial
 * queue and a named sound's source, so checks can read message text, subtitles and playback. Time
 * passes in frames, game seconds or real seconds. Until polls a condition, optionally with a time
 * limit.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static Play;

public class LevelTests
{
    static HudController Hud => UI.HUD.GetComponent<HudController>();
    static TutorialQueue Queue => GameObject.FindObjectOfType<TutorialQueue>();
    /// <summary>
    /// Looks a sound up by name; First throws if no sound has that name.
    /// </summary>
    static bool Playing(string sound) => GSM.soundManager.sounds.First(s => s.name == sound).source.isPlaying;

    /// <summary>
    /// One melee swing: aim, press for one frame, release, and give three frames for the hit to
    /// land.
    /// </summary>
    static void Punch(Vector3 target)
    {
        Aim(target);
        Mouse.current.leftButton.Press();
        Frames();
        Mouse.current.leftButton.Release();
        Frames(3);
    }

    [Fact]
    public void TutorialStepsPlayOneAfterAnotherAndWaitOutTheMenu()
    {
        NewGame();
        // The start trigger's sound and HUD message play as soon as the game starts.
        Assert.True(Playing("triggerStartHere"));
        Assert.Equal("Click the spacebar to toggle between weapons.", Hud.messageText.text);
        Player.position = GameObject.Find("TutorialAim").transform.position;
        Frames(2);
        // Reaching the aim step at once leaves the subtitle empty while the earlier step plays.
        // Ten seconds with the menu open still show nothing. The line appears within five seconds
        // of closing the menu and clears about five seconds later.
        Assert.Equal("", Queue.subtitleText.text);
        Tap(Key.Escape);
        Seconds(10);
        Assert.Equal("", Queue.subtitleText.text);
        Tap(Key.Escape);
        Until(() => Queue.subtitleText.text == "Move the mouse to turn and aim.", 5);
        Seconds(5.1f);
        Assert.Equal("", Queue.subtitleText.text);
    }

    [Fact]
    public void CratesBreakIntoAPickupAndTheRespawningOneComesBack()
    {
        NewGame();
        var crate = GameObject.FindObjectOfType<BreakableProp>();
        // A higher fade speed makes the broken crate vanish within the 0.2 s waited below.
        crate.fadeSpeed = 10;
        Player.position = crate.transform.position + new Vector3(0, 0, -1.5f);
        Punch(crate.transform.position);
        // Two punches 0.6 s apart break the crate.
        Seconds(0.6f);
        Punch(crate.transform.position);
        Assert.False(crate.unbroken.activeSelf);
        Assert.True(crate.broken.activeSelf);
        // Concat<Component> lets weapon and health pickups be searched together; exactly one
        // cloned pickup must lie within 2 units of the crate.
        Assert.Single(GameObject.FindObjectsOfType<WeaponPickup>().Concat<Component>(GameObject.FindObjectsOfType<HealthPickup>()),
            p => p.name.EndsWith("(Clone)") && Vector3.Distance(p.transform.position, crate.transform.position) < 2);
        Seconds(0.2f);
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(crate == null);

        var respawn = GameObject.Find("CrateRespawn").transform;
        var second = respawn.GetComponentInChildren<BreakableProp2>();
        second.fadeSpeed = 10;
        // 20 damage breaks the respawning crate. Its parent empties at once, and a new Crate2
        // clone appears within five seconds.
        second.unbroken.GetComponent<Health>().Damage(20);
        Seconds(0.2f);
        Assert.Equal(0, respawn.childCount);
        Seconds(5);
        Assert.Equal("Crate2(Clone)", respawn.GetChild(0).name);
    }

    [Fact]
    public void TheTrashBinTipsOverAwayFromThePlayer()
    {
        NewGame();
        var bin = GameObject.FindObjectOfType<TrashBinMovement>();
        var pivot = bin.parent;
        Player.position = bin.transform.position + new Vector3(0.5f, 0, 0.5f);
        Frames(2);
        // Euler(0, 135, 0) turns forward to about (0.707, 0, -0.707); the pivot must match it
        // within 0.01. The bin's health is expected to stay at 20.
        Assert.True(Vector3.Distance(pivot.forward, Quaternion.Euler(0, 135, 0) * Vector3.forward) < 0.01f);
        Assert.Equal(20, bin.GetComponent<Health>().currentHealth);
        Assert.True(Playing("trashCan"));
    }

    [Fact]
    public void TheDoorStaysLockedUntilTheKeycardIsTaken()
    {
        NewGame();
        var door = Find<Door>("Door");
        Player.position = door.transform.position;
        Frames(2);
        Assert.Equal("The door is locked.  Find the keycard that will open it!", Hud.messageText.text);
        // Without the keycard the door shows the locked message and its animator's isOpen stays
        // false.
        Assert.False(door.GetComponentInChildren<Animator>().GetBool("isOpen"));

        // The boss is killed before the keycard pickup is looked up.
        Find<Health>("Boss").Damage(300);
        Player.position = GameObject.FindObjectOfType<KeycardPickup>().transform.position;
        Frames(2);
        Assert.True(door.keyCollected);
        Player.position = door.transform.position;
        Frames(2);
        Assert.True(door.GetComponentInChildren<Animator>().GetBool("isOpen"));
        // Stepping five units away closes the door again.
        Player.position = door.transform.position + new Vector3(-5, 0, 0);
        Frames(2);
        Assert.False(door.GetComponentInChildren<Animator>().GetBool("isOpen"));
    }

    [Fact]
    public void LeavingTheGroundSendsThePlayerBackAndSmokeHurts()
    {
        NewGame();
        Player.position = new Vector3(-12, 0, 14);
        Frames(2);
        // Walking off the ground from (-12, 0, 14) is expected to return the player to near the
        // origin.
        Keyboard.current[Key.W].Press();
        Until(() => Player.position.z < 10, 2);
        Keyboard.current[Key.W].Release();
        Assert.True(Player.position.magnitude < 0.5f);

        var human = Find<Health>("Human1");
        human.transform.position = GameObject.Find("Smoke").transform.position + new Vector3(0, 0, 3);
        // With its agent off, the human stays three units from the smoke; 2.3 real seconds there
        // should leave it between 80 and 90 health.
        human.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        RealSeconds(2.3f);
        Assert.InRange(human.currentHealth, 80, 90);
    }

    [Fact]
    public void StoryTriggersQueueTheirLinesAndMessages()
    {
        NewGame();
        // Five seconds pass first so the opening steps are over before the help trigger.
        Seconds(5);
        Player.position = GameObject.Find("HelpScene").transform.position;
        Frames(2);
        Assert.True(Playing("helpScene"));
        Assert.StartsWith("Too many zombies here", Hud.messageText.text);

        Player.position = GameObject.Find("DemoOver").transform.position;
        Frames(2);
        Assert.True(UI.demoOver.activeSelf && GSM.gameState.isPaused);
    }

    [Fact]
    public void LevelTwosClockSceneHandsOverTheGiftClock()
    {
        ReachLevel(1);
        Seconds(5);
        var clock = GameObject.FindObjectOfType<ParkingLotClockScene>().giftClock;
        Player.position = GameObject.Find("ParkingLotClockScene").transform.position;
        Frames(2);
        Assert.StartsWith("We have something special ready now", Hud.messageText.text);
        Assert.False(clock.activeSelf);
        Seconds(1.6f);
        Assert.True(clock.activeSelf);
    }

    [Fact]
    public void TheWinTriggerWinsTheGame()
    {
        ReachLevel(2);
        Player.position = GameObject.Find("WinGameTest").transform.position;
        Frames(2);
        Assert.True(GSM.gameState.isGameOver);
        Seconds(7.5f);
        Assert.True(UI.level3Ending.activeSelf);
    }

    [Fact]
    public void CommentaryLowersTheOtherSoundsForItsLength()
    {
        NewGame();
        var music = GSM.soundManager.currentMusicTrack;
        Assert.Equal("level1Music", music.name);
        Assert.False(GSM.soundManager.sounds.First(s => s.name == "openingMenuMusic").source.isPlaying);
        Assert.True(GSM.soundManager.isCommentaryPlaying);
        // While commentary plays, music sits at its 0.5 volume times 0.99; once commentary ends,
        // within five seconds, it returns to 0.5.
        Assert.Equal(0.5f * 0.99f, music.source.volume, 4);
        Until(() => !GSM.soundManager.isCommentaryPlaying, 5);
        Assert.Equal(0.5f, music.source.volume, 4);

        GSM.soundManager.PlaySoundEffect(SoundEffect.BoxHit);
        var box = GSM.soundManager.sounds.First(s => s.name == "boxHit").source;
        Assert.True(box.isPlaying);
        Seconds(0.5f);
        // A second BoxHit half a second in must not keep the sound playing past 1.1 s.
        GSM.soundManager.PlaySoundEffect(SoundEffect.BoxHit);
        Seconds(0.6f);
        Assert.False(box.isPlaying);
    }
}
