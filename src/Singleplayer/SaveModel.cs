/*
 * Holds the data of one save slot as serialized by PlayerPrefSave. The constructor gives each new
 * slot a fresh GUID, which MergeCloudAndLocalSave compares to tell whether a cloud copy belongs to
 * the same slot, and it starts every collection empty, so a new slot never has null dictionaries.
 */
using Brimerel.Enumerations;
using System;
using System.Collections.Generic;

namespace Brimerel.Singleplayer
{
    public class SaveModel
    {
        public string UniqueID;
        public float PlayTimeSeconds;
        public DateTime SaveTime;
        public Dictionary<string, LevelSave> FinishedLevels;
        public Dictionary<string, LevelMetaSave> LevelMeta;
        public int CurrentStars;
        public bool TutorialFinished;
        public bool IsCloudSaved;
        public Worlds LastVisitedWorld;
        public Dictionary<string, AchievementSave> UnlockedAchievements = new Dictionary<string, AchievementSave>();
        public Dictionary<string, WorldMetaSave> WorldMeta = new Dictionary<string, WorldMetaSave>();
        public Dictionary<string, string> CustomVaraibles = new Dictionary<string, string>();
        public Dictionary<string, string> CustomTutorialVaraibles = new Dictionary<string, string>();

        [Serializable]
        public class AchievementSave
        {
            public bool Viewed;
            /// <summary>
            /// A new achievement entry starts as a first unlock that has not been viewed.
            /// </summary>
            public bool FirstUnlock = true;
        }

        public SaveModel()
        {
            UniqueID = Guid.NewGuid().ToString();
            PlayTimeSeconds = 0f;
            SaveTime = DateTime.Now;
            FinishedLevels = new Dictionary<string, LevelSave>();
            LevelMeta = new Dictionary<string, LevelMetaSave>();
            CurrentStars = 0;
            TutorialFinished = false;
            IsCloudSaved = false;
            LastVisitedWorld = Worlds.World1;
            WorldMeta = new Dictionary<string, WorldMetaSave>();
        }
    }
}
