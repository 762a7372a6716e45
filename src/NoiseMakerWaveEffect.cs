/*
 * Noise-maker wave visual: sets the blast sound, then turns the whole object about its local up
 * axis each frame.
 */
using UnityEngine;

public class NoiseMakerWaveEffect : BlastEffect
{
    public GameObject graphicSpinner;
    public float rotationDegsPerSec;

    protected override void Awake()
    {
        soundEffect = SoundEffect.BlastNoiseMaker;
    }

    void Update()
    {
        var axis = Vector3.up;
        transform.Rotate(axis, rotationDegsPerSec * Time.deltaTime);
    }

}
