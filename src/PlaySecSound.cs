using UnityEngine;

public class PlaySecSound : MonoBehaviour
{
    [SerializeField]
    AudioClip soundTick;
    [SerializeField]
    AudioClip soundTak;

    AudioSource aSource;

    void Start()
    {
        aSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Starts true so the first entry plays soundTick, then entries alternate.
    /// </summary>
    bool tick = true;

    void OnTriggerEnter(Collider col)
    {
        if (tick == true)
        {
            // PlayOneShot layers overlapping sounds instead of cutting them off.
            aSource.PlayOneShot(soundTick);
            tick = false;
        }
        else
        {
            aSource.PlayOneShot(soundTak);
            tick = true;
        }
    }
}
