/*
 * A state with no behaviour of its own: it stores its controller and returns itself from every
 * update, so a civilian in it stays until other code switches it.
 */
using UnityEngine;

namespace CalviVex.FriendlyAI
{
    public class GlobalTransition : State
    {
        FriendlyNpcController NPC;

        public override void Init(FriendlyNpcController npc)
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
