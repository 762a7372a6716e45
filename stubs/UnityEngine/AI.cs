// Stand-in for the Unity engine: navigation. An agent walks straight to its destination at its
// speed in each physics step; every path is complete.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public sealed class NavMeshPath
    {
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners { get; internal set; } = Array.Empty<Vector3>();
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
            target = position;
            hasTarget = true;
            return true;
        }
        public bool hasPath => hasTarget;
        public bool pathPending => false;
        public bool isOnNavMesh => isActiveAndEnabled;
        public float remainingDistance => hasTarget ? Flat(target - transform.position).magnitude : 0;

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.status = NavMeshPathStatus.PathComplete;
            path.corners = new[] { transform.position, targetPosition };
            return true;
        }
        public bool Warp(Vector3 position) { transform.position = position; hasTarget = false; return true; }
        public void Move(Vector3 offset) => transform.position += offset;

        internal override void OnEngineDisable() { hasTarget = false; velocity = Vector3.zero; }

        internal void Tick(float dt)
        {
            if (!isActiveAndEnabled || !hasTarget) return;
            Vector3 to = Flat(target - transform.position);
            if (isStopped || to.magnitude <= Math.Max(stoppingDistance, 0.05f)) { velocity = Vector3.zero; return; }
            Vector3 dir = to.normalized;
            velocity = dir * speed;
            transform.position += dir * Math.Min(speed * dt, to.magnitude);
            transform.rotation = Quaternion.LookRotation(dir);
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
    }
}
