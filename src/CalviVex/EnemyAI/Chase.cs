/*
 * Steers an enemy NPC toward the player or, failing that, the nearest civilian in its rooms,
 * re-choosing the target at most once every targetResetTime seconds. Between re-choices
 * UpdateState returns the current state untouched, so the agent keeps heading for the position
 * given at the last GoTo even if the target has moved. On each re-choice, a target in attack range
 * hands over to attack. A target in chase range gets a fresh GoTo and run, and no target at all
 * sends the NPC to wander.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace CalviVex.EnemyAI
{
    public class Chase : State
    {
        EnemyNpcControllerBase NPC;
        RoomManager RSM;
        Transform player;
        GameObject currentTarget;
        List<Room> rooms;
        List<GameObject> friendlies;
        GameObject closestFriendly;
        float distanceToFriendly;
        float distanceToClosestFriendly;
        DateTime timeSinceLastTargetSet;

        State attack;
        State wander;

        public override void Init(EnemyNpcControllerBase npc)
        {
            this.NPC = npc;
            RSM = NPC.LSM.roomManager;
            player = NPC.GSM.playerState.playerTransform;
            attack = NPC.allStates["attack"];
            wander = NPC.allStates["wander"];
            friendlies = new List<GameObject>();

            rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);
        }

        public override void EnterState()
        {
            player = NPC.GSM.playerState.playerTransform;
            currentTarget = null;
            // Backdated 2 seconds so the check passes on the first update when targetResetTime is
            // below 2.
            this.timeSinceLastTargetSet = DateTime.Now.AddSeconds(-2); //set so timer evaluates on first Update
        }

        public override State UpdateState()
        {

            // Uses wall-clock time from DateTime.Now, so the interval keeps running when the game
            // is paused or its time scale changes.
            if((DateTime.Now - timeSinceLastTargetSet).TotalSeconds > NPC.targetResetTime)
            {
                float distToPlayer = Vector3.Distance(player.position, NPC.transform.position);
                // The player is checked before civilians, so a player in attack range wins even if
                // a civilian is closer.
                if (distToPlayer < NPC.minAttackDistance)
                {
                    return attack;
                }
                friendlies = RSM.GetHumanNPCsInRooms(rooms);
                distanceToFriendly = float.PositiveInfinity;
                distanceToClosestFriendly = float.PositiveInfinity;
                closestFriendly = null;

                foreach (GameObject friendly in friendlies)
                {
                    if (friendly != null)
                    {
                        distanceToFriendly = Vector3.Distance(friendly.transform.position, NPC.transform.position);
                        if (distanceToFriendly < distanceToClosestFriendly)
                        {
                            closestFriendly = friendly;
                            distanceToClosestFriendly = distanceToFriendly;
                        }
                    }
                }

                if(distanceToClosestFriendly < NPC.minAttackDistance)
                {
                    return attack;
                }

                // The player takes priority whenever both targets are in chase range. With no
                // living civilian, distanceToClosestFriendly stays infinite, so the civilian
                // branch cannot pick a null target.
                if ( distToPlayer < NPC.minPlayerChaseDistance || ( (distToPlayer < (NPC.minPlayerChaseDistance * NPC.aggitatedMultiplier)) && NPC.isAggitated))
                {
                    currentTarget = player.gameObject;
                }
                else if ((distanceToClosestFriendly < NPC.minFriendlyChaseDistance || ((distanceToClosestFriendly < NPC.minFriendlyChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated)))
                {
                    currentTarget = closestFriendly;
                }
                else
                {
                    currentTarget = null;
                }


                if (currentTarget != null)
                {
                    // The timer restarts only when a target was set, so the next re-choice comes
                    // targetResetTime seconds after this GoTo.
                    timeSinceLastTargetSet = DateTime.Now;
                    NPC.GoTo(currentTarget.transform.position);
                    NPC.StartRunning();
                    return NPC.currentState;
                }
                else
                {
                    return wander;
                }
            }
            return NPC.currentState;
            
        }

        public override void ExitState()
        {

        }
    }
}
