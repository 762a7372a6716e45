/*
 * SceneAfterAnimation maps nextScene values 0 to 3 onto four UI scene-loading calls.
 */
using UnityEngine;

public class audi : MonoBehaviour
{
    GameSystemManager GSM;
    public int nextScene;
    // Start is called before the first frame update
    void Start()
    {
        GSM = FindObjectOfType<GameSystemManager>();
    }

    public void SceneAfterAnimation()
    {
        // Example: nextScene 2 calls LoadScene3. Values outside 0 to 3 load nothing.
        if (nextScene == 0)
        {
            GSM.UI.StartScene1();
        }
        else if (nextScene == 1)
        {
            GSM.UI.LoadScene2();
        }
        else if (nextScene == 2)
        {
            GSM.UI.LoadScene3();
        }
        else if (nextScene == 3)
        {
            GSM.UI.LoadScene3Win();
        }
    }
}
