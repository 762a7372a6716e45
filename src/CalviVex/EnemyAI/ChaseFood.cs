/*
 * Leads a hungry enemy NPC to the closest food object in its rooms and hands over to eat once it
 * stands still at the spot. Each update first checks for death, full health and a player in chase
 * range, and any of these leaves the state before food is considered. Food is searched for only
 * when no target is held, which EnterState forces by clearing it. The held target is published to
 * the controller as currentFoodTarget.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalviVex.EnemyAI
{
    public class ChaseFood : State
    {
        EnemyNpcControllerBase NPC;
        Transform player;
        RoomManager RSM;
        GameObject currentTarget;
        List<GameObject> foods;
        List<Room> rooms;
        GameObject closestFood;
        float distanceToFood;
        float distanceToClosestFood;
        DateTime timeSinceLastFoodSet;
        State eat;
        State wander;
        State chase;
        State die;

        public override void Init(EnemyNpcControllerBase npc)
        {
            this.NPC = npc;
            player = NPC.GSM.playerState.playerTransform;
            RSM = NPC.LSM.roomManager;
            eat = NPC.allStates["eat"];
            wander = NPC.allStates["wander"];
            chase = NPC.allStates["chase"];
            die = NPC.allStates["die"];
            foods = new List<GameObject>();

            rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);
        }

        public override void EnterState()
        {
            currentTarget = null;
            player = NPC.GSM.playerState.playerTransform;

        }

        public override State UpdateState()
        {


            if (NPC.isDead)
            {
                return die;
            }

            // A health percentage of 1 or more means the NPC no longer needs food, so it goes back
            // to chasing.
            if (NPC.GetHealthPercentage() >= 1f)
            {   

                return chase;
            }

            float distToPlayer = Vector3.Distance(player.position, NPC.transform.position);
            if (distToPlayer < NPC.minPlayerChaseDistance || (distToPlayer < (NPC.minPlayerChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated))//jump to chase
                {
                return chase;
                }

            // Unity's overloaded null test also treats a destroyed food object as null, so food
            // removed mid-approach triggers a fresh search.
            if (currentTarget == null)
            {
                FindFoodSource();
            }
            if (currentTarget == null)
            {
                return wander;
            }

            NPC.currentFoodTarget = currentTarget;
            // GoTo is issued on every update, so the path follows the food if it moves.
            NPC.GoTo(currentTarget.transform.position);
            NPC.StartRunning();

            // Arrival needs a finished path calculation, a remaining distance within
            // stoppingDistance, and either no path left or a stopped agent. remainingDistance is
            // not meaningful while the path is still pending.
            if (!NPC.agent.pathPending)
            {
                if (NPC.agent.remainingDistance <= NPC.agent.stoppingDistance)
                {
                    if (!NPC.agent.hasPath || NPC.agent.velocity.sqrMagnitude == 0f)
                    {
                        return eat;
                    }
                }
            }
            return this;

        }

        public override void ExitState()
        {

        }

        private void FindFoodSource()
        {
            // Picks the closest food by straight-line distance, not path length. With no food,
            // closestFood stays null and UpdateState falls back to wander.
            foods = RSM.GetFoodInRooms(rooms);
            distanceToFood = float.PositiveInfinity;
            distanceToClosestFood = float.PositiveInfinity;
            closestFood = null;

            foreach (GameObject food in foods)
            {
                distanceToFood = Vector3.Distance(food.transform.position, NPC.transform.position);
                if (distanceToFood < distanceToClosestFood)
                {
                    closestFood = food;
                    distanceToClosestFood = distanceToFood;
                }
            }

            currentTarget = closestFood;
        }
    }
}
