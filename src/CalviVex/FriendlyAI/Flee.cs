/*
 * Moves a civilian away from zombies and keeps it moving until none is within minFleeDistance. A
 * flee point is chosen on entry, and again each time the previous one is reached while a zombie is
 * still close. FindFleePoint prefers the position of the cached room with the fewest zombies. It
 * then falls back to a random navigable point of eight around the civilian, and finally to the
 * civilian's own position, which the 1-unit distance tests treat as staying put.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalviVex.FriendlyAI
{
    public class Flee : State
    {
        FriendlyNpcController NPC;
        Vector3 destination;
        RoomManager RSM;
        State wander;

        List<Room> rooms;


        public override void Init(FriendlyNpcController npc)
        {
            this.NPC = npc;
            RSM = NPC.LSM.roomManager;
            wander = NPC.allStates["wander"];
            rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);
        }

        public override void EnterState()
        {
            // The rooms are taken again on each flee, from where the civilian now is.
            rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);

            destination = FindFleePoint();
            // Skips GoTo and the run animation when the point is within one unit, as happens when
            // FindFleePoint returns the civilian's own position.
            if((destination - NPC.transform.position).magnitude > 1f)
            {
                NPC.GoTo(destination);
                NPC.StartRunning();
            }
            
        }

        public override State UpdateState()
        {
            // Nothing is re-evaluated while still travelling; the zombie check waits until the
            // destination is reached.
            if (NPC.ReachedDestination())
            {
                List<GameObject> zombies = RSM.GetZombiesInRooms(rooms);
                if(zombies.Count < 1)
                {
                    return wander;
                }
                float dist = float.PositiveInfinity;
                foreach(GameObject zombie in zombies)
                {
                    float d = Vector3.Distance(NPC.transform.position, zombie.transform.position);
                    if(d < dist)
                    {
                        dist = d;
                    }
                }
                // Returns to wander when the nearest zombie is farther than minFleeDistance, and
                // also when no zombie is left.
                if(dist > NPC.minFleeDistance)
                {
                    return wander;
                }
                destination = FindFleePoint();
                if((destination - NPC.transform.position).magnitude > 1f)
                {
                    NPC.GoTo(destination);
                }
                
            }
            return NPC.currentState;
        }

        public override void ExitState()
        {
            
        }

        private Vector3 FindFleePoint()
        {

            Vector3 center = NPC.transform.position;
            List<Vector3> points = new List<Vector3>();
            List<Vector3> navigablePoints = new List<Vector3>();

            // A civilian outside every room has no room to compare, so it stays where it is.
            if(RSM.GetMyRooms(NPC.gameObject).Count() <= 0)
            {
                return center;
            }

            Room myRoom = RSM.GetMyRooms(NPC.gameObject)[0];
            // Starting at infinity lets the first candidate room always qualify. The strict
            // less-than keeps the earliest room on ties, so with zombie counts 3, 0, 0 the second
            // room is chosen.
            float fewestZombies = float.PositiveInfinity;
            Room destinationRoom = null;
            foreach (Room room in rooms)
            {
                // Only the first room returned by GetMyRooms is excluded; any other room the
                // civilian overlaps remains a candidate.
                if(room != myRoom)
                {
                    List<Room> singleRoom = new List<Room>();
                    singleRoom.Add(room);
                    if (RSM.GetZombiesInRooms(singleRoom).Count < fewestZombies)
                    {
                        fewestZombies = RSM.GetZombiesInRooms(singleRoom).Count;
                        destinationRoom = room;
                    }
                }
            }
            // The chosen room is used only if its position is navigable. Otherwise the compass
            // points below are tried, not the next-best room.
            if(destinationRoom != null && NPC.IsNavigable(destinationRoom.transform.position))
            {
                return destinationRoom.transform.position;
            }
            

            // Eight points at minFleeTravelDistance around the civilian, relative to its facing:
            // ahead, left, right, the two front diagonals, behind and the two rear diagonals.
            points.Add(center + NPC.transform.forward * NPC.minFleeTravelDistance);
            points.Add(center - NPC.transform.right.normalized * NPC.minFleeTravelDistance);
            points.Add(center + NPC.transform.right.normalized * NPC.minFleeTravelDistance);
            points.Add(center + (NPC.transform.forward - NPC.transform.right).normalized * NPC.minFleeTravelDistance);
            points.Add(center + (NPC.transform.forward + NPC.transform.right).normalized * NPC.minFleeTravelDistance);
            points.Add(center - NPC.transform.forward.normalized * NPC.minFleeTravelDistance);
            points.Add(center - (NPC.transform.forward - NPC.transform.right).normalized * NPC.minFleeTravelDistance);
            points.Add(center - (NPC.transform.forward + NPC.transform.right).normalized * NPC.minFleeTravelDistance);

            foreach(Vector3 point in points)
            {
                if (NPC.IsNavigable(point))
                {
                    navigablePoints.Add(point);
                }
                
            }

            if(navigablePoints.Count > 0)
            {
                // Random.Range with int bounds excludes the upper bound, so every index from 0 to
                // Count-1 can be picked.
                int rand = UnityEngine.Random.Range(0, navigablePoints.Count);
                return navigablePoints[rand];
            }
            else
            {
                return center;
            }
        }
    }
}
