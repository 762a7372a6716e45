/*
 * Drives a civilian's roaming. On every update it finds the nearest zombie in its rooms and
 * switches to flee if one is within minFleeDistance. Otherwise, once
 * secondsBetweenWanderStateChanges have passed, it stops the civilian and rolls whether to turn,
 * walk straight ahead or stand still for the next interval. A turn or straight move that lands on
 * a non-navigable point is replaced by a random navigable point around one of the cached rooms.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalviVex.FriendlyAI
{
    public class Wander : State
    {
        FriendlyNpcController NPC;
        RoomManager RSM;
        DateTime lastStateChangeTime;
        float rand;
        Vector3 direction;
        Vector3 destination;
        State flee;
        List<Room> rooms;


        public override void Init(FriendlyNpcController npc)
        {
            this.NPC = npc;
            RSM = NPC.LSM.roomManager;
            flee = NPC.allStates["flee"];
            rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);
        }

        public override void EnterState()
        {
            // Backdated five seconds so the first update already picks a move when
            // secondsBetweenWanderStateChanges is five or less.
            lastStateChangeTime = DateTime.Now.AddSeconds(-5);
        }

        public override State UpdateState()
        {
            // Init runs before any room has reported its occupants, so an empty list is looked up
            // again.
            if (rooms.Count < 1)
            {
                rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);
            }

            List<GameObject> zombies = RSM.GetZombiesInRooms(rooms);
            // With no zombies the distance stays infinite and the flee test below fails.
            float dist = float.PositiveInfinity;
            foreach (GameObject zombie in zombies)
            {
                if(Vector3.Distance(NPC.transform.position, zombie.transform.position) < dist)
                {
                    dist = Vector3.Distance(NPC.transform.position, zombie.transform.position);
                }
            }

            if(dist < NPC.minFleeDistance)
            {
                return flee;
            }



            if ((DateTime.Now - lastStateChangeTime).TotalSeconds >= NPC.secondsBetweenWanderStateChanges)
            {
                NPC.StopMovement();
                // The int overload returns 1 to 99, since its upper bound is exclusive. With
                // chanceTurn 30 and chanceStraight 40, rolls 1-29 turn, 30-69 go straight and
                // 70-99 leave the civilian stopped.
                rand = UnityEngine.Random.Range(1, 100);

                if (rand < NPC.chanceTurn)
                {
                    // The angle is measured from world +X in the XZ plane, not from the civilian's
                    // facing, and the resulting unit vector is then added to forward.
                    float dirDegrees = UnityEngine.Random.Range(-NPC.turnDegrees, NPC.turnDegrees);

                    direction = new Vector3((float)Math.Cos((dirDegrees * Math.PI) / 180),
                                            0,
                                            (float)Math.Sin((dirDegrees * Math.PI) / 180)).normalized;
                    

                    // Example: facing +Z with dirDegrees 0 gives forward (0,0,1) plus direction
                    // (1,0,0). Normalised and scaled by a travel distance of 10, the target lies
                    // about 7.07 units along both X and Z.
                    destination = NPC.transform.forward + direction;
                    destination = destination.normalized * NPC.travelDistanceBetweenStateChanges + NPC.transform.position;


                    if (NPC.IsNavigable(destination))
                    {
                        NPC.GoTo(destination);
                        NPC.StartWalking();
                    }
                    else
                    {
                        destination = FindAlternativeDestination();
                        // When nothing is navigable, the alternative is the civilian's own
                        // position, which is within one unit and starts no walk.
                        if((destination - NPC.transform.position).magnitude > 1f)
                        {
                            NPC.GoTo(destination);
                            NPC.StartWalking();
                        }
                        
                    }

                }
                else if (rand < NPC.chanceTurn + NPC.chanceStraight)
                {
                    destination = NPC.transform.forward * NPC.travelDistanceBetweenStateChanges + NPC.transform.position;

                    if (NPC.IsNavigable(destination))
                    {
                        NPC.GoTo(destination);
                        NPC.StartWalking();
                    }
                    else
                    {
                        destination = FindAlternativeDestination();
                        if ((destination - NPC.transform.position).magnitude > 1f)
                        {
                            NPC.GoTo(destination);
                            NPC.StartWalking();
                        }
                    }
                }
                // The timer restarts whatever the roll gave, so a blocked or standing-still choice
                // also waits a full interval.
                lastStateChangeTime = DateTime.Now;
            }

            return NPC.currentState;
        }

        private bool EnemyWithinFleeDistance()
        {

            List<GameObject> zombies = RSM.GetZombiesInRooms(rooms);
            float dist = float.PositiveInfinity;
            foreach (GameObject zombie in zombies)
            {
                if (Vector3.Distance(NPC.transform.position, zombie.transform.position) < dist)
                {
                    dist = Vector3.Distance(NPC.transform.position, zombie.transform.position);
                }
            }

            if (dist < NPC.minFleeDistance)
            {
                return true;
            }
            return false;

        }
        private Vector3 FindAlternativeDestination()
        {
            Vector3 center = NPC.transform.position;
            List<Vector3> points = new List<Vector3>();
            List<Vector3> navigablePoints = new List<Vector3>();


            // Each cached room contributes its own position plus eight offsets oriented by the
            // civilian's facing, so candidates spread across every nearby room rather than around
            // the civilian.
            foreach (Room room in rooms)
            {
                center = room.transform.position;
                points.Add(center);

                points.Add(center + NPC.transform.forward * NPC.travelDistanceBetweenStateChanges);
                points.Add(center - NPC.transform.right.normalized * NPC.travelDistanceBetweenStateChanges);
                points.Add(center + NPC.transform.right.normalized * NPC.travelDistanceBetweenStateChanges);
                points.Add(center + (NPC.transform.forward - NPC.transform.right).normalized * NPC.travelDistanceBetweenStateChanges);
                points.Add(center + (NPC.transform.forward + NPC.transform.right).normalized * NPC.travelDistanceBetweenStateChanges);
                points.Add(center - NPC.transform.forward.normalized * NPC.travelDistanceBetweenStateChanges);
                points.Add(center - (NPC.transform.forward - NPC.transform.right).normalized * NPC.travelDistanceBetweenStateChanges);
                points.Add(center - (NPC.transform.forward + NPC.transform.right).normalized * NPC.travelDistanceBetweenStateChanges);

            }
            foreach (Vector3 point in points)
            {
                if (NPC.IsNavigable(point))
                {
                    navigablePoints.Add(point);
                }
            }
            if (navigablePoints.Count > 0)
            {
                int rand = UnityEngine.Random.Range(0, navigablePoints.Count);
                return navigablePoints[rand];
            }
            else
            {
                // With no rooms or no navigable candidate, the civilian's position is returned,
                // which both callers treat as no move.
                return NPC.transform.position;
            }
        }

        public override void ExitState()
        {

        }
    }
}
