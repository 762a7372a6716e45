/*
 * Exposes public calls that start and stop the single assigned particle system.
 */
using UnityEngine;

public class SmokeController : MonoBehaviour
{
    public ParticleSystem particles1;

    public void StartPlaying()
    {
        particles1.Play();
    }

    public void StopPlaying()
    {
        particles1.Stop();
    }
}
