/*
 * A state with no behaviour: it only stores its controller and returns itself from every update,
 * so the civilian stays idle until other code switches it.
 */
using UnityEngine;

namespace CalviVex.FriendlyAI
{
    public class Idle : State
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
