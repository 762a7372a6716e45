/*
 * Ranged attack state: on entry it faces and starts the fourth attack at a human within melee
 * reach or, failing that, at the player within ranged distance. It stays while the controller
 * reports isAttacking. Afterwards it may fire again at a human and then at the player if the
 * shared ranged cooldown has passed, then returns evade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace CalviVex.EnemyBoss3AI
{
	public class RangedAttack : State
	{
		Boss3Controller NPC;
		RoomManager RSM;
		State evade;

		List<Room> rooms;
		public override void Init(Boss3Controller npc)
		{
			this.NPC = npc;
			this.RSM = this.NPC.LSM.roomManager;
			this.rooms = this.RSM.GetMyRoomsAndNeighbors(this.NPC.gameObject);
			this.evade = NPC.allStates["evade"];
		}
		public override void EnterState()
		{
			// Entry checks distance but not the cooldown; every switch to this state in these
			// files checks the cooldown first.
			if (NPC.isAttacking)
			{
				return;
			}
			
			List<GameObject> friendlies = RSM.GetHumanNPCsInRooms(rooms);
			float distanceToClosestFriendly = Mathf.Infinity;
			GameObject closestFriendly = null;


			foreach (GameObject friend in friendlies)
			{
				float distanceToFriendly = Vector3.Distance(friend.transform.position, this.NPC.transform.position);
				if (distanceToFriendly < distanceToClosestFriendly)
				{
					closestFriendly = friend;
					distanceToClosestFriendly = distanceToFriendly;
				}
			}
			float distanceToPlayer = Vector3.Distance(NPC.GSM.playerState.playerTransform.position, NPC.transform.position);

			// For an empty human list the distance stays Infinity and fails this test, so
			// closestFriendly is read only when it was set.
			if (distanceToClosestFriendly < NPC.minAttack1Distance)
			{
				this.NPC.transform.LookAt(closestFriendly.transform);
				NPC.StartAttack4();
			}
			// A human within melee range is breathed on first; otherwise the player, when in range.
			else if (distanceToPlayer < NPC.minRangedAttackDistance)
			{
				this.NPC.transform.LookAt(NPC.GSM.playerState.playerTransform);
				NPC.StartAttack4();
			}

		}
		public override State UpdateState()
		{
			if (NPC.isAttacking)
			{
				return this;
			}
			
			List<GameObject> friendlies = RSM.GetHumanNPCsInRooms(rooms);

			float distanceToFriendly = Mathf.Infinity;
			float distanceToClosestFriendly = Mathf.Infinity;
			GameObject closestFriendly = null;


			foreach (GameObject friend in friendlies)
			{
				distanceToFriendly = Vector3.Distance(friend.transform.position, this.NPC.transform.position);
				if (distanceToFriendly < distanceToClosestFriendly)
				{
					closestFriendly = friend;
					distanceToClosestFriendly = distanceToFriendly;
				}
			}

			// The human and player blocks run one after another in the same update, not as
			// alternatives.
			if (distanceToClosestFriendly < NPC.minRangedAttackDistance)
			{
				if ((System.DateTime.Now - this.NPC.lastRangedAttackTime).TotalSeconds  > this.NPC.rangedCooldownTime)
				{
					this.NPC.transform.LookAt(closestFriendly.transform);
					NPC.StartAttack4();
				}
			}

			if (Vector3.Distance(NPC.GSM.playerState.playerTransform.position, NPC.transform.position) < NPC.minRangedAttackDistance)
			{
				if ((System.DateTime.Now - this.NPC.lastRangedAttackTime).TotalSeconds  > this.NPC.rangedCooldownTime)
				{
					this.NPC.transform.LookAt(NPC.GSM.playerState.playerTransform);
					NPC.StartAttack4();
				}
			}
			
			// Once the attack has finished, the boss moves away rather than staying in this state.
			return evade;
		}

		public override void ExitState()
		{
		}
	}
}
