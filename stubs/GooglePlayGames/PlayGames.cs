// Stand-in for the Google Play Games plug-in (GooglePlayGames): sign-in of one local user, whose
// id and name are the stand-in's settings. No Google service is reached.
using System;

namespace GooglePlayGames
{
    /// <summary>The stand-in's settings: the user that signs in.</summary>
    public static class PlayGamesSettings
    {
        public static string UserId = "g10000000000000000001";
        public static string UserName = "Local Player";
    }

    public class PlayGamesUserProfile
    {
        public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            userName = displayName;
            id = playerId;
            AvatarURL = avatarUrl;
        }

        public string userName { get; protected set; }
        public string id { get; protected set; }
        public string AvatarURL { get; protected set; }
    }

    public class PlayGamesLocalUser : PlayGamesUserProfile
    {
        internal PlayGamesLocalUser() : base(string.Empty, string.Empty, string.Empty)
        {
        }

        public bool authenticated { get; private set; }

        /// <summary>Signs the settings' user in and reports success at once.</summary>
        public void Authenticate(Action<bool> callback)
        {
            userName = PlayGamesSettings.UserName;
            id = PlayGamesSettings.UserId;
            authenticated = true;
            if (callback != null)
                callback(true);
        }
    }

    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform _instance;
        private readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public PlayGamesLocalUser localUser { get { return _localUser; } }

        /// <summary>The signed-in user's id, "0" before sign-in.</summary>
        public string GetUserId()
        {
            return _localUser.authenticated ? _localUser.id : "0";
        }

        /// <summary>The signed-in user's name, empty before sign-in.</summary>
        public string GetUserDisplayName()
        {
            return _localUser.authenticated ? _localUser.userName : string.Empty;
        }
    }
}
