using UnityEngine;

public struct CrowdSplitUnit
{
    public CrowdSplitUnit(Vector3 p, Quaternion q, float r)
    {
        this.position = p;
        this.rotation = q;
        this.collideRadius = r;

        this.MakeFoward();
    }

    public Vector3 forward
    {
        get;
        private set;
    }

    public float collideRadius
    {
        get;
        private set;
    }

    public Vector3 position
    {
        get;
        private set;
    }

    public Quaternion rotation
    {
        get;
        private set;
    }

    private void MakeFoward()
    {
        // Gives a vector of length collideRadius along the facing. Example: radius 0.5 gives
        // length 0.5, and radius 0 gives a zero vector.
        Vector3 foward = this.rotation * Vector3.forward;
        Vector3 result = this.collideRadius * foward + this.position;
        this.forward = result - this.position;
    }
}

public class CrowdManager
{
    private static CrowdManager _instance = new CrowdManager();
    public static float Threshold = 0.05f;

    public static CrowdManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public float DegBetween(CrowdSplitUnit source, CrowdSplitUnit target)
    {
        Vector3 dir = source.position - target.position;
        Vector3 dirN = dir.normalized;
        Vector3 fwdModify = target.forward.normalized;
        // With a zero forward (radius 0), normalized stays zero, the dot is 0, and the angle is 90
        // degrees.
        return Mathf.Acos(Vector3.Dot(dirN, fwdModify)) * Mathf.Rad2Deg;
    }

    public bool IsCollide(CrowdSplitUnit source, CrowdSplitUnit splitSource)
    {
        float radiusSum = source.collideRadius + splitSource.collideRadius;
        float dist = this.Distance2D(splitSource.position, source.position);
        // Strictly less, so units exactly touching do not collide. Height is ignored.
        return dist < radiusSum;
    }

    /// <summary>
    /// When splitSource crowds source, gives splitSource a place on source's circle around the
    /// target, turned about the target (clockwise when isClockwise) just far enough to clear both
    /// radii. False when they do not crowd, or source stands within Threshold of the target.
    /// </summary>
    public bool SplitByTarget(CrowdSplitUnit source, CrowdSplitUnit splitSource, CrowdSplitUnit target, bool isClockwise, out Vector3 newPosition)
    {
        newPosition = splitSource.position;
        Vector3 offset = source.position - target.position;
        offset.y = 0f;
        float distance = offset.magnitude;
        if (!this.IsCollide(source, splitSource) || distance < Threshold)
        {
            return false;
        }
        // The chord between the two places is the radius sum: 2 * distance * sin(angle / 2).
        float angle = 2f * Mathf.Asin(Mathf.Min(1f, (source.collideRadius + splitSource.collideRadius) / (2f * distance))) * Mathf.Rad2Deg;
        newPosition = target.position + Quaternion.AngleAxis(isClockwise ? angle : -angle, Vector3.up) * offset;
        return true;
    }

    public float Distance2D(Vector3 p1, Vector3 p2)
    {
        float dx = p1.x - p2.x;
        float dz = p1.z - p2.z;
        // Only X and Z are used. Example: (0,0,0) and (3,9,4) are 5 apart.
        return Mathf.Sqrt(dx * dx + dz * dz);
    }
}
