/*
 * Holds an inactive boss until NPC.isActivated turns true, then hands it to wander. A boss whose
 * health reaches zero before that is sent to die instead. Entry and exit do nothing.
 */
using UnityEngine;
using TMPro;

namespace CalviVex.EnemyBossAI
{
    public class Idle : State
    {

        BossNpcController NPC;

        State die;
        State wander;

        public override void Init(BossNpcController npc)
        {
            NPC = npc;

            die = NPC.allStates["die"];
            wander = NPC.allStates["wander"];
        }

        public override void EnterState()
        {

        }

        public override State UpdateState()
        {
            // Health at or below zero calls FastForwardDeath before switching to die.
            if (NPC.GetHealth() <= 0)
            {
                NPC.FastForwardDeath();
                return die;
            }

            if (NPC.isActivated)
            {
                return wander;
            }
            return this;
        }

        public override void ExitState()
        {
            

        }
    }
}
