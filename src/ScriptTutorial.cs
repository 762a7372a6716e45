/*
 * Runs a seven-step tutorial. Each coroutine shows one instruction in a UI Text, plays its
 * voice-over through the sound manager and clears the text after a delay. Boolean fields record
 * progress. Each later step sets the previous step's flag as it begins, but firstPart is set only
 * after the first text is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScriptTutorial : MonoBehaviour
{
    public GameObject textToScreen;
    public GameObject pistol;
    public GameObject rifle;
    public GameObject medicine;

    GameSystemManager GSM;

    bool firstPart;
    bool moveKeys;
    bool grabPistol;
    bool pickupHealth;
    bool rightButtonClick;
    bool grabRifle;
    bool spaceBar;
    bool tutorialDone;


    // Start is called before the first frame update
    void Start()
    {
        // Every coroutine reads GSM.soundManager, so this lookup must run before any step starts.
        GSM = FindObjectOfType<GameSystemManager>();
    }

    /// <summary>
    /// Waits 2 seconds, then shows the text for 7, so firstPart becomes true 9 seconds after the
    /// start.
    /// </summary>
    IEnumerator firstTutorial()
    {
        yield return new WaitForSeconds(2);

        textToScreen.GetComponent<Text>().text = "Move with the W, A, S and D keys to move Up, Left, Down and Right.";
        GSM.soundManager.PlaySoundEffect(SoundEffect.TutorialVO_1);
        yield return new WaitForSeconds(7);
        textToScreen.GetComponent<Text>().text = "";
        firstPart = true;
    }

    IEnumerator secondTutorial()
    {
        // Set when this step begins, before its text appears.
        moveKeys = true;
        textToScreen.GetComponent<Text>().text = "Grab the pistol and aim at the zombies, shoot with left mouse button but do not shoot at people.";
        GSM.soundManager.PlaySoundEffect(SoundEffect.TutorialVO_3);
        yield return new WaitForSeconds(5);
        textToScreen.GetComponent<Text>().text = "";
    }

    IEnumerator thirdTutorial()
    {
        grabPistol = true;
        textToScreen.GetComponent<Text>().text = "Pickup health bullets to shoot at people before they become zombies, health bullets do not kill zombies.";
        GSM.soundManager.PlaySoundEffect(SoundEffect.TutorialVO_4);
        yield return new WaitForSeconds(5);
        textToScreen.GetComponent<Text>().text = "";
    }

    IEnumerator fourthTutorial()
    {
        pickupHealth = true;
        textToScreen.GetComponent<Text>().text = "Click the right mouse button to toggle between medicine and regular bullets, medicine heals people but doesn't affect zombies.";
        GSM.soundManager.PlaySoundEffect(SoundEffect.TutorialVO_5);
        yield return new WaitForSeconds(5);
        textToScreen.GetComponent<Text>().text = "";
    }

    IEnumerator fifthTutorial()
    {
        rightButtonClick = true;
        textToScreen.GetComponent<Text>().text = "Grab the rifle and aim at zombies with the mouse, shoot with left mouse button.";
        GSM.soundManager.PlaySoundEffect(SoundEffect.TutorialVO_6);
        yield return new WaitForSeconds(5);
        textToScreen.GetComponent<Text>().text = "";
    }

    IEnumerator sixthTutorial()
    {
        grabRifle = true;
        textToScreen.GetComponent<Text>().text = "Click the space bar to toggle between weapons.";
        GSM.soundManager.PlaySoundEffect(SoundEffect.TutorialVO_7);
        yield return new WaitForSeconds(5);
        textToScreen.GetComponent<Text>().text = "";
    }

    IEnumerator seventhTutorial()
    {
        spaceBar = true;
        textToScreen.GetComponent<Text>().text = "Now go save the world!!";
        GSM.soundManager.PlaySoundEffect(SoundEffect.TutorialVO_8);
        yield return new WaitForSeconds(5);
        textToScreen.GetComponent<Text>().text = "";

        // Set only after the final 5-second message has been cleared.
        tutorialDone = true;
    }
}
