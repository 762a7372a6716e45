// Host, the stand-in for the Unity player: the player's start-up and a text view of the screen.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>What the Unity player does at start: apply the project settings, register the build's
    /// scenes, create the persistent GameSystemManager and load the first scene.</summary>
    public static class GameHost
    {
        public const float FrameTime = 1f / 60;

        /// <summary>Starts the game, or the named scene of the build (without the game's persistent systems).</summary>
        public static void Boot(string scene = null)
        {
            Engine.Reset();
            ProjectSettings.Apply();
            Prefabs.Clear();
            Scenes.Register();
            if (scene != null) SceneManager.LoadScene(scene);
            else
            {
                Object.Instantiate(Prefabs.GameSystemManager);
                SceneManager.LoadScene(0);
            }
            Engine.Step(FrameTime);
        }

        /// <summary>A line saying what the screen shows: the scene, the open panels and the music.</summary>
        public static string Describe()
        {
            var gsm = GameSystemManager.Instance;
            if (gsm == null) return "Scene: " + SceneManager.GetActiveScene().name;
            var panels = gsm.UI.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name != "Crosshair").Select(t => t.name);
            var music = gsm.soundManager.currentMusicTrack;
            return $"Scene: {SceneManager.GetActiveScene().name} | Screen: {string.Join(", ", panels)} | Music: {(music.source != null && music.source.isPlaying ? music.name : "none")}";
        }
    }
}
