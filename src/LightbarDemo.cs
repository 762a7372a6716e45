using System.Collections.Generic;
using UnityEngine;

public class LightbarDemo : MonoBehaviour
{
    /// <summary>
    /// Speed at which the light bar spins
    /// </summary>
    public int speed = 2;

    /// <summary>
    /// List of lights on the light bar
    /// </summary>
    public List<Transform> rotor;

    /// <summary>
    /// List of light bars
    /// </summary>
    public List<GameObject> lights;

    /// <summary>
    /// To active or deativate ligh bar
    /// </summary>
    public bool Lightbar;
    /// <summary>
    /// lightOn records the last applied state, so SetActive runs only on a change.
    /// </summary>
    bool lightOn;



    void Start()
    {
        // With Lightbar on at start, lightOn is still false, so Update turns the lights on during
        // the first frame.
        if (!Lightbar)
        { foreach (GameObject light in lights)
            {
                light.SetActive(false);
                lightOn = false;
            }
        }
       
    }

    void Update()
    {
        if (Lightbar)
        {
            if (!lightOn)
            {
                foreach (GameObject light in lights)
                {
                    light.SetActive(true);
                    lightOn  = true;
                }
            }
               

            foreach (Transform rotorPart in rotor)
            {
                // This turns 45 degrees per second times speed about local Y, so the default of 2
                // gives 90 degrees per second, independent of frame rate.
                rotorPart.Rotate(0, 45 * speed * Time.deltaTime, 0);
            }
        }

        if (!Lightbar && lightOn)
        { 
            foreach (GameObject light in lights)
            {
                light.SetActive(false);
                lightOn = false;
            }
        }

    }
}
