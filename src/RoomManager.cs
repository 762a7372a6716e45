/*
 * Tracks the Room components under this object, works out which rooms overlap, and wakes up a
 * room's occupants when the player first comes near it. Awake collects the child rooms, gives each
 * an empty neighbor list, subscribes to each room's player enter and exit events, then links rooms
 * whose collider bounds intersect. Player enter events recompute the player's rooms from the
 * PlayerEmpty object and activate each inactive room in range, raising onActivateOccupant once per
 * occupant. Query methods merge per-layer occupant lists across rooms without duplicates, and the
 * removal methods strip a character from every room and add to the LevelSystemManager's score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomManager : MonoBehaviour, IRoomManager
{
    /// <summary>
    /// Inspector toggle polled by Update; flipping it shows or hides every room's MeshRenderer.
    /// </summary>
    public bool showTriggers;
    /// <summary>
    /// When true, a player entering also activates rooms that neighbor the player's rooms, not only
    /// the rooms the player is in.
    /// </summary>
    public bool activatePlayerNeighbors;
    private List<Room> rooms;
    /// <summary>
    /// Symmetric adjacency built by LinkNeighbors: if B is in neighbors[A], A is in neighbors[B],
    /// and a room never lists itself.
    /// </summary>
    private Dictionary<Room, List<Room>> neighbors;
    private bool wasShowTriggers;
    private List<Room> currentPlayerRooms;
    private List<Room> currentPlayerRoomsAndNeighbors;
    /// <summary>
    /// Found by scene path in Awake; all player room lookups test this object rather than the
    /// collider that fired the event.
    /// </summary>
    private GameObject playerEmpty;
    /// <summary>
    /// Occupants already announced through onActivateOccupant, so an occupant shared by overlapping
    /// rooms is dispatched only once; the removal methods take characters out of it.
    /// </summary>
    private List<GameObject> activeOccupants;
    /// <summary>
    /// False until the first delayed player enter has run; see PlayerSpawnEnter.
    /// </summary>
    private bool hasPlayerEnteredSpawn;
    LevelSystemManager LSM;
    public event Action<GameObject> onActivateOccupant;
    void Awake()
    {
        LSM = FindObjectOfType<LevelSystemManager>();
        playerEmpty = GameObject.Find("PlayerCore/PlayerEmpty");
        activeOccupants = new List<GameObject>();
        hasPlayerEnteredSpawn = false;

        // InitRoomsAndNeighbors must run first, because LinkNeighbors and UpdateTriggerMeshes
        // index the rooms list and neighbors dictionary it creates.
        InitRoomsAndNeighbors();
        LinkNeighbors();

        // Overrides the inspector value so triggers start hidden, and wasShowTriggers is matched
        // so Update sees no change until the toggle is flipped.
        showTriggers = false;
        wasShowTriggers = showTriggers;
        UpdateTriggerMeshes(showTriggers);
        StartCoroutine(PrintScore());
    }
    IEnumerator PrintScore() {
        yield return new WaitForSeconds(10.0f);
        StartCoroutine(PrintScore());
    }

    // Update is called once per frame
    void Update()
    {
        if (showTriggers != wasShowTriggers) {
            wasShowTriggers = showTriggers;
            UpdateTriggerMeshes(showTriggers);
        }
    }

    /// <summary>
    /// Returns each room whose IsInRoom accepts the character, in child order; overlapping rooms
    /// can both match, and an empty list means the character is in none.
    /// </summary>
    public List<Room> GetMyRooms(GameObject character) {
        List<Room> result = new List<Room>();

        foreach (Room room in rooms) {
            if (room.IsInRoom(character)) {
                result.Add(room);
            }
        }
        return result;
    }

    /// <summary>
    /// Merges each of the character's rooms with its neighbors, skipping repeats. Example: in rooms
    /// A and B, with A adjacent to B and C and B adjacent to A, the result is A, B, C.
    /// </summary>
    public List<Room> GetMyRoomsAndNeighbors(GameObject character) {
        List<Room> result = new List<Room>();
        List<Room> myRooms = GetMyRooms(character);
        foreach (Room room in myRooms) {
            if (!result.Contains(room)) {
                result.Add(room);
            }
            foreach (Room neighbor in neighbors[room]) {
                if (!result.Contains(neighbor)) {
                    result.Add(neighbor);
                }
            }
        }
        return result;
    }


    /// <summary>
    /// Counts across all rooms, so a zombie standing in two overlapping rooms is counted once.
    /// </summary>
    public int GetZombieCount() {
        return GetZombiesInRooms(rooms).Count;
    }

    public int GetHumanNPCCount() {
        return GetHumanNPCsInRooms(rooms).Count;
    }

    public List<GameObject> GetZombiesInRooms(List<Room> rooms) {
        return GetLayerCharactersInRoom(rooms, RoomConstants.zombieLayer);
    }

    public List<GameObject> GetHumanNPCsInRooms(List<Room> rooms) {
        return GetLayerCharactersInRoom(rooms, RoomConstants.humanNPCLayer);
    }

    public List<GameObject> GetFoodInRooms(List<Room> rooms) {

        return GetLayerCharactersInRoom(rooms, RoomConstants.foodLayer);
    }

    /// <summary>
    /// Asks every room to convert the zombie; the zombie-killed score goes up at most once per
    /// call, however many rooms report a change.
    /// </summary>
    public void ZombieToFood(GameObject zombie) {
        bool removed = false;
        foreach (Room room in rooms) {
            if (room.ZombieToFood(zombie)) {
                removed = true;
            }
        }
        if (removed) { LSM.score.AddZombieKilled(); }
    }

    /// <summary>
    /// Strips the character from the active set and from every room; as in ZombieToFood, the score
    /// rises once if any room held it as a zombie.
    /// </summary>
    public void RemoveZombie(GameObject character) {
        bool removed = false;
        foreach (Room room in rooms) {
            RemoveActiveOccupant(character);
            if (room.RemoveZombie(character)) {
                removed = true;
            }
        }
        if (removed) { LSM.score.AddZombieKilled(); }
    }

    public void RemoveHumanNPC(GameObject character) {
        bool removed = false;
        foreach (Room room in rooms) {
            RemoveActiveOccupant(character);
            if (room.RemoveHumanNPC(character)) {
                removed = true;
            }
        }
        if (removed) { LSM.score.AddHumanKilled(); }
    }

    /// <summary>
    /// Removes the food from every room without touching the score.
    /// </summary>
    public void RemoveFood(GameObject character) {
        foreach (Room room in rooms) {
            RemoveActiveOccupant(character);
            room.RemoveFood(character);
        }
    }

    private void RemoveActiveOccupant(GameObject character) {
        if (activeOccupants.Contains(character)) {
            activeOccupants.Remove(character);
        }
    }

    /// <summary>
    /// Reads each room's occupant list for the given layer and keeps first-seen order, dropping
    /// characters already collected from an earlier room. The rooms parameter hides the field of
    /// the same name, so the count methods pass the field in explicitly.
    /// </summary>
    private List<GameObject> GetLayerCharactersInRoom(List<Room> rooms, LayerMask layer) {
        List<GameObject> occupants = new List<GameObject>();
        foreach (Room room in rooms) {
            foreach (GameObject occupant in room.occupants[layer]) {
                if (!occupants.Contains(occupant)) {
                    occupants.Add(occupant);
                }
            }
        }
        return occupants;
    }

    private void InitRoomsAndNeighbors() {
        currentPlayerRooms = new List<Room>();
        currentPlayerRoomsAndNeighbors = new List<Room>();
        rooms = new List<Room>();
        neighbors = new Dictionary<Room, List<Room>>();

        Room[] roomArray = this.GetComponentsInChildren<Room>();

        foreach (Room room in roomArray) {
            rooms.Add(room);
            neighbors.Add(room, new List<Room>());
           room.onPlayerRoomEnter += OnPlayerRoomEnter;
           room.onPlayerRoomExit += OnPlayerRoomExit;
        }
    }
    /// <summary>
    /// Compares each unordered pair once, with j starting after i, and links both directions when
    /// the world-space bounding boxes of the colliders intersect, so the test uses axis-aligned
    /// boxes rather than exact collider shapes.
    /// </summary>
    private void LinkNeighbors() {
        for (var i = 0; i < rooms.Count - 1; i++) {
            Collider firstCollider = rooms[i].GetComponent<Collider>();
            for (var j = i + 1; j < rooms.Count; j++) {
                Collider secondCollider = rooms[j].GetComponent<Collider>();
                if (firstCollider.bounds.Intersects(secondCollider.bounds)) {
                    neighbors[rooms[i]].Add(rooms[j]);
                    neighbors[rooms[j]].Add(rooms[i]);
                }
            }
        }
    }
    /// <summary>
    /// Walks the neighbors keys, which hold the same rooms that InitRoomsAndNeighbors put in the
    /// rooms list.
    /// </summary>
    private void UpdateTriggerMeshes(bool show) {
        foreach (KeyValuePair<Room, List<Room>> kvp in neighbors)
        {
            Room room = kvp.Key;
            room.GetComponent<MeshRenderer>().enabled = show;
        }
    }

    /// <summary>
    /// Only refreshes the cached room lists; leaving a room does not deactivate it or its
    /// occupants.
    /// </summary>
    private void OnPlayerRoomExit(Room eventRoom) {
        UpdatePlayerRooms();
    }
    /// <summary>
    /// The first enter is held back 0.1 seconds by PlayerSpawnEnter and every later enter is
    /// handled at once; enters that arrive during that delay each start their own coroutine.
    /// </summary>
    private void OnPlayerRoomEnter(Room eventRoom) {
        if (hasPlayerEnteredSpawn) {
            DoPlayerRoomEnter(eventRoom);
        } else {
            StartCoroutine(PlayerSpawnEnter(eventRoom));
        }
    }

    private IEnumerator PlayerSpawnEnter(Room eventRoom) {
        yield return new WaitForSeconds(0.1f);
        hasPlayerEnteredSpawn = true;
        DoPlayerRoomEnter(eventRoom);
    }
    /// <summary>
    /// Rooms already active are skipped, so occupants are activated only on a room's first player
    /// visit. Each new occupant is recorded in activeOccupants before dispatch, then the room is
    /// marked active; eventRoom.DoPlayerEnter runs even when nothing was activated.
    /// </summary>
    private void DoPlayerRoomEnter(Room eventRoom) {
        UpdatePlayerRooms();
        List<Room> roomsToActivate = (activatePlayerNeighbors) ? currentPlayerRoomsAndNeighbors: currentPlayerRooms;
        foreach (Room room in roomsToActivate) {
            if (!room.isActive) {
                foreach (GameObject occupant in room.GetOccupants()) {
                    if (!activeOccupants.Contains(occupant)) {
                        // A destroyed or missing occupant is only logged here; it is still
                        // recorded and dispatched.
                        if (!occupant) {
                            Debug.Log("RoomManager: Attempt to activate a null occupant, room: "+ eventRoom.name);
                        }
                        activeOccupants.Add(occupant);
                        DispatchActivateOccupant(occupant);
                    }
                }
                room.Activate();
            }
        }
        eventRoom.DoPlayerEnter();
    }

    /// <summary>
    /// Both lists come from where PlayerEmpty is at call time, not from the room that raised the
    /// event.
    /// </summary>
    private void UpdatePlayerRooms() {
        currentPlayerRooms = GetMyRooms(playerEmpty);
        currentPlayerRoomsAndNeighbors = GetMyRoomsAndNeighbors(playerEmpty);

    }

    private void DispatchActivateOccupant(GameObject occupant) {
        if (!occupant) {
            Debug.Log("RoomManager: Attempt to DispatchActivateOccupant to a null occupant");
        }
        onActivateOccupant?.Invoke(occupant);
    }
}
