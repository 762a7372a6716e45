using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One queued tutorial step: a voice line, a subtitle, how long it holds the screen in seconds, and
/// an optional action run when it starts.
/// </summary>
public class TutorialQueueBundle
{
    public SoundEffect soundEffect;
    public string subtitle;
    public float duration;
    public TutorialAction action;

    public TutorialQueueBundle(SoundEffect soundEffect, string subtitle, float duration, TutorialAction action)
    {
        this.soundEffect = soundEffect;
        this.subtitle = subtitle;
        this.duration = duration;
        this.action = action;
    }
}
/// <summary>
/// Plays queued tutorial steps one at a time and starts them only while no menu is open.
/// </summary>
public class TutorialQueue : MonoBehaviour
{
    public Text subtitleText;

    bool isPlaying;
    private SoundEffect currentSoundEffect;
    private float currentDuration;

    Queue<TutorialQueueBundle> queue;
    private TutorialAction currentAction;
    private GameSystemManager GSM;

    // Initializes new instance of tutorial queue
    void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        GSM.gameState.onGameStateChange += OnGameStateChange;
        queue = new Queue<TutorialQueueBundle>();
        currentSoundEffect = SoundEffect.None;
        currentDuration = 0f;
        isPlaying = false;
    }

    private void OnGameStateChange()
    {
    }

    public void QueueTutorial(TutorialQueueBundle bundle)
    {
        queue.Enqueue(bundle);

        // A step queued while a menu is open waits here and is started later by Update.
        if (!isPlaying && !GSM.gameState.isMenuOpen) // if we're not playing a tutorial right now
        {
            StartCoroutine(PlayTutorial());
        }

    }
    // Performs a check every frame to ensure that nothing is getting missed by the queue
    public void Update()
    {
        // Catches steps left waiting by a menu or by the end of a coroutine, since nothing else
        // restarts the queue.
        if (queue.Count > 0 && !isPlaying && !GSM.gameState.isMenuOpen) // if we're not playing a tutorial right now
        {
            StartCoroutine(PlayTutorial());
        }
    }

    // Operates queue logic by playing a sound from the queue, waiting while it plays, stopping it, taking from queue, and if queue has objects, start again
    IEnumerator PlayTutorial()
    {
        // The flag is set before the dequeue so a QueueTutorial call in the same frame does not
        // start a second coroutine.
        isPlaying = true;
        TutorialQueueBundle bundle = queue.Dequeue();

        currentSoundEffect = bundle.soundEffect;

        currentDuration = bundle.duration;

        // Perform trigger action.
        currentAction = bundle.action;
        // Steps without an action pass null and skip this call.
        if (currentAction != null)
        {
            currentAction();
        }

        GSM.soundManager.PlayCommentary(currentSoundEffect);
        subtitleText.text = bundle.subtitle;

        // The subtitle stays up for the whole duration no matter how long the sound lasts.
        yield return new WaitForSeconds(currentDuration);
        isPlaying = false;
 
        currentSoundEffect = SoundEffect.None;
        currentDuration = 0f;
        subtitleText.text = "";
        currentAction = null;
        

        // The next step starts right away rather than on the next frame through Update.
        if (queue.Count > 0 && !GSM.gameState.isMenuOpen)
        {
            StartCoroutine(PlayTutorial());
        }
    }

    private void StopCurrentSound()
    {
    }

    private void OnDestroy()
    {
        // Clean up resources when the object is destroyed
        queue.Clear();
        StopCurrentSound();
    }

}
