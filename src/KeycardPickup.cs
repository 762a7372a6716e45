/*
 * Marks the linked door's key as collected when the player touches it, then destroys the keycard;
 * nothing happens if no door is assigned.
 */
using UnityEngine;

public class KeycardPickup : MonoBehaviour
{
    public Door door;
    private GameSystemManager GSM;

    private void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && door != null && door)
        {
            door.keyCollected = true;
            Debug.Log("Key Picked up!");
            Destroy(gameObject);
        }
    }
}
