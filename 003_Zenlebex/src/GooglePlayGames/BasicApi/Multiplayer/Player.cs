/*
 * Multiplayer player profile, built only inside its assembly from display name, id and avatar URL.
 */
namespace GooglePlayGames.BasicApi.Multiplayer
{
    using System.Runtime.CompilerServices;

    public class Player : PlayGamesUserProfile
    {
        internal Player(string displayName, string playerId, string avatarUrl) : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
