/*
 * Moves an idle enemy between random navigable spots in its own and neighboring rooms, while
 * watching for food, the player and human NPCs. UpdateState checks death, then hunger with food in
 * those rooms, then chase range. Only after that, once secondsBetweenWanderStateChanges has
 * passed, does it pick a new spot with FindAlternativeDestination. Food is tested before chase, so
 * a hungry enemy with food nearby goes for the food even when the player is close. The room list
 * is taken in Init and fetched again whenever it is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalviVex.EnemyAI
{
    public class Wander : State
    {
        EnemyNpcControllerBase NPC;
        Vector3 destination;
        Vector3 direction;
        DateTime lastStateChangeTime;
        State chase;
        State chaseFood;
        State die;

        RoomManager RSM;
        List<Room> rooms;

        public override void Init(EnemyNpcControllerBase npc)
        {
            NPC = npc;
            chase = NPC.allStates["chase"];
            chaseFood = NPC.allStates["chasefood"];
            die = NPC.allStates["die"];

            RSM = NPC.LSM.roomManager;
            rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);
        }

        public override void EnterState()
        {
            if (!NPC.isDead)
            {
                NPC.StopMovement();
            }

            // The time is set five seconds back, so a new spot is picked on the first update
            // whenever the interval is 5 or less.
            lastStateChangeTime = DateTime.Now.AddSeconds(- 5.0);
        }

        public override State UpdateState()
        {
            // If dead, go to die state
            if (NPC.isDead)
            {
                return die;
            }

            // An empty list would leave FindAlternativeDestination with no room candidates, so the
            // rooms are asked for again.
            if (rooms.Count < 1)
            {
                rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);
            }

            if (NPC.isHungry) 
            {
                if (CheckForFoodExit())
                {
                    return chaseFood;
                }
            }

            if (CheckForChaseExit())
            {
                return chase;
            }
            
            if ((DateTime.Now - lastStateChangeTime).TotalSeconds >= NPC.secondsBetweenWanderStateChanges)
            {
                destination = FindAlternativeDestination();

                // A spot no farther than travelDistanceBetweenStateChanges is rejected. For
                // example, with a distance of 3, a spot 2 units away is dropped and the enemy
                // heads 3 units behind itself instead, without calling StartWalking.
                if ((destination - NPC.transform.position).magnitude > NPC.travelDistanceBetweenStateChanges)
                {
                    NPC.GoTo(destination);
                    NPC.StartWalking();                  
                }
                else
                {
                    NPC.GoTo(NPC.transform.position - NPC.transform.forward * NPC.travelDistanceBetweenStateChanges);
                }
                
                lastStateChangeTime = DateTime.Now;
            }
            
            return NPC.currentState;
        }

        /// <summary>
        /// Builds nine candidates per room: the room's position and eight points
        /// travelDistanceBetweenStateChanges away from it, in directions taken from the enemy's
        /// facing. One navigable candidate is then picked at random.
        /// </summary>
        private Vector3 FindAlternativeDestination()
        {
            
            
            Vector3 checkSpot = NPC.transform.position;

            List<Vector3> spots = new List<Vector3>();
            List<Vector3> safeSpots = new List<Vector3>();

            foreach (Room r in rooms)
            {
                checkSpot = r.transform.position;

                spots.Add(checkSpot);

                spots.Add(checkSpot + NPC.transform.forward * NPC.travelDistanceBetweenStateChanges);

                spots.Add(checkSpot - NPC.transform.right.normalized * NPC.travelDistanceBetweenStateChanges);

                spots.Add(checkSpot + NPC.transform.right.normalized * NPC.travelDistanceBetweenStateChanges);

                spots.Add(checkSpot + (NPC.transform.forward - NPC.transform.right).normalized * NPC.travelDistanceBetweenStateChanges);

                spots.Add(checkSpot + (NPC.transform.forward + NPC.transform.right).normalized * NPC.travelDistanceBetweenStateChanges);

                spots.Add(checkSpot - NPC.transform.forward.normalized * NPC.travelDistanceBetweenStateChanges);

                spots.Add(checkSpot - (NPC.transform.forward - NPC.transform.right).normalized * NPC.travelDistanceBetweenStateChanges);

                spots.Add(checkSpot - (NPC.transform.forward + NPC.transform.right).normalized * NPC.travelDistanceBetweenStateChanges);
            }


            foreach (Vector3 spot in spots)
            {
                if (NPC.IsNavigable(spot))
                {
                    safeSpots.Add(spot);
                }
            }

            if (safeSpots.Count > 0)
            {
                int i = UnityEngine.Random.Range(0, safeSpots.Count);
                return safeSpots[i];
            }


            // With no navigable candidate, this is the last room's position, or the enemy's own
            // position when there are no rooms.
            return checkSpot;
        }

        /// <summary>
        /// Returns true when the player, or any human NPC in the tracked rooms, is inside chase
        /// range. The agitated range is the base range times aggitatedMultiplier.
        /// </summary>
        private bool CheckForChaseExit()
        {
            if (NPC.GSM.playerState.playerTransform == null || NPC == null)
            {
                return false;
            }
                
            float playerDistance = Vector3.Distance(NPC.transform.position, NPC.GSM.playerState.playerTransform.position);

            if ((playerDistance < NPC.minPlayerChaseDistance) || ((playerDistance < NPC.minPlayerChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated))
            {
                return true;
            }

            List<GameObject> humans = RSM.GetHumanNPCsInRooms(rooms);

            foreach (GameObject h in humans)
            {
                float humanDistance = Vector3.Distance(NPC.transform.position, h.transform.position);
                if ((humanDistance < NPC.minFriendlyChaseDistance) || ((humanDistance < NPC.minFriendlyChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated))
                {
                    return true;
                }   
            }

            return false;
        }

        /// <summary>
        /// Any food in the tracked rooms counts; the distance to it is not checked here.
        /// </summary>
        private bool CheckForFoodExit()
        {
            if (RSM.GetFoodInRooms(rooms).Count > 0)
            {
                return true;
            }

            return false;
        }

        public override void ExitState()
        {
        }

    }
}
