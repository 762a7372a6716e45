/*
 * Draws a civilian toward the controller's attractPoint for attractorTime seconds, then releases
 * it to wander. EnterState stamps the start time and starts the attract behaviour. Each update
 * re-issues GoTo so a moved point is followed, and the timer runs on wall-clock time.
 */
using System;
using UnityEngine;

namespace CalviVex.FriendlyAI
{
    public class Attractor : State
    {
        FriendlyNpcController NPC;
        DateTime beginAttract;
        Vector3 attractPoint;

        public override void Init(FriendlyNpcController npc)
        {
            this.NPC = npc;
        }

        public override void EnterState()
        {
            beginAttract = DateTime.Now;
            NPC.GoTo(NPC.attractPoint);
            NPC.StartAttract();
        }

        public override State UpdateState()
        {
            if((DateTime.Now - beginAttract).TotalSeconds > NPC.attractorTime)
            {
                return NPC.allStates["wander"];
            }
            NPC.GoTo(NPC.attractPoint);
            return this;
        }

        public override void ExitState()
        {
            
        }
    }
}
