/*
 * On entry, removes the civilian from the room manager's humans and starts its transition. Updates
 * return the controller's current state, so leaving this state is up to code outside it.
 */
using UnityEngine;

namespace CalviVex.FriendlyAI
{
    public class Transition : State
    {
        FriendlyNpcController NPC;
        RoomManager RSM;

        public override void Init(FriendlyNpcController npc)
        {
            this.NPC = npc;
            RSM = NPC.LSM.roomManager;
        }

        public override void EnterState()
        {
            RSM.RemoveHumanNPC(NPC.gameObject);
            NPC.StartTransition();
        }

        public override State UpdateState()
        {
            return NPC.currentState;
        }

        public override void ExitState()
        {
            
        }
    }
}
