/*
 * Waiting state: stays put until the controller is activated, then hands over to wander; a boss
 * already at zero health or below goes to die instead, and that check comes first.
 */
using UnityEngine;

namespace CalviVex.EnemyBoss3AI
{
	public class Idle : State
	{
		Boss3Controller NPC;
		State die;
		State wander;
		public override void Init(Boss3Controller npc)
		{
			this.NPC = npc;
			this.die = NPC.allStates["die"];
			this.wander = NPC.allStates["wander"];
		}
		public override void EnterState()
		{
		}
		public override State UpdateState()
		{
			if (NPC.GetHealth() <= 0)
			{
				// FastForwardDeath runs before the hand-over to die.
				NPC.FastForwardDeath();
				return die;
			}
			else if (NPC.isActivated)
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
