/*
 * Walks a boss between random navigable spots in its own and neighboring rooms until the player or
 * a human NPC comes within chase range. Each update checks health, then chase range. Only after
 * that, once secondsBetweenWanderStateChanges has passed, does it pick a new spot with
 * FindAlternativeDestination. The room list is read once in Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalviVex.EnemyBossAI
{
    public class Wander : State
    {
        BossNpcController NPC;
        Vector3 destination;
        Vector3 direction;
        DateTime lastStateChangeTime;
        State chase;
        State die;

        RoomManager RSM;
        List<Room> rooms;

        public override void Init(BossNpcController npc)
        {
            NPC = npc;
            chase = NPC.allStates["chase"];
            die = NPC.allStates["die"];

            RSM = NPC.LSM.roomManager;
            rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);
        }

        public override void EnterState()
        {
            // The time is set five seconds back, so a spot is chosen on the first update whenever
            // the interval is 5 or less.
            lastStateChangeTime = DateTime.Now.AddSeconds(- 5.0);
        }

        public override State UpdateState()
        {
            if (NPC.GetHealth() <= 0)
            {
                return die;
            }

            if (CheckForChaseExit())
            {
                return chase;
            }

            if ((DateTime.Now - lastStateChangeTime).TotalSeconds >= NPC.secondsBetweenWanderStateChanges)
            {
                destination = FindAlternativeDestination();
                float step = NPC.travelDistanceBetweenStateChanges;

                // A spot within one step is dropped. For example, with a step of 3, a spot 2 units
                // away is skipped and the boss moves 3 units behind itself, without calling
                // StartWalking.
                if ((destination - NPC.transform.position).magnitude > step)
                {
                    NPC.GoTo(destination);
                    NPC.StartWalking();
                }
                else
                {
                    NPC.GoTo(NPC.transform.position - NPC.transform.forward * step);
                }

                lastStateChangeTime = DateTime.Now;
            }

            return NPC.currentState;
        }

        /// <summary>
        /// Builds nine candidates per room: its position and eight points one step away, in
        /// directions taken from the boss's facing. One navigable candidate is picked at random.
        /// </summary>
        private Vector3 FindAlternativeDestination()
        {
            Vector3 checkSpot = NPC.transform.position;
            Vector3 forward = NPC.transform.forward;
            Vector3 right = NPC.transform.right;
            float step = NPC.travelDistanceBetweenStateChanges;

            List<Vector3> spots = new List<Vector3>();

            foreach (Room r in rooms)
            {
                checkSpot = r.transform.position;

                spots.Add(checkSpot);
                spots.Add(checkSpot + forward * step);
                spots.Add(checkSpot - right.normalized * step);
                spots.Add(checkSpot + right.normalized * step);
                spots.Add(checkSpot + (forward - right).normalized * step);
                spots.Add(checkSpot + (forward + right).normalized * step);
                spots.Add(checkSpot - forward.normalized * step);
                spots.Add(checkSpot - (forward - right).normalized * step);
                spots.Add(checkSpot - (forward + right).normalized * step);
            }

            List<Vector3> safeSpots = spots.FindAll(spot => NPC.IsNavigable(spot));

            if (safeSpots.Count > 0)
            {
                return safeSpots[UnityEngine.Random.Range(0, safeSpots.Count)];
            }

            // With no navigable candidate, this is the last room's position, or the boss's own
            // position when rooms is empty.
            return checkSpot;
        }

        /// <summary>
        /// Returns true when the player, or any human NPC in the tracked rooms, is within chase
        /// range, widened by aggitatedMultiplier when agitated. Returns false when there is no
        /// player transform.
        /// </summary>
        private bool CheckForChaseExit()
        {
            Transform playerTransform = NPC.GSM.playerState.playerTransform;
            if (playerTransform == null)
            {
                return false;
            }

            float playerDistance = Vector3.Distance(NPC.transform.position, playerTransform.position);
            if ((playerDistance < NPC.minPlayerChaseDistance) || ((playerDistance < NPC.minPlayerChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated))
            {
                return true;
            }

            foreach (GameObject h in RSM.GetHumanNPCsInRooms(rooms))
            {
                float humanDistance = Vector3.Distance(NPC.transform.position, h.transform.position);
                if ((humanDistance < NPC.minFriendlyChaseDistance) || ((humanDistance < NPC.minFriendlyChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated))
                {
                    return true;
                }
            }

            return false;
        }

        public override void ExitState()
        {
        }
    }
}
