/// <summary>
/// What a conversation step shows: who speaks, in which pose and face, and the NPC action
/// (ActionID above 0 shows the dialogue; ActionParameter is the index of the place it moves to).
/// </summary>
public struct ConversationActionData
{
    public string SpeakerID;
    public string SpeakerName;
    public string PoseName;
    public GuideNPCPose.FaceType FaceType;
    public int ActionID;
    public string ActionParameter;
    public string SpecialParameter;
}
