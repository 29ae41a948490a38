// Stand-in for the Unity engine's navigation (UnityEngine.NavMesh, NavMeshAgent, NavMeshObstacle,
// NavMeshPath, NavMeshHit): there is no mesh; every place is walkable, paths are straight lines,
// and an agent moves straight toward its destination at its speed each frame.
using System;

namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

    public struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] _corners = new Vector3[0];
        internal NavMeshPathStatus _status = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners { get { return (Vector3[])_corners.Clone(); } }
        public NavMeshPathStatus status { get { return _status; } }
        public void ClearCorners() { _corners = new Vector3[0]; _status = NavMeshPathStatus.PathInvalid; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Every layer name maps to layer 0 (the one walkable layer).</summary>
        public static int GetNavMeshLayerFromName(string name) { return 0; }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = areaMask, hit = true };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path._corners = new[] { sourcePosition, targetPosition };
            path._status = NavMeshPathStatus.PathComplete;
            return true;
        }

        /// <summary>Nothing blocks a straight line: false, with the hit at the target.</summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.up, distance = Vector3.Distance(sourcePosition, targetPosition), mask = areaMask };
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public float height = 2f;
        public float baseOffset;
        public int avoidancePriority = 50;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public bool autoBraking = true;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        Vector3 _destination;
        bool _hasPath, _stopped;
        Vector3 _velocity;

        internal override bool HasEngineTick { get { return true; } }

        public Vector3 destination { get { return _destination; } set { SetDestination(value); } }
        public bool hasPath { get { return _hasPath; } }
        public bool pathPending { get { return false; } }
        public bool isOnNavMesh { get { return true; } }
        public Vector3 velocity { get { return _velocity; } set { _velocity = value; } }
        public Vector3 nextPosition { get { return transform.position; } set { transform.position = value; } }
        public Vector3 steeringTarget { get { return _destination; } }
        public bool isStopped { get { return _stopped; } set { _stopped = value; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
        public float remainingDistance { get { return _hasPath ? Vector3.Distance(transform.position, _destination) : 0f; } }

        public NavMeshPath path
        {
            get { NavMeshPath p = new NavMeshPath(); if (_hasPath) NavMesh.CalculatePath(transform.position, _destination, -1, p); return p; }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!enabled || !gameObject.activeInHierarchy) { Debug.LogError("SetDestination can only be called on an active agent"); return false; }
            _destination = target;
            _hasPath = true;
            _stopped = false;
            return true;
        }

        public bool SetPath(NavMeshPath p)
        {
            if (p._corners.Length == 0) return false;
            return SetDestination(p._corners[p._corners.Length - 1]);
        }

        public void Stop() { _stopped = true; _velocity = Vector3.zero; }
        public void Stop(bool stopUpdates) { Stop(); }
        public void Resume() { _stopped = false; }
        public void ResetPath() { _hasPath = false; _velocity = Vector3.zero; }
        public bool Warp(Vector3 p) { transform.position = p; _hasPath = false; return true; }
        public void Move(Vector3 offset) { transform.position += offset; }

        public bool CalculatePath(Vector3 target, NavMeshPath p) { return NavMesh.CalculatePath(transform.position, target, -1, p); }

        internal override void EngineTick()
        {
            if (!enabled || !gameObject.activeInHierarchy || !_hasPath || _stopped) { _velocity = Vector3.zero; return; }
            Transform t = transform;
            Vector3 pos = t.position, to = _destination - pos;
            float dist = to.magnitude;
            if (dist <= Math.Max(stoppingDistance, 1e-4f)) { _velocity = Vector3.zero; if (stoppingDistance <= 0f) _hasPath = false; return; }
            float stepLen = Math.Min(speed * Time.deltaTime, dist - stoppingDistance);
            if (stepLen <= 0f) { _velocity = Vector3.zero; return; }
            Vector3 dir = to / dist;
            _velocity = Time.deltaTime > 0f ? dir * (stepLen / Time.deltaTime) : Vector3.zero;
            if (updatePosition) t.position = pos + dir * stepLen;
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f) t.rotation = Quaternion.LookRotation(flat);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public bool carving;
    }
}
