namespace Zenlebex.Sqs.Common
{
	/// <summary>
	/// Anything a behavior tree can control.
	/// </summary>
	public interface IBehavioral
	{
	}
}
