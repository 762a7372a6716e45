// Host, the stand-in for the Unity player: the console program that starts the game.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>Starts the game on the stand-in engine (or the scene given with --scene) and runs frames
    /// in real time until the game quits, or for the number of seconds given with --seconds.</summary>
    static class Program
    {
        static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--seconds");
            double limit = at >= 0 ? double.Parse(args[at + 1]) : double.PositiveInfinity;
            int scene = Array.IndexOf(args, "--scene");
            GameHost.Boot(scene >= 0 ? args[scene + 1] : null);
            var clock = Stopwatch.StartNew();
            string shown = null;
            for (long frame = 1; !Engine.quitRequested && clock.Elapsed.TotalSeconds < limit; frame++)
            {
                Engine.Step(GameHost.FrameTime);
                string screen = GameHost.Describe();
                if (screen != shown) Console.WriteLine(shown = screen);
                int wait = (int)(frame * GameHost.FrameTime * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
        }
    }
}
