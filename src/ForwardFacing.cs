/*
 * Each frame points this object along the main camera's forward. LookAt faces the camera's back
 * vector with camera up, then a 180-degree Y spin reverses it.
 */
using UnityEngine;

public class ForwardFacing : MonoBehaviour
{
    private GameObject player;

    private void Awake()
    {
        player = FindObjectOfType<WeaponController>().gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        Camera camera = Camera.main;

        transform.LookAt(transform.position + camera.transform.rotation * Vector3.back, camera.transform.rotation * Vector3.up);
        transform.Rotate(0.0f, 180.0f, 0.0f);
    }
}
