// Stand-in for the Google Play Games plugin (a plain stand-in: the sign-in service is not rebuilt).
// Sign-in succeeds as the local player; achievements and scores are recorded in memory and
// printed (see UnityEngine.SocialPlatforms.Local); saved games are files on this machine
// (GooglePlayGames.BasicApi.SavedGame.SavedGameClient).
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        readonly SavedGameClient savedGames;

        PlayGamesPlatform() : base("[GPGS]") { savedGames = new SavedGameClient(this); }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get { return instance; } }

        /// <summary>Sets the configuration; the platform (and what it recorded) is kept if it exists.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null) instance = new PlayGamesPlatform();
            instance.config = configuration;
        }

        /// <summary>Makes this platform Social.Active, so every Social call reaches it.</summary>
        public static PlayGamesPlatform Activate()
        {
            if (instance == null) instance = new PlayGamesPlatform();
            Social.Active = instance;
            return instance;
        }

        /// <summary>Null unless the configuration enabled saved games, as with the real plugin.</summary>
        public SavedGameClient SavedGame { get { return config.SavedGamesEnabled ? savedGames : null; } }

        /// <summary>Empty: the configuration never asks for the email, and the local player has none.</summary>
        public string GetUserEmail() { return string.Empty; }

        public bool IsAuthenticated() { return authenticated; }

        public void SignOut()
        {
            signedIn = false;
            Debug.Log("[GPGS] signed out");
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        internal readonly bool SavedGamesEnabled;

        PlayGamesClientConfiguration(bool savedGames) { SavedGamesEnabled = savedGames; }

        public class Builder
        {
            bool savedGames;

            public Builder EnableSavedGames() { savedGames = true; return this; }

            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(savedGames); }
        }
    }

    public enum DataSource { ReadCacheOrNetwork }
}
