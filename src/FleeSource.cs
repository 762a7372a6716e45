/*
 * Position and radius of a flee area, sent through AttackerSystem's flee events.
 */
using UnityEngine;

public class FleeSource
{
    public Vector3 position;
    public float radius;

    public FleeSource(Vector3 position, float radius)
    {
        this.position = position;
        this.radius = radius;
    }
}
