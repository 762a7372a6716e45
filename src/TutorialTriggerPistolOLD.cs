/*
 * Queues the pistol voice line with a long subtitle for 8 seconds and no action.
 */
using UnityEngine;

public class TutorialTriggerPistolOLD : BaseTutorialTrigger
{
    protected override void Awake()
    {
        soundEffect = SoundEffect.TutorialVO_3;
        subtitle = "You know how to pull a trigger, right?  Press the Left Mouse Button (LMB) to shoot!  We need your help dealing with some zombies, follow me!";
        duration = 8f;
    }
}
