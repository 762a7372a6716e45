/*
 * Evade state: each update finds the nearest human in the cached rooms and the player's distance,
 * attacks whichever is within ranged or attack 1 reach, drops to wander once the player is beyond
 * ranged distance, and otherwise runs to a flee point. A new flee point is chosen when more than a
 * second has passed since the last move or when HasArrived reports that the agent has stopped at
 * its destination. FindFleePoint samples positions around the boss, filters them through
 * IsNavigable and the rooms' extents, and keeps the one farthest from the player.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

namespace CalviVex.EnemyBoss3AI
{
	public class Evade : State
	{
		Boss3Controller NPC;
		RoomManager RSM;
		Transform player;

		GameObject currentTarget;
		List<GameObject> friendlies;
		GameObject closestFriendly;

		DateTime lastMove;

		float distanceToFriendly;
		float distanceToClosestFriendly;

		DateTime timeSinceLastTargetSet;

		State attack;
		State wander;
		State chase;
		State rangedAttack;
		int bossType;
		float minChaseDistance;
		float minRangedAttackDistance;
		float rangedCooldownTime;
		List<Room> rooms;
		public override void Init(Boss3Controller npc)
		{
			this.NPC = npc;
			this.RSM = this.NPC.LSM.roomManager;
            this.player = NPC.GSM.playerState.playerTransform;

			this.friendlies = new List<GameObject>();
			this.rooms = this.RSM.GetMyRoomsAndNeighbors(this.NPC.gameObject);
			// Floats are copied here, so the player ranged check that reads this copy does not
			// follow later changes on the controller.
			this.rangedCooldownTime = NPC.rangedCooldownTime;
			this.minRangedAttackDistance = NPC.minRangedAttackDistance;

			this.rangedAttack = NPC.allStates["rangedAttack"];
			this.chase = NPC.allStates["chase"];
			this.attack = NPC.allStates["attack"];
			this.wander = NPC.allStates["wander"];
			// Backdates the shared ranged timer by 2 s, so a ranged attack is ready at once
			// whenever rangedCooldownTime is under 2 s.
			NPC.lastRangedAttackTime = DateTime.Now.AddSeconds(-2);
		}
		public override void EnterState()
		{
			// Stops the agent; lastMove is backdated below by more than the 1 s gap, so the first
			// update picks a flee point straight away.
			NPC.agent.isStopped = true;
			this.currentTarget = null;
			this.timeSinceLastTargetSet = DateTime.Now.AddSeconds(-2);
			this.lastMove = DateTime.Now.AddSeconds(-2);
		}
		public override State UpdateState()
		{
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
			// Melee reach here is always attack 1's, not the reach of whatever attack the Attack
			// state selected.
			if (distanceToClosestFriendly < this.NPC.minAttack1Distance)
			{
				return attack;
			}


			float distanceToPlayer = Vector3.Distance(player.position, NPC.transform.position);
			if (distanceToPlayer < this.minRangedAttackDistance)
			{
				if ((DateTime.Now - this.NPC.lastRangedAttackTime).TotalSeconds  > this.NPC.rangedCooldownTime)
				{
					return rangedAttack;
				}
			}
			if (distanceToPlayer < this.NPC.minAttack1Distance)
			{
				return attack;
			}

			// Once the player is beyond ranged distance, evading ends.
			if (distanceToPlayer > this.NPC.minRangedAttackDistance)
			{
				return wander;
			}
			// Repaths at most about once a second unless the agent has already reached its point.
			if ((DateTime.Now - this.lastMove).TotalSeconds > 1 || this.HasArrived())
			{
				NPC.GoTo(this.FindFleePoint());
				NPC.StartRunning();
				this.lastMove = DateTime.Now;
			}
			return NPC.currentState;
		}

		private bool HasArrived()
		{
			// Arrived means no path is still being computed, the agent is within stoppingDistance,
			// and it either has no path or has stopped moving.
			if (!NPC.agent.pathPending && (NPC.agent.remainingDistance <= NPC.agent.stoppingDistance))
			{

				if (!NPC.agent.hasPath || NPC.agent.velocity.sqrMagnitude == 0f)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tests points 1 to 9 units out along eight directions from the player's facing, keeps
		/// navigable ones inside a room, and returns the one farthest from the player, or the boss's
		/// own position.
		/// </summary>
		private Vector3 FindFleePoint()
		{
			Vector3 npcPosition = this.NPC.transform.position;
			Vector3 playerPosition = NPC.GSM.playerState.playerTransform.position;
			float maxDistanceFromLastPoint = NPC.travelDistanceBetweenStateChanges;

			List<Vector3> points = new List<Vector3>();
			List<Vector3> navigablePoints = new List<Vector3>();
			List<Vector3> allowablePoints = new List<Vector3>();

			// 72 candidates (9 distances times 8 directions), all offset from the boss's position
			// rather than the player's.
			for (int index=1; index < 10; index++)
			{
				points.Add(npcPosition+(NPC.GSM.playerState.playerTransform.forward*index));
				points.Add(npcPosition-(NPC.GSM.playerState.playerTransform.right.normalized*index));
				points.Add(npcPosition+(NPC.GSM.playerState.playerTransform.right.normalized*index));
				points.Add(npcPosition+((NPC.GSM.playerState.playerTransform.forward - NPC.GSM.playerState.playerTransform.right).normalized*index));
				points.Add(npcPosition+((NPC.GSM.playerState.playerTransform.forward + NPC.GSM.playerState.playerTransform.right).normalized*index));
				points.Add(npcPosition-(NPC.GSM.playerState.playerTransform.forward.normalized*index));
				points.Add(npcPosition-((NPC.GSM.playerState.playerTransform.forward-NPC.GSM.playerState.playerTransform.right).normalized*index));
				points.Add(npcPosition-((NPC.GSM.playerState.playerTransform.forward + NPC.GSM.playerState.playerTransform.right).normalized*index));
				
			}

			foreach (Vector3 p in points)
			{
				if (NPC.IsNavigable(p))
				{
					navigablePoints.Add(p);
				}
			}

			foreach (Vector3 p in navigablePoints)
			{
				Bounds roomBounds; //note, uses world space coords
				foreach(Room r in rooms)
				{
					roomBounds = r.GetComponent<Collider>().bounds;
					// Each room counts as a square in the XZ plane, centred on its transform, with
					// a side equal to its bounds' diagonal; bounds of 6×4×8 give a diagonal near
					// 10.77, so a room at x=10 accepts x from about 4.61 to 15.39.
					Vector3 roomSize = roomBounds.max - roomBounds.min;
					float diagonalRoomSize = roomSize.magnitude;

					float minX = r.transform.position.x-diagonalRoomSize/2;
					float maxX = r.transform.position.x+diagonalRoomSize/2;
					float maxZ = r.transform.position.z+diagonalRoomSize/2;
					float minZ = r.transform.position.z-diagonalRoomSize/2;

					if (p.x >= minX 
					&& p.x <= maxX 
					&& p.z >= minZ
					&& p.z <= maxZ)
					{
						// A point inside two rooms is added twice, which does not change which
						// point is farthest.
						allowablePoints.Add(p);
					}
				}
			}


			float maxDistance = Mathf.NegativeInfinity;
			// fleePoint stays at the boss's position when no navigable point passed the room test.
			Vector3 fleePoint = npcPosition;
			if (navigablePoints.Count > 0)
			{
				foreach (Vector3 p in allowablePoints)
				{
					if (Vector3.Distance(playerPosition, p) > maxDistance)
					{
						maxDistance = Vector3.Distance(playerPosition, p);
						fleePoint = p;
					}
				}
				return fleePoint;
			}
			return npcPosition;
		}

		public override void ExitState()
		{
		}
	}
}
