using UnityEngine;

namespace CalviVex.EnemyAI
{
    /*
     * Base State to be used through inheritance. All states inherit from this base state
     */
    public abstract class State
    {
        /// <summary>
        /// Same lifecycle as the civilian state base, keyed to the zombie controller.
        /// </summary>
        public abstract void Init(EnemyNpcControllerBase npc);
        public abstract void EnterState();
        public abstract State UpdateState();
        public abstract void ExitState();
    }
}
