/*
 * Makes the enemy eat the player when close, run at the player within a wider ring, and return to
 * its previous state once the player is farther off. The distance is measured again on every
 * update.
 */
using UnityEngine;

namespace CalviVex.EnemyAI
{
    public class EatPlayer : State
    {

        EnemyNpcControllerBase NPC;

        public override void Init(EnemyNpcControllerBase npc)
        {
            NPC = npc;
        }

        public override void EnterState()
        {
        }

        public override State UpdateState()
        {

            float distance = Vector3.Distance(NPC.transform.position, NPC.GSM.playerState.playerTransform.position);

            // There are two rings. Below minFoodDistance the enemy eats. Below four times
            // minFriendlyChaseDistance (20 when that is 5) it runs toward the player.
            if (distance < NPC.minFoodDistance)
            {
                NPC.StartEat();
            }else if (distance < NPC.minFriendlyChaseDistance*4)
            {
                NPC.GoTo(NPC.GSM.playerState.playerTransform.position);
                NPC.StartRunning();
            }
            else
            {
                return NPC.previousState;
            }
            
            return this;

        }

        public override void ExitState()
        {
        }
    }
}
