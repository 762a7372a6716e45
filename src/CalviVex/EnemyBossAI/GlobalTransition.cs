/*
 * A boss state with empty entry and exit steps whose update always returns itself, so the boss
 * remains in it while it runs.
 */
using UnityEngine;
using TMPro;

namespace CalviVex.EnemyBossAI
{
    public class GlobalTransition : State
    {

        BossNpcController NPC;

        public override void Init(BossNpcController npc)
        {
            NPC = npc;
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
