/*
 * On entry plays the hit reaction and the zombie hit sound unless the NPC is already dead. On its
 * first update it hands control back to the controller's previousState, so the interrupted
 * behaviour resumes.
 */
using UnityEngine;

namespace CalviVex.EnemyAI
{
    public class Hit : State
    {
        EnemyNpcControllerBase NPC;
        State idle;
        SoundEffect enemyHit = SoundEffect.ZombieGetHit;

        public override void Init(EnemyNpcControllerBase npc)
        {
            this.NPC = npc;
        }

        public override void EnterState()
        {

            if (!NPC.isDead)
            {
                NPC.StartHit();
                NPC.GSM.soundManager.PlaySoundEffect(enemyHit);
            }

        }

        public override State UpdateState()
        {

            return NPC.previousState;

        }

        public override void ExitState()
        {


        }
    }
}
