// Stand-in for Google Play Games (GooglePlayGames.PlayGamesPlatform): a local player whose achievements and leaderboard scores live in files under the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        // Settings: the local player that sign-in gives (environment variables BRIMEREL_PLAYER_ID/NAME).
        public static string PlayerId = Environment.GetEnvironmentVariable("BRIMEREL_PLAYER_ID") ?? "local-player";
        public static string PlayerName = Environment.GetEnvironmentVariable("BRIMEREL_PLAYER_NAME") ?? "Player";

        public static bool DebugLogEnabled { get; set; }

        private static PlayGamesPlatform instance;
        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        private readonly LocalUser user = new LocalUser();
        private readonly SavedGameClient savedGame = new SavedGameClient();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Log("initialised" + (configuration.SavedGames ? " with saved games" : ""));
        }

        /// <summary>
        /// Returns nothing here, whereas the real Activate also returns the platform instance.
        /// </summary>
        public static void Activate()
        {
            Social.Active = Instance;
        }

        public ILocalUser localUser => user;

        public ISavedGameClient SavedGame => savedGame;

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                var table = ReadTable("achievements");
                if (!table.TryGetValue(achievementID, out string old) || double.Parse(old, System.Globalization.CultureInfo.InvariantCulture) < progress)
                    table[achievementID] = progress.ToString(System.Globalization.CultureInfo.InvariantCulture);
                WriteTable("achievements", table);
                Log("achievement " + achievementID + " progress " + progress);
            }
            callback?.Invoke(ok);
        }

        // A player's best score is the lowest (the game's boards hold level times).
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                var table = ReadTable("scores_" + board);
                if (!table.TryGetValue(user.id, out string old) || long.Parse(old) > score)
                    table[user.id] = score.ToString();
                WriteTable("scores_" + board, table);
                Log("score " + score + " on " + board);
            }
            callback?.Invoke(ok);
        }

        // Best first; the social collection holds only the local player (no friends here).
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            // The start and timeSpan arguments are not read, so rows always come from the top of
            // the all-time board.
            var all = user.authenticated ? ReadTable("scores_" + leaderboardId) : new Dictionary<string, string>();
            IScore[] scores = all.Where(p => collection == LeaderboardCollection.Public || p.Key == user.id)
                .Select(p => (IScore)new StoredScore(p.Key, long.Parse(p.Value)))
                .OrderBy(s => s.value).Take(rowCount).ToArray();
            callback(new LeaderboardScoreData(user.authenticated, (ulong)all.Count, scores));
        }

        public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
        {
            var names = ReadTable("users");
            // Only ids that have signed in on this device resolve; the rest are left out of the
            // array instead of being fetched from the service.
            callback(userIds.Where(names.ContainsKey).Select(id => (IUserProfile)new UserProfile(id, names[id])).ToArray());
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            // Only a log line here, while the real platform opens the Play Games leaderboard
            // screen.
            UnityEngine.Debug.Log("[Play Games] leaderboard UI for " + leaderboardId + " (not rebuilt)");
        }

        internal static void Log(string text)
        {
            if (DebugLogEnabled)
                UnityEngine.Debug.Log("[Play Games] " + text);
        }

        internal static string FilePath(string name)
        {
            string dir = Path.Combine(Application.persistentDataPath, "PlayGames");
            Directory.CreateDirectory(dir);
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return Path.Combine(dir, name);
        }

        // A table file holds one "key<TAB>value" a line.
        internal static Dictionary<string, string> ReadTable(string name)
        {
            string path = FilePath(name + ".txt");
            var table = new Dictionary<string, string>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                        table[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            return table;
        }

        internal static void WriteTable(string name, Dictionary<string, string> table)
        {
            File.WriteAllLines(FilePath(name + ".txt"), table.Select(p => p.Key + "\t" + p.Value));
        }

        private class UserProfile : IUserProfile
        {
            public UserProfile(string id, string name) { this.id = id; userName = name; }
            public string id { get; protected set; }
            public string userName { get; protected set; }
            // A blank placeholder avatar.
            public Texture2D image { get; } = new Texture2D(64, 64);
        }

        private class LocalUser : UserProfile, ILocalUser
        {
            public LocalUser() : base(null, null) { }
            public bool authenticated { get; private set; }

            /// <summary>
            /// Sign-in here always succeeds, at once and with no account prompt, unlike the real
            /// plugin, where it can fail or be cancelled.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                id = PlayerId;
                userName = PlayerName;
                authenticated = true;
                var users = ReadTable("users");
                users[id] = userName;
                WriteTable("users", users);
                Log("signed in as " + userName + " (" + id + ")");
                callback?.Invoke(true);
            }
        }

        private class StoredScore : IScore
        {
            public StoredScore(string userID, long value) { this.userID = userID; this.value = value; }
            public string userID { get; }
            public long value { get; }
        }
    }
}
