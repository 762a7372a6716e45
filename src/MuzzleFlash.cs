/*
 * A flash visual that removes its own GameObject 0.03 seconds after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MuzzleFlash : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(SelfDestruct());
    }

    IEnumerator SelfDestruct()
    {
        yield return new WaitForSeconds(.030f);
        Destroy(gameObject);
    }
}
