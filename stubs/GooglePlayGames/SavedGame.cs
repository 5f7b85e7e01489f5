// Stand-in for Google Play Games (GooglePlayGames.BasicApi.SavedGame): saved games kept as files under the data folder.
using System;
using System.IO;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success, AuthenticationError, BadInputError }
    public enum ConflictResolutionStrategy { UseOriginal }

    public interface ISavedGameMetadata
    {
        /// <summary>
        /// The cover image URL and last-modified time that the real metadata also carries are left
        /// out here.
        /// </summary>
        bool IsOpen { get; }
        string Filename { get; }
        string Description { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    public class SavedGameMetadataUpdate
    {
        internal string Description;
        internal TimeSpan? PlayedTime;

        public class Builder
        {
            private readonly SavedGameMetadataUpdate update = new SavedGameMetadataUpdate();
            public Builder WithUpdatedDescription(string description) { update.Description = description; return this; }
            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime) { update.PlayedTime = newPlayedTime; return this; }
            public SavedGameMetadataUpdate Build() => update;
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.SavedGame;

    // Saves: "saves" table (filename -> played ticks, description) and one "save_<filename>" data file each.
    internal class SavedGameClient : ISavedGameClient
    {
        private class Metadata : ISavedGameMetadata
        {
            public bool IsOpen { get; set; }
            public string Filename { get; set; }
            public string Description { get; set; }
            public TimeSpan TotalTimePlayed { get; set; }
        }

        /// <summary>
        /// The source and resolution strategy are ignored, because a file has only one local copy
        /// and so no conflict to resolve.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!PlayGamesPlatform.Instance.localUser.authenticated)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            var game = new Metadata { IsOpen = true, Filename = filename, Description = "" };
            if (PlayGamesPlatform.ReadTable("saves").TryGetValue(filename, out string row))
            {
                string[] parts = row.Split('\t', 2);
                game.TotalTimePlayed = TimeSpan.FromTicks(long.Parse(parts[0]));
                game.Description = parts[1];
            }
            PlayGamesPlatform.Log("opened save " + filename);
            callback(SavedGameRequestStatus.Success, game);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!(metadata is Metadata game) || !game.IsOpen)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            string path = PlayGamesPlatform.FilePath("save_" + game.Filename);
            completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        // A commit closes the opened metadata and hands back the saved (closed) one.
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!(metadata is Metadata game) || !game.IsOpen)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            game.IsOpen = false;
            var saved = new Metadata
            {
                Filename = game.Filename,
                Description = updateForMetadata.Description ?? game.Description,
                TotalTimePlayed = updateForMetadata.PlayedTime ?? game.TotalTimePlayed
            };
            // The data goes straight to a local file and the callback runs at once, rather than
            // after a round trip to the cloud as in the real client.
            File.WriteAllBytes(PlayGamesPlatform.FilePath("save_" + saved.Filename), updatedBinaryData);
            var saves = PlayGamesPlatform.ReadTable("saves");
            saves[saved.Filename] = saved.TotalTimePlayed.Ticks + "\t" + saved.Description;
            PlayGamesPlatform.WriteTable("saves", saves);
            PlayGamesPlatform.Log("committed save " + saved.Filename + ": " + saved.Description);
            callback(SavedGameRequestStatus.Success, saved);
        }
    }
}
