using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.Class;

/// <summary>
/// A hero fighting in a team: a player built from one character's data, with its side and its
/// place in the team (the leader, or a member following within PathRange).
/// </summary>
public abstract class ClientCharacter : Player
{
    public virtual bool IsEnemy { get; set; }

    /// <summary>
    /// Set while a member chases far behind its place.
    /// </summary>
    public virtual bool IsTracing { get; set; }

    public virtual bool IsLeader { get; set; }

    public virtual float PathRange { get; set; }

    /// <summary>
    /// Takes the character's stats and skills; false when it has no character data.
    /// </summary>
    public abstract bool Init(PlayerCharacter charInfo, AITypeEnum aiType);

    public virtual void InitBehavior()
    {
    }
}
