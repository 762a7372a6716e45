/*
 * Noise-maker blast visual that sets its sound for BlastEffect.Start and each frame spins its
 * spinner child about a random, mostly upward axis.
 */
using UnityEngine;

public class NoiseMakerBlastEffect : BlastEffect
{
    public GameObject graphicSpinner;
    public float rotationDegsPerSec;

    protected override void Awake()
    {
        soundEffect = SoundEffect.BlastNoiseMaker;
    }

    void Update()
    {
        var axis = new Vector3(Random.Range(0f, 1f), 2, Random.Range(0f, 1f));
        graphicSpinner?.transform.Rotate(axis, rotationDegsPerSec * Time.deltaTime);
    }

}
