/*
 * Destroys this pickup object when a collider tagged Player enters its trigger.
 */
using UnityEngine;

public class RiflePickupHandler : MonoBehaviour
{
    [SerializeField]
    public BirdsEyePlayerController player;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Destroy(gameObject);
        }
    }
}
