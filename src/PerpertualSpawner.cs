/*
 * Creates the GameSystemManager prefab only when no GameSystemManager exists yet.
 */
using UnityEngine;

public class PerpertualSpawner : MonoBehaviour
{
    public GameObject gameSystemManager;
    
    void Awake()
    {
        if (FindObjectOfType<GameSystemManager>() == null)
        {
            Instantiate(gameSystemManager);
        }
    }
}
