/*
 * Boss death state. EnterState starts the death on the controller, and every UpdateState returns
 * the die entry of NPC.allStates instead of choosing a new state.
 */
using UnityEngine;
using TMPro;

namespace CalviVex.EnemyBossAI
{
    public class Die : State
    {

        BossNpcController NPC;
        RoomManager RSM;

        public override void Init(BossNpcController npc)
        {
            NPC = npc;
            RSM = NPC.LSM.roomManager;
        }

        public override void EnterState()
        {
            NPC.StartDeath();
            
        }

        public override State UpdateState()
        {

            return NPC.allStates["die"];
        }

        public override void ExitState()
        {
        }



    }
}
