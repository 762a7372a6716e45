/*
 * A state with no behaviour of its own: it stores its controller and returns itself from every
 * update, so an NPC in it stays until other code switches it.
 */
using UnityEngine;

namespace CalviVex.EnemyAI
{
    public class GlobalTransition : State
    {
        EnemyNpcControllerBase NPC;

        public override void Init(EnemyNpcControllerBase npc)
        {
            this.NPC = npc;
        }

        public override void EnterState()
        {

        }

        public override State UpdateState()
        {
            return this;
        }

        public override void ExitState()
        {
            
        }
    }
}
