/*
 * Makes a pickup bob up and down and spin in place every frame.
 */
using UnityEngine;

public class PickupFloater : MonoBehaviour
{
    private float floatOffset = 1f;
    private float floatAmplitude = 0.3f;
    private float rotationDegreesPerSecond = 90f;

    void Update()
    {
        // Height is absolute, not relative to the start: 1 + 0.3 * sin(time) keeps y between 0.7
        // and 1.3.
        transform.position = new Vector3(transform.position.x, floatOffset + floatAmplitude * Mathf.Sin(Time.time), transform.position.z);
        // At 90 degrees per second the pickup turns once every 4 seconds.
        transform.Rotate(0f, rotationDegreesPerSecond * Time.deltaTime, 0f);
    }
}
