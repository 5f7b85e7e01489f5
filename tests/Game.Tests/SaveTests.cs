/*
 * Checks that progress and settings survive a restart, and checks the cloud save with its conflict
 * choices. Restart imitates a new process on a data folder: Forget clears PlayerPrefSave's static
 * fields and PlayerPrefs' in-memory values by reflection and destroys the AutoSave and
 * TrophySystem objects, then Program.Start boots the app on that folder. Engine.SetFocus(false)
 * before a restart sends the app to the background, so that its autosave runs. OtherDevice copies
 * only the PlayGames store, so a second folder shares the cloud but none of the local progress.
 * The other test classes reuse NewFolder and Restart.
 */
using System;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Reflection;
using Brimerel.Singleplayer;
using Brimerel.UI;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Saving, autosave, reset and the cloud save with its conflict panel (issue 17).
    [Collection("Engine")]
    public class SaveTests : IDisposable
    {
        internal static string NewFolder()
        {
            // The "N" format gives 32 hex digits without dashes, so each folder name is unique;
            // nothing is created on disk here.
            return Path.Combine(Path.GetTempPath(), "saves-" + Guid.NewGuid().ToString("N"));
        }

        // A new process on a data folder: the save's statics and its persistent objects are gone.
        internal static void Restart(string data)
        {
            // Forget runs first, so no static state from an earlier start in the same process
            // reaches the new one.
            Forget();
            Program.Start(data);
            Program.Frames(2);
            // A player past the level 1-5 dialog tutorials (the tutorial tests start without this).
            PlayerPrefSave.SetValueForCustomTutorialVariable("TutorialFinished", "1");
        }

        // What a process keeps of the save: other tests start with none.
        internal static void Forget()
        {
            // IsLiteral leaves out const fields, which cannot be set; float fields get 0f and
            // every other field gets null.
            foreach (var f in typeof(PlayerPrefSave).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => !f.IsLiteral))
                f.SetValue(null, f.FieldType == typeof(float) ? (object)0f : null);
            // Drops PlayerPrefs' in-memory values, which a real process would lose on exit.
            typeof(PlayerPrefs).GetField("values", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // FindObjectsOfTypeAll also finds inactive and scene-independent objects;
            // DestroyImmediate removes them before a later Start can create new copies.
            foreach (var go in Resources.FindObjectsOfTypeAll<GameObject>().Where(g => g.name == "AutoSaveGameObject" || g.name == "TrophySystem"))
                UnityEngine.Object.DestroyImmediate(go);
        }

        /// <summary>
        /// Runs after each test, so the next test class finds no leftover save state.
        /// </summary>
        public void Dispose() { Forget(); }

        // Another device: a new data folder holding only the same Play Games store.
        internal static string OtherDevice(string data)
        {
            string other = NewFolder();
            Directory.CreateDirectory(Path.Combine(other, "PlayGames"));
            // Only the PlayGames files are copied, so the other device starts with no local
            // levels.
            foreach (var f in Directory.GetFiles(Path.Combine(data, "PlayGames")))
                File.Copy(f, Path.Combine(other, "PlayGames", Path.GetFileName(f)));
            return other;
        }

        static LevelSave Won(string level, int stars, double seconds)
        {
            // InvincibleStar is set when there is more than one star; for example, Won("1-1", 2,
            // 90) is a victory with the invincible star and a Time of "00:01:30".
            return new LevelSave { Name = level, Stars = stars, VictoryStar = true, InvincibleStar = stars > 1, TotalTimeSeconds = seconds, Time = TimeSpan.FromSeconds(seconds).ToString() };
        }

        [Fact]
        public void ProgressIsKeptAcrossARestartAndOnlyImproves()
        {
            string data = NewFolder();
            Restart(data);
            PlayerPrefSave.AddFinishedLevels("1-1", Won("1-1", 2, 90));
            Engine.SetFocus(false);
            Restart(data);
            UnityEngine.SceneManagement.SceneManager.LoadScene("World1");
            Program.Run("seconds 2.5");
            Program.Run("tap object Levels/1-1");
            var panel = Program.Find("UI/LevelPanel").GetComponent<LevelPanel>();
            // 90 seconds appears on the level panel as 01:30.
            Assert.Equal("01:30", panel.besttimeText.text);
            Assert.True(panel.star2.GetBool("Active"));
            // A worse run, 1 star in 70 seconds, leaves the 2 stars in place but still lowers the
            // best time to 70.
            PlayerPrefSave.AddFinishedLevels("1-1", Won("1-1", 1, 70));
            var save = PlayerPrefSave.GetFinishedLevels()["1-1"];
            Assert.Equal(2, save.Stars);
            Assert.Equal(70, save.TotalTimeSeconds);
        }

        static string Shown(string path)
        {
            return Program.Find("UI/ConflictPanel/Window/" + path).GetComponent<Text>().text;
        }

        [Fact]
        public void CloudSaveIsCommittedAndAnotherDeviceTakesItFromTheConflictPanel()
        {
            string a = NewFolder();
            Restart(a);
            // With cloud save on, finishing a level writes save_Save1 into the PlayGames store,
            // and that file holds the level's key.
            PlayerPrefSave.SetIsCloudSaved(true);
            PlayerPrefSave.AddFinishedLevels("1-1", Won("1-1", 3, 60));
            Assert.Contains("\"1-1\"", File.ReadAllText(Path.Combine(a, "PlayGames", "save_Save1")));

            Restart(OtherDevice(a));
            PlayerPrefSave.SetIsCloudSaved(true);
            // Turning cloud save on with a differing cloud copy opens the conflict panel: 3 stars
            // and 1 level in the cloud, 0 levels locally.
            Assert.Equal("3", Shown("CloudSave/Stars"));
            Assert.Equal("1", Shown("CloudSave/Levels"));
            Assert.Equal("0", Shown("CurrentSave/Levels"));
            // Keeping the cloud copy closes the window and makes it the current save.
            Program.Run("click UI/ConflictPanel/Window/CloudSave/Keep");
            Assert.False(Program.Find("UI/ConflictPanel/Window").activeSelf);
            Assert.Equal(3, PlayerPrefSave.GetCurrentStars());
            Assert.True(PlayerPrefSave.GetFinishedLevels().ContainsKey("1-1"));
        }

        [Fact]
        public void KeepingTheLocalSaveOverwritesTheCloudSave()
        {
            string a = NewFolder();
            Restart(a);
            PlayerPrefSave.SetIsCloudSaved(true);
            PlayerPrefSave.AddFinishedLevels("1-1", Won("1-1", 1, 60));
            string b = OtherDevice(a);
            Restart(b);
            PlayerPrefSave.AddFinishedLevels("1-2", Won("1-2", 2, 50));
            PlayerPrefSave.AddFinishedLevels("1-3", Won("1-3", 2, 50));
            PlayerPrefSave.SetIsCloudSaved(true);
            // The cloud copy holds 1 star, and the local one holds 4 from two 2-star levels.
            Assert.Equal("1", Shown("CloudSave/Stars"));
            Assert.Equal("4", Shown("CurrentSave/Stars"));
            Program.Run("click UI/ConflictPanel/Window/CurrentSave/Keep");
            Assert.Equal(2, PlayerPrefSave.GetFinishedLevels().Count);
            // Losing focus saves, so the cloud file now holds the kept local levels and no longer
            // holds 1-1.
            Engine.SetFocus(false);
            string cloud = File.ReadAllText(Path.Combine(b, "PlayGames", "save_Save1"));
            Assert.Contains("\"1-3\"", cloud);
            Assert.DoesNotContain("\"1-1\"", cloud);
        }

        // The same save lineage: the cloud copy wins with more levels, or as many levels and more stars.
        [Fact]
        public void MergeOfTheSameSaveKeepsTheCopyWithMoreProgress()
        {
            Restart(NewFolder());
            PlayerPrefSave.AddFinishedLevels("1-1", Won("1-1", 1, 60));
            var local = PlayerPrefSave.GetFinishedLevels();
            // The private currentSaveGame field supplies the UniqueID that marks the cloud copies
            // below as the same lineage.
            string id = ((SaveModel)typeof(PlayerPrefSave).GetField("currentSaveGame", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).UniqueID;
            // Builds cloud bytes as JSON of a SaveModel with levels 1-1 through 1-n, each worth 1
            // star.
            byte[] Cloud(int levels, int stars)
            {
                var m = new SaveModel { UniqueID = id, CurrentStars = stars };
                for (int i = 1; i <= levels; i++)
                    m.FinishedLevels.Add("1-" + i, Won("1-" + i, 1, 60));
                return System.Text.Encoding.UTF8.GetBytes(Brimerel.Utility.JsonSerialization.Serialize(m));
            }
            PlayerPrefSave.MergeCloudAndLocalSave(Cloud(1, 1), "Save1");
            // Equal levels and stars (1 and 1) keep the local copy, down to the same dictionary
            // instance.
            Assert.Same(local, PlayerPrefSave.GetFinishedLevels());
            // Same level count but 3 stars against 1, so the cloud copy wins.
            PlayerPrefSave.MergeCloudAndLocalSave(Cloud(1, 3), "Save1");
            Assert.Equal(3, PlayerPrefSave.GetCurrentStars());
            // 2 levels against 1 wins even though 2 stars are fewer than 3.
            PlayerPrefSave.MergeCloudAndLocalSave(Cloud(2, 2), "Save1");
            Assert.Equal(2, PlayerPrefSave.GetFinishedLevels().Count);
            // Empty cloud bytes leave the save as it was.
            PlayerPrefSave.MergeCloudAndLocalSave(new byte[0], "Save1");
            Assert.Equal(2, PlayerPrefSave.GetFinishedLevels().Count);
        }

        [Fact]
        public void ResetEmptiesTheSlotAndKeepsTheSettings()
        {
            string data = NewFolder();
            Restart(data);
            PlayerPrefSave.SetMusic(0.25f);
            PlayerPrefSave.AddFinishedLevels("1-1", Won("1-1", 2, 60));
            // The reset clears levels and stars, while the music setting of 0.25 survives the save
            // and the restart.
            PlayerPrefSave.ResetSaveFile();
            Engine.SetFocus(false);
            Restart(data);
            Assert.Empty(PlayerPrefSave.GetFinishedLevels());
            Assert.Equal(0, PlayerPrefSave.GetCurrentStars());
            Assert.Equal(0.25f, PlayerPrefSave.GetMusic());
        }
    }
}
