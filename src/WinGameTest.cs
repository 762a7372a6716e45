/*
 * Calls GameWon when any collider enters this trigger, whatever its tag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WinGameTest : MonoBehaviour
{

    GameSystemManager GSM;

    void Start()
    {
        GSM = FindObjectOfType<GameSystemManager>();
    }

    void OnTriggerEnter(Collider other)
    {
        GSM.GameWon();
    }
}
