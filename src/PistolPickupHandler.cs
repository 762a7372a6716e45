/*
 * Destroys this pickup's own GameObject as soon as a collider tagged Player enters its trigger.
 */
using UnityEngine;

public class PistolPickupHandler : MonoBehaviour
{
    [SerializeField] public BirdsEyePlayerController player;

    private void OnTriggerEnter(Collider other) {
        if(other.tag == "Player")
        {
            Destroy(this.gameObject);
        }   
    }
}
