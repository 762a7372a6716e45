/*
 * When the player first enters, queues the fist-fight voice line with no subtitle for 10 seconds,
 * and shows a crate message on the HUD when it starts playing.
 */
using UnityEngine;

public class TriggerFistFight : BaseTutorialTrigger
{
    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.TriggerFistFight;
        subtitle = "";
        duration = 10f;
        action = CryForHelp;
    }

    void CryForHelp()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "Just ignore the yelling inside that crate, it's probably just a squirrel. Pesky rodents.", 5f);
    }
}
