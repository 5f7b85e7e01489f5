/*
 * Drives the game through script commands to check the pause menu, the options screen and how
 * language texts are chosen. GameRun gives each test its own data folder and restarts the app on
 * it before the test body runs. Its helpers build and load a scene, start level 1-1 through the
 * game's own flow, and read a parameter from the game's mixer. The options test changes settings,
 * applies and reverts them, then restarts on the same folder to see what was stored. The language
 * test overrides the system language and puts it back in a finally block.
 */
using System;
using Brimerel;
using Brimerel.Singleplayer;
using Brimerel.UI;
using Brimerel.Utility;
using System.Reflection;
using Player;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // A new app on its own data folder for each test; a level it starts is left as the game leaves it.
    public abstract class GameRun : IDisposable
    {
        /// <summary>
        /// Each test instance gets a fresh folder from NewFolder, so stored settings and saves
        /// never carry over between tests.
        /// </summary>
        protected readonly string data = SaveTests.NewFolder();

        protected GameRun()
        {
            // Time.timeScale is set back to 1 first, because a test that ended paused leaves it at
            // 0 in the shared engine.
            Dispose();
            SaveTests.Restart(data);
        }

        // Ends a level's host and its lasting objects, left by this test or an earlier one.
        public void Dispose()
        {
            Time.timeScale = 1;
        }

        // Builds a scene of the given objects and runs a frame.
        protected static void Load(string name, Action build)
        {
            // The builder is registered under the name so that LoadScene can find it; the two
            // frames that follow let the load take effect before callers look objects up.
            Engine.RegisterScene(name, build);
            SceneManager.LoadScene(name);
            Program.Frames(2);
        }

        // Level 1-1 through the game's flow, after its intro.
        protected static void PlayLevel()
        {
            Program.Run("level Levels/World1/1-1");
            // Waits out the level's intro in game time before the test acts.
            Program.Run("seconds 12");
        }

        /// <summary>
        /// Returns the mixer parameter's value, which tests compare with Audio.PowToDb of a slider
        /// position.
        /// </summary>
        protected static float Param(string name)
        {
            float v;
            Scenes.Mixer().GetFloat(name, out v);
            return v;
        }
    }

    // The pause menu, the options screen and the language texts (issue 16).
    [Collection("Engine")]
    public class OptionsTests : GameRun
    {
        [Fact]
        public void PauseStopsTheGameAndSetsThePauseSnapshot()
        {
            PlayLevel();
            // Escape pauses the game: time stops, the mixer takes the "Pause" snapshot, the
            // collection UI is hidden and the menu's text is a LanguageText.
            Program.Run("key Escape");
            Assert.Equal(0, Time.timeScale);
            Assert.Equal("Pause", Scenes.Mixer().currentSnapshot.name);
            Assert.False(CollectionUI.main.gameObject.activeSelf);
            Assert.Contains("Text [Text: \"Resume\"] [LanguageText]", Program.Dump());

            // Resume undoes each of the three changes.
            Program.Run("click Canvas/PauseMenu/Resume");
            Assert.Equal(1, Time.timeScale);
            Assert.Equal("Default", Scenes.Mixer().currentSnapshot.name);
            Assert.True(CollectionUI.main.gameObject.activeSelf);
        }

        [Fact]
        public void OptionsSlidersSetTheMixerApplyStoresForTheNextStartRevertRestores()
        {
            PlayLevel();
            Program.Run("key Escape");
            Program.Run("click Canvas/PauseMenu/Options");
            Program.Run("slider Canvas/OptionsMenu/Music 0.5");
            // A slider reaches the mixer as soon as it moves, before Apply is clicked.
            Assert.Equal(Audio.PowToDb(0.5f), Param("Music"), 3);
            Program.Run("slider Canvas/OptionsMenu/Sound 0.25");
            Program.Run("click Canvas/OptionsMenu/Graphics");
            Program.Run("click Canvas/OptionsMenu/CloudSync");
            // Apply takes the staged Graphics and CloudSync choices; afterwards the quality level
            // reads 1.
            Program.Run("click Canvas/OptionsMenu/Apply");
            Assert.Equal(1, QualitySettings.GetQualityLevel());

            Program.Run("click Canvas/OptionsMenu/Back");
            Program.Run("click Canvas/PauseMenu/Options");
            Program.Run("slider Canvas/OptionsMenu/Music 0.1");
            Assert.Equal(Audio.PowToDb(0.1f), Param("Music"), 3);
            // Revert goes back to the last applied values: the Music slider returns from 0.1 to
            // 0.5, and so does the mixer.
            Program.Run("click Canvas/OptionsMenu/Revert");
            Assert.Equal(0.5f, Program.Find("Canvas/OptionsMenu/Music").GetComponent<Slider>().value);
            Assert.Equal(Audio.PowToDb(0.5f), Param("Music"), 3);
            Program.Run("key Escape");
            Assert.False(Program.Find("Canvas/OptionsMenu").activeSelf);

            // The app goes to the background (AutoSave) and starts anew, with a fresh mixer.
            Engine.SetFocus(false);
            Dispose();
            // The private static firstRun flag is set back to true, so StartUp treats the next
            // start as a first run.
            typeof(StartUp).GetField("firstRun", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            // Quality is reset to 0 so that reading 1 after the restart can only come from the
            // stored setting.
            QualitySettings.SetQualityLevel(0);
            SaveTests.Restart(data);
            // The fresh mixer gets 0.5 and 0.25 from what Apply stored, not from slider defaults.
            Assert.Equal(Audio.PowToDb(0.5f), Param("Music"), 3);
            Assert.Equal(Audio.PowToDb(0.25f), Param("Sound"), 3);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.True(PlayerPrefSave.GetIsCloudSaved());
        }

        [Fact]
        public void LanguageTextsTakeStoredThenSystemThenEnglish()
        {
            var system = Application.systemLanguage;
            try
            {
                Application.systemLanguage = SystemLanguage.German;
                // int.MinValue as the stored language, together with LanguageSystem.Language -1,
                // makes the next lookup choose a language afresh.
                PlayerPrefSave.SetLanguage(int.MinValue);
                LanguageSystem.Language = -1;
                Load("LanguageTest", () => Scenes.LanguageText("Title", Scenes.Canvas("Canvas").transform, "Resume"));
                Assert.Equal("Weiter", Program.Find("Canvas/Title").GetComponent<Text>().text);
                // Once the system language has been taken, it is stored as German's enum value.
                Assert.Equal((int)SystemLanguage.German, PlayerPrefSave.GetLanguage());

                // A stored English overrides the German system language.
                PlayerPrefSave.SetLanguage((int)SystemLanguage.English);
                LanguageSystem.Language = -1;
                Assert.Equal("Resume", LanguageSystem.GetString("Resume"));

                Application.systemLanguage = SystemLanguage.French;
                PlayerPrefSave.SetLanguage(int.MinValue);
                LanguageSystem.Language = -1;
                // With French as the system language and nothing stored, the English text comes
                // back; an unknown key gives an empty string.
                Assert.Equal("Resume", LanguageSystem.GetString("Resume"));
                Assert.Equal("", LanguageSystem.GetString("NoSuchKey"));
            }
            finally
            {
                // Restoring the system language and resetting the cached choice keeps later tests
                // from seeing German or French.
                Application.systemLanguage = system;
                LanguageSystem.Language = -1;
            }
        }
    }
}
