/*
 * When the player enters, queues the TriggerHealthBullets sound for 7 seconds with no subtitle,
 * and shows the serum gun message on the HUD when it starts playing.
 */
using UnityEngine;

public class TutorialTriggerSerumGun : BaseTutorialTrigger
{
    private GameSystemManager GSM;
    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.TriggerHealthBullets;
        subtitle = "";
        duration = 7f;
        action = SerumGunInfo;
    }

    void SerumGunInfo()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "The serum gun shoots medicine that hurts zombies, but can also heals survivors; heal as many survivors as you can!", 6f);
    }
}
