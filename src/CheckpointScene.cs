/*
 * Tutorial trigger whose action tells the player on the HUD that the hospital gate needs the
 * commander's keycard.
 */
using UnityEngine;

public class CheckpointScene : BaseTutorialTrigger
{

    private GameSystemManager GSM;

    protected override void Awake()
    {
        // This override does not call base.Awake, so only these inherited fields are set here.
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.CheckpointScene;
        subtitle = "";
        duration = 5.0f;
        action = SoldierBlurb;
    }

    void SoldierBlurb()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "The gate to the hospital is locked, you're gonna need the commander's keycard!" +
            "  He was last seen to the south in the shopping center up ahead!", 6);
    }
}
