/*
 * Base for boss 3 states. Init receives the controller, and UpdateState returns the state to run
 * next.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalviVex.EnemyBoss3AI
{
    public abstract class State
    {
        
        public abstract void Init(Boss3Controller npc);

        public abstract void EnterState();

        public abstract State UpdateState();

        public abstract void ExitState();

    }
}
