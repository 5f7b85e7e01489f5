// Stand-in for Google Play Games (GooglePlayGames.BasicApi): client configuration, leaderboard options and score data.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        internal bool SavedGames;

        public class Builder
        {
            private readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
            public Builder EnableSavedGames() { config.SavedGames = true; return this; }
            public PlayGamesClientConfiguration Build() => config;
        }
    }

    /// <summary>
    /// These enums hold only the members the game uses; the plugin's real enums have more.
    /// </summary>
    public enum DataSource { ReadCacheOrNetwork }
    public enum LeaderboardStart { TopScores }
    public enum LeaderboardCollection { Public, Social }
    public enum LeaderboardTimeSpan { AllTime }

    public class LeaderboardScoreData
    {
        internal LeaderboardScoreData(bool valid, ulong count, IScore[] scores) { Valid = valid; ApproximateCount = count; Scores = scores; }
        public bool Valid { get; }
        public ulong ApproximateCount { get; }
        public IScore[] Scores { get; }
    }
}
