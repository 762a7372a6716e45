/*
 * Places a hidden keycard at the boss's position and activates it when the boss's Health raises
 * its death event.
 */
using UnityEngine;

public class BossDeathScene: MonoBehaviour
{
    public GameObject bossRef;
    public GameObject keycard;

    void Awake()
    {
        // Without a boss no handler is attached, so the keycard stays where it was placed.
        if (bossRef == null)
        {
            Debug.Log("BossDeathScene: Boss is null!  It will not drop a keycard!");
            return;
        }
        bossRef.GetComponent<Health>().onActionDie += DropKeycard;
    }

    void DropKeycard()
    {
        keycard.transform.position = bossRef.transform.position;
        keycard.SetActive(true);
    }
    void OnDestroy()
    {
        if (bossRef != null)
        {
            bossRef.GetComponent<Health>().onActionDie -= DropKeycard;
        }
    }
}
