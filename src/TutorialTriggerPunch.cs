/*
 * When the player enters, queues the punch voice line for 5 seconds with no subtitle, and shows
 * the punch and crate help on the HUD when it starts playing.
 */
using UnityEngine;

public class TutorialTriggerPunch : BaseTutorialTrigger
{
    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.TriggerPunch;
        subtitle = "";
        duration = 5f;
        action = HumanCryForHelp;
    }

    void HumanCryForHelp()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "Press the Left Mouse Button (LMB) to punch.  Punch the crates to break them, maybe you will find something useful!", 6f);
    }
}
