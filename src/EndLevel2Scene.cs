/*
 * Tutorial trigger whose action shows a HUD message pointing the player to the lab in the suburbs.
 */
using UnityEngine;

public class EndLevel2Scene : BaseTutorialTrigger
{
    GameSystemManager GSM;
    /// <summary>
    /// This override does not call base.Awake; it only sets the inherited fields.
    /// </summary>
    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.EndScene;
        subtitle = "";
        duration = 5.0f;
        action = SoldierBlurb;
    }
    void SoldierBlurb()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "We have tracked down the source of the disease to the suburbs on the edge of town," +
            " we have a secret lab there as well building a cure.", 6);
    }
}
