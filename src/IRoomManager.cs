/*
 * Contract for tracking zombies, human NPCs and food by room: counts, a character's rooms and
 * their neighbours, the objects in given rooms, removal, and turning a zombie into food.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IRoomManager{

    int GetZombieCount();
    int GetHumanNPCCount();
    
    List<Room> GetMyRooms(GameObject character);
    List<Room> GetMyRoomsAndNeighbors(GameObject character);
    List<GameObject> GetZombiesInRooms(List<Room> rooms);
    List<GameObject> GetHumanNPCsInRooms(List<Room> rooms);
    List<GameObject> GetFoodInRooms(List<Room> rooms);

    void ZombieToFood(GameObject zombie);
    
    void RemoveZombie(GameObject character);

    void RemoveHumanNPC(GameObject character);

    void RemoveFood(GameObject character);
}
