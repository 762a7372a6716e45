/*
 * Replaces the current scene with level 1 when SceneAfterAnimation is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Level3Finished : MonoBehaviour
{
    public void SceneAfterAnimation()
    {
        SceneManager.LoadScene("Team/level_1_ROUGH");
    }
}
