/*
 * Base for boss states. Init gets the BossNpcController, and UpdateState returns the state to run
 * next.
 */
using UnityEngine;
using TMPro;

namespace CalviVex.EnemyBossAI
{
    public abstract class State
    {

        public abstract void Init(BossNpcController npc);

        public abstract void EnterState();

        public abstract State UpdateState();

        public abstract void ExitState();

    }
}
