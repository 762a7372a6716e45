// Stand-in for the Unity engine: navigation. An agent walks straight to its destination at its
// speed in each physics step, at its own height; a path is complete when its end is on the
// walkable area.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    /// <summary>The baked walkable area of the loaded scene: the scene code adds the ground the bake covers.</summary>
    public static class NavMesh
    {
        internal static readonly List<Bounds> areas = new List<Bounds>();
        /// <summary>Stand-in hook: adds walkable ground (its extent and the heights a path ends at).</summary>
        public static void AddWalkableArea(Bounds area) => areas.Add(area);

        internal static bool Contains(Vector3 p) => areas.Count == 0 || areas.Any(a => a.Contains(p));

        internal static Vector3 Clamp(Vector3 p)
        {
            if (Contains(p)) return p;
            return areas.Select(a => new Vector3(Mathf.Clamp(p.x, a.min.x, a.max.x), p.y, Mathf.Clamp(p.z, a.min.z, a.max.z)))
                .OrderBy(q => (q - p).sqrMagnitude).First();
        }
    }

    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public sealed class NavMeshPath
    {
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, angularSpeed = 120f, stoppingDistance;
        public bool isStopped;
        public Vector3 velocity;
        [NonSerialized] Vector3 target;
        [NonSerialized] bool hasTarget;

        public Vector3 destination { get => hasTarget ? target : transform.position; set => SetDestination(value); }
        public bool SetDestination(Vector3 position)
        {
            if (!isOnNavMesh) return false;
            target = NavMesh.Clamp(position);
            hasTarget = true;
            return true;
        }
        public bool hasPath => hasTarget;
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public float remainingDistance => hasTarget ? Flat(target - transform.position).magnitude : 0;

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.status = NavMesh.Contains(targetPosition) ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            return true;
        }
        public void Move(Vector3 offset) => transform.position = NavMesh.Clamp(transform.position + Flat(offset));

        internal override void OnEngineDisable() { hasTarget = false; velocity = Vector3.zero; }

        internal void Tick(float dt)
        {
            if (!isActiveAndEnabled || !hasTarget) return;
            Vector3 to = Flat(target - transform.position);
            if (isStopped || to.magnitude <= stoppingDistance) { velocity = Vector3.zero; return; }
            // Within its step of the destination it arrives: it stands on it, at its own height.
            if (to.magnitude <= Math.Max(speed * dt, 0.05f)) { transform.position = new Vector3(target.x, transform.position.y, target.z); velocity = Vector3.zero; return; }
            Vector3 dir = to.normalized;
            velocity = dir * speed;
            transform.position += dir * speed * dt;
            transform.rotation = Quaternion.LookRotation(dir);
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
    }
}
