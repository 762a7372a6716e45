/*
 * Heals the player by healthCount on trigger contact, plays the health pickup sound, then destroys
 * itself so each pickup is used only once.
 */
using UnityEngine;

public class HealthPickup : MonoBehaviour
{
    private SoundEffect soundEffect = SoundEffect.PickupHealth;

    public int healthCount;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            GameSystemManager GSM = FindObjectOfType<GameSystemManager>();
            GSM.playerState.health.Heal(healthCount);
            GSM.soundManager.PlaySoundEffect(soundEffect);
            Destroy(this.gameObject);
        }
    }
}
