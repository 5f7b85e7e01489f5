/*
 * Wraps the Google Play Games saved-game client in static, callback-driven helpers. OpenSavedGame
 * opens a named save. If that save has no description, it first commits an empty one and re-enters
 * its own handler. Otherwise it stores the metadata, reads the bytes and passes them to
 * PlayerPrefSave for merging with local data. OpenSavedGameAndSaveThen opens the save, stores its
 * metadata and then calls PlayerPrefSave.SaveSaveGames. SaveGame commits bytes with a new playtime
 * and a timestamp description. Failures are only logged.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Brimerel.Singleplayer;
using System;
using UnityEngine;

namespace Brimerel.GooglePlay
{
    public class CloudSaveGame
    {
        /// <summary>
        /// Set by both open handlers on success; a failed open leaves the previous value in place.
        /// </summary>
        public static ISavedGameMetadata SaveBundleMetadata;

        public static void OpenSavedGame(string filename)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            // Version conflicts are settled by the client with the UseOriginal strategy, and the
            // data may come from the local cache instead of the network.
            savedGameClient.OpenWithAutomaticConflictResolution(
                        filename,
                        DataSource.ReadCacheOrNetwork,
                        ConflictResolutionStrategy.UseOriginal,
                        OnSavedGameOpened);
        }
        public static void OpenSavedGameAndSaveThen(string filename)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.OpenWithAutomaticConflictResolution(
                        filename,
                        DataSource.ReadCacheOrNetwork,
                        ConflictResolutionStrategy.UseOriginal,
                        OnSavedGameOpenedThenSave);
        }

        public static void SaveGame(ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            // The stored played time is replaced by totalPlaytime, not added to it, and the
            // description records the local time of the commit.
            SavedGameMetadataUpdate updatedMetadata = new SavedGameMetadataUpdate.Builder()
                        .WithUpdatedPlayedTime(totalPlaytime)
                        .WithUpdatedDescription("Saved game at " + DateTime.Now)
                        .Build();
            savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
        }

        private static void OnSavedGameOpenedThenSave(SavedGameRequestStatus status, ISavedGameMetadata game)
        {
            if (status == SavedGameRequestStatus.Success)
            {
                SaveBundleMetadata = game;
                PlayerPrefSave.SaveSaveGames();
            }
            else
            {
                Debug.Log("Error :" + status);
            }
        }

        private static void OnSavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
        {
            if (status == SavedGameRequestStatus.Success)
            {
                // An empty description marks a save never committed. CreateNewSave gives it a
                // "Saved at" description, so the re-entered call takes the read branch instead of
                // looping.
                if (game.Description == null || game.Description == string.Empty)
                {
                    CreateNewSave(game, (newlySavedGame) => { OnSavedGameOpened(SavedGameRequestStatus.Success, newlySavedGame); });
                }
                else
                {
                    Debug.Log("Loading save from: " + game.Filename + "\n" + game.Description + "\nOpened = " + game.IsOpen);
                    SaveBundleMetadata = game;
                    ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
                    // The read is asynchronous; the merge runs only on a successful read, and a
                    // failed one is just logged.
                    savedGameClient.ReadBinaryData(game, (reqStatus, data) =>
                    {
                        Debug.Log("Reading save finished with status: " + reqStatus);
                        if (reqStatus == SavedGameRequestStatus.Success)
                        {
                            PlayerPrefSave.MergeCloudAndLocalSave(data, game.Filename);
                        }
                    });
                }
            }
            else
            {
                Debug.Log("Error :" + status);
            }
        }



        /// <summary>
        /// Creates a new save and returns the newly saved data as callback.
        /// </summary>
        private static void CreateNewSave(ISavedGameMetadata save, Action<ISavedGameMetadata> saveCreatedCallback)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
            builder = builder
                .WithUpdatedPlayedTime(save.TotalTimePlayed.Add(new TimeSpan(0, 0, (int)Time.realtimeSinceStartup)))
                .WithUpdatedDescription("Saved at " + DateTime.Now);
            SavedGameMetadataUpdate updatedMetadata = builder.Build();
            savedGameClient.CommitUpdate(save, updatedMetadata, new byte[0], (SavedGameRequestStatus status, ISavedGameMetadata game) =>
            {
                // The callback runs only on success, so a failed commit ends the OpenSavedGame
                // chain after the log line.
                if (status == SavedGameRequestStatus.Success && saveCreatedCallback != null)
                    saveCreatedCallback(game);
                Debug.Log("Creating new save finished with status :" + status);
            });
        }

        private static void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
        {
            if (status == SavedGameRequestStatus.Success)
            {
                Debug.Log("Game was saved!");
            }
            else
            {
                Debug.Log("Game wasn't saved! " + status);
            }
        }
    }
}
