/*
 * Same pattern as the first boss warning, but with the TriggerRifle sound and a different 5-second
 * HUD message.
 */
using UnityEngine;

public class TutorialTriggerBossWarning2 : BaseTutorialTrigger
{
    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.TriggerRifle;
        subtitle = "";
        duration = 6f;
        action = Warning;
    }

    void Warning()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "These mutations are getting out of control! Take down whatever lies ahead. Godspeed.", 5f);
    }
}
