/*
 * Unlike the other triggers, starts its HUD message from Awake: one second after the object wakes,
 * the weapon-toggle hint shows for 3 seconds whether or not the player has arrived. Entering the
 * trigger still queues the toggle sound, with subtitle and duration left unset, so they are null
 * and 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialTriggerToggleWeaponType : BaseTutorialTrigger
{
    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        StartCoroutine(StartTutorial());
        soundEffect = SoundEffect.TriggerToggleWeaponType;
    }

    IEnumerator StartTutorial()
    {
        yield return new WaitForSeconds(1f);
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "Click the spacebar to toggle between weapons.", 3f);
        yield return new WaitForSeconds(1f);
    }
}
