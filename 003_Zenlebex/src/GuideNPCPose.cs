/// <summary>
/// The poses of a guide NPC are its children named after them; the faces of a pose are the
/// pose's children named after a FaceType.
/// </summary>
public static class GuideNPCPose
{
    public enum FaceType
    {
        Normal,
    }
}
