/*
 * Drives a boss's attacks against the player or the nearest human NPC in its rooms, and hands off
 * to chase or wander once no target is in reach. SelectAttack runs before each range check because
 * it sets minAttackDistance and attackType, which BeginAttack turns into a trigger on the
 * controller. While NPC.isAttacking is set, EnterState and UpdateState change nothing. Human NPCs
 * get only the basic attack at minAttack1Distance, whatever attack was selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace CalviVex.EnemyBossAI
{
    public class Attack : State
    {
        BossNpcController NPC;
        Transform player;
        RoomManager RSM;

        float attackPlayTime;

        DateTime lastAttack;
        int bossType;
        int attackType;
        float minAttackDistance;

        State wander;
        State chase;

        List<Room> rooms;

        float playerBezerkHealthTheshold;


        public override void Init(BossNpcController npc)
        {
            NPC = npc;
            player = NPC.GSM.playerState.playerTransform;
            RSM = NPC.LSM.roomManager;

            chase = NPC.allStates["chase"];
            wander = NPC.allStates["wander"];

            lastAttack = DateTime.Now;

            rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);

            bossType = NPC.bossType;

            // Only BOSS2 reads a stored berserk threshold; for the other types it stays 0.
            if (bossType == (int)Boss.Type.BOSS2)
            {
                Boss2Controller boss2 = (Boss2Controller)NPC;
                playerBezerkHealthTheshold = boss2.playerBezerkHealthTheshold;
            }

        }

        public override void EnterState()
        {
            // An attack that is already playing is left to finish, and no new one is selected.
            if (NPC.isAttacking)
            {
                return;
            }

            SelectAttack();
            float distanceToPlayer = Vector3.Distance(player.position, NPC.transform.position);
            if (distanceToPlayer < minAttackDistance)
            {

                NPC.transform.LookAt(player);
                BeginAttack();
            }else
            {
                List<GameObject> friendlies = RSM.GetHumanNPCsInRooms(rooms);

                // The distance starts at infinity. With no human NPCs the range test below fails,
                // so closestFriendly, still null, is never used.
                float distanceToClosestFriendly = float.PositiveInfinity;
                GameObject closestFriendly = null;

                foreach (GameObject f in friendlies)
                {
                    float  distanceToFriendly = Vector3.Distance(f.transform.position, NPC.transform.position);
                    if (distanceToFriendly < distanceToClosestFriendly)
                    {
                        closestFriendly = f;
                        distanceToClosestFriendly = distanceToFriendly;
                    }
                }
                // Compares against minAttack1Distance, not the range of the selected attack.
                if (distanceToClosestFriendly < NPC.minAttack1Distance)
                {
                    NPC.transform.LookAt(closestFriendly.transform);
                    NPC.StartAttack();
                }

            }
            
        }

        public override State UpdateState()
        {
            // The boss stays in this state until the controller clears isAttacking.
            if (NPC.isAttacking)
            {
                return this;
            }

            SelectAttack();

            float distanceToClosestFriendly = float.PositiveInfinity;
            float distanceToPlayer = Vector3.Distance(player.position, NPC.transform.position);

            if (distanceToPlayer < minAttackDistance)
            {
                NPC.transform.LookAt(player);
                BeginAttack();  
                return NPC.currentState;
            }else
            {
                List<GameObject> friendlies = RSM.GetHumanNPCsInRooms(rooms);

                GameObject closestFriendly = null;

                foreach (GameObject f in friendlies)
                {
                    float distanceToFriendly = Vector3.Distance(f.transform.position, NPC.transform.position);
                    if (distanceToFriendly < distanceToClosestFriendly)
                    {
                        closestFriendly = f;
                        distanceToClosestFriendly = distanceToFriendly;
                    }
                }
                if (distanceToClosestFriendly < NPC.minAttack1Distance)
                {
                    NPC.transform.LookAt(closestFriendly.transform);
                    NPC.StartAttack();
                    return NPC.currentState;
                }

            }
            // When nothing is in reach, the boss keeps pursuing if the player or the nearest human
            // NPC is within chase range (times aggitatedMultiplier when agitated); otherwise it
            // wanders. With no human NPCs, distanceToClosestFriendly is still infinity, so only
            // the player counts.
            if ((distanceToPlayer < NPC.minPlayerChaseDistance) || ((distanceToPlayer < NPC.minPlayerChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated)
                || (distanceToClosestFriendly < NPC.minFriendlyChaseDistance) || ((distanceToClosestFriendly < NPC.minFriendlyChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated))
            {
                return chase;
            }

            return wander;
        }


        /// <summary>
        /// Sets attackType and minAttackDistance for the boss type. EnterState and UpdateState call
        /// it each time before measuring distances.
        /// </summary>
        public void SelectAttack()
        {
            if (bossType == (int)Boss.Type.BOSS1)
            {
                attackType = 0;
                minAttackDistance = NPC.minAttack1Distance;
                // The play time is scaled by animator speed, so a 2-second clip at speed 2 lasts 1
                // second.
                attackPlayTime = NPC.attack1PlayTime / NPC.attack1AnimatorSpeed;
            }
            else if (bossType == (int)Boss.Type.BOSS2)
            {
                float playerHealthPercentage = (float)NPC.GSM.playerState.health.currentHealth / NPC.GSM.playerState.health.maxHealth;
                Boss2Controller boss2 = (Boss2Controller)NPC;

                // When the boss is agitated and the player's health fraction is above the
                // threshold (for example 0.8 against 0.5), the third attack (attackType 2) is
                // forced.
                if ((NPC.isAggitated) && (playerHealthPercentage > playerBezerkHealthTheshold))
                {
                    attackType = 2;
                    minAttackDistance = boss2.minAttack3Distance;
                    return;
                }

                // The int overload excludes the upper bound, so rand is 0 or 1 with even odds,
                // which selects attack 1 or attack 2.
                int rand = UnityEngine.Random.Range(0, 2);

                if (rand == 1)
                {
                    attackType = 1;
                    minAttackDistance = boss2.minAttack2Distance;
                }
                if (rand == 0)
                {
                    attackType = 0;
                    minAttackDistance = boss2.minAttack1Distance;
                }
            }
            else if (bossType == (int)Boss.Type.BOSS3)
            {
                float playerHealthPercentage = (float)NPC.GSM.playerState.health.currentHealth / NPC.GSM.playerState.health.maxHealth;
                Boss2Controller boss2 = (Boss2Controller)NPC;

                // Uses a fixed threshold of half health instead of a stored one, and reads the
                // ranges through Boss2Controller.
                if ((NPC.isAggitated) && (playerHealthPercentage > 0.5))
                {
                    attackType = 2;
                    minAttackDistance = boss2.minAttack3Distance;
                    return;
                }

                int rand = UnityEngine.Random.Range(0, 1);

                if (rand == 1)
                {
                    attackType = 1;
                    minAttackDistance = boss2.minAttack2Distance;
                }
                if (rand == 0)
                {
                    attackType = 0;
                    minAttackDistance = boss2.minAttack1Distance;
                }

            }

        }

        /// <summary>
        /// Maps attackType to a trigger. BOSS1 always uses the basic attack, attack 2 only fires for
        /// BOSS2, and attack 3 for BOSS2 and BOSS3.
        /// </summary>
        public void BeginAttack()
        {
            if ((attackType == (int)Boss2Attack.Attack1) || (bossType == (int)Boss.Type.BOSS1))
            {
                NPC.StartAttack();
            }
            else if (attackType == (int)Boss2Attack.Attack2)
            {
                if (bossType == (int)Boss.Type.BOSS2)
                {
                    // The cast throws InvalidCastException unless the controller is a
                    // Boss2Controller.
                    Boss2Controller boss2 = (Boss2Controller)NPC;
                    boss2.StartAttack2();
                }  
            }
            else if (attackType == (int)Boss2Attack.Attack3)
            {
                if (bossType == (int)Boss.Type.BOSS2 || bossType == (int)Boss.Type.BOSS3)
                {
                    Boss2Controller boss2 = (Boss2Controller)NPC;
                    boss2.StartAttack3();
                }
            }


        }

        public override void ExitState()
        {
        }
    }
}
