/*
 * Exercises the small prototype and sample scripts: menus, level select, gun menu, zombie demo,
 * dropdown sample, light bar, blinking light, pendulum clock, room debuggers and the in-game menu
 * key. Tests either boot a named scene through GameHost and click canvas buttons by name, or build
 * a bare scene with Empty and wire components by hand. Then they step time with the static Play
 * helpers and read the result. Each test starts from its own boot or Empty, so no objects carry
 * over between tests. Private serialized fields are filled through Set, and console output is
 * caught through Printed.
 */
using System;
using System.IO;
using System.Linq;
using CalviVex.Controls;
using CalviVex.UI;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Play;

public class PrototypeTests
{
    /// <summary>
    /// Looked up on every access, because a scene load replaces the canvas and a cached reference
    /// would keep pointing at the old one.
    /// </summary>
    static GameObject Canvas => GameObject.Find("Canvas");
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>An empty scene to place a script's objects in, as its scene would hold them.</summary>
    static void Empty()
    {
        // Clears the scene first, then adds an EventSystem, because button clicks and the
        // pointer-over check in the gun menu test go through EventSystem.current.
        Engine.Reset();
        new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    /// <summary>
    /// Writes a private instance field by reflection. GetField returns null when no field has that
    /// name, so a misspelled name makes SetValue throw instead of passing quietly.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);

    /// <summary>
    /// Swaps Console.Out for a StringWriter while run executes and returns everything written to
    /// it. The finally restores the previous writer even if run throws, so later output is not
    /// captured by mistake.
    /// </summary>
    static string Printed(Action run)
    {
        var old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { run(); } finally { Console.SetOut(old); }
        return output.ToString();
    }

    [Fact]
    public void TheStarterSceneOpensTheOtherScenesPausesAndQuits()
    {
        GameHost.Boot("Starter");
        Click(Canvas, "Pause");
        Assert.Equal(0, Time.timeScale);
        Click(Canvas, "Resume");
        Assert.Equal(1, Time.timeScale);
        Click(Canvas, "Start");
        // The scene change only shows up after a frame is stepped, so the assert comes after
        // Frames.
        Frames();
        Assert.Equal("LevelSelect", Scene);

        // Booted again because the first half left LevelSelect loaded.
        GameHost.Boot("Starter");
        Click(Canvas, "Settings");
        Frames();
        Assert.Equal("Setting", Scene);
        Click(Canvas, "Back");
        Frames();
        Assert.Equal("Starter", Scene);
        Click(Canvas, "Quit");
        // Quit only raises the engine's request flag, so the test process keeps running and can
        // assert on it.
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void TheSoundButtonMutesAndUnmutesByItsColour()
    {
        GameHost.Boot("Setting");
        // The volume is set to 0.7 rather than left at 1, so the second click shows that the
        // earlier volume comes back and is not simply reset to full.
        AudioListener.volume = 0.7f;
        var sound = Canvas.transform.Find("Sound").GetComponent<Image>();
        Click(Canvas, "Sound");
        Assert.Equal((0f, Color.red), (AudioListener.volume, sound.color));
        Click(Canvas, "Sound");
        Assert.Equal((0.7f, Color.green), (AudioListener.volume, sound.color));
    }

    [Theory]
    [InlineData("Level1", 0)]
    [InlineData("Level2", 1)]
    [InlineData("Level3", 2)]
    [InlineData("Replay", 0)]
    [InlineData("Level2Rough", 1)]
    public void LevelSelectClipsLoadTheLevelTheyName(string button, int level)
    {
        GameHost.Boot("LevelSelect");
        Click(Canvas, button);
        // The load waits between 0.9 and 1.1 seconds after the click: the scene is still
        // LevelSelect at 0.9 s and has changed by 1.1 s. The build index is checked instead of the
        // name, because Replay maps to index 0 and Level2Rough to index 1.
        Seconds(0.9f);
        Assert.Equal("LevelSelect", Scene);
        Seconds(0.2f);
        Assert.Equal(level, SceneManager.GetActiveScene().buildIndex);
        Assert.True(GameSystemManager.Instance.UI.startMenu.activeSelf);
    }

    [Fact]
    public void GunsCycleBothWaysAndTheButtonsHideWhileAPressStartsOutsideTheUi()
    {
        Empty();
        var buttons = new GameObject("Buttons");
        var guns = Enumerable.Range(0, 3).Select(i => new GameObject("Gun" + i)).ToArray();
        // The guns start inactive, so the first assert shows that the menu itself turns on the
        // first gun.
        foreach (var gun in guns) gun.SetActive(false);
        var menu = new GameObject("GunsMenu").AddComponent<GunsMenu>();
        menu.Buttons = buttons;
        menu.Guns = guns;
        Frames();
        Assert.True(guns[0].activeSelf);
        // PreviousGun from index 0 wraps to the last gun, index 2. Two NextGun calls then go 2 → 0
        // → 1, and each step leaves only the current gun active.
        menu.PreviousGun();
        Assert.True(guns[2].activeSelf && !guns[0].activeSelf);
        menu.NextGun();
        menu.NextGun();
        Assert.True(guns[1].activeSelf && !guns[2].activeSelf);

        // A press with nothing under the pointer hides Buttons, and the release shows them again.
        // Once pointerOverObject is set to buttons, the same press counts as a press on the UI, so
        // they stay shown.
        Mouse.current.leftButton.Press();
        Frames();
        Assert.False(buttons.activeSelf);
        Mouse.current.leftButton.Release();
        Frames();
        Assert.True(buttons.activeSelf);
        EventSystem.current.pointerOverObject = buttons;
        Mouse.current.leftButton.Press();
        Frames();
        Assert.True(buttons.activeSelf);
    }

    [Fact]
    public void ArrowKeysCycleTheZombieAnimationsAndTheLabel()
    {
        Empty();
        var zombie = new GameObject("zombie_mesh_pref").AddComponent<Animator>();
        var scene = new GameObject("Demo").AddComponent<DemoScene>();
        scene.text = new GameObject("Label").AddComponent<Text>();
        Frames();
        Assert.Equal("0. idle", scene.text.text);
        // LeftArrow from entry 0 wraps to the last entry, 8, and writes that number to the
        // animator's "index" integer. The two RightArrow taps then go 8 → 0 → 1.
        Tap(Key.LeftArrow);
        Assert.Equal(("8. die", 8), (scene.text.text, zombie.GetInteger("index")));
        Tap(Key.RightArrow);
        Tap(Key.RightArrow);
        Assert.Equal("1. walk", scene.text.text);
    }

    [Fact]
    public void TheDropdownSampleReportsTheSelectionsOrAsksForOne()
    {
        Empty();
        var sample = new GameObject("Sample").AddComponent<DropdownSample>();
        var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        var plain = new GameObject("Plain").AddComponent<TMP_Dropdown>();
        var placeholder = new GameObject("Placeholder").AddComponent<TMP_Dropdown>();
        Set(sample, "text", text);
        Set(sample, "dropdownWithoutPlaceholder", plain);
        Set(sample, "dropdownWithPlaceholder", placeholder);
        // A value of -1 on the placeholder dropdown means nothing is picked, so OnButtonClick
        // reports the error instead of the values.
        placeholder.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
        (plain.value, placeholder.value) = (1, 2);
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n1 - 2", text.text);
    }

    [Fact]
    public void TheLightBarSpinsAndTheLightBlinks()
    {
        Empty();
        var rotor = new GameObject("Rotor").transform;
        var light = new GameObject("Light");
        var bar = new GameObject("LightBar").AddComponent<LightbarDemo>();
        (bar.rotor, bar.lights, bar.Lightbar) = (new() { rotor }, new() { light }, false);
        Frames();
        Assert.False(light.activeSelf);
        bar.Lightbar = true;
        Seconds(1);
        Assert.True(light.activeSelf);
        // A fresh transform faces +Z. After one second the rotor's forward is within 0.05 of +X, a
        // quarter turn around the vertical axis.
        Assert.True(Vector3.Distance(rotor.forward, Vector3.right) < 0.05f);

        Light bulb = null;
        // The Light sits on a child of the lamp, and the BlinkingLight is on the lamp itself.
        Engine.Build(() =>
        {
            var lamp = new GameObject("Lamp");
            bulb = new GameObject("Bulb").AddComponent<Light>();
            bulb.transform.SetParent(lamp.transform);
            lamp.AddComponent<BlinkingLight>().blinkInterval2 = 0.2f;
        });
        // With blinkInterval2 at 0.2, the checked timeline is: on at 0.1 s, off at 0.3 s, still
        // off at 1.3 s, on again at 1.5 s.
        Seconds(0.1f);
        Assert.True(bulb.enabled);
        Seconds(0.2f);
        Assert.False(bulb.enabled);
        Seconds(1);
        Assert.False(bulb.enabled);
        Seconds(0.2f);
        Assert.True(bulb.enabled);

        // With blinkInterval2 set to zero, the bulb is on 1.4 s later and off again one second
        // after that.
        bulb.GetComponentInParent<BlinkingLight>().blinkInterval2 = 0;
        Seconds(1.4f);
        Assert.True(bulb.enabled);
        Seconds(1);
        Assert.False(bulb.enabled);
    }

    [Fact]
    public void TicksAndTaksAlternateAndTheGreetingIsPrinted()
    {
        Empty();
        var clock = new GameObject("Clock");
        clock.AddComponent<BoxCollider>().isTrigger = true;
        var source = clock.AddComponent<AudioSource>();
        var sound = clock.AddComponent<PlaySecSound>();
        // Two separate clips of 10 samples at 100 Hz, so oneShots can tell which sound played.
        AudioClip tick = AudioClip.Create("tick", 10, 1, 100, false), tak = AudioClip.Create("tak", 10, 1, 100, false);
        Set(sound, "soundTick", tick);
        Set(sound, "soundTak", tak);
        var pendulum = new GameObject("Pendulum");
        pendulum.AddComponent<SphereCollider>();
        pendulum.AddComponent<Rigidbody>().isKinematic = true;
        // The pendulum moves one frame at a time between x = 0, inside the clock's unit trigger
        // box, and x = 5, outside it. Each move back to 0 is an entry, which gives tick, tak,
        // tick. The kinematic Rigidbody is needed because Unity only sends trigger events when a
        // Rigidbody is involved.
        foreach (var x in new[] { 0f, 5f, 0f, 5f, 0f }) { pendulum.transform.position = new Vector3(x, 0, 0); Frames(); }
        Assert.Equal(new[] { tick, tak, tick }, source.oneShots);

        // NewScript's greeting appears in the console after a single frame.
        Assert.Contains("Hello now from final update to the Master Branch", Printed(() => { new GameObject("New").AddComponent<NewScript>(); Frames(); }));
    }

    [Fact]
    public void DebuggersReportRoomsAndQueueTheirSample()
    {
        NewGame();
        GameObject.Find("Room2").AddComponent<RoomDebugger>();
        GameObject.Find("Room3").AddComponent<RoomCountDebugger>();
        // The player is moved to x = 20 and then x = 40, with two frames at each spot, so the
        // debuggers see it enter the rooms.
        var printed = Printed(() => { Player.position = new Vector3(20, 0, 0); Frames(2); Player.position = new Vector3(40, 0, 0); Frames(2); });
        // Room1 is optional in the pattern, so the line passes whether or not Room1 is listed
        // before Room2.
        Assert.Matches(@"MyRooms  (Room1 )?Room2 \n", printed);
        Assert.Matches(@"MyRoomsAndNeighbors  Room\d Room\d Room\d \n", printed);
        Assert.Contains("ENTER: room Room3   character PlayerEmpty", printed);
        Assert.Contains("Print occupants of room: Room3\nplayer :  PlayerEmpty  |  zombie :  Boss", printed);

        var queue = GameObject.FindObjectOfType<TutorialQueue>();
        queue.gameObject.AddComponent<TutorialQueueDebugger>();
        // Polls until the queued sample's subtitle text appears, with 10 as the limit given to
        // Until.
        Until(() => queue.subtitleText.text == "zombie punch swoosh sound", 10);
    }

    [Fact]
    public void GameControlsToggleTheSaveMenuWithTheMenuKey()
    {
        Empty();
        var canvas = new GameObject("Canvas");
        // The canvas is inactive when UIController is added, and Unity does not run Awake on a
        // component while its object is inactive.
        canvas.SetActive(false);
        var ui = canvas.AddComponent<UIController>();
        ui.inGameMenu = new GameObject("InGameMenu");
        ui.inGameMenu.SetActive(false);
        var controls = new GameObject("Controls").AddComponent<GameControls>();
        controls.controller = ui;
        // Escape does nothing while isPlaying is false. Once it is true, the menu is open after
        // the next frame, and the next Escape closes it.
        Tap(Key.Escape);
        Assert.False(ui.inGameMenu.activeSelf);
        ui.isPlaying = true;
        Frames();
        Assert.True(ui.inGameMenu.activeSelf);
        Tap(Key.Escape);
        Assert.False(ui.inGameMenu.activeSelf);
    }
}
