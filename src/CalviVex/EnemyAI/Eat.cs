/*
 * Keeps a hungry enemy beside its food target and bites it at a fixed interval until its health is
 * full. EnterState takes the target from NPC.currentFoodTarget. Each UpdateState then checks, in
 * order, death, full health, a nearby player, and a lost or distant target, and only then eats.
 * Each bite takes health from the food's own EnemyNpcControllerBase and heals this enemy by the
 * amount returned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CalviVex.EnemyAI
{
    public class Eat : State
    {
        EnemyNpcControllerBase NPC;
        Transform player;
        RoomManager RSM;
        GameObject currentTarget;
        List<GameObject> foods;
        DateTime timeSinceLastFoodEat;

        State wander;
        State chase;
        State chaseFood;
        State die;

        public override void Init(EnemyNpcControllerBase npc)
        {
            NPC = npc;
            player = NPC.GSM.playerState.playerTransform;
            RSM = NPC.LSM.roomManager;

            wander = NPC.allStates["wander"];
            chase = NPC.allStates["chase"];
            chaseFood = NPC.allStates["chasefood"];
            die = NPC.allStates["die"];

            foods = new List<GameObject>();
        }

        public override void EnterState()
        {
            currentTarget = NPC.currentFoodTarget;
            // The time is set two seconds back, so the first bite can land on the first update
            // when eatInterval is 2 or less.
            timeSinceLastFoodEat = DateTime.Now.AddSeconds(- 2.0);
            player = NPC.GSM.playerState.playerTransform;
        }

        public override State UpdateState()
        {
            if (NPC.isDead)
            {
                return die;
            }

            // A ratio of 1.0 or more means full health, so eating stops and the enemy goes back to
            // wandering.
            if (NPC.GetHealthPercentage() >= 1.0)
            {
                return wander;
            }

            float distanceToPlayer = Vector3.Distance(player.position, NPC.transform.position);
            // The player wins over food. With minPlayerChaseDistance 10 and aggitatedMultiplier 2,
            // a calm enemy chases under 10 units and an agitated one under 20.
            if ((distanceToPlayer < NPC.minPlayerChaseDistance) || ((distanceToPlayer < NPC.minPlayerChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated))
            {
                return chase;
            }

            // An unset or destroyed target sends the enemy back to look for food.
            if (currentTarget == null)
            {
                return chaseFood;
            }

            float distanceTotarget = Vector3.Distance(NPC.transform.position, currentTarget.transform.position);
            if (distanceTotarget >= NPC.minFoodDistance)
            {
                return chaseFood;
            }
            else
            {
                NPC.StartEating();

                if ((DateTime.Now- timeSinceLastFoodEat).TotalSeconds >= NPC.eatInterval )
                {
                    // The food must carry an EnemyNpcControllerBase, and the amount BeingEaten
                    // returns goes straight into HealZombie.
                    var foodHealth = currentTarget.GetComponent<EnemyNpcControllerBase>().BeingEaten(NPC.eatAmount);

                    NPC.HealZombie(foodHealth);

                    timeSinceLastFoodEat = DateTime.Now;
                }
            }
            return NPC.currentState;
        }

        public override void ExitState()
        {
        }
    }
}
