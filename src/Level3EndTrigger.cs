using CalviVex;
using CalviVex.UI;
using UnityEngine;

/// <summary>
/// Final level exit: starts the ending sequence through the UI instead of loading another scene.
/// </summary>
public class Level3EndTrigger : MonoBehaviour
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
            // Runs again on every Player entry, since nothing guards against repeats.
            GSM.UI.StartEnding();
        }
    }
}
