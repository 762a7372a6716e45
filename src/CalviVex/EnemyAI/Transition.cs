/*
 * Starts the NPC's transition on entry and moves to wander on the first update, so the state lasts
 * a single update. A wander entry must exist in allStates before Init.
 */
using UnityEngine;

namespace CalviVex.EnemyAI
{
    public class Transition : State
    {
        EnemyNpcControllerBase NPC;
        State wander;

        public override void Init(EnemyNpcControllerBase npc)
        {
            this.NPC = npc;
            wander = NPC.allStates["wander"];
        }

        public override void EnterState()
        {
            NPC.StartTransition();
        }

        public override State UpdateState()
        {
            return wander;
        }

        public override void ExitState()
        {
            
        }
    }
}
