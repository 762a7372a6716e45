/*
 * Runs the enemy away from a flee source to a nearby navigable spot outside the source's radius,
 * then hands it to wander. EnterState reads the source from NPC.GetFleeObject and picks the
 * destination with FindFleePoint. UpdateState only waits for ReachedDestination.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CalviVex.EnemyAI
{
    public class FleeFromObject : State
    {

        EnemyNpcControllerBase NPC;
        Vector3 destination;
        RoomManager RSM;

        State wander;

        FleeSource fleeObject;

        public override void Init(EnemyNpcControllerBase npc)
        {
            NPC = npc;
            RSM = NPC.LSM.roomManager;

            wander = NPC.allStates["wander"];
        }

        public override void EnterState()
        {
            fleeObject = NPC.GetFleeObject();
            destination = FindFleePoint();
            // FindFleePoint falls back to the enemy's own position, and when that position still
            // lies inside the radius no move is ordered.
            if ((destination - fleeObject.position).magnitude > fleeObject.radius )
            {
                NPC.GoTo(destination);
                NPC.StartRunning();
            }
        }

        public override State UpdateState()
        {
            if (NPC.ReachedDestination())
            {
                return wander;
            }
            return NPC.currentState;
        }

        public override void ExitState()
        {
        }


        /// <summary>
        /// Tries eight points one radius away from the enemy, set by its facing: ahead, left,
        /// right, both forward diagonals, behind, and both rear diagonals.
        /// </summary>
        private Vector3 FindFleePoint()
        {
            
            
            Vector3 currentStart = NPC.transform.position;

            float safeDist = fleeObject.radius;

            List<Vector3> spots = new List<Vector3>();
            List<Vector3> safeSpots = new List<Vector3>();

            spots.Add(currentStart + NPC.transform.forward * safeDist);

            spots.Add(currentStart - NPC.transform.right.normalized * safeDist);

            spots.Add(currentStart + NPC.transform.right.normalized * safeDist);

            spots.Add(currentStart + (NPC.transform.forward - NPC.transform.right).normalized * safeDist);

            spots.Add(currentStart + (NPC.transform.forward + NPC.transform.right).normalized * safeDist);

            spots.Add(currentStart - NPC.transform.forward.normalized * safeDist);

            spots.Add(currentStart - (NPC.transform.forward - NPC.transform.right).normalized * safeDist);

            spots.Add(currentStart - (NPC.transform.forward + NPC.transform.right).normalized * safeDist);


            foreach (Vector3 spot in spots)
            {
                if (NPC.IsNavigable(spot))
                {
                    // Only spots strictly outside the radius are kept. With radius 5 and the
                    // source 2 units behind the enemy, the point ahead lies 7 from the source and
                    // is kept, while the point behind lies 3 away and is dropped.
                    if ((spot - fleeObject.position).magnitude > fleeObject.radius)
                        safeSpots.Add(spot);
                }
            }

            if (safeSpots.Count > 0)
            {
                // The int overload of Random.Range excludes the upper bound, so any index in the
                // list can be chosen.
                int i = UnityEngine.Random.Range(0, safeSpots.Count);
                return safeSpots[i];
            }



            return currentStart;
        }
    }
}
