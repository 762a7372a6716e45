/*
 * Plays the boss's hit reaction on entry and lasts one update. After that, the boss goes to die if
 * its health is 0 or less, and otherwise back to NPC.previousState.
 */
using UnityEngine;
using TMPro;

namespace CalviVex.EnemyBossAI
{
    public class Hit : State
    {

        BossNpcController NPC;

        State die;

        public override void Init(BossNpcController npc)
        {
            NPC = npc;
            die = NPC.allStates["die"];
        }

        public override void EnterState()
        {
            NPC.StartHit();
        }

        public override State UpdateState()
        {
            if (NPC.GetHealth() <= 0)
            {
                return die;
            }
            return NPC.previousState;
        }

        public override void ExitState()
        {
        }
    }
}
