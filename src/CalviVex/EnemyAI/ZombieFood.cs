/*
 * A resting state that does nothing on entry or exit and returns itself from every update, so an
 * NPC in it stays until other code moves it.
 */
using UnityEngine;

namespace CalviVex.EnemyAI
{
    public class ZombieFood : State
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
