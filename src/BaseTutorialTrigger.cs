using UnityEngine;

/// <summary>
/// Queues its step once, the first time an object tagged Player enters the trigger; subclasses fill
/// in the fields in Awake.
/// </summary>
public abstract class BaseTutorialTrigger : MonoBehaviour
{
    protected SoundEffect soundEffect = SoundEffect.TutorialVO_1;
    protected string subtitle;
    protected float duration;
    protected TutorialAction action;

    bool hasFired;

    // Initializes sound effect to be played when the player enters, subclasses should set/override subtitle and sound effect
    protected abstract void Awake();
    private void OnTriggerEnter(Collider other)
    {
        // hasFired makes later entries do nothing, even after the first step has finished.
        if (other.tag == "Player" && !hasFired)
        {
            hasFired = true;
            TutorialQueue tutorialQueue = FindObjectOfType<TutorialQueue>();
            TutorialQueueBundle bundle = new TutorialQueueBundle(soundEffect, subtitle, duration, action);
            tutorialQueue.QueueTutorial(bundle);
        }
    }
}
