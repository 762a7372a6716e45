/*
 * Queues an aim subtitle for 5 seconds with SoundEffect.None and no action.
 */
using UnityEngine;

public class TutorialTriggerAim : BaseTutorialTrigger
{
    protected override void Awake()
    {
        soundEffect = SoundEffect.None;
        subtitle = "Move the mouse to turn and aim.";
        duration = 5f;
    }
}
