/*
 * Shows a HUD message about a hidden medkit when the assigned quest zombie's Health raises its
 * death event.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProtectReward : MonoBehaviour
{
    public GameObject questZombie; // grab the quest zombie
    private GameSystemManager GSM;
    private bool zombieHasDied;
    private bool hasTriggered;

    void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        // The handler is attached only once, in Awake, so questZombie must be assigned before
        // then; without it the reward never fires.
        if (questZombie != null)
        {
            questZombie.GetComponent<Health>().onActionDie += TriggerReward;
        }
        else
        {
            Debug.Log("ProtectReward: Quest Zombie is null! Listener function not set up!");
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    void TriggerReward()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "Phew, that was close! Hey, if you end up getting hurt," +
            " I hid a medkit behind the dumpster up ahead.  Medkits will heal you right up!", 6.0f);
    }
}
