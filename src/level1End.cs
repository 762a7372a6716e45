using UnityEngine;
using UnityEngine.SceneManagement;

public class level1End : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SceneAfterAnimation()
    {
        // The scene is loaded by name, so it must be in the build under exactly this name.
        SceneManager.LoadScene("level_2_ROUGH");
    }
}
