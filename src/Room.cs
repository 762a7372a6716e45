/*
 * Keeps per-room sets of occupants by layer and raises room events. Entering the trigger volume
 * adds an object to the set for its layer, and exit removes it from every set, so objects moved
 * between sets by ZombieToFood still leave cleanly. Only the player, human NPC, zombie and food
 * layers are tracked; other layers are ignored. Activation, player entry and player exit each have
 * their own event, and DoPlayerEnter raises a separate entry event on demand.
 */
using System.Collections.Generic;
using UnityEngine;

public class Room : MonoBehaviour
{
    /// <summary>
    /// Keys are layer indices wrapped in LayerMask, matching the (LayerMask)gameObject.layer casts
    /// used for lookups.
    /// </summary>
    public Dictionary<LayerMask, HashSet<GameObject>> occupants;

    public bool isActive { get; private set; }

    public event System.Action<Room> onPlayerRoomEnter;
    public event System.Action<Room> onPlayerRoomExit;
    public event System.Action onActivateRoom;
    public event System.Action<Room> onDoPlayerRoomEnter;

    void Awake()
    {
        occupants = new Dictionary<LayerMask, HashSet<GameObject>>()
        {
            {RoomConstants.playerLayer, new HashSet<GameObject>()},
            {RoomConstants.humanNPCLayer, new HashSet<GameObject>()},
            {RoomConstants.zombieLayer, new HashSet<GameObject>()},
            {RoomConstants.foodLayer, new HashSet<GameObject>()}
        };
        isActive = false;
    }

    public List<GameObject> GetOccupants()
    {
        // Returns a new list of NPCs, zombies and food, excluding the player; changing it does not
        // change the sets.
        List<GameObject> occupantList = new List<GameObject>(occupants[RoomConstants.humanNPCLayer]);
        occupantList.AddRange(occupants[RoomConstants.zombieLayer]);
        occupantList.AddRange(occupants[RoomConstants.foodLayer]);
        return occupantList;
    }

    public void Activate()
    {
        // Idempotent: onActivateRoom fires only on the first call.
        if (!isActive)
        {
            isActive = true;
            DispatchActivateRoom();
        }
    }

    public void DoPlayerEnter()
    {
        // Raises onDoPlayerRoomEnter without touching occupants, unlike the trigger-driven
        // onPlayerRoomEnter.
        DispatchDoPlayerRoomEnter();
    }

    public bool IsPlayerInRoom()
    {
        // True only for exactly one object in the player set; zero or two gives false.
        return occupants[RoomConstants.playerLayer].Count == 1;
    }

    public bool IsInRoom(GameObject character)
    {
        // Looks in the set for the object's current layer; that layer must be one of the four keys
        // or the lookup throws.
        return occupants[(LayerMask)character.layer].Contains(character);
    }

    public bool ZombieToFood(GameObject zombie)
    {
        // Moves the object between sets without changing its layer; returns false if it was not a
        // zombie in this room.
        if (occupants[RoomConstants.zombieLayer].Contains(zombie))
        {
            occupants[RoomConstants.zombieLayer].Remove(zombie);
            occupants[RoomConstants.foodLayer].Add(zombie);
            return true;
        }

        return false;
    }

    public bool RemoveZombie(GameObject character)
    {
        if (occupants[RoomConstants.zombieLayer].Contains(character))
        {
            occupants[RoomConstants.zombieLayer].Remove(character);
            return true;
        }
        return false;
    }

    public bool RemoveHumanNPC(GameObject character)
    {
        if (occupants[RoomConstants.humanNPCLayer].Contains(character))
        {
            occupants[RoomConstants.humanNPCLayer].Remove(character);
            return true;
        }
        return false;
    }

    public void RemoveFood(GameObject character)
    {
        if (occupants[RoomConstants.foodLayer].Contains(character))
        {
            occupants[RoomConstants.foodLayer].Remove(character);
        }
    }

    private void RemovePlayer(GameObject character)
    {
        if (occupants[RoomConstants.playerLayer].Contains(character))
        {
            occupants[RoomConstants.playerLayer].Remove(character);
        }
    }

    private void RemoveCharacter(GameObject character)
    {
        // Each remover checks its own set, so calling all four is harmless for objects in none of
        // them.
        RemovePlayer(character);
        RemoveZombie(character);
        RemoveHumanNPC(character);
        RemoveFood(character);
    }

    void OnTriggerEnter(Collider other)
    {
        if (!occupants.ContainsKey((LayerMask)other.gameObject.layer))
        {
            return;
        }

        // A HashSet, so re-entering while already listed adds no duplicate.
        occupants[(LayerMask)other.gameObject.layer].Add(other.gameObject);

        if (other.gameObject.layer == (int)RoomConstants.playerLayer)
        {
            DispatchPlayerRoomEnter();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!occupants.ContainsKey((LayerMask)other.gameObject.layer))
        {
            return;
        }

        RemoveCharacter(other.gameObject);

        if (other.gameObject.layer == (int)RoomConstants.playerLayer)
        {
            DispatchPlayerRoomExit();
        }
    }

    void DispatchPlayerRoomEnter()
    {
        if (onPlayerRoomEnter != null)
        {
            onPlayerRoomEnter(this);
        }
    }

    void DispatchPlayerRoomExit()
    {
        if (onPlayerRoomExit != null)
        {
            onPlayerRoomExit(this);
        }
    }

    void DispatchActivateRoom()
    {
        if (onActivateRoom != null)
        {
            onActivateRoom();
        }
    }

    void DispatchDoPlayerRoomEnter()
    {
        if (onDoPlayerRoomEnter != null)
        {
            onDoPlayerRoomEnter(this);
        }
    }

    public void DebugPrintOccupants()
    {
        string output = "Print occupants of room: " + gameObject.name + "\n";
        output += GetLayerOccupantNames("player : ", RoomConstants.playerLayer);
        output += GetLayerOccupantNames("  |  zombie : ", RoomConstants.zombieLayer);
        output += GetLayerOccupantNames("  |  human  : ", RoomConstants.humanNPCLayer);
        output += GetLayerOccupantNames("  |  food   : ", RoomConstants.foodLayer);

        Debug.Log(output);
    }

    /// <summary>
    /// Lists each name after the label; an empty set yields just the label.
    /// </summary>
    private string GetLayerOccupantNames(string label, LayerMask layer)
    {
        string output = label;
        foreach (GameObject occupant in occupants[layer])
        {
            output += " " + occupant.name;
        }
        return output;
    }
}
