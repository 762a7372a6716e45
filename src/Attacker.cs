using UnityEngine;

/// <summary>
/// A bullet, punch or thrown object. On contact it hands its payload to the Health it meets, with
/// the recipient's layer, pushes a body it hits along its own heading, and then self-destructs.
/// </summary>
public class Attacker : MonoBehaviour
{
    public float projectileSpeed;
    public float knockbackForce;
    public int damagePoints;
    public bool isMedicineBullet;
    public float selfDestructDelay = 0.1f;

    public void BeginSelfDestruct()
    {
        Destroy(gameObject, selfDestructDelay);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (knockbackForce != 0)
        {
            Rigidbody rigidbody = other.gameObject.GetComponent<Rigidbody>();
            if (rigidbody)
            {
                rigidbody.AddForce(gameObject.transform.forward * knockbackForce, ForceMode.VelocityChange);
            }
        }

        other.gameObject.GetComponent<Health>()?.DeliverPayload(this, other.gameObject.layer);
        BeginSelfDestruct();
    }
}
