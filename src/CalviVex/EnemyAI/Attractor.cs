/*
 * Moves the enemy toward its attract point for a limited time, then returns it to the state it
 * held before. EnterState stamps the start time and starts the attract behavior. Each UpdateState
 * checks death first, then the timeout, and otherwise issues the move again.
 */
using UnityEngine;
using System;


namespace CalviVex.EnemyAI
{
    public class Attractor : State
    {

        EnemyNpcControllerBase NPC;
        DateTime beginAttract;
        Vector3 attractPoint;

        State die;

        public override void Init(EnemyNpcControllerBase npc)
        {
            NPC = npc;

            die = NPC.allStates["die"];
        }

        public override void EnterState()
        {
            beginAttract = DateTime.Now;
            NPC.GoTo(NPC.attractPoint);
            NPC.StartAttract();
        }

        public override State UpdateState()
        {
            if (NPC.isDead)
            {
                return die;
            }

            // The timer runs from EnterState. With attractorTime 4, control goes back to
            // NPC.previousState once more than 4 seconds have passed.
            if ((DateTime.Now - beginAttract).TotalSeconds > NPC.attractorTime)
            {
                return NPC.previousState;
            }
            // NPC.attractPoint is read again on every update, so a changed point is followed.
            NPC.GoTo(NPC.attractPoint);

            return this;
        }

        public override void ExitState()
        {
        }
    }
}
