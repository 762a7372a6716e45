/*
 * Final state: entry removes the boss from the room manager and starts death, and updates keep
 * returning die, so nothing here moves it elsewhere.
 */
using UnityEngine;

namespace CalviVex.EnemyBoss3AI
{
	public class Die : State
	{
		Boss3Controller NPC;
		RoomManager RSM;
		public override void Init(Boss3Controller npc)
		{
			this.NPC = npc;
			this.RSM = NPC.LSM.roomManager;
		}
		public override void EnterState()
		{
			NPC.LSM.roomManager.RemoveZombie(NPC.gameObject);
			NPC.StartDeath();
		}
		public override State UpdateState()
		{
			return NPC.allStates["die"]; //we dont update
		}

		public override void ExitState()
		{
		}
	}
}
