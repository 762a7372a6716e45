/*
 * Calls the linked UI controller's DemoOver each time a Player-tagged collider enters this
 * trigger.
 */
using CalviVex.UI;
using UnityEngine;

public class TriggerController4 : MonoBehaviour
{
    public UIController controller;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Player") return;
        controller.DemoOver();
    }

}
