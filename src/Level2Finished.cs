/*
 * Replaces the current scene with level 3 when SceneAfterAnimation is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Level2Finished : MonoBehaviour
{
    public void SceneAfterAnimation()
    {
        SceneManager.LoadScene("Team/level_3_ROUGH");
    }
}
