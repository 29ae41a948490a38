// Stand-in for the Unity engine's navigation (UnityEngine.NavMesh, NavMeshAgent, NavMeshObstacle,
// NavMeshPath, NavMeshHit): there is no mesh; every place is walkable, paths are straight lines,
// and an agent does not move its object by itself.
using System;

namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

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
    }

    public static class NavMesh
    {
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
        public int avoidancePriority = 50;
    }

    public class NavMeshObstacle : Behaviour
    {
        public float radius = 0.5f;
        public float height = 2f;
    }
}
