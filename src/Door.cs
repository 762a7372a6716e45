/*
 * Opens and closes a door through the Animator's isOpen flag when Player, HumanNPC or Zombie
 * colliders enter or leave its trigger, but only once keyCollected has been set to true from
 * outside.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    private Animator anim;
    private GameSystemManager GSM;
    private LayerMask openers;
    private LayerMask npcOpeners;
   
    public bool keyCollected
    {
        get;
        set;
    }

    private void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        anim = GetComponentInChildren<Animator>();
        keyCollected = false;
        openers = LayerMask.GetMask("Player", "HumanNPC", "Zombie");
    }

    private void OnTriggerEnter(Collider other)
    {
        int layer = other.transform.gameObject.layer;
        // The layer test shifts 1 by the layer number and ANDs it with the mask; layer 9 gives
        // 512, which passes only if bit 9 is in openers.
        if (!anim.GetBool("isOpen") && ((openers.value & (1 << layer))) > 0 && keyCollected)
        {
            //If the entering layer is allowed to open doors and the key has been collected, open the door
            anim.SetBool("isOpen", true);
        }
        else if (!anim.GetBool("isOpen") && !keyCollected && other.tag == "Player")
        {
            // Only the player gets the locked message, and only while the door is shut and no key
            // has been collected.
            GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "The door is locked.  Find the keycard that will open it!", 5);
        }
    }
    private void OnTriggerExit(Collider other)
    {
        int layer = other.transform.gameObject.layer;
        if (anim.GetBool("isOpen") && ((openers.value & (1 << layer))) > 0 && keyCollected)
        {
            anim.SetBool("isOpen", false);
        }
    }
}
