using UnityEngine;
using UnityEngine.UI;

// used to change to different scenes in the middle of level
public class TestSceneManager : MonoBehaviour
{
    // index number of next scene we should move to 
    // set in inspector
    public int nextScene;

    // save new player position
    public float x_save;
    public float y_save;
    public float z_save;

    // black fade in between scene change
    public Image fader;
    public float fadeTime = 1.5f;

    // scene manager, to smoothly and indeed change scenes, find in gamesystemmanger heirarchy
    SceneManagerSystem SMS;
    GameSystemManager GSM;
    void Start()
    {
        SMS = FindObjectOfType<SceneManagerSystem>();
        GSM = FindObjectOfType<GameSystemManager>();
        // Any fader assigned in the inspector is replaced with the HUD's fader.
        fader = GSM.UI.HUD.GetComponent<HudController>().fader;
    }


    /// <summary>
    /// Change the scene to the next scene - this scene manager has a trigger zone in front of it, when
    /// the player collides with trigger zone, the scene change will occur
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerEnter(Collider other)
    {
        // This is the position the player is moved to in the next scene, taken from the inspector
        // values.
        Vector3 relocationVector = new Vector3(x_save,y_save,z_save);

        // Only colliders tagged Player trigger the change; anything else entering the zone is
        // ignored.
        if (other.tag == "Player")
        {

            // objec to move is player, vector to save the player move last to, and index number of next scene
            SMS.ChangeScenes(other.gameObject, relocationVector, nextScene);
        }
    }
}
