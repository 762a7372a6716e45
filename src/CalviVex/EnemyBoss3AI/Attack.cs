/*
 * Melee attack state for the boss: on entry and on each update it finds the nearest human NPC in
 * the cached rooms, compares that distance and the player's against melee and ranged reach, and
 * either starts one of three melee attacks through the controller or hands control to another
 * state. Init looks up chase, wander, rangedAttack and evade in allStates by key, so those entries
 * must already exist. SelectAttack and BeginAttack share attackType and minAttackDistance, so
 * SelectAttack must run first to fix both the attack and the reach it needs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.AI;

namespace CalviVex.EnemyBoss3AI
{
	public class Attack : State
	{
		Boss3Controller NPC;
		Transform player;
		RoomManager RSM;

		float attackPlayTime;

		DateTime lastAttack;

		int attackType;

		/// <summary>
		/// Melee reach of the currently selected attack; it starts at attack 1's reach and is
		/// replaced by every SelectAttack call.
		/// </summary>
		float minAttackDistance;


		State wander;
		State chase;
		State evade;
		State rangedAttack;

		/// <summary>
		/// Fetched once in Init, so later searches use this same room list wherever the boss goes.
		/// </summary>
		List<Room> rooms;

		float playerBezerkHealthTheshold;
		
		public override void Init(Boss3Controller npc)
		{
			this.NPC = npc;
			player = NPC.GSM.playerState.playerTransform;
			this.RSM = this.NPC.LSM.roomManager;

			this.chase = NPC.allStates["chase"];
			this.wander = NPC.allStates["wander"];
			this.rangedAttack = NPC.allStates["rangedAttack"];
			this.evade = NPC.allStates["evade"];


			this.lastAttack = DateTime.Now;

			this.rooms = this.RSM.GetMyRoomsAndNeighbors(this.NPC.gameObject);

			this.minAttackDistance = NPC.minAttack1Distance;
		}
		public override void EnterState()
		{
			// While an attack is running, re-entering changes neither the selected attack nor the
			// facing.
			if (NPC.isAttacking)
			{
				return;
			}
			// Picking first means the range tested below belongs to the attack that BeginAttack
			// would start.
			SelectAttack();

			List<GameObject> friendlies = RSM.GetHumanNPCsInRooms(rooms);
			// Infinity stands for no humans found: with an empty list both tests against it fail
			// and closestFriendly stays null.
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
			float distanceToPlayer = Vector3.Distance(player.position, NPC.transform.position);

			// Using <= means a human at exactly the player's distance wins the tie.
			if (distanceToClosestFriendly <= distanceToPlayer && distanceToClosestFriendly <= this.minAttackDistance)
			{
				this.NPC.transform.LookAt(closestFriendly.transform);
				BeginAttack();
			}
			// The closer human is attacked first; otherwise the player, when in range.
			else if (distanceToPlayer <= this.minAttackDistance)
			{
				this.NPC.transform.LookAt(player);
				BeginAttack();
			}
			

		}
		public override State UpdateState()
		{
			// Stays here until the controller clears isAttacking.
			if (NPC.isAttacking)
			{
				return this;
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
			// Checks run in priority order: ranged on a human, melee on a human, ranged on the
			// player, melee on the player, then movement. Ranged needs more than
			// rangedCooldownTime seconds since lastRangedAttackTime; with cooldown 3 and the last
			// shot 2.5 s ago, it is skipped.
			if (distanceToClosestFriendly < this.NPC.minRangedAttackDistance)
			{
				if ((DateTime.Now - this.NPC.lastRangedAttackTime).TotalSeconds  > this.NPC.rangedCooldownTime)
				{
					return rangedAttack;
				}
			}

			// The reach tested is from the last SelectAttack; the call below then picks anew the
			// attack that starts.
			if (distanceToClosestFriendly < this.minAttackDistance)
			{
				this.NPC.transform.LookAt(closestFriendly.transform);
				SelectAttack();
				BeginAttack();
				// Returning the controller's current state keeps the machine where it is.
				return NPC.currentState;
			}

			float distanceToPlayer = Vector3.Distance(player.position, NPC.transform.position);
			if (distanceToPlayer < this.NPC.minRangedAttackDistance)
			{
				if ((DateTime.Now - this.NPC.lastRangedAttackTime).TotalSeconds  > this.NPC.rangedCooldownTime)
				{
					return rangedAttack;
				}
			}
			if (distanceToPlayer < this.minAttackDistance)
			{
				this.NPC.transform.LookAt(player);
				SelectAttack();
				BeginAttack();
				return NPC.currentState;
			}

			if (distanceToPlayer < this.NPC.minRangedAttackDistance)
			{
				if ((DateTime.Now - this.NPC.lastRangedAttackTime).TotalSeconds  > this.NPC.rangedCooldownTime)
				{
					return rangedAttack;
				}
			}

			// The aggitated multiplier widens chase reach: with chase distance 10 and multiplier
			// 1.5, a human 12 away is chased only while isAggitated.
			if (distanceToClosestFriendly < this.NPC.minFriendlyChaseDistance || (distanceToClosestFriendly < this.NPC.minFriendlyChaseDistance * this.NPC.aggitatedMultiplier && this.NPC.isAggitated))
			{
				return chase;
			}
			else if (distanceToPlayer < this.NPC.minRangedAttackDistance)
			{
				// No human to chase, but the player is inside ranged distance, so the boss backs
				// off.
				return evade;
			}
			else
			{
				return wander;

			}
		}

		/// <summary>
		/// The int overload of Random.Range excludes the upper bound, so chance is 0, 1 or 2 with
		/// equal odds, each paired with its own reach.
		/// </summary>
		public void SelectAttack()
		{
			int chance = UnityEngine.Random.Range(0,3);
			if (chance == 0)
			{
				this.attackType = 0;
				this.minAttackDistance = NPC.minAttack1Distance;
			}
			else if (chance == 1)
			{
				this.attackType = 1;
				this.minAttackDistance = NPC.minAttack2Distance;

			}
			else if (chance == 2)
			{
				this.attackType = 2;
				this.minAttackDistance = NPC.minAttack3Distance;
			}

		}

		/// <summary>
		/// Maps attackType to its controller call; any other value starts nothing.
		/// </summary>
		public void BeginAttack()
		{
			if (this.attackType == 0)
			{
				NPC.StartAttack();
			}
			else if (this.attackType == 1)
			{
				NPC.StartAttack2();

			}
			else if (this.attackType == 2)
			{
				NPC.StartAttack3();
			}
		}

		public override void ExitState()
		{
		}
	}
}
