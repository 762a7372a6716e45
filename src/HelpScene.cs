/*
 * Tutorial trigger whose Awake, without calling base.Awake, sets the inherited fields so that its
 * action shows a HUD message urging the player to pick up medicine.
 */
using UnityEngine;

public class HelpScene : BaseTutorialTrigger
{

    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.HelpScene;
        subtitle = "";
        duration = 5.0f;
        action = HelpScream;
    }

    void HelpScream()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "Too many zombies here, make sure to pickup medicine." +
            " We want healthy victims, I mean heroes.", 4);
    }
}
