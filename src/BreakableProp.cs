using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crate driven by the Health on its unbroken object. Hits play a sound. Death swaps in the broken
/// model and drops one random pickup, then the renderers fade out and the whole object is
/// destroyed.
/// </summary>
public class BreakableProp : MonoBehaviour
{
    public List<GameObject> pickups                       = new List<GameObject> ();                                         //List of pickups to drop randomly
    public AnimationCurve dropRate                        = new AnimationCurve ();                                           //Animation curve for scriptable drop rate
    public GameObject unbroken;
    public GameObject broken;
    public float fadeSpeed                                = 0.1f;

    private bool hasBeenBroken;
    private float fadeAmount;
    private GameSystemManager GSM;
    private Health health;
    protected SoundEffect BoxHit = SoundEffect.BoxHit;
    protected SoundEffect BoxBreak = SoundEffect.BoxBreak;

    void Start()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        health = unbroken.GetComponent<Health>();
        health.onActionDie += BreakProp;
        health.onActionDamage += DamageProp;
        hasBeenBroken = false;

        // The fade starts from the alpha of the first renderer of whichever object will fade. Both
        // branches need at least one Renderer under that object, or indexing [0] throws.
        if (broken == null)                                                                                       //If object is not an object that must be swapped out, extract material to change alpha, otherwise extract material from broken object
        {
            fadeAmount = unbroken.GetComponentsInChildren<Renderer>()[0].material.color.a;
        }
        else
        {
            fadeAmount = broken.GetComponentsInChildren<Renderer>()[0].material.color.a;
        }
    }

    void DamageProp()
    {
        //Play a sound when the box is hit
        GSM.soundManager.PlaySoundEffect(BoxHit);
    }

    void BreakProp()
    {
        // Health raises die again on every hit at zero, so this guard keeps the swap, sound and
        // drop to a single time.
        if (!hasBeenBroken)
        {
            //Spawns broken object in same position as old object if there is a broken object
            if (broken != null)
            {
                unbroken.SetActive(false);
                // Places the broken model where the unbroken one stood before showing it.
                broken.transform.position = unbroken.transform.position;
                broken.SetActive(true);
                //play a sound when the box broke
                GSM.soundManager.PlaySoundEffect(BoxBreak);
            }

            GameObject pickup = selectPickup();                                                                     //Randomly selects a pickup, or null if there are none

            if (pickup != null)
            {
                Instantiate(pickup, unbroken.transform.position, Quaternion.identity);
            }
            hasBeenBroken = true;
        }
    }

    private int GetRandomIndex()
    {
        // The curve maps a uniform 0..1 roll to a fraction of the list. With 4 pickups, a curve
        // value of 0.6 gives 2.4, which floors to index 2. A value of 1 gives 4, which clamps to
        // 3. Negative values clamp to 0.
        float roll = dropRate.Evaluate(Random.value) * pickups.Count;                                   // gives random number between 0 and number of pickups

        return Mathf.FloorToInt(Mathf.Min(Mathf.Max(0, roll), pickups.Count - 1));                         //clamps the number between 0 and the last pickup index
    }

    private GameObject selectPickup()                                                                       //Selects pickup object
    {
        // With an empty list nothing drops.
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
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so alpha falls by fadeSpeed
            // per second. Starting at 1 with 0.1, the fade lasts 10 seconds.
            fadeAmount -= fadeSpeed * Time.deltaTime;                                                       //Reduces alpha when broken

            Renderer[] renderers;
            if (broken != null)                                                                             //Retrieves broken object renderer, accounting for potential broken vs unbroken objects
            {
                renderers = broken.GetComponentsInChildren<Renderer>();
            }
            else
            {
                renderers = unbroken.GetComponentsInChildren<Renderer>();
            }
            foreach (Renderer r in renderers)
            {
                // Only alpha is replaced; the colour channels are kept.
                Color color = r.material.GetColor("_BaseColor");
                Color fadedColor = new Color(color.r, color.g, color.b, fadeAmount);
                r.material.SetColor("_BaseColor", fadedColor);
            }
        }
        // This check runs even before breaking, so a starting alpha of zero or less removes the
        // prop on its first physics step.
        if (fadeAmount <= 0)                                                                                //Destroys itself when fading is done
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // health is null if Start never ran, and then there is nothing to unsubscribe.
        if (health == null)
        {
            return;
        }
        health.onActionDie -= BreakProp;
        health.onActionDamage -= DamageProp;
    }

}
