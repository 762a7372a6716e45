/*
 * Queues the health-bullets voice line with its subtitle for 7 seconds and no action.
 */
using UnityEngine;

public class TutorialTriggerHealthBulletsOLD : BaseTutorialTrigger
{
    protected override void Awake()
    {
        soundEffect = SoundEffect.TutorialVO_4;
        subtitle = "Pickup health bullets to shoot at people before they become zombies. Health bullets do not kill zombies.";
        duration = 7f;
    }
}
