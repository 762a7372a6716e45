using UnityEngine;

namespace CalviVex.EnemyAI
{
    /// <summary>
    /// Starts the death, registers the body as food with the room manager, and moves it to the
    /// Food layer, then settles into food.
    /// </summary>
    public class Die : State
    {
        EnemyNpcControllerBase NPC;
        State food;
        RoomManager RSM;

        public override void Init(EnemyNpcControllerBase npc)
        {
            this.NPC = npc;
            RSM = NPC.LSM.roomManager;
            food = NPC.allStates["food"];

        }

        public override void EnterState()
        {
            NPC.StartDeath();
            RSM.ZombieToFood(NPC.gameObject);
            NPC.gameObject.layer = RoomConstants.foodLayer;
        }

        public override State UpdateState()
        {
            return food;

        }

        public override void ExitState()
        {

        }
    }
}
