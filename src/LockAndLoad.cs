/*
 * Tutorial trigger whose Awake, without calling base.Awake, sets the inherited fields so that its
 * action tells the player to gather weapons and health packs.
 */
using UnityEngine;

public class LockAndLoad : BaseTutorialTrigger
{

    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.LockAndLoad;
        subtitle = "";
        duration = 5.0f;
        action = SoldierBlurb;
    }

    void SoldierBlurb ()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "Zombies are everywhere; get plenty of weapons and health packs.", 6);
    }
}
