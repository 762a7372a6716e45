/*
 * When a Player-tagged collider enters, switches the music to the level 3 track unless the current
 * track's name already matches it, so that track isn't restarted.
 */
using CalviVex.UI;
using UnityEngine;

public class Boss3ExitController : MonoBehaviour
{

    private GameSystemManager GSM;

    void Awake()
    {
        GSM = FindObjectOfType<GameSystemManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && GSM.soundManager.currentMusicTrack.name != GSM.soundManager.soundEffectsEnumString[SoundEffect.Level3Music])
        {
            GSM.soundManager.PlayMusicTrack(SoundEffect.Level3Music);

        }
    }
}
