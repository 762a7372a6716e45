/*
 * When the player enters, queues the boss-warning voice line for 6 seconds with no subtitle, and
 * shows the warning on the HUD when the queue starts it.
 */
using UnityEngine;

public class TutorialTriggerBossWarning : BaseTutorialTrigger
{
    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.TriggerBossWarning;
        subtitle = "";
        duration = 6f;
        action = Warning;
    }

    void Warning()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "There is something massive in the southwest corner of town, go check it out!", 5f);
    }
}
