/*
 * Chase state: every targetResetTime seconds it re-reads the distance to the player and to the
 * nearest human in the cached rooms, switches to ranged or melee attack when one is in reach, and
 * otherwise sends the agent running toward the player or that human. When nobody is close enough
 * it falls back to wander or evade. Between those checks it keeps the current state, so the boss
 * keeps heading for the last target position. Melee reach comes from minAttackDistance, which only
 * CheckForAttackExit sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;


namespace CalviVex.EnemyBoss3AI
{
	public class Chase : State
	{
		Boss3Controller NPC;
		RoomManager RSM;
		Transform player;
		GameObject currentTarget;
		List<GameObject> friendlies;
		GameObject closestFriendly;

		float distanceToFriendly;
		float distanceToClosestFriendly;

		DateTime timeSinceLastTargetSet;

		State attack;
		State wander;
		State rangedAttack;
		State evade;

		/// <summary>
		/// Holds 0 until CheckForAttackExit runs; no distance is below 0, so the melee checks fail
		/// until then.
		/// </summary>
		float minAttackDistance;
		List<Room> rooms;

		public override void Init(Boss3Controller npc)
		{
			this.NPC = npc;
			this.RSM = this.NPC.LSM.roomManager;
			this.player = NPC.GSM.playerState.playerTransform;


			this.attack = NPC.allStates["attack"];
			this.wander = NPC.allStates["wander"];
			this.rangedAttack = NPC.allStates["rangedAttack"];
			this.evade = NPC.allStates["evade"];


			this.friendlies = new List<GameObject>();

			this.rooms = this.RSM.GetMyRoomsAndNeighbors(this.NPC.gameObject);
		}
		public override void EnterState()
		{
			this.currentTarget = null;
			// Backdating by 2 s lets the first update pass the gate at once when targetResetTime
			// is under 2 s.
			this.timeSinceLastTargetSet = DateTime.Now.AddSeconds(-2);
		}
		public override State UpdateState()
		{
			// Re-evaluates only once targetResetTime seconds have passed since a target was last
			// set; finding a target restarts that clock.
			if ((DateTime.Now - this.timeSinceLastTargetSet).TotalSeconds > this.NPC.targetResetTime)
			{
				float distanceToPlayer = Vector3.Distance(player.position, NPC.transform.position);
				if (distanceToPlayer < this.NPC.minRangedAttackDistance)
				{
					if ((DateTime.Now - this.NPC.lastRangedAttackTime).TotalSeconds  > this.NPC.rangedCooldownTime)
					{
						return rangedAttack;
					}
				}
				// Player checks come before the human scan, so the player wins when both are in
				// reach.
				if (distanceToPlayer < minAttackDistance)
				{
					return attack;
				}

				this.friendlies = RSM.GetHumanNPCsInRooms(rooms);
				this.distanceToFriendly = Mathf.Infinity;
				this.distanceToClosestFriendly = Mathf.Infinity;
				this.closestFriendly = null;

				foreach (GameObject friend in this.friendlies)
				{
					this.distanceToFriendly = Vector3.Distance(friend.transform.position, this.NPC.transform.position);
					if (this.distanceToFriendly < this.distanceToClosestFriendly)
					{
						this.closestFriendly = friend;
						this.distanceToClosestFriendly = this.distanceToFriendly;
					}
				}

				if (distanceToClosestFriendly < this.NPC.minRangedAttackDistance)
				{
					if ((DateTime.Now - this.NPC.lastRangedAttackTime).TotalSeconds  > this.NPC.rangedCooldownTime)
					{
						return rangedAttack;
					}
				}
				if (distanceToClosestFriendly < minAttackDistance)
				{
					return attack;
				}

				// The player is preferred over the nearest human, and agitation widens each chase
				// radius by aggitatedMultiplier.
				if (distanceToPlayer < NPC.minPlayerChaseDistance || (distanceToPlayer < (NPC.minPlayerChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated))
				{
					currentTarget = player.gameObject;
				}
				else if (distanceToClosestFriendly < NPC.minFriendlyChaseDistance || (distanceToClosestFriendly < (NPC.minFriendlyChaseDistance * NPC.aggitatedMultiplier) && NPC.isAggitated))
				{
					currentTarget = closestFriendly;
				}
				else
				{
					currentTarget = null;
				}

				if (currentTarget != null)
				{
					this.timeSinceLastTargetSet = DateTime.Now;
					NPC.GoTo(currentTarget.transform.position);
					NPC.StartRunning();
					return NPC.currentState;
				}

				// With ranged distance 5, a player 12 away leads to wander and one 8 away leads to
				// evade.
				if (distanceToPlayer > (this.NPC.minRangedAttackDistance * 2))
				{
					return wander;
				}
				else
				{
					return evade;
				}
			}

			return NPC.currentState;
		}

		public override void ExitState()
		{
		}

		/// <summary>
		/// Sets melee reach from agitation and player health: while agitated with the player above
		/// half health it uses attack 3's reach, otherwise the larger of attack 1's and attack 2's.
		/// </summary>
		public void CheckForAttackExit()
		{
			// Player health as a fraction of max; the cast avoids integer division, which would
			// give 0 for any value below max.
			float playerHealthPercentage = (float)this.NPC.GSM.playerState.health.currentHealth/this.NPC.GSM.playerState.health.maxHealth;
			if (NPC.isAggitated && playerHealthPercentage > 0.5)
			{
				this.minAttackDistance = NPC.minAttack3Distance;
			}
			else
			{
				this.minAttackDistance = Mathf.Max(NPC.minAttack2Distance, NPC.minAttack1Distance);
			}
		}
	}
}
