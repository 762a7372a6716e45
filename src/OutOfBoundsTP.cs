using UnityEngine;


/// <summary>
/// Moves the player back to returnPosition when they stop touching this collider. Other objects are
/// ignored.
/// </summary>
public class OutOfBoundsTP : MonoBehaviour
{
    public Vector3 returnPosition;

    /// <summary>
    /// Lets callers change the return point at runtime.
    /// </summary>
    public void setReturnPosition(Vector3 pos)
    {
        returnPosition = pos;
    }

    void OnCollisionExit(Collision collision)
    {
        GameObject other = collision.gameObject;
        if (other.tag == "Player")
        { // if it's the player, set them to back position
            other.transform.position = returnPosition;
        }
    }
}
