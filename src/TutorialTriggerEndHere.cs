/*
 * Queues the closing voice line with its subtitle for 3 seconds and no action.
 */
using UnityEngine;

public class TutorialTriggerEndHere : BaseTutorialTrigger
{
    protected override void Awake()
    {
        soundEffect = SoundEffect.TriggerEndHere;
        subtitle = "Now go and save the world!";
        duration = 3f;
    }
}
