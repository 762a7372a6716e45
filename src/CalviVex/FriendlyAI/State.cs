using UnityEngine;

namespace CalviVex.FriendlyAI
{
    /*
     * Base State to be used through inheritance. All states inherit from this base state
     */
    public abstract class State
    {
        /// <summary>
        /// Init runs once with the owner; EnterState and ExitState bracket each stay; UpdateState
        /// returns the next state, or the current one to stay.
        /// </summary>
        public abstract void Init(FriendlyNpcController npc);
        public abstract void EnterState();
        public abstract State UpdateState();
        public abstract void ExitState();
    }
}
