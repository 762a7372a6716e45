/*
 * Decides on each update whether an enemy NPC strikes the player, strikes the nearest civilian in
 * its rooms, keeps pursuing, or gives up. The player is tested first in both EnterState and
 * UpdateState, so a player within minAttackDistance wins over any closer civilian. EnterState can
 * start an attack at once. UpdateState keeps the state while NPC.isAttacking is set and otherwise
 * re-runs the same distance checks, and ExitState closes the attack with CompleteAttack whenever
 * the state is left. Rooms are read once in Init, so civilians are only searched for around where
 * the NPC stood at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalviVex.EnemyAI
{
    public class Attack : State
    {
        EnemyNpcControllerBase NPC;
        Transform player;
        RoomManager RSM;
        State wander;
        State chase;
        State die;
        List<Room> rooms;

        /// <summary>
        /// Looks up chase, wander and die by key in the controller's allStates, so those entries
        /// must exist before Init runs.
        /// </summary>
        public override void Init(EnemyNpcControllerBase npc)
        {
            this.NPC = npc;
            player = NPC.GSM.playerState.playerTransform;
            RSM = NPC.LSM.roomManager;
            chase = NPC.allStates["chase"];
            wander = NPC.allStates["wander"];
            die = NPC.allStates["die"];
            rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);
        }

        public override void EnterState()
        {

            // An attack already under way is not restarted, and a dead NPC does nothing here.
            if(NPC.isAttacking || NPC.isDead)
            {
                return;
            }

            // Zero or negative health marks the NPC dead and skips attacking altogether.
            if(NPC.GetHealth() <= 0)
            {
                NPC.isDead = true;
                return;
            }

            // Re-reads the player transform on each entry, so UpdateState measures against the
            // current one.
            player = NPC.GSM.playerState.playerTransform;

            if (Vector3.Distance(player.position, NPC.transform.position) < NPC.minAttackDistance)
            {
                NPC.transform.LookAt(player);
                NPC.StartAttack();
                return;
            }


            List<GameObject> friendlies = RSM.GetHumanNPCsInRooms(rooms);
            // Both distances start at infinity. With no civilians, or only destroyed ones,
            // distToClosest stays infinite, the test below fails, and closestFriendly is never
            // used while null.
            float dist = float.PositiveInfinity;
            float distToClosest = float.PositiveInfinity;
            GameObject closestFriendly = null;
            foreach (GameObject friendly in friendlies)
            {
                // Skips a destroyed civilian still listed by the room manager, as Chase does.
                if (friendly != null)
                {
                    dist = Vector3.Distance(friendly.transform.position, NPC.transform.position);
                    if (dist < distToClosest)
                    {
                        closestFriendly = friendly;
                        distToClosest = dist;
                    }
                }
            }
            if (distToClosest < NPC.minAttackDistance)
            {
                NPC.transform.LookAt(closestFriendly.transform);
                NPC.StartAttack();
            }


        }

        public override State UpdateState()
        {
            if (NPC.isDead)
            {
                return wander;
            }
            if(NPC.isAttacking)
            {
                // While an attack is playing, the state returns the controller's current state
                // without re-checking any distance.
                return NPC.currentState;
            }
            if(NPC.GetHealth() <= 0)
            {

                return die;
            }
            float dist = float.PositiveInfinity;
            float distToClosest = float.PositiveInfinity;

            float distToPlayer = Vector3.Distance(player.position, NPC.transform.position);

            if(distToPlayer < NPC.minAttackDistance)
            {
                NPC.transform.LookAt(player);
                NPC.StartAttack();
                return NPC.currentState;
            }


            List<GameObject> friendlies = RSM.GetHumanNPCsInRooms(rooms);
            GameObject closestFriendly = null;
            foreach (GameObject friendly in friendlies)
            {
                if (friendly != null)
                {
                    dist = Vector3.Distance(friendly.transform.position, NPC.transform.position);
                    if (dist < distToClosest)
                    {
                        closestFriendly = friendly;
                        distToClosest = dist;
                    }
                }
            }

            if(distToClosest < NPC.minAttackDistance)
            {
                    NPC.transform.LookAt(closestFriendly.transform);
                    NPC.StartAttack();
                    return NPC.currentState;
            }

            // Chase radii widen by aggitatedMultiplier only while isAggitated is set. For example,
            // with minPlayerChaseDistance 10 and multiplier 1.5, a player 12 away is chased only
            // by an agitated NPC, and beyond 15 the NPC goes to wander.
            if((distToPlayer < NPC.minPlayerChaseDistance ||
                ( distToPlayer < (NPC.minPlayerChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated) ||
                distToClosest < NPC.minFriendlyChaseDistance ||
                ( distToClosest < NPC.minFriendlyChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated))
            {
                return chase;
            }
            return wander;
        }

        public override void ExitState()
        {
            // Runs on every exit, whether or not an attack was started.
            NPC.CompleteAttack();
        }
    }
}
