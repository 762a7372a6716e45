using UnityEngine;


namespace CalviVex.EnemyAI
{
    /// <summary>
    /// Starting state. It waits until the enemy is activated and then hands over to wander.
    /// </summary>
    public class Idle : State
    {
        EnemyNpcControllerBase NPC;

        State die;
        State wander;

        public override void Init(EnemyNpcControllerBase npc)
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
            // Health at or below zero calls FastForwardDeath before switching to die, so an enemy
            // killed while idle still goes through that call.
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
