using CalviVex;
using UnityEngine;

/// <summary>
/// Sends the player to scene 2 at a fixed spawn point when they enter the trigger.
/// </summary>
public class Level2EndTrigger : MonoBehaviour
{
    private GameSystemManager GSM;
    private SceneManagerSystem SMS;

    // Start is called before the first frame update
    void Start()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        SMS = GSM.SMS;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // The position is where the player is placed in the next scene.
            SMS.ChangeScenes(GSM.playerState.playerTransform.gameObject, new Vector3(285, 0, 47), 2);
        }
    }
}
