/*
 * Steers a boss toward the player or the nearest human NPC in its rooms. It switches to attack
 * when either comes into reach, and to wander when neither is in chase range. Targets are checked
 * again only after more than targetResetTime seconds since the last one was set; between checks
 * the boss keeps its last path. CheckForAttackExit runs before the player range test because it
 * sets minAttackDistance.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;

namespace CalviVex.EnemyBossAI
{
    public class Chase : State
    {

        BossNpcController NPC;
        RoomManager RSM;

        Transform player;
        GameObject currentTarget;
        List<GameObject> friendlies;
        GameObject closestFriendly;

        float distanceToFriendly;
        float distanceToClosestFriendly;

        DateTime timeSinceLastTargetSet;

        State attack;
        State wander;

        int bossType;
        float minAttackDistance;
        float playerBezerkHealthTheshold;
        private List<Room> rooms;

        public override void Init(BossNpcController npc)
        {
            NPC = npc;
            RSM = NPC.LSM.roomManager;

            player = NPC.GSM.playerState.playerTransform;
            attack = NPC.allStates["attack"];
            wander = NPC.allStates["wander"];

            friendlies = new List<GameObject>();

           
            rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);

            

            bossType = NPC.bossType;

            if (bossType == (int)Boss.Type.BOSS2)
            {
                Boss2Controller boss2 = (Boss2Controller)NPC;
                playerBezerkHealthTheshold = boss2.playerBezerkHealthTheshold;
            }
        }

        public override void EnterState()
        {
            currentTarget = null;
            // The time is set two seconds back, so the first update checks targets at once
            // whenever targetResetTime is below 2.
            timeSinceLastTargetSet = DateTime.Now.AddSeconds(- 2.0);
        }

        public override State UpdateState()
        {
            // The test is strictly greater. With targetResetTime 1, a target set at time t is kept
            // until more than one second later.
            if ((DateTime.Now - timeSinceLastTargetSet).TotalSeconds > NPC.targetResetTime)
            {
                CheckForAttackExit();

                float distanceToPlayer = Vector3.Distance(player.position, NPC.transform.position);

                if (distanceToPlayer < minAttackDistance)
                {
                    return attack;
                }
                
                friendlies = RSM.GetHumanNPCsInRooms(rooms);
                distanceToFriendly = float.PositiveInfinity;
                distanceToClosestFriendly = float.PositiveInfinity;
                closestFriendly = null;

                foreach (GameObject f in friendlies)
                {
                    distanceToFriendly = Vector3.Distance(f.transform.position, NPC.transform.position);
                    if (distanceToFriendly < distanceToClosestFriendly)
                    {
                        closestFriendly = f;
                        distanceToClosestFriendly = distanceToFriendly;                      
                    }
                }

                // Human NPCs are judged against minAttack1Distance only.
                if (distanceToClosestFriendly < (NPC.minAttack1Distance))
                {
                    return attack;
                }

                // The player comes first; the nearest human NPC is chased only when the player is
                // out of range. With a base of 10 and a multiplier of 1.5, an agitated boss chases
                // a player 12 units away.
                if ((distanceToPlayer < NPC.minPlayerChaseDistance) || ((distanceToPlayer < NPC.minPlayerChaseDistance* NPC.aggitatedMultiplier) && NPC.isAggitated))
                {
                    currentTarget = player.gameObject;
                }
                else if ((distanceToClosestFriendly < NPC.minFriendlyChaseDistance) || ((distanceToClosestFriendly < NPC.minFriendlyChaseDistance* NPC.aggitatedMultiplier) && NPC.isAggitated))
                {
                    currentTarget = closestFriendly;
                }
                else
                {
                    currentTarget = null;
                }
                
                
                // Only a found target restarts the timer, after which the boss runs there and
                // stays in chase.
                if (currentTarget != null)
                {
                    timeSinceLastTargetSet = DateTime.Now;
                    NPC.GoTo(currentTarget.transform.position);
                    NPC.StartRunning();
                    return NPC.currentState;
                }       
                return wander;
            }
            
            

            return NPC.currentState;
        }

        public override void ExitState()
        {
        }

        /// <summary>
        /// Sets minAttackDistance for the boss type. BOSS1 uses the attack 1 range. BOSS2 uses the
        /// attack 3 range when agitated with the player above the berserk threshold, and otherwise
        /// the longer of attacks 1 and 2 (5 out of 3 and 5). Other types leave the value as it was.
        /// </summary>
        public void CheckForAttackExit()
        {
            if (bossType == (int)Boss.Type.BOSS1)
            {
                minAttackDistance = NPC.minAttack1Distance;
            }
            if (bossType == (int)Boss.Type.BOSS2)
            {
                // The cast gives a fraction: 30 of 100 gives 0.3 rather than an integer result.
                float playerHealthPercentage = (float)NPC.GSM.playerState.health.currentHealth / NPC.GSM.playerState.health.maxHealth;
                Boss2Controller boss2 = (Boss2Controller)NPC;

                if ((NPC.isAggitated) && (playerHealthPercentage > playerBezerkHealthTheshold))
                {
                    
                    minAttackDistance = boss2.minAttack3Distance;
                    return;
                }

                if (boss2.minAttack2Distance > boss2.minAttack1Distance)
                {
                    minAttackDistance = boss2.minAttack2Distance;
                }
                else
                {
                    minAttackDistance = boss2.minAttack1Distance;
                }

            }
        }


    }
}
