/*
 * Collects the level's shared systems in Awake: AttackerSystem and Score from this object,
 * ThrowingPhysics from a child, and a scene-wide RoomManager.
 */
using UnityEngine;

public class LevelSystemManager : MonoBehaviour
{
    [HideInInspector] public ThrowingPhysics throwingPhysics;
    [HideInInspector] public AttackerSystem attacker;
    [HideInInspector] public RoomManager roomManager;
    [HideInInspector] public Score score;

    void Awake()
    {
        attacker = GetComponent<AttackerSystem>();
        score = GetComponent<Score>();
        throwingPhysics = GetComponentInChildren<ThrowingPhysics>();
        roomManager = FindObjectOfType<RoomManager>();
    }
}
