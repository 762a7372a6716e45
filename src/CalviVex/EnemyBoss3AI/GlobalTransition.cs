/*
 * A boss 3 state that does nothing on entry or exit and returns itself on every update, so the
 * boss stays in it while it runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalviVex.EnemyBoss3AI
{
    public class GlobalTransition : State
    {

        Boss3Controller NPC;

        public override void Init(Boss3Controller npc)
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
