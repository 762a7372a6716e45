/*
 * StartSpawn waits respawnDelay seconds, then instantiates the assigned prefab at this position as
 * a child; each call schedules its own spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Respawn : MonoBehaviour
{
    public float respawnDelay = 5f;
    /// <summary>
    /// Hides Component.gameObject, so inside this class it means the prefab.
    /// </summary>
    public GameObject gameObject;
    private GameObject currentObject;
    
    public void StartSpawn()
    {
        StartCoroutine(Spawn());
    }

    public void Awake()
    {
    }

    IEnumerator Spawn()
    {
        Debug.Log("RESPAWNING");
        yield return new WaitForSeconds(respawnDelay);
        currentObject = Instantiate(gameObject, transform.position, Quaternion.identity, transform);
    }
}
