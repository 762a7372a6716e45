/*
 * When a collider tagged Player enters this trigger, logs the rooms that object is in, those rooms
 * plus their neighbors, and the food found in each set, all queried from the parent RoomManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomDebugger : MonoBehaviour
{
    private RoomManager roomManager;
    void Awake()
    {
        roomManager = GetComponentInParent<RoomManager>();
    }
    
    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player") {
            // The queries use the entering object itself, not the RoomManager's PlayerEmpty
            // object.
            List<Room> myRooms = roomManager.GetMyRooms(other.gameObject);
            List<Room> myRoomsAndNeighbors = roomManager.GetMyRoomsAndNeighbors(other.gameObject);

            List<GameObject> foodInMyRooms = roomManager.GetFoodInRooms(myRooms);
            List<GameObject> foodInMyRoomsAndNeighbors = roomManager.GetFoodInRooms(myRoomsAndNeighbors);
            
            Debug.Log("MyRooms  " + GetRoomNames(myRooms));
            Debug.Log("MyRoomsAndNeighbors  " + GetRoomNames(roomManager.GetMyRoomsAndNeighbors(other.gameObject)));
            
            Debug.Log("Food in MyRooms  " + GetCharacterNames(foodInMyRooms));
            Debug.Log("Food in MyRoomsAndNeighbors  " + GetCharacterNames(foodInMyRoomsAndNeighbors));
        }
    }

    /// <summary>
    /// Joins the names with one space after each, so rooms A and B print as A and B with a trailing
    /// space.
    /// </summary>
    private string GetRoomNames(List<Room> rooms) {
        string result = "";
        foreach (Room room in rooms) {
            result += room.name + " ";
        }
        return result;
    }

    private string GetCharacterNames(List<GameObject> characters) {
        string result = "";
        foreach (GameObject character in characters) {
            result += character.name + " ";
        }
        return result;
    }
}
