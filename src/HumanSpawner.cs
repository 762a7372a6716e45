/*
 * Once activated, spawns one friendly NPC at every spawn point per spawn event, with pacing and
 * starting health set each frame from the RoomManager's human and zombie counts. Update picks a
 * tier, and when enough time has passed since the last event it instantiates a random prefab per
 * point. It also starts StartWalk, which 0.25 s later sends the agent toward a random wander point
 * and cuts its health.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class HumanSpawner : MonoBehaviour
{
    public GameObject[] spawnPoints;
    public GameObject[] friendlyPrefabs;
    public GameObject[] beginWanderPoints;
    /// <summary>
    /// Update overwrites these every frame with its tier values, so inspector settings don't last
    /// past the first frame.
    /// </summary>
    public int startingHealthMin = 50;
    public int startingHealthMax = 75;
    public float timeBetweenSpawnEvents = 10f;
    
    private bool isActivated;
    private DateTime lastSpawnEvent;
    private GameSystemManager GSM;
    private LevelSystemManager LSM;
    private RoomManager RSM;

    private void Awake()
    {
        // Timing uses wall-clock DateTime, so pausing with timeScale doesn't hold spawns back.
        lastSpawnEvent = DateTime.Now.AddSeconds(-2);
        GSM = FindObjectOfType<GameSystemManager>();
        LSM = FindObjectOfType<LevelSystemManager>();
        RSM = FindObjectOfType<RoomManager>();
    }

    public void ActivateSpawner()
    {
        isActivated = true;
    }
    
    // Update is called once per frame
    void Update()
    {
        int zombieCount = RSM.GetZombieCount();
        int humanCount = RSM.GetHumanNPCCount();

        // The first matching tier wins: 3 humans and 60 zombies gives the 3 s tier, not the 120 s
        // one.
        if (humanCount < 5)
        {
            timeBetweenSpawnEvents = 3;
            startingHealthMin = 80;
            startingHealthMax = 100;
        }
        else if (zombieCount + humanCount > 50)
        {
            timeBetweenSpawnEvents = 120f;
            startingHealthMin = 100;
            startingHealthMax = 100;
        }
        else if (zombieCount + humanCount > 25)
        {
            timeBetweenSpawnEvents = 10f;
            startingHealthMin = 20;
            startingHealthMax = 60;
        }
        else
        {
            timeBetweenSpawnEvents = 5f;
            startingHealthMin = 20;
            startingHealthMax = 80;
        }

        if (isActivated)
        {
            if ((DateTime.Now - lastSpawnEvent).TotalSeconds >= timeBetweenSpawnEvents)
            {
                foreach (var spawnPoint in spawnPoints)
                {
                    // The int overload excludes its max and picks 0 to 4, so friendlyPrefabs needs
                    // at least five entries, and beginWanderPoints likewise needs ten.
                    var prefabIndex = Random.Range(0, 5);
                    var agent = Instantiate(friendlyPrefabs[prefabIndex], spawnPoint.transform.position, Quaternion.identity);

                    StartCoroutine(StartWalk(agent));
                }
                lastSpawnEvent = DateTime.Now;
            }
        }
    }

    IEnumerator StartWalk(GameObject agent)
    {
        yield return new WaitForSeconds(.25f);
        var wanderPointIndex = Random.Range(0, 10);
        agent.GetComponent<FriendlyNpcController>().SpawnHandler(beginWanderPoints[wanderPointIndex].transform.position, 1);
        // Leaves a percentage of current health, rolled from the tier's starting health in force
        // when the coroutine resumes. Example: 100 health and a roll of 60 leaves 60. The max is
        // never rolled, and min == max == 100 keeps all health.
        agent.GetComponent<Health>().Damage(agent.GetComponent<Health>().currentHealth * (100 - Random.Range(startingHealthMin, startingHealthMax)) / 100);
    }
}
