namespace Zenlebex.Framework.Logging
{
    /// <summary>
    /// Where CommonLogger sends its messages; the game sets one for the engine's console.
    /// </summary>
    public interface ICommonLogger
    {
        void Debug(object message);
        void Log(object message);
        void Warn(object message);
        void Error(object message);
    }
}
