/*
 * Logs every collider that enters or leaves this room's trigger, then prints the Room's occupant
 * list once the frame ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomCountDebugger : MonoBehaviour
{
    private RoomManager roomManager;
    private Room room;
    void Awake()
    {
        roomManager = GetComponentInParent<RoomManager>();
        room = GetComponent<Room>();
    }
    private void OnTriggerEnter(Collider other) {
        Debug.Log("ENTER: room " + this.gameObject.name + "   character " + other.gameObject.name);
        StartCoroutine(PrintRoomOccupants());
    }

    private void OnTriggerExit(Collider other) {
        Debug.Log("EXIT: room " + this.gameObject.name + "   character " + other.gameObject.name);
        StartCoroutine(PrintRoomOccupants());
    }

    private IEnumerator PrintRoomOccupants() {
        // Waiting for the end of the frame lets all of this frame's trigger callbacks, the Room's
        // own included, run before the occupants are printed.
        yield return new WaitForEndOfFrame();
        room.DebugPrintOccupants();
    }
}
