/*
 * Hit reaction: entry plays the hit, then the first update goes to die at health 0 or below, and
 * otherwise back to the previous state.
 */
using UnityEngine;

namespace CalviVex.EnemyBoss3AI
{
	public class Hit: State
	{
		Boss3Controller NPC;
		State die;
		public override void Init(Boss3Controller npc)
		{
			this.NPC = npc;
			this.die = NPC.allStates["die"];
		}
		public override void EnterState()
		{
			NPC.StartHit();
		}
		public override State UpdateState()
		{
			if (NPC.GetHealth() <= 0)
			{
				return die;
			}
			return NPC.previousState;
		}
		public override void ExitState()
		{
		}
	}
}
