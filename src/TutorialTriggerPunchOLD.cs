/*
 * Queues the punch voice line with its subtitle for 7 seconds and no action.
 */
using UnityEngine;

public class TutorialTriggerPunchOLD : BaseTutorialTrigger
{
    protected override void Awake()
    {
        soundEffect = SoundEffect.TutorialVO_2;
        subtitle = "Move towards a zombie and left mouse click to punch. Use the mouse to control rotation.";
        duration = 7f;
    }
}
