/*
 * Tutorial trigger whose action shows a HUD message saying the people in the crates are mostly
 * sick and need saving.
 */
using UnityEngine;

public class CratesExplainer : BaseTutorialTrigger
{
    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.CratesExplainer;
        subtitle = "";
        // This trigger sets duration to 15, the longest of the shown triggers.
        duration = 15.0f;
        action = SoldierBlurb;
    }

    void SoldierBlurb()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "Bad news, all these people we've been smuggling in these crates; I mean the heroes we've been protecting for their safety," +
            " are mostly sick. Save as many as you can or you will not make it out of here.", 6);
    }
}
