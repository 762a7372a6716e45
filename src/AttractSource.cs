/*
 * Position, radius and duration of an attraction, sent through AttackerSystem's human and zombie
 * attract events.
 */
using UnityEngine;

public class AttractSource
{
    public Vector3 position;
    public float radius;
    public float duration;

    public AttractSource(Vector3 position, float radius, float duration)
    {
        this.position = position;
        this.radius = radius;
        this.duration = duration;
    }
}
