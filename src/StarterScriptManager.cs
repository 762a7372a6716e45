using UnityEngine;
using UnityEngine.SceneManagement;

public class StarterScriptManager : MonoBehaviour
{
        // used to change scene to Level Select
        public void StartGame()
        {
            SceneManager.LoadScene("LevelSelect");
            // Time scale is restored to 1 so a scene left while paused does not load frozen.
            Time.timeScale=1;
        }

        // used to change scene to Setting Scene
        public void Settings()
        {
            SceneManager.LoadScene("Setting");
            Time.timeScale=1;
        }
        public void QuitGame() {
            // Has no effect in the editor; it only closes a built player.
            Application.Quit();
        }
}
