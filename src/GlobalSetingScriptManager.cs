using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton kept across scene loads. A later copy destroys its own GameObject.
/// </summary>
public class GlobalSetingScriptManager : MonoBehaviour
{
    public static GlobalSetingScriptManager Instance;
    private float volume;
    
    private void Awake()
    {
        if(Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
            Instance = this;
        }

        volume = AudioListener.volume;
    }

    public void MuteAll()
    {
        // Saves the current volume before muting, so UnmuteAll can restore it; a second call while
        // muted keeps the saved volume.
        if (AudioListener.volume > 0) volume = AudioListener.volume;
        AudioListener.volume =0;
    }
    public void UnmuteAll()
    {
        AudioListener.volume = volume;
    }
    public void PauseGame()
    {
        // A timeScale of 0 stalls FixedUpdate and WaitForSeconds, while Update still runs.
        Time.timeScale = 0;
    }

    public void ResumeGame()
    {
        Time.timeScale = 1;
    }

}
