/*
 * Starts the game as a new app process would for each test. NewApp creates a data folder, can
 * write a prefs file, and resets the statics the game keeps across scenes, using reflection where
 * they are private. Tests then drive input through Program commands and wait either a fixed number
 * of game seconds or, for web requests, with Until. Results are read from scene objects,
 * PlayerPrefs and the log lines that the constructor's handler collects. Start lets a test write a
 * save before the game boots, and Dispose unhooks the log, stops any host and resets the statics
 * on the current data path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Path = System.IO.Path;
using System.Reflection;
using System.Threading;
using Brimerel;
using Brimerel.Singleplayer;
using Brimerel.SplashScreen;
using Brimerel.UI;
using Brimerel.UI.WorldSelection;
using Brimerel.Utility;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // App start, splash, version check, world selection, level map, ads, push token and tweet
    // (issues 9, 10, 19), run from the start program's first scene.
    [Collection("Engine")]
    public class MenuTests : IDisposable
    {
        /// <summary>
        /// Collects every message Unity logs during the test. Several assertions look for exact
        /// lines such as ad, login and OpenURL messages.
        /// </summary>
        readonly List<string> log = new List<string>();

        /// <summary>
        /// xUnit creates a new instance per test, so each test starts with an empty log and its own
        /// handler.
        /// </summary>
        public MenuTests() { Application.logMessageReceived += Log; }
        // Leaves no level, host, save or map state for the next test.
        public void Dispose()
        {
            Application.logMessageReceived -= Log;
            // The host is stopped only when a server is active, so tests that never hosted skip
            // this.
            if (UnityEngine.Networking.NetworkServer.active)
                UnityEngine.Networking.NetworkManager.singleton.StopHost();
            if (SinglePlayerNetworkManager.main)
                UnityEngine.Object.Destroy(SinglePlayerNetworkManager.main.gameObject);
            // Passing the current data path reuses the existing folder and writes no prefs, so
            // only the statics are reset.
            NewApp(data: Application.persistentDataPath);
            // Clears the map camera position that OverworldController keeps in a static, so the
            // next test's map does not start at a remembered scroll.
            SetStatic(typeof(OverworldController), "cameraPosition", Vector3.zero);
            // Unity carries out Destroy at the end of a frame, so one frame lets the destroyed
            // managers go away.
            Program.Frames(1);
        }
        void Log(string message, string stack, LogType type) { log.Add(message); }

        /// <summary>
        /// Looks up public or non-public static fields. Passing null as the target is how a static
        /// field is set, and a misspelt name throws a NullReferenceException on the lookup result.
        /// </summary>
        static void SetStatic(Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
        }

        // A new data folder and the state of a new app process (what statics the game keeps).
        static string NewApp(bool splash = true, string prefs = null, string data = null)
        {
            data = data ?? Path.Combine(Path.GetTempPath(), "menu-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            if (prefs != null)
                File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), prefs);
            SetStatic(typeof(StartUp), "firstRun", true);
            // splash: false sets alreadyStarted to true, so that start skips the splash screen.
            SplashScreenController.alreadyStarted = !splash;
            // Clears the cached save objects, so no save data from an earlier test remains in
            // memory.
            foreach (string f in new[] { "LocalSave", "currentSaveGame", "allSaveGames" })
                SetStatic(typeof(PlayerPrefSave), f, null);
            WorldController.slide = 0;
            if (LevelManager.main != null)
            {
                UnityEngine.Object.Destroy(LevelManager.main.gameObject);
                LevelManager.main = null;
            }
            return data;
        }

        static GameObject Find(string path) { return Program.Find(path); }

        // Runs frames until the condition holds (web requests take wall-clock time).
        static void Until(Func<bool> condition)
        {
            // Waits at most 300 steps with a 10 ms sleep each, at least about 3 seconds of
            // wall-clock time. If time runs out it returns silently and the next assertion reports
            // the failure.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Engine.Step();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Saved music volume 0.5, sound volume 0.25 and quality 1 must reach the mixer and
        /// QualitySettings on start, and the splash must be showing.
        /// </summary>
        [Fact]
        public void StartAppliesTheSavedSettings()
        {
            // LocalSave is itself JSON stored as a string inside the prefs JSON, so its quotes are
            // escaped twice: once for C# and once for the outer JSON.
            string local = "{\\\"VolumeMusic\\\": 0.5, \\\"VolumeSfx\\\": 0.25, \\\"Quality\\\": 1, \\\"NewLanguage\\\": 10}";
            // Setting quality to 0 first means a quality of 1 afterwards can only come from the
            // save.
            QualitySettings.SetQualityLevel(0);
            Program.Start(NewApp(prefs: "{\"LocalSave\": \"" + local + "\"}"));
            Program.Frames(2);
            float music, sound;
            Scenes.Mixer().GetFloat("Music", out music);
            Scenes.Mixer().GetFloat("Sound", out sound);
            // PowToDb turns the linear volumes into mixer decibels, compared to 3 decimal places.
            Assert.Equal(Audio.PowToDb(0.5f), music, 3);
            Assert.Equal(Audio.PowToDb(0.25f), sound, 3);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Contains("[Answers] login GooglePlay success=True", log);
            Assert.True(Find("UI/SplashScreen").activeSelf);
        }

        /// <summary>
        /// On a first start the Beta notice blocks the start list until OK is pressed; a later
        /// start on the same data shows the main menu instead.
        /// </summary>
        [Fact]
        public void FirstStartPlaysTheStartListAndALaterStartShowsTheMainMenu()
        {
            string data = NewApp();
            Program.Start(data);
            Program.Run("seconds 1.2");
            Assert.True(Find("UI/SplashScreen/Beta").activeSelf);
            // A tap while the Beta notice is open starts nothing: FirstStart stays 0 and no level
            // manager exists.
            Program.Run("tap 960 540");
            Assert.Equal(0, PlayerPrefs.GetInt("FirstStart"));
            Assert.Null(LevelManager.main);

            Program.Run("click UI/SplashScreen/Beta/OK");
            // After OK, the same tap sets FirstStart to 1 and queues the level "Start-1", which
            // loads within 1.1 seconds.
            Program.Run("tap 960 540");
            Assert.Equal(1, PlayerPrefs.GetInt("FirstStart"));
            Assert.Equal("Start-1", LevelManager.main.currentLevelFile.Name);
            Program.Run("seconds 1.1");
            Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);

            // The app quits (the prefs are written) and starts again on the same data.
            PlayerPrefs.Save();
            // Reusing the data folder keeps the prefs just saved, while NewApp resets the statics
            // as a relaunch would.
            Program.Start(NewApp(data: data));
            Program.Run("seconds 1.2");
            Assert.False(Find("UI/SplashScreen/Beta").activeSelf);
            Program.Run("tap 960 540");
            Assert.False(Find("UI/SplashScreen").activeSelf);
            Assert.True(Find("UI/MainMenu").activeSelf);
        }

        // The update notice shows for a newer served version only (0.9.5 is older); its button opens the served address.
        [Fact]
        public void VersionCheckShowsTheUpdateForAHigherVersionOnly()
        {
            // Only the served version 1.0.1 may enable the update button and text; 1.0.0 and 0.9.5
            // must leave both off.
            foreach (string served in new[] { "1.0.0", "0.9.5", "1.0.1" })
            {
                // The folder holds download/Version.txt and is passed as the second argument to
                // Program.Start, which serves it locally over HTTP.
                string versions = Path.Combine(Path.GetTempPath(), "menu-v-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(versions, "download"));
                File.WriteAllText(Path.Combine(versions, "download", "Version.txt"), served);
                log.Clear();
                Program.Start(NewApp(), versions);
                // The request takes wall-clock time, so the test waits until the served version
                // string appears in the log.
                Until(() => log.Contains(served));
                // One more frame lets the check's result reach the UI before it is read.
                Program.Frames(1);
                var check = Find("UI/SplashScreen/VersionCheck").GetComponent<VersionCheck>();
                Assert.Equal(served == "1.0.1", check.VersionButton.enabled);
                Assert.Equal(served == "1.0.1", check.VersionCheckText.enabled);
            }
            // The last loop run served 1.0.1, so the update button is active for this click.
            Program.Run("click UI/SplashScreen/VersionCheck/UpdateButton");
            Assert.Contains("OpenURL: " + VersionCheck.openUrl, log);
            Assert.StartsWith("http://127.0.0.1:", VersionCheck.openUrl);
        }

        // Starts with a save the given action makes first.
        static void Start(string data, Action save)
        {
            // Setting the data path before the action runs makes the save it writes land in this
            // folder, which Program.Start then reads.
            Application.persistentDataPath = data;
            save();
            Program.Start(data);
        }

        /// <summary>
        /// Reads the finished levels, adds or replaces the entry under the level's name, and writes
        /// the whole set back. The victory star is always set, and the hidden star only above one
        /// star, so 2 stars gives both as true.
        /// </summary>
        static void SaveFinished(string level, int stars, string time)
        {
            var finished = PlayerPrefSave.GetFinishedLevels();
            finished[level] = new LevelSave { Name = level, Stars = stars, VictoryStar = true, HiddenStar = stars > 1, Time = time };
            PlayerPrefSave.SetFinishedLevels(finished);
        }

        [Fact]
        public void WorldSelectionEntersAnUnlockedWorldAndOffersTheBuyPanelForALockedOne()
        {
            Start(NewApp(splash: false), () => SaveFinished("1-1", 2, "00:01:05"));
            Program.Frames(2);
            // A save with 1-1 at 2 stars must show 1 of 6 levels and 2 of 18 crystals for world 1.
            Assert.Equal("1/6", Find("UI/MainMenu/MainScreen/World1Statistics/Levels").GetComponent<Text>().text);
            Assert.Equal("2/18", Find("UI/MainMenu/MainScreen/World1Statistics/Crystals").GetComponent<Text>().text);

            // Tapping World2, waiting a second and tapping the centre tries to enter it. World2 is
            // locked, so the buy panel opens instead.
            Program.Run("tap object Worlds/World2");
            Program.Run("seconds 1");
            Program.Run("tap 960 540");
            Assert.True(Find("UI/MainMenu/BuyPanel").activeSelf);
            Program.Run("click UI/MainMenu/BuyPanel/Buy");
            Assert.Contains("Store popup not implemented", log);
            Program.Run("key Escape");
            Assert.False(Find("UI/MainMenu/BuyPanel").activeSelf);
            Assert.True(Find("UI/MainMenu/MainScreen").activeSelf);
            // A tap on a UI element drawn over the world does not open the world.
            UnityEngine.EventSystems.EventSystem.PointerOverUI = true;
            Program.Run("tap 960 540");
            UnityEngine.EventSystems.EventSystem.PointerOverUI = false;
            Assert.False(Find("UI/MainMenu/BuyPanel").activeSelf);

            // World1 is unlocked, so the same tap sequence loads its scene.
            Program.Run("tap object Worlds/World1");
            Program.Run("seconds 1");
            Program.Run("tap 960 540");
            Program.Run("seconds 1.1");
            Assert.Equal("World1", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LevelPanelShowsStarsAndBestTimeAndAnotherTapStartsTheLevels()
        {
            Start(NewApp(splash: false), () => SaveFinished("1-1", 2, "00:01:05"));
            SceneManager.LoadScene("World1");
            // 2.5 seconds let the World1 map and its level transition finish before the level
            // buttons are tapped.
            Program.Run("seconds 2.5");
            Program.Run("tap object Levels/1-1");
            var panel = Find("UI/LevelPanel").GetComponent<LevelPanel>();
            Assert.Equal("1-1", panel.levelNameText.text);
            // The saved time "00:01:05" is shown without its hours, as "01:05".
            Assert.Equal("01:05", panel.besttimeText.text);
            // The two saved stars must light star1 and star3 and leave star2 off.
            Assert.True(panel.star1.GetBool("Active"));
            Assert.False(panel.star2.GetBool("Active"));
            Assert.True(panel.star3.GetBool("Active"));
            // The beaten level's transition ran on the map and spawned the next level unlocked.
            Assert.True(Find("Levels/1-2").GetComponent<OverworldLevelButton>().Meta.levelUnlocked);

            Program.Run("seconds 1");
            // A second tap on the already selected level starts it and names it as the current
            // level file.
            Program.Run("tap object Levels/1-1");
            Assert.Equal("1-1", LevelManager.main.currentLevelFile.Name);
            Program.Run("seconds 1.1");
            Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
        }

        // A slow drag to the map's left end leaves the view there with its half width (size times
        // aspect) inside minX.
        [Fact]
        public void MapDragStopsWithTheViewInsideTheLeftEnd()
        {
            Start(NewApp(splash: false), () => { });
            SceneManager.LoadScene("World1");
            Program.Run("seconds 2.5");
            Program.Run("press 300 700");
            // Twelve drag steps from x 400 to 1500, 100 pixels apart, pull the map toward its left
            // end.
            for (int x = 400; x <= 1500; x += 100)
                Program.Run("drag " + x + " 700");
            // The pause at 1500 and the three seconds after the release let the motion settle
            // before the position is read.
            Program.Run("seconds 0.5");
            Program.Run("release 1500 700");
            Program.Run("seconds 3");
            OverworldController map = OverworldController.main;
            // Expected x is minX plus half the view width. For example, an orthographic size of 5
            // at a 16:9 aspect puts the centre about 8.89 units right of minX; the check uses one
            // decimal place.
            Assert.Equal(map.minX + Camera.main.orthographicSize * Camera.main.aspect, map.transform.position.x, 1);
        }

        // A level that needs more crystals than the save holds shows its lock and does not start.
        [Fact]
        public void ALockedLevelShowsItsLockAndBackReturnsToTheMainMenu()
        {
            Start(NewApp(splash: false), () =>
            {
                // Five levels with one star each are not enough for the boss level.
                for (int i = 1; i <= 5; i++)
                    SaveFinished("1-" + i, 1, "00:00:30");
            });
            SceneManager.LoadScene("World1");
            Program.Run("seconds 2.5");
            Program.Run("tap object Levels/1-Boss");
            var panel = Find("UI/LevelPanel").GetComponent<LevelPanel>();
            Assert.True(panel.lockedPanel.activeSelf);
            // The lock panel must show "x 7" crystals needed.
            Assert.Equal("x 7", panel.crystalsNeededText.text);
            Program.Run("tap object Levels/1-Boss");
            // Tapping the locked boss a second time must not start it: the current level file
            // stays null.
            Assert.Null(LevelManager.main.currentLevelFile);

            Program.Run("click UI/Back");
            Program.Run("seconds 1.1");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        // Beating the boss level unlocks the next world: the map returns to the menu, which plays the unlock.
        [Fact]
        public void BeatingTheBossUnlocksTheNextWorldOnTheMenu()
        {
            Start(NewApp(splash: false), () =>
            {
                // All six world 1 levels, boss included, at 3 stars each.
                foreach (string level in new[] { "1-1", "1-2", "1-3", "1-4", "1-5", "1-Boss" })
                    SaveFinished(level, 3, "00:00:30");
            });
            SceneManager.LoadScene("World1");
            Program.Run("seconds 1.2");
            // Within 1.2 seconds the World1 scene hands back to the main menu.
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            var worlds = WorldController.main.worlds;
            // World 2 is still locked on arrival. The unlock plays during the next 5 seconds,
            // after which it is saved in the world's meta and the menu buttons are back.
            Assert.False(worlds[1].unlocked);
            Program.Run("seconds 5");
            Assert.True(worlds[1].unlocked);
            Assert.True(PlayerPrefSave.GetWorldMeta("World2").worldAlreadyUnlocked);
            Assert.True(Find("UI/MainMenu/MainScreen/Buttons").activeSelf);
        }

        // After a won level the banner shows; Back shows an interstitial and goes on to the map when
        // it closes; a second level end within the cool-down goes on without one, and each refusal
        // answers only its own call.
        [Fact]
        public void InterstitialAfterALevelThenNoneWithinTheCooldown()
        {
            Program.Start(NewApp(splash: false));
            Program.Frames(1);
            PlayerPrefSave.SetValueForCustomTutorialVariable("TutorialFinished", "1");
            // Puts the ad manager's private last video time at −300, so the first level end counts
            // as outside the cool-down.
            typeof(AdvertisementManager).GetField("LastVideoTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AdvertisementManager.Main, -300f);
            SceneManager.LoadScene("World1");
            Program.Run("seconds 2.5");
            Program.Run("tap object Levels/1-1");
            Program.Run("seconds 1");
            // The first tap opens the level panel and the second starts the level. Nine seconds
            // then cover loading, and the tap on field 1,5 places a unit.
            Program.Run("tap object Levels/1-1");
            Program.Run("seconds 9");
            Program.Run("tap field 1 5");
            Program.Run("seconds 1");
            Brimerel.BaseScripts.Base enemy = Brimerel.BaseScripts.Base.BaseList.Find(b => b.Player == 1);
            // Full damage to player 1's base wins the level, and the 8 seconds that follow let the
            // win screen and banner appear.
            enemy.GiveDamage(enemy.MaxHealth, 0);
            Program.Run("seconds 8");
            Assert.Contains(log, m => m.StartsWith("[Ads] banner") && m.EndsWith("shown"));

            Program.Run("click Canvas/WinScreen/VictoryScreen/Buttons/Back");
            Assert.Contains(log, m => m.StartsWith("[Ads] interstitial") && m.EndsWith("shown"));
            // BackToMap stays set while the interstitial is open. Tapping closes the ad, and the
            // map scene then loads.
            Assert.True(LevelManager.main.BackToMap);
            Program.Run("seconds 5");
            Program.Run("tap 960 540");
            Program.Run("seconds 5");
            Assert.Equal("World1", SceneManager.GetActiveScene().name);

            // Each callback adds its played flag here, so the list shows which calls got an
            // answer.
            var closed = new List<bool>();
            // This call falls within the cool-down, so it is refused at once: its callback gets
            // false and "Show Video Failed (Time)" is logged.
            AdvertisementManager.Main.OpenVideoAd(played => closed.Add(played));
            Assert.False(closed[closed.Count - 1]);
            Assert.Contains("Show Video Failed (Time)", log);
            // A second refused call, with its own callback, must leave exactly one entry in the
            // list, so no refusal answers the first call's callback again.
            AdvertisementManager.Main.OpenVideoAd(played => { });
            Assert.Single(closed);
        }

        [Fact]
        public void PushTokenShowsAndTheTweetButtonOpensTheEscapedTweet()
        {
            Program.Start(NewApp(splash: false));
            Program.Frames(2);
            // The push token text must start with "Token: " and be visible in the hierarchy.
            Assert.StartsWith("Token: ", NotificationHandler.Main.TextField.text);
            Assert.True(NotificationHandler.Main.TextField.gameObject.activeInHierarchy);

            // The logged tweet address must carry form-encoded text, with spaces as plus signs and
            // the hash sign as %23.
            Program.Run("click UI/MainMenu/MainScreen/Buttons/Tweet");
            Assert.Contains("OpenURL: http://twitter.com/intent/tweet?text=I+am+playing+Brimerel!+%23brimerel&lang=en", log);
        }
    }
}
