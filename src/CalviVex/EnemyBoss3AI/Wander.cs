/*
 * Runs the boss's roaming behaviour, driven by repeated UpdateState calls once Init has cached the
 * chase and die states and the nearby rooms. Each update checks first for death, then for a reason
 * to chase, and only then, on a timer, for a new roaming target. Roaming targets come from a small
 * cross of points around each cached room's centre that the boss can navigate to. Chasing starts
 * when the player, or any human in the cached rooms, comes inside a distance that widens while the
 * boss is agitated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalviVex.EnemyBoss3AI
{
	/// <summary>
	/// Wander state: roams its own and neighbouring rooms, picking a new navigable point every
	/// secondsBetweenWanderStateChanges, until the player or a human in range sends it to chase.
	/// </summary>
	public class Wander : State
	{
		/// <summary>
		/// Cached by Init: the owning boss, its chase and die states, the room manager and the
		/// rooms to roam.
		/// </summary>
		Boss3Controller NPC;
		/// <summary>
		/// Wall-clock time of the last roaming choice; it runs on DateTime.Now, not on Unity's game
		/// time.
		/// </summary>
		DateTime lastStateChangeTime;
		State chase;
		State die;
		RoomManager RSM;
		List<Room> rooms;

		public override void Init(Boss3Controller npc)
		{
			this.NPC = npc;
			// Requires allStates to hold entries named "chase" and "die".
			this.chase = NPC.allStates["chase"];
			this.die = NPC.allStates["die"];
			this.RSM = NPC.LSM.roomManager;
			// The room list is taken once, from where the boss stands at Init, and is not
			// refreshed when it moves; both roaming targets and the humans checked for chasing
			// come only from these rooms.
			this.rooms = RSM.GetMyRoomsAndNeighbors(NPC.gameObject);
		}
		public override void EnterState()
		{
			// Backdating by 5 seconds makes the first roaming choice come sooner: with a 3 s
			// interval it happens on the first update, and with an 8 s interval after about 3 more
			// seconds.
			lastStateChangeTime = DateTime.Now.AddSeconds(-5.0);
		}
		public override State UpdateState()
		{
			// Death outranks everything else, so a dying boss never starts a chase or a new roam.
			if (NPC.GetHealth() <= 0)
			{
				return die;
			}
			if (CheckForChaseExit())
			{
				return chase;
			}
			// Between choices the boss keeps its last target and stays in this state.
			if ((DateTime.Now - lastStateChangeTime).TotalSeconds >= NPC.secondsBetweenWanderStateChanges)
			{
				float step = NPC.travelDistanceBetweenStateChanges;
				Vector3 destination = FindAlternativeDestination(step);
				// A target within one step counts as no real move. This includes the boss's own
				// position, which FindAlternativeDestination returns when nothing is navigable.
				if ((destination - NPC.transform.position).magnitude > step)
				{
					NPC.GoTo(destination);
					NPC.StartWalking();
				}
				else
				{
					// Falls back to a point one step behind the boss's current facing;
					// StartWalking is not called on this path.
					NPC.GoTo(NPC.transform.position - NPC.transform.forward * step);
				}
				lastStateChangeTime = DateTime.Now;
			}
			// Returning the current state tells the caller that no transition is wanted.
			return NPC.currentState;
		}

		/// <summary>
		/// Builds five candidates per room: the room centre and four points one step away along the
		/// boss's own forward and right axes, so the cross turns with the boss's heading. Two rooms
		/// give 10 candidates. Only navigable ones are kept, and one is chosen at random; the
		/// integer Random.Range excludes its upper bound, so every index from 0 to Count-1 can be
		/// picked.
		/// </summary>
		private Vector3 FindAlternativeDestination(float step)
		{
			Vector3 forward = NPC.transform.forward;
			Vector3 right = NPC.transform.right;
			List<Vector3> spots = new List<Vector3>();
			foreach (Room r in rooms)
			{
				Vector3 centre = r.transform.position;
				spots.Add(centre);
				spots.Add(centre + forward * step);
				spots.Add(centre - right * step);
				spots.Add(centre + right * step);
				spots.Add(centre - forward * step);
			}
			List<Vector3> safeSpots = spots.FindAll(spot => NPC.IsNavigable(spot));
			return safeSpots.Count > 0 ? safeSpots[UnityEngine.Random.Range(0, safeSpots.Count)] : NPC.transform.position;
		}

		private bool CheckForChaseExit()
		{
			float playerDistance = Vector3.Distance(NPC.transform.position, NPC.GSM.playerState.playerTransform.position);
			// Agitation widens the chase radius by aggitatedMultiplier: with a minimum of 10 and a
			// multiplier of 1.5, an agitated boss chases the player inside 15 units and a calm one
			// inside 10. A multiplier of 1 or less adds nothing.
			if (playerDistance < NPC.minPlayerChaseDistance || (playerDistance < NPC.minPlayerChaseDistance * NPC.aggitatedMultiplier && NPC.isAggitated))
			{
				return true;
			}
			// Humans use their own radius, minFriendlyChaseDistance, with the same agitation rule,
			// and only those in the cached rooms are checked; the first one in range ends the
			// search.
			foreach (GameObject h in RSM.GetHumanNPCsInRooms(rooms))
			{
				float humanDistance = Vector3.Distance(NPC.transform.position, h.transform.position);
				if (humanDistance < NPC.minFriendlyChaseDistance || (humanDistance < NPC.minFriendlyChaseDistance * NPC.aggitatedMultiplier && NPC.isAggitated))
				{
					return true;
				}
			}
			return false;
		}

		public override void ExitState()
		{
		}
	}
}
