using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CalviVex.UI;
using Host;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game the way a player does: the host's scenes, frames, buttons and keys.</summary>
static class Play
{
    public static GameSystemManager GSM => GameSystemManager.Instance;
    public static UIController UI => GSM.UI;

    /// <summary>Starts the player afresh, with saves in a new folder unless it restarts with the same data.</summary>
    public static void Start(bool keepData = false)
    {
        if (!keepData) Environment.SetEnvironmentVariable("GAME_DATA_PATH", Directory.CreateTempSubdirectory("zombie-game-").FullName);
        GameHost.Boot();
    }

    /// <summary>Starts a new game from the start menu in demo mode: introduction, then level 1.</summary>
    public static void NewGame()
    {
        Start();
        Frames();
        Click(UI.startMenu, "Demo");
        Seconds(12);
    }

    /// <summary>Plays from a new game through the levels' end triggers and win screens to a level.</summary>
    public static void ReachLevel(int index)
    {
        NewGame();
        for (int level = 1; level <= index; level++)
        {
            Player.position = GameObject.Find($"Level{level}End").transform.position;
            var winScreen = level == 1 ? UI.sceneOver1 : UI.sceneOver2;
            Until(() => winScreen.activeSelf);
            Click(winScreen, "Continue");
            Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == level && UI.HUD.activeSelf);
            Seconds(3);
        }
    }

    public static Transform Player => GSM.playerState.playerTransform;

    /// <summary>Points the mouse at a place on the ground.</summary>
    public static void Aim(Vector3 target)
    {
        Mouse.current.position.Set(Camera.main.WorldToScreenPoint(target));
        Frames(2);
    }

    public static void Frames(int count = 1)
    {
        for (int i = 0; i < count; i++) Engine.Step(GameHost.FrameTime);
        if (Engine.exceptions.Count > 0) throw new Exception("A script threw", Engine.exceptions[0]);
    }

    public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds / GameHost.FrameTime));

    /// <summary>Steps frames in real time, for the scripts that time themselves by the clock.</summary>
    public static void RealSeconds(float seconds)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds) { Frames(); Thread.Sleep(5); }
    }

    /// <summary>Steps frames until the condition holds, giving database replies time to arrive.</summary>
    public static void Until(Func<bool> condition, float seconds = 20)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) throw new TimeoutException("The game never reached the expected state");
            Frames();
            Thread.Sleep(1);
        }
    }

    public static void Click(GameObject panel, string name)
    {
        var button = panel.transform.Find(name).GetComponent<Button>();
        if (!button.isActiveAndEnabled) throw new InvalidOperationException(name + " is not on screen");
        button.Click();
    }

    public static void Tap(Key key)
    {
        Keyboard.current[key].Press();
        Frames();
        Keyboard.current[key].Release();
        Frames();
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
}
