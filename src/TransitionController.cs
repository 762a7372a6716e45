/*
 * Turns a dead human into a zombie on a timed sequence started by InitiateTransition. It sets the
 * Animator's Transition bool, and smoke plays for 1 second. After 4.5 seconds a zombie prefab
 * appears at this position, the room manager drops the human, and the zombie gets a fresh GUID
 * identifier. Half a second later the zombie starts its own transition and the human object is
 * destroyed, while an optional skin tint runs alongside.
 */
using CalviVex.SavingSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionController : MonoBehaviour
{
    private Animator animatorHuman;
    private RoomManager RSM;

    public SkinnedMeshRenderer skin;

    public GameObject smokeEffect;
    public GameObject zombiePrefab;

    private GameObject zombie;

    private void Awake()
    {
        animatorHuman = GetComponent<Animator>();
        RSM = FindObjectOfType<LevelSystemManager>().roomManager;
    }

    public void InitiateTransition()
    {
        TransitionToZombie();
    }

    private void TransitionToZombie()
    {
        animatorHuman.SetBool("Transition", true);

        //Smoke and zombie spawning 
        StartCoroutine("PlaySmoke");
        StartCoroutine("SpawnZombie");
        //Optional: change skin color
        if (skin != null)
        {
            StartCoroutine("ChangeSkinColor");
        }
    }

    IEnumerator SpawnZombie()
    {
        yield return new WaitForSeconds(4.5f);
        zombie = Instantiate(zombiePrefab, transform.position, Quaternion.identity);

        RSM.RemoveHumanNPC(animatorHuman.gameObject);
        zombie.GetComponent<SaveableEntity>().SetUniqueIdentifier(System.Guid.NewGuid().ToString());

        yield return new WaitForSeconds(0.5f);
        zombie.GetComponent<EnemyNpcControllerBase>().TransitionToZombie();

        Destroy(animatorHuman.gameObject);

        yield return null;
    }

    IEnumerator PlaySmoke()
    {
        GameObject smoke = Instantiate(smokeEffect, transform.position, Quaternion.identity);
        smoke.GetComponent<ParticleSystem>().Play();

        yield return new WaitForSeconds(1.0f);
        smoke.GetComponent<ParticleSystem>().Stop();
    }

    IEnumerator ChangeSkinColor()
    {
        // Each of 20 steps, 0.1 seconds apart, closes 5% of the remaining gap. After 2 seconds
        // about 0.95^20 ≈ 0.36 of the gap is left, so the colour is roughly 64% of the way to
        // zombie green. The skin must have at least two materials.
        Color currentColor = skin.materials[1].color;
        Color zombieSkinColor = new Color(0.043137256f, 0.3019608f, 0.0f, 1f);

        for (int i = 0; i < 20; ++i)
        {

            skin.materials[1].color = Color.Lerp(currentColor, zombieSkinColor, 0.05f);
            currentColor = skin.materials[1].color;
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;
    }
}
