/*
 * On contact with a Player-tagged collider, heals the player by healthCount, plays the pickup
 * sound, has the parent Respawn schedule a replacement and destroys itself.
 */
using UnityEngine;

public class HealthPickupWithRespawn : MonoBehaviour
{
    public int healthCount;
    private SoundEffect soundEffect = SoundEffect.PickupHealth;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            var GSM = FindObjectOfType<GameSystemManager>();
            GSM.playerState.health.Heal(healthCount);
            GSM.soundManager.PlaySoundEffect(soundEffect);   
            GetComponentInParent<Respawn>().StartSpawn();
            Destroy(gameObject);
        }
    }
}
