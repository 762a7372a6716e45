/*
 * Plays the third boss fight music whenever a Player-tagged collider enters this trigger, without
 * checking what is already playing.
 */
using UnityEngine;

public class Boss3MusicController : MonoBehaviour
{
    private GameSystemManager GSM;

    private void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            GSM.soundManager.PlayMusicTrack(SoundEffect.BossFight3Music);
        }
    }
}
