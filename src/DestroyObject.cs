using UnityEngine;

/// <summary>
/// Removes its GameObject two seconds after it wakes.
/// </summary>
public class DestroyObject : MonoBehaviour
{
    private void Awake()
    {
        // Destroy attached game object in two seconds
        Destroy(gameObject, 2);
    }

}
