/*
 * On Start, queues one bundle that plays the punch sound with its subtitle for 2 seconds and no
 * action. Start is used, not Awake, so the TutorialQueue on this same object has already made its
 * queue in its own Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialQueueDebugger : MonoBehaviour
{
    TutorialQueue tutorialQueue;
    void Start()
    {
        // Returns null if this object has no TutorialQueue.
        tutorialQueue = GetComponent<TutorialQueue>();
        StartCoroutine(PunchExample());
    }

    // Example punch trigger that would be used in the real game
    IEnumerator PunchExample()
    {
        TutorialQueueBundle bundle = new TutorialQueueBundle(SoundEffect.ZombiePunch, "zombie punch swoosh sound", 2f, null);
        tutorialQueue.QueueTutorial(bundle);

        yield return new WaitForSeconds(4);
    }
}
