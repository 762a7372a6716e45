/*
 * Layer indices looked up by name once at type initialization; NameToLayer gives -1 for an
 * undefined name.
 */
using UnityEngine;

public class RoomConstants
{
    public static LayerMask playerLayer = LayerMask.NameToLayer("Player");
    public static LayerMask humanNPCLayer = LayerMask.NameToLayer("HumanNPC");
    public static LayerMask zombieLayer = LayerMask.NameToLayer("Zombie");
    public static LayerMask foodLayer = LayerMask.NameToLayer("Food");
}
