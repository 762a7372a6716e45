/*
 * When the player enters, queues the pistol voice line for 6 seconds with no subtitle. When the
 * queue starts that bundle, a coroutine waits 1 second and then shows the shooting message on the
 * HUD for 6 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialTriggerPistol : BaseTutorialTrigger
{
    public GameObject pistol;

    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.TriggerPistol;
        subtitle = "";
        duration = 6f;
        action = GivePistolAction;
    }

    void GivePistolAction()
    {
        // The queue calls the action and moves straight on, so the delay runs as this trigger's
        // own coroutine alongside the queue's timer.
        StartCoroutine(GivePistolDelay());
    }

    IEnumerator GivePistolDelay()
    {
        yield return new WaitForSeconds(1f);
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "You know how to pull a trigger, right?  Shoot by pressing the Left Mouse Button (LMB).", 6f);
        yield return new WaitForSeconds(1f);
    }
}
