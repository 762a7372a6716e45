/*
 * Tutorial trigger for the final boss, whose action shows a HUD message about the scientists who
 * turned into zombies.
 */
using UnityEngine;

public class FinalBossIntro : BaseTutorialTrigger
{

    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.FinalBossIntro;
        subtitle = "";
        // A duration of 10 sits between the 5 and 15 used by the other shown triggers.
        duration = 10.0f;
        action = SoldierBlurb;
    }

    void SoldierBlurb()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "Look at that, some of the scientists working for us turned into zombies! " +
            "We had nothing to do with this, I'm a politican; and who is more trustworthy than a politician?", 6);
    }
}
