/*
 * Base for short-lived blast visuals. Subclasses must set soundEffect in Awake, because Start
 * plays it, scales the object to guiRadius and destroys it after guiDuration seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BlastEffect : MonoBehaviour
{
    public GameObject graphic;

    public float guiRadius = 1f;
    public float guiDuration = 1f;

    protected SoundEffect soundEffect;
    private GameSystemManager GSM;

    protected abstract void Awake();

    protected void Start()
    {
        GSM = FindObjectOfType<GameSystemManager>();
        GSM.soundManager.PlaySoundEffect(soundEffect);

        gameObject.transform.localScale = Vector3.one * guiRadius;

        StartCoroutine(BlastEffectSelfDestruct());
    }

    IEnumerator BlastEffectSelfDestruct()
    {
        yield return new WaitForSeconds(guiDuration);
        Destroy(gameObject);
    }

    /// <summary>
    /// Rotates only the graphic child; has no effect when graphic is unset.
    /// </summary>
    public void SetInitialRotation(Quaternion rot)
    {
        if (graphic)
        {
            graphic.transform.rotation = rot;
        }
    }
}
