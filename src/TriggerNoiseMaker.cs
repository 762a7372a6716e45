/*
 * When the player enters, queues the noisemaker voice line with its subtitle for 6 seconds and no
 * action.
 */
using UnityEngine;

public class TriggerNoiseMaker : BaseTutorialTrigger
{
    protected override void Awake()
    {
        soundEffect = SoundEffect.TutorialVO_9;
        subtitle = "Grab the noisemaker, and use it to set alarms and distract the zombies.";
        duration = 6f;
    }
}
