// Stand-in for the Unity engine: time, logging, application paths, player preferences and the cursor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = unscaledTime = 0; timeScale = 1; frameCount = 0; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message ?? "Null");
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception)
        {
            Engine.exceptions.Add(exception);
            Console.WriteLine(exception);
        }
    }

    public static class Application
    {
        /// <summary>The folder named by GAME_DATA_PATH, else one under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "zombie-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static void Quit() => Engine.quitRequested = true;
    }

    /// <summary>Preferences kept in memory and written to a file in the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, string> Load() => System.IO.File.Exists(File)
            ? System.IO.File.ReadAllLines(File).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        /// <summary>
        /// Each call reloads the whole file and rewrites it at once, while Unity keeps changes in
        /// memory until PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            var prefs = Load();
            prefs[key] = value;
            Write(prefs);
        }

        public static void DeleteKey(string key)
        {
            var prefs = Load();
            if (prefs.Remove(key)) Write(prefs);
        }

        static void Write(Dictionary<string, string> prefs) => System.IO.File.WriteAllLines(File, prefs.Select(p => p.Key + "\t" + p.Value));
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        /// <summary>The texture the cursor currently shows (null is the system arrow).</summary>
        public static Texture2D current { get; private set; }
        /// <summary>
        /// The hotspot and cursor mode are ignored here, while Unity uses the hotspot as the click
        /// point within the image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
    }

    public class Texture : Object { public int width { get; protected set; } public int height { get; protected set; } }
    public sealed class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }
    public sealed class Sprite : Object { }
}
