/*
 * Plays one of two clips each time a collider enters this trigger, alternating between them
 * through the AudioSource fetched at Start.
 */
using UnityEngine;

public class PlaySecSound : MonoBehaviour
{
    [SerializeField]
    AudioClip soundTick;
    [SerializeField]
    AudioClip soundTak;

    AudioSource audioSource;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Starts true, so the first entry plays soundTick.
    /// </summary>
    bool tick = true;

    void OnTriggerEnter(Collider other)
    {
        if (tick == true)
        {
            audioSource.PlayOneShot(soundTick);
            tick = false;
        }
        else
        {
            audioSource.PlayOneShot(soundTak);
            tick = true;
        }
    }
}
