using UnityEngine;

/// <summary>
/// Prints one line at start.
/// </summary>
public class NewScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        print("Hello now from final update to the Master Branch");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
