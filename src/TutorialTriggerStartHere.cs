/*
 * When the player enters, queues the start voice line for 5 seconds with no subtitle, and shows
 * the movement-key help on the HUD when it starts playing.
 */
using UnityEngine;

public class TutorialTriggerStartHere : BaseTutorialTrigger
{
    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.TriggerStartHere;
        subtitle = "";
        duration = 5f;
        action = StartMovement;
    }

    void StartMovement()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "Move with the W, A, S and D keys to move Up, Left, Down and Right.", 5f);
    }
}
