/*
 * Tutorial trigger whose action shows a HUD message about zombie clocks and then, through a
 * coroutine, activates the giftClock object.
 */
using System.Collections;
using UnityEngine;

public class ParkingLotClockScene : BaseTutorialTrigger
{
    
    public GameObject giftClock;
    private GameSystemManager GSM;

    protected override void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        soundEffect = SoundEffect.ClockScene;
        subtitle = "";
        duration = 5.0f;
        action = GiftClock;
    }

    void GiftClock()
    {
        GSM.UI.HUD.GetComponent<HudController>().DisplayMessage(0, "We have something special ready now: zombie clocks." +
            " They hypnotize them for a few seconds, throw them and use your time wisely.", 6);
        StartCoroutine(GiftClockCoroutine());
    }

    private IEnumerator GiftClockCoroutine()
    {
        // WaitForSeconds uses scaled time, so the clock appears 1.5 seconds of game time after the
        // message and not while time is paused.
        yield return new WaitForSeconds(1.5f);
        giftClock.SetActive(true);
    }
}
