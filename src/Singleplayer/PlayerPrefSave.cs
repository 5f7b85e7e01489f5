/*
 * Keeps the game's persistent data in Unity PlayerPrefs as JSON, in three parts that each load
 * lazily: device settings (volume, quality, language, last unlocked world) under one key, a
 * dictionary of named save slots under another, and level ratings read from a third. Most
 * accessors first call a Check method that loads their part on first use, so callers never touch
 * an unloaded model; settings loading and slot loading both create the AutoSave object once.
 * Changes stay in memory until SaveLocalGame or SaveSaveGames serializes them, except progress
 * changes through SetFinishedLevels, AddFinishedLevels and ResetSaveFile, which save at once.
 * Slots flagged as cloud saved are also pushed through CloudSaveGame when the local user is
 * authenticated, and MergeCloudAndLocalSave decides what happens when a cloud copy comes back.
 */
using Brimerel.Enumerations;
using Brimerel.GooglePlay;
using static Brimerel.GooglePlay.TrophySystem;
using Brimerel.LevelScripts;
using Brimerel.Utility;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Brimerel.Singleplayer
{
    public class PlayerPrefSave
    {
        /// <summary>
        /// PlayerPrefs key holding the name of the selected slot; CheckForSaveGame falls back to
        /// "Save1" when it was never written.
        /// </summary>
        private const string CurrentSaveFilenameKey = "CurrentSaveFilename";
        /// <summary>
        /// Name of the slot currentSaveGame belongs to, set when slots load and by SetSaveGame, and
        /// used as the dictionary key and cloud save name for the current slot.
        /// </summary>
        private static string currentSaveFileName = null;
        private const string LocalSaveKey = "LocalSave";
        /// <summary>
        /// PlayerPrefs key under which all slots are stored together as one JSON dictionary keyed
        /// by slot name.
        /// </summary>
        private const string SaveFiles = "SaveFiles";
        private const string LevelRatingKey = "LevelRating";

        /// <summary>
        /// currentSaveGame is kept as the value stored under currentSaveFileName, so serializing
        /// this dictionary also writes the current slot.
        /// </summary>
        private static Dictionary<string, SaveModel> allSaveGames;
        /// <summary>
        /// Stays null until CheckForSaveGame runs; SaveSaveGames does nothing while it is null.
        /// </summary>
        private static SaveModel currentSaveGame;
        /// <summary>
        /// realtimeSinceStartup at the previous save; because it starts at zero, the first save
        /// credits all time since startup to the current slot.
        /// </summary>
        private static float SecondsSinceLastSave = 0;

        /// <summary>
        /// Both Check methods test this for null, so only one AutoSave object is created whichever
        /// of them runs first.
        /// </summary>
        private static GameObject AutoSaveGameObject;
        private static LocalSaveModel LocalSave;
        private static Dictionary<string, int> LevelRating = null;

        /// <summary>
        /// Loads the device settings once; a missing or empty key, or JSON that deserializes to
        /// null, leaves a default LocalSaveModel in place instead.
        /// </summary>
        private static void CheckForLocalSave()
        {
            if (LocalSave == null)
            {
                if (AutoSaveGameObject == null)
                {
                    AutoSaveGameObject = new GameObject("AutoSaveGameObject");
                    AutoSaveGameObject.AddComponent<AutoSave>();
                }
                string str = PlayerPrefs.GetString(LocalSaveKey, string.Empty);
                if (!str.Equals(string.Empty))
                {
                    LocalSave = JsonSerialization.Deserialize<LocalSaveModel>(str);
                    if (LocalSave != null)
                    {
                        return;
                    }
                }
                LocalSave = new LocalSaveModel();
            }
        }

        /// <summary>
        /// Loads all slots once and picks the current one, so that after this call currentSaveGame
        /// and allSaveGames are both non-null.
        /// </summary>
        private static void CheckForSaveGame()
        {
            if (currentSaveGame == null)
            {
                // Read before the slots so the selected name is known even when no slot data
                // exists yet.
                currentSaveFileName = PlayerPrefs.GetString(CurrentSaveFilenameKey, "Save1");
                string str = PlayerPrefs.GetString(SaveFiles, string.Empty);
                if (AutoSaveGameObject == null)
                {
                    AutoSaveGameObject = new GameObject("AutoSaveGameObject");
                    AutoSaveGameObject.AddComponent<AutoSave>();
                }
                if (!str.Equals(string.Empty))
                {
                    // Any exception here, including a null dictionary failing on ContainsKey,
                    // replaces the stored slots in memory with one fresh slot, and the next
                    // SaveSaveGames writes that over the unreadable data.
                    try
                    {
                        allSaveGames = JsonSerialization.Deserialize<Dictionary<string, SaveModel>>(str);
                        if (allSaveGames.ContainsKey(currentSaveFileName))
                        {
                            currentSaveGame = allSaveGames[currentSaveFileName];
                        }
                        else
                        {
                            // The selected name has no stored slot yet, so an empty one is created
                            // and registered under it.
                            currentSaveGame = new SaveModel();
                            allSaveGames.Add(currentSaveFileName, currentSaveGame);
                        }
                    }
                    catch
                    {
                        allSaveGames = new Dictionary<string, SaveModel>();
                        currentSaveGame = new SaveModel();
                        allSaveGames.Add(currentSaveFileName, currentSaveGame);
                    }
                }
                else
                {
                    allSaveGames = new Dictionary<string, SaveModel>();
                    currentSaveGame = new SaveModel();
                    allSaveGames.Add(currentSaveFileName, currentSaveGame);
                }
                // A cloud-saved slot is reopened in the cloud once per load, and only for an
                // authenticated user.
                if (currentSaveGame.IsCloudSaved && Social.localUser.authenticated)
                {
                    CloudSaveGame.OpenSavedGame(currentSaveFileName);
                }
            }
        }

        public static void SaveAll()
        {
            // Settings go first because SaveSaveGames ends with PlayerPrefs.Save, which flushes
            // both keys when a slot is loaded.
            SaveLocalGame();
            SaveSaveGames();
        }

        public static void SaveLocalGame()
        {
            // Loads the stored settings first if nothing has read them yet, so they are written
            // back as they are.
            CheckForLocalSave();
            PlayerPrefs.SetString(LocalSaveKey, JsonSerialization.Serialize<LocalSaveModel>(LocalSave));
        }

        /// <summary>
        /// Writes every slot, not just the current one; since it does not call CheckForSaveGame, it
        /// does nothing before a slot has been loaded.
        /// </summary>
        public static void SaveSaveGames()
        {
            if (currentSaveGame != null)
            {
                // Adds only the time since the previous save: saves at 120 s and then 150 s of
                // real time add 120 and then 30 seconds.
                currentSaveGame.PlayTimeSeconds += Time.realtimeSinceStartup - SecondsSinceLastSave;
                SecondsSinceLastSave = Time.realtimeSinceStartup;
                currentSaveGame.SaveTime = DateTime.Now;
                PlayerPrefs.SetString(SaveFiles, JsonSerialization.Serialize(allSaveGames));
                // Flushes PlayerPrefs to disk so the slots, and any settings written before,
                // survive a crash.
                PlayerPrefs.Save();
                if (currentSaveGame.IsCloudSaved && Social.localUser != null && Social.localUser.authenticated)
                {
                    // Without open cloud metadata the slot is opened and saved afterwards;
                    // otherwise it is written directly as UTF-8 JSON with its total play time.
                    if (CloudSaveGame.SaveBundleMetadata == null || !CloudSaveGame.SaveBundleMetadata.IsOpen)
                    {
                        CloudSaveGame.OpenSavedGameAndSaveThen(currentSaveFileName);
                    }
                    else
                    {
                        CloudSaveGame.SaveGame(CloudSaveGame.SaveBundleMetadata, currentSaveToByteArray(), TimeSpan.FromSeconds(currentSaveGame.PlayTimeSeconds));
                    }
                }
            }
        }

        public static float GetSfx()
        {
            CheckForLocalSave();
            return LocalSave.VolumeSfx;
        }

        /// <summary>
        /// The settings setters change only memory; the values persist at the next SaveLocalGame or
        /// SaveAll.
        /// </summary>
        public static void SetSfx(float s)
        {
            CheckForLocalSave();
            LocalSave.VolumeSfx = s;
        }

        public static float GetMusic()
        {
            CheckForLocalSave();
            return LocalSave.VolumeMusic;
        }

        public static void SetMusic(float m)
        {
            CheckForLocalSave();
            LocalSave.VolumeMusic = m;
        }

        public static int GetQuality()
        {
            CheckForLocalSave();
            return LocalSave.Quality;
        }

        public static void SetQuality(int q)
        {
            CheckForLocalSave();
            LocalSave.Quality = q;
        }

        public static int GetLanguage()
        {
            CheckForLocalSave();
            return LocalSave.NewLanguage;
        }

        public static void SetLanguage(int l)
        {
            CheckForLocalSave();
            LocalSave.NewLanguage = l;
        }

        public static bool GetTutorialFinished()
        {
            CheckForSaveGame();
            // A slot that never stored the key has not finished the tutorial.
            return currentSaveGame.CustomTutorialVaraibles.ContainsKey("TutorialFinished") && currentSaveGame.CustomTutorialVaraibles["TutorialFinished"] == "1";
        }

        /// <summary>
        /// Stored as "1" or "0" among the tutorial variables, which GetTutorialFinished reads; only
        /// true notifies Main, and nothing is saved here.
        /// </summary>
        public static void SetTutorialFinished(bool finished)
        {
            CheckForSaveGame();
            currentSaveGame.CustomTutorialVaraibles["TutorialFinished"] = finished ? "1" : "0";
            if (finished)
            {
                Main.NotifyTutorialFinished();
            }
        }

        /// <summary>
        /// Returns the live dictionary, so edits made through it skip the star recount and the save
        /// that the setters below perform.
        /// </summary>
        public static Dictionary<string, LevelSave> GetFinishedLevels()
        {
            CheckForSaveGame();
            return currentSaveGame.FinishedLevels;
        }

        /// <summary>
        /// A null list becomes an empty one; stars are then recounted from the new levels and all
        /// slots are saved.
        /// </summary>
        public static void SetFinishedLevels(Dictionary<string, LevelSave> list)
        {
            CheckForSaveGame();
            if (list == null)
            {
                currentSaveGame.FinishedLevels = new Dictionary<string, LevelSave>();
            }
            else
            {
                currentSaveGame.FinishedLevels = list;
            }
            calculateCurrentStars();
            SaveSaveGames();
        }

        /// <summary>
        /// A new level is stored as given, an existing one is merged unless forceOverride replaces
        /// it; in each case Main is told of the unlock, stars are recounted and the slots saved.
        /// </summary>
        public static void AddFinishedLevels(string Levelname, LevelSave levelSave, bool forceOverride = false)
        {
            CheckForSaveGame();
            if (!currentSaveGame.FinishedLevels.ContainsKey(Levelname))
            {
                currentSaveGame.FinishedLevels.Add(Levelname, levelSave);
            }
            else if (!forceOverride)
            {
                MergeLevelSaves(currentSaveGame.FinishedLevels[Levelname], levelSave);
            }
            else
            {
                currentSaveGame.FinishedLevels[Levelname] = levelSave;
            }
            Main.NotifyUnlockLevel(Levelname);
            calculateCurrentStars();
            SaveSaveGames();
        }

        /// <summary>
        /// Keeps the best result of both runs: star flags only ever turn on, Stars keeps the larger
        /// value and the time keeps the smaller. Example: saved 2 stars and 90 s, new 1 star and 75
        /// s, gives 2 stars and 75 s.
        /// </summary>
        private static void MergeLevelSaves(LevelSave savedLevelSave, LevelSave newLevelSave)
        {
            if (newLevelSave.HiddenStar)
            {
                savedLevelSave.HiddenStar = true;
            }
            if (newLevelSave.InvincibleStar)
            {
                savedLevelSave.InvincibleStar = true;
            }
            if (newLevelSave.VictoryStar)
            {
                savedLevelSave.VictoryStar = true;
            }
            if (newLevelSave.Stars > savedLevelSave.Stars)
            {
                savedLevelSave.Stars = newLevelSave.Stars;
            }
            if (newLevelSave.TotalTimeSeconds < savedLevelSave.TotalTimeSeconds)
            {
                savedLevelSave.TotalTimeSeconds = newLevelSave.TotalTimeSeconds;
                // Time is copied together with TotalTimeSeconds so both describe the same run.
                savedLevelSave.Time = newLevelSave.Time;
            }
        }

        /// <summary>
        /// Replaces only the current slot with a fresh SaveModel under the same name; other slots
        /// and device settings stay. The new slot gets a new UniqueID, so a cloud copy of the old
        /// slot no longer matches in MergeCloudAndLocalSave.
        /// </summary>
        public static void ResetSaveFile()
        {
            CheckForSaveGame();
            CheckForLocalSave();
            currentSaveGame = new SaveModel();
            allSaveGames[currentSaveFileName] = currentSaveGame;
            calculateCurrentStars();
            SaveSaveGames();
        }

        /// <summary>
        /// Returns the stored meta when present and non-null; otherwise builds one named after the
        /// level and registers it through AddLevelMeta.
        /// </summary>
        public static LevelMetaSave GetLevelMeta(string levelName)
        {
            CheckForSaveGame();
            if (currentSaveGame.LevelMeta == null)
            {
                currentSaveGame.LevelMeta = new Dictionary<string, LevelMetaSave>();
            }
            if (currentSaveGame.LevelMeta.ContainsKey(levelName) && (currentSaveGame.LevelMeta[levelName] != null))
            {
                return currentSaveGame.LevelMeta[levelName];
            }
            LevelMetaSave levelMeta = new LevelMetaSave { Name = levelName };
            AddLevelMeta(levelMeta);
            return levelMeta;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the name is already present, so this is for
        /// names not yet stored.
        /// </summary>
        public static void AddLevelMeta(LevelMetaSave levelMeta)
        {
            CheckForSaveGame();
            if (currentSaveGame.LevelMeta == null)
            {
                currentSaveGame.LevelMeta = new Dictionary<string, LevelMetaSave>();
            }
            currentSaveGame.LevelMeta.Add(levelMeta.Name, levelMeta);
        }

        /// <summary>
        /// Stores the given reference as is; with null, LevelMetaExists reports false until
        /// GetLevelMeta or AddLevelMeta create a new dictionary.
        /// </summary>
        public static void SetLevelMetas(Dictionary<string, LevelMetaSave> levelMetaDict)
        {
            CheckForSaveGame();
            currentSaveGame.LevelMeta = levelMetaDict;
        }

        public static void ResetWorldMeta()
        {
            CheckForSaveGame();
            currentSaveGame.WorldMeta = new Dictionary<string, WorldMetaSave>();
        }

        public static void ResetLevelMeta()
        {
            CheckForSaveGame();
            currentSaveGame.LevelMeta = new Dictionary<string, LevelMetaSave>();
        }

        /// <summary>
        /// Recomputes the cached total as the sum of Stars over finished levels: levels with 3, 2
        /// and 1 stars give 6.
        /// </summary>
        private static void calculateCurrentStars()
        {
            CheckForSaveGame();
            int stars = 0;
            foreach (LevelSave save in currentSaveGame.FinishedLevels.Values)
            {
                stars += save.Stars;
            }
            currentSaveGame.CurrentStars = stars;
        }

        /// <summary>
        /// Matches levels by name prefix, so a level counts when its name starts with the world
        /// string.
        /// </summary>
        public static int calculateCurrentStarsOfWorld(string world)
        {
            CheckForSaveGame();
            int stars = 0;
            foreach (LevelSave save in currentSaveGame.FinishedLevels.Values)
            {
                if (save.Name.StartsWith(world))
                {
                    stars += save.Stars;
                }
            }
            return stars;
        }

        /// <summary>
        /// Compares each finished level with every level of the world, adding its stars once for
        /// each matching name in world.Levels.
        /// </summary>
        public static int calculateCurrentStarsOfWorld(WorldAsset world)
        {
            CheckForSaveGame();
            int stars = 0;
            foreach (LevelSave save in currentSaveGame.FinishedLevels.Values)
            {
                foreach (Level level in world.Levels)
                {
                    if (save.Name == level.Name)
                    {
                        stars += save.Stars;
                    }
                }
            }
            return stars;
        }

        /// <summary>
        /// Counts finished levels by the same name comparison as the WorldAsset overload of
        /// calculateCurrentStarsOfWorld.
        /// </summary>
        public static int GetUnlockLevelCountOfWorld(WorldAsset world)
        {
            CheckForSaveGame();
            int count = 0;
            foreach (LevelSave save in currentSaveGame.FinishedLevels.Values)
            {
                foreach (Level level in world.Levels)
                {
                    if (save.Name == level.Name)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// The cached total reflects the last calculateCurrentStars call, or the value stored in
        /// the slot if none ran since loading.
        /// </summary>
        public static int GetCurrentStars()
        {
            CheckForSaveGame();
            return currentSaveGame.CurrentStars;
        }

        /// <summary>
        /// A missing or null entry is replaced through the indexer by a new meta with this name, so
        /// the result is never null.
        /// </summary>
        public static WorldMetaSave GetWorldMeta(string name)
        {
            CheckForSaveGame();
            if (currentSaveGame.WorldMeta.ContainsKey(name) && (currentSaveGame.WorldMeta[name] != null))
            {
                return currentSaveGame.WorldMeta[name];
            }
            WorldMetaSave save = new WorldMetaSave { Name = name };
            currentSaveGame.WorldMeta[name] = save;
            return save;
        }

        /// <summary>
        /// Uses the indexer, so an existing entry with the same name is overwritten.
        /// </summary>
        public static void AddWorldMeta(WorldMetaSave worldMeta)
        {
            CheckForSaveGame();
            currentSaveGame.WorldMeta[worldMeta.Name] = worldMeta;
        }

        public static bool LevelMetaExists()
        {
            CheckForSaveGame();
            return currentSaveGame.LevelMeta != null;
        }

        public static bool WorldMetaExists()
        {
            CheckForSaveGame();
            return currentSaveGame.WorldMeta != null;
        }

        /// <summary>
        /// The last unlocked world belongs to the device settings, while the last visited world
        /// below belongs to each slot.
        /// </summary>
        public static Worlds GetLastUnlockedWorld()
        {
            CheckForLocalSave();
            return LocalSave.LastUnlockedWorld;
        }

        public static void SetLastUnlockedWorld(Worlds world)
        {
            CheckForLocalSave();
            LocalSave.LastUnlockedWorld = world;
        }

        public static Worlds GetLastVisitedWorld()
        {
            CheckForSaveGame();
            return currentSaveGame.LastVisitedWorld;
        }

        public static void SetLastVisitedWorld(Worlds world)
        {
            CheckForSaveGame();
            currentSaveGame.LastVisitedWorld = world;
        }

        /// <summary>
        /// Does not unlock anything: it only marks an already unlocked achievement as viewed and
        /// reports whether it was unlocked.
        /// </summary>
        public static bool AddTrophy(string achievementID)
        {
            CheckForSaveGame();
            if (AchievmentAlreadyUnlocked(achievementID))
            {
                GetAchievement(achievementID).Viewed = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when the achievement is unlocked and has been marked viewed.
        /// </summary>
        public static bool GetTrophy(string achievementID)
        {
            CheckForSaveGame();
            if (AchievmentAlreadyUnlocked(achievementID))
            {
                return GetAchievement(achievementID).Viewed;
            }
            return false;
        }

        public static void ResetAchievments()
        {
            CheckForSaveGame();
            currentSaveGame.UnlockedAchievements.Clear();
        }

        /// <summary>
        /// Returns true only on the first unlock; the new entry starts with Viewed false and
        /// FirstUnlock true.
        /// </summary>
        public static bool AddAchievment(string achievementID)
        {
            CheckForSaveGame();
            if (!currentSaveGame.UnlockedAchievements.ContainsKey(achievementID))
            {
                currentSaveGame.UnlockedAchievements.Add(achievementID, new SaveModel.AchievementSave());
                return true;
            }
            return false;
        }

        public static bool AchievmentAlreadyUnlocked(string achievementID)
        {
            CheckForSaveGame();
            return currentSaveGame.UnlockedAchievements.ContainsKey(achievementID);
        }

        /// <summary>
        /// Returns null for an achievement that is not unlocked.
        /// </summary>
        public static SaveModel.AchievementSave GetAchievement(string achievementID)
        {
            CheckForSaveGame();
            if (AchievmentAlreadyUnlocked(achievementID))
            {
                return currentSaveGame.UnlockedAchievements[achievementID];
            }
            return null;
        }

        public static Dictionary<string, SaveModel.AchievementSave> GetAllAchievements()
        {
            CheckForSaveGame();
            return currentSaveGame.UnlockedAchievements;
        }

        /// <summary>
        /// The key must exist, since the dictionary indexer throws KeyNotFoundException otherwise;
        /// ExistsCustomVariable checks it.
        /// </summary>
        public static string GetValueForCustomVariable(string key)
        {
            CheckForSaveGame();
            return currentSaveGame.CustomVaraibles[key];
        }

        public static bool ExistsCustomVariable(string key)
        {
            CheckForSaveGame();
            return currentSaveGame.CustomVaraibles.ContainsKey(key);
        }

        /// <summary>
        /// Inserts or overwrites in memory only; the value persists at the next SaveSaveGames.
        /// </summary>
        public static void SetValueForCustomVariable(string key, string value)
        {
            CheckForSaveGame();
            if (currentSaveGame.CustomVaraibles.ContainsKey(key))
            {
                currentSaveGame.CustomVaraibles[key] = value;
            }
            else
            {
                currentSaveGame.CustomVaraibles.Add(key, value);
            }
        }

        /// <summary>
        /// Same rule as the plain custom variables: a missing key throws KeyNotFoundException.
        /// </summary>
        public static string GetValueForCustomTutorialVariable(string key)
        {
            CheckForSaveGame();
            return currentSaveGame.CustomTutorialVaraibles[key];
        }

        public static bool ExistsCustomTutorialVariable(string key)
        {
            CheckForSaveGame();
            return currentSaveGame.CustomTutorialVaraibles.ContainsKey(key);
        }

        public static void SetValueForCustomTutorialVariable(string key, string value)
        {
            CheckForSaveGame();
            if (currentSaveGame.CustomTutorialVaraibles.ContainsKey(key))
            {
                currentSaveGame.CustomTutorialVaraibles[key] = value;
            }
            else
            {
                currentSaveGame.CustomTutorialVaraibles.Add(key, value);
            }
        }

        /// <summary>
        /// Has no effect for an unauthenticated user; an actual change of the flag reopens the
        /// current slot in the cloud.
        /// </summary>
        public static void SetIsCloudSaved(bool cloudSaved)
        {
            if (Social.localUser.authenticated)
            {
                CheckForSaveGame();
                if (currentSaveGame.IsCloudSaved != cloudSaved)
                {
                    currentSaveGame.IsCloudSaved = cloudSaved;
                    CloudSaveGame.OpenSavedGame(currentSaveFileName);
                }
            }
        }

        /// <summary>
        /// Reports false for an unauthenticated user without loading any slot.
        /// </summary>
        public static bool GetIsCloudSaved()
        {
            if (Social.localUser.authenticated)
            {
                CheckForSaveGame();
                return currentSaveGame.IsCloudSaved;
            }
            return false;
        }

        /// <summary>
        /// Writes the selection to PlayerPrefs at once and creates an empty slot for a new name; it
        /// uses allSaveGames directly, which needs a prior slot load to be non-null.
        /// </summary>
        public static void SetSaveGame(string str)
        {
            PlayerPrefs.SetString(CurrentSaveFilenameKey, str);
            PlayerPrefs.Save();
            if (!allSaveGames.ContainsKey(str))
            {
                allSaveGames.Add(str, new SaveModel());
            }
            currentSaveGame = allSaveGames[str];
            currentSaveFileName = str;
        }

        /// <summary>
        /// Hands both versions to the first ConflictPanel found in the scene to choose between.
        /// </summary>
        public static void ShowConflictWindow(SaveModel cloudSave)
        {
            GameObject.FindObjectOfType<ConflictPanel>().Init(cloudSave, currentSaveGame);
        }

        /// <summary>
        /// Swaps the slot in memory under the current name; it persists at the next SaveSaveGames.
        /// </summary>
        public static void ReplaceSaveGame(SaveModel saveGame)
        {
            currentSaveGame = saveGame;
            allSaveGames[currentSaveFileName] = currentSaveGame;
        }

        /// <summary>
        /// Empty data is ignored; otherwise the cloud slot replaces the local one only when both
        /// share a UniqueID and the cloud is further ahead.
        /// </summary>
        public static void MergeCloudAndLocalSave(byte[] bytes, string name)
        {
            if (bytes.Length != 0)
            {
                SaveModel model = ByteArrayToSaveModel(bytes);
                bool cloudIsAhead = false;
                // Same slot: the cloud wins with more finished levels, or with an equal count and
                // more stars. Example: 5 against 4 levels replaces; 4 against 4 with 10 against 8
                // stars also replaces.
                if (model.UniqueID == currentSaveGame.UniqueID)
                {
                    if (model.FinishedLevels.Count > currentSaveGame.FinishedLevels.Count)
                    {
                        cloudIsAhead = true;
                    }
                    else if ((model.FinishedLevels.Count == currentSaveGame.FinishedLevels.Count) && (model.CurrentStars > currentSaveGame.CurrentStars))
                    {
                        cloudIsAhead = true;
                    }
                }
                else
                {
                    // Different slot identities are not merged: the conflict window is shown and
                    // the local slot stays as it is.
                    Debug.Log("Conflict!");
                    ShowConflictWindow(model);
                }
                if (cloudIsAhead)
                {
                    ReplaceSaveGame(model);
                }
            }
        }

        /// <summary>
        /// UTF-8 encoded JSON of the current slot, the inverse of ByteArrayToSaveModel.
        /// </summary>
        private static byte[] currentSaveToByteArray()
        {
            return Encoding.UTF8.GetBytes(JsonSerialization.Serialize(currentSaveGame));
        }

        private static SaveModel ByteArrayToSaveModel(byte[] bytes)
        {
            return JsonSerialization.Deserialize<SaveModel>(Encoding.UTF8.GetString(bytes));
        }

        /// <summary>
        /// Loads the ratings once; a missing or empty key gives an empty dictionary.
        /// </summary>
        private static void CheckLevelRating()
        {
            if (LevelRating == null)
            {
                string str = PlayerPrefs.GetString(LevelRatingKey, string.Empty);
                if (str.Equals(string.Empty))
                {
                    LevelRating = new Dictionary<string, int>();
                }
                else
                {
                    LevelRating = JsonSerialization.Deserialize<Dictionary<string, int>>(str);
                }
            }
        }

        /// <summary>
        /// Inserts or overwrites the rating in memory.
        /// </summary>
        public static void AddLevelRating(string key, int value)
        {
            CheckLevelRating();
            if (LevelRating.ContainsKey(key))
            {
                LevelRating[key] = value;
            }
            else
            {
                LevelRating.Add(key, value);
            }
        }

        /// <summary>
        /// Returns -1 for a level without a rating.
        /// </summary>
        public static int GetLevelRating(string key)
        {
            CheckLevelRating();
            if (LevelRating.ContainsKey(key))
            {
                return LevelRating[key];
            }
            return -1;
        }
    }
}
