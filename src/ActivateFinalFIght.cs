/*
 * Calls the linked spawner's ActivateSpawner whenever a collider tagged Player enters this
 * trigger.
 */
using UnityEngine;

public class ActivateFinalFIght : MonoBehaviour
{
    public HumanSpawner spawner;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            spawner.ActivateSpawner();
        }
    }
}
