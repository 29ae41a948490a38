namespace Zenlebex.Framework
{
    /// <summary>
    /// Step of a scene controller, in the order BaseSceneController goes through them; NULL when
    /// no controller is active.
    /// </summary>
    public enum SceneControllerState
    {
        NULL,
        Idle,
        Loading,
        Switching,
        Initializing,
        InGame,
        Releasing,
    }
}
