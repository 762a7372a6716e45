/*
 * Writes a debug log message whenever any collider enters this trigger, without checking its tag.
 */
using UnityEngine;

public class ZombieAttackController : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("PLAYER HIT");
    }
}
