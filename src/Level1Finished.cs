/*
 * Replaces the current scene with level 2 when SceneAfterAnimation is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Level1Finished : MonoBehaviour
{
    public void SceneAfterAnimation()
    {
        SceneManager.LoadScene("Team/level_2_ROUGH");
    }
}
