/*
 * Sends a civilian away from the controller's current flee source and back to wander once it
 * arrives. FindFleePoint builds eight points around the civilian from its facing, scaled by the
 * source's radius. It keeps the navigable ones that lie outside that radius around the source and
 * picks one at random, falling back to the civilian's own position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalviVex.FriendlyAI
{
    public class FleeFromObject : State
    {
        FriendlyNpcController NPC;
        Vector3 destination;
        RoomManager RSM;
        State wander;
        FleeSource fleeObject;

        public override void Init(FriendlyNpcController npc)
        {
            this.NPC = npc;
            RSM = NPC.LSM.roomManager;
            wander = NPC.allStates["wander"];
        }

        public override void EnterState()
        {
            fleeObject = NPC.GetFleeObject();
            destination = FindFleePoint();
            // No move is started when the chosen point lies inside the source's radius, as with a
            // fallback position inside it.
            if ((destination - fleeObject.position).magnitude > fleeObject.radius)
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

        private Vector3 FindFleePoint()
        {

            Vector3 center = NPC.transform.position;
            float radius = fleeObject.radius;
            List<Vector3> points = new List<Vector3>();
            List<Vector3> navigablePoints = new List<Vector3>();

            points.Add(center + NPC.transform.forward * radius);
            points.Add(center - NPC.transform.right.normalized * radius);
            points.Add(center + NPC.transform.right.normalized * radius);
            points.Add(center + (NPC.transform.forward - NPC.transform.right).normalized * radius);
            points.Add(center + (NPC.transform.forward + NPC.transform.right).normalized * radius);
            points.Add(center - NPC.transform.forward.normalized * radius);
            points.Add(center - (NPC.transform.forward - NPC.transform.right) * radius);
            points.Add(center - (NPC.transform.forward + NPC.transform.right).normalized * radius);

            foreach (Vector3 point in points)
            {
                if (NPC.IsNavigable(point))
                {
                    // Example: radius 5 with the civilian 2 units from the source. The point
                    // directly away lands 7 from the source and is kept; the point straight toward
                    // it passes the source and lands 3 away, so it is dropped.
                    if((point -  fleeObject.position).magnitude > fleeObject.radius)
                    {
                        navigablePoints.Add(point);
                    }
                    
                }

            }

            if (navigablePoints.Count > 0)
            {
                int rand = UnityEngine.Random.Range(0, navigablePoints.Count);
                return navigablePoints[rand];
            }
            else
            {
                return center;
            }
        }
    }
}
