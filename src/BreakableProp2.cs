/*
 * Makes a damageable prop break once, fade out and respawn. Start subscribes BreakProp to the
 * unbroken object's Health death event and reads a starting alpha. BreakProp swaps in the broken
 * model if one is assigned, plays the break sound, and may spawn a pickup chosen through the
 * drop-rate curve. FixedUpdate then lowers that shared alpha and writes it to every renderer of
 * the visible model. At zero it asks the parent Respawn to start spawning and destroys this
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BreakableProp2 : MonoBehaviour
{
    public List<GameObject> pickups = new List<GameObject>();
    /// <summary>
    /// Maps a uniform random value to a fraction of the pickup list, so shaping the curve weights
    /// which entries drop.
    /// </summary>
    public AnimationCurve dropRate = new AnimationCurve();
    public GameObject unbroken;
    public GameObject broken;
    private bool hasBeenBroken;
    public float fadeSpeed = 0.1f;
    private float fadeAmount;

    protected SoundEffect BoxHit = SoundEffect.BoxHit;
    protected SoundEffect BoxBreak = SoundEffect.BoxBreak;
    private GameSystemManager GSM;

    private void Start()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        unbroken.GetComponent<Health>().onActionDie += BreakProp;
        hasBeenBroken = false;
        if (broken == null)
        {
            // The starting alpha comes from the first renderer of whichever model will fade, so
            // that model needs at least one Renderer among its children.
            fadeAmount = unbroken.GetComponentsInChildren<Renderer>()[0].material.color.a;
        }
        else
        {
            fadeAmount = broken.GetComponentsInChildren<Renderer>()[0].material.color.a;
        }
    }

    /// <summary>
    /// disable the unbroken prop and enable the broken prop for fading out
    /// </summary>
    private void BreakProp()
    {
        if (!hasBeenBroken)
        {
            if (broken != null)
            {
                unbroken.SetActive(false);
                broken.transform.position = unbroken.transform.position;
                broken.SetActive(true);

                GSM.soundManager.PlaySoundEffect(BoxBreak);
            }

            GameObject pickup = selectPickup();
            if (pickup != null)
            {
                Instantiate(pickup, unbroken.transform.position, Quaternion.identity);
            }
            hasBeenBroken = true;
        }
    }

    /// <summary>
    /// Gets a random index from the Animation Curve based on drop rate.
    /// </summary>
    private int GetRandomIndex()
    {
        // Example: with 4 pickups and a curve value of 0.6, roll is 2.4 and the index is 2. A
        // curve value of 1 gives 4, which is clamped to 3, and negative values clamp to 0.
        float roll = pickups.Count * dropRate.Evaluate(UnityEngine.Random.value);
        return Mathf.FloorToInt(Mathf.Min(Mathf.Max(0, roll), pickups.Count - 1));
    }

    /// <summary>
    /// Gets a random pickup from the list based on drop rate and returns it.
    /// </summary>
    private GameObject selectPickup()
    {
        if (pickups.Count > 0)
        {
            int index = GetRandomIndex();
            return pickups[index];
        }

        return null;
    }

    private void FixedUpdate()
    {
        if (hasBeenBroken)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so with fadeSpeed 0.1 and a
            // starting alpha of 1 the fade lasts about 10 seconds.
            fadeAmount -= fadeSpeed * Time.deltaTime;

            Renderer[] renderers;

            if (broken != null)
            {
                renderers = broken.GetComponentsInChildren<Renderer>();
            }
            else
            {
                renderers = unbroken.GetComponentsInChildren<Renderer>();
            }
            foreach (var renderer in renderers)
            {
                Color color = renderer.material.GetColor("_BaseColor");
                Color fadedColor = new Color(color.r, color.g, color.b, fadeAmount);
                renderer.material.SetColor("_BaseColor", fadedColor);
            }
        }
        // This check sits outside the broken branch, so a starting alpha of zero or less sends the
        // prop to respawn on the first physics step.
        if (fadeAmount <= 0)
        {
            GetComponentInParent<Respawn>().StartSpawn();
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        unbroken.GetComponent<Health>().onActionDie -= BreakProp;
    }
}
