using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlinkingLight : MonoBehaviour
{
    public float blinkInterval = 1f;
    public float blinkInterval2;
    public bool isEnabled = true;



    void Awake()
    {
        // Use this to start the coroutine when it wakes up
        StartCoroutine(Blink());
    }

    // This is the coroutine step
    IEnumerator Blink()
    {
        // isEnabled is only read between cycles. Once it is false the coroutine ends, and setting
        // it true again does not restart it.
        while (isEnabled)
        {
            Light light = this.gameObject.GetComponentInChildren<Light>();
            light.enabled = true;
            // With blinkInterval2 set, the light is on for blinkInterval2, off for blinkInterval2,
            // then dark for blinkInterval. For example, 0.2 and 1 repeat every 1.4 seconds.
            // Without it, the light is on for blinkInterval, then dark for blinkInterval.
            if (blinkInterval2 != 0.0f)
            {
                yield return new WaitForSeconds(blinkInterval2);
                light.enabled = false;
                yield return new WaitForSeconds(blinkInterval2);
                light.enabled = true;
            }
            else
            {
                yield return new WaitForSeconds(blinkInterval);
            }
            light.enabled = false;

            // Wait a set amount of time
            yield return new WaitForSeconds(blinkInterval);
        }
    }
}
