/*
 * Drives the game through Program's text commands (clicks, dropdowns, keys, taps, frames and
 * seconds) and then checks engine, scene and save state. Menu opens the main menu on a fresh data
 * folder for the debug-menu test. The camera and scene-effect tests load level 1-1 through
 * SaveTests.Restart and wait nine seconds for the play scene first. The two LevelCsv tests point
 * the static Engine.ResourcesFolder at a temporary folder holding one CSV and restore it in
 * finally. Dispose resets saves and the splash flag, so the next test in the shared "Engine"
 * collection starts clean.
 */
using System.IO;
using System.Linq;
using Brimerel;
using Brimerel.CameraScripts;
using Brimerel.GooglePlay;
using Brimerel.UI;
using Brimerel.UnitScripts;
using Brimerel.Singleplayer;
using Brimerel.SplashScreen;
using Brimerel.Utility;
using Player;
using UnityEngine;
using Xunit;
using Path = System.IO.Path;

namespace Game.Tests
{
    // Debug menu, camera debug keys, level CSV and scene effects (issue 22).
    [Collection("Engine")]
    public class DebugTests : System.IDisposable
    {
        /// <summary>
        /// xUnit calls this after each test. It undoes the static splash flag that Menu sets,
        /// because statics outlive the test instance.
        /// </summary>
        public void Dispose() { SaveTests.Forget(); SplashScreenController.alreadyStarted = false; }

        /// <summary>
        /// Clears saved state through SaveTests.Forget, then writes a prefs file with FirstStart at
        /// 1 and marks the splash as already started. Program.Start on this folder therefore lands
        /// on the main menu instead of the first-start flow.
        /// </summary>
        static void Menu()
        {
            SaveTests.Forget();
            // The GUID gives every call its own folder, so no prefs file from another test or run
            // is read.
            string data = Path.Combine(Path.GetTempPath(), "debug-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"FirstStart\": 1}");
            SplashScreenController.alreadyStarted = true;
            Program.Start(data);
            // Two frames let the scene's start-up code run before the test clicks anything.
            Program.Run("frames 2");
        }

        /// <summary>
        /// The quality dropdown's index 1 must read "High" both in QualitySettings and in the label
        /// that Program.Dump prints. AddAllLevels and AddAllAchievements must then finish and
        /// unlock every level and world of worlds 1 to 3 and every achievement in the trophy
        /// collection.
        /// </summary>
        [Fact]
        public void DebugMenuSetsQualityAddsAllLevelsAndResetsToAFirstStart()
        {
            Menu();
            Program.Run("click UI/MainMenu/MainScreen/Buttons/Debug");
            Program.Run("dropdown UI/MainMenu/DebugMenu/Quality 1");
            Assert.Equal("High", QualitySettings.names[QualitySettings.GetQualityLevel()]);
            Assert.Contains("Label [Text: \"High\"]", Program.Dump());
            Program.Run("click UI/MainMenu/DebugMenu/AddAllLevels");
            Program.Run("click UI/MainMenu/DebugMenu/AddAllAchievements");
            // The expected counts come from the world assets themselves. For example, three worlds
            // of 6 levels each would require 18 finished levels.
            var worlds = Enumerable.Range(1, 3).Select(w => Resources.Load<WorldAsset>("Worlds/World" + w)).ToList();
            Assert.Equal(worlds.Sum(w => w.Levels.Count), PlayerPrefSave.GetFinishedLevels().Count);
            Assert.All(worlds, w => Assert.Equal(w.Levels.Count, PlayerPrefSave.GetUnlockLevelCountOfWorld(w)));
            Assert.All(worlds, w => Assert.True(w.GetMeta().worldAlreadyUnlocked));
            Assert.All(TrophySystem.Main.Collection.Achievements, a => Assert.True(PlayerPrefSave.AchievmentAlreadyUnlocked(a.Trophy.achievmentID)));

            // ResetAll must clear the FirstStart flag that Menu set to 1, as well as the finished
            // levels and achievements.
            Program.Run("click UI/MainMenu/DebugMenu/ResetAchievements");
            Program.Run("click UI/MainMenu/DebugMenu/ResetAll");
            Assert.Equal(0, PlayerPrefs.GetInt(SplashScreenController.FirstStartKey));
            Assert.Empty(PlayerPrefSave.GetFinishedLevels());
            Assert.DoesNotContain(TrophySystem.Main.Collection.Achievements, a => PlayerPrefSave.AchievmentAlreadyUnlocked(a.Trophy.achievmentID));
        }

        // 3x2 grid, world 2, two skills, a star, two bases (one with a unit cap), a mountain, boss World2.
        const string Level = "3;\r\n2;\r\n1;\r\n\"0|5,3\";\r\n0,1;\"4,1,0,0,1,2\";2;\r\n\"4,3,1,1,0,0,5\";0;1;\r\n1;\r\n2;\r\n";

        /// <summary>
        /// Plays level 1-1, taps field 1,5 so a unit exists, then presses the debug keys U, G, Z, D
        /// and F. Together they must hide both collection panels, raise maxZoom to 100 and set the
        /// camera moving by itself.
        /// </summary>
        [Fact]
        public void CameraKeysActOnARunningLevelAndTheRecorderWritesAFilePerFrame()
        {
            SaveTests.Restart(Path.Combine(Path.GetTempPath(), "debug-" + System.Guid.NewGuid().ToString("N")));
            Program.Run("level Levels/World1/1-1");
            // Nine seconds cover loading into the play scene, which the next line checks.
            Program.Run("seconds 9");
            Assert.Equal(Scenes.PlaySceneName, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Program.Run("tap field 1 5");
            Program.Run("seconds 2");
            // At least one unit must exist, because the follow camera pressed with C needs
            // something to follow.
            Assert.NotEmpty(Unit.UnitList);
            foreach (string key in new[] { "U", "G", "Z", "D", "F" })
                Program.Run("key " + key);
            Assert.False(CollectionUI.main.gameObject.activeSelf);
            Assert.False(CollectionGUI.main.gameObject.activeSelf);
            Assert.Equal(100, PlayerController.main.maxZoom);
            Vector3 view = Camera.main.transform.position;
            // The position is compared one second later, since the camera moves over frames rather
            // than at the key press.
            Program.Run("seconds 1");
            Assert.NotEqual(view, Camera.main.transform.position);

            // Keeps a reference to the original camera before C is pressed, so the listener and
            // recorder checks still use it after the follow camera takes over.
            Camera main = Camera.main;
            Program.Run("key C");
            var follow = GameObject.Find("FollowCamera(Clone)").GetComponent<Camera>();
            Assert.True(follow.enabled && follow.GetComponent<AudioListener>().enabled);
            // Exactly one audio listener should be active: the follow camera's is on and the main
            // camera's child listener is off.
            Assert.False(main.GetComponentInChildren<AudioListener>().enabled);
            // 10 ahead and 5 above the followed unit.
            Assert.Contains(Unit.UnitList, u => Mathf.Abs((follow.transform.position - u.transform.position).magnitude - Mathf.Sqrt(125)) < 0.5f);

            // Points the main camera's RenderCamera at a new folder and enables it. Three frames
            // must then produce exactly three screenshot_*.png files, one per frame.
            var render = main.GetComponent<RenderCamera>();
            render.folder = Path.Combine(Path.GetTempPath(), "shots-" + System.Guid.NewGuid().ToString("N"));
            render.enabled = true;
            Program.Run("frames 3");
            // A captureFramerate of 0 returns Unity to normal real-time stepping, so the tests
            // that follow do not run at a fixed capture rate.
            Time.captureFramerate = 0;
            Assert.Equal(3, Directory.GetFiles(render.folder, "screenshot_*.png").Length);
        }

        /// <summary>
        /// Records six values from the background and the time of day, runs 300 frames and requires
        /// every one of them to have changed. It then checks the objects that must face the camera.
        /// </summary>
        [Fact]
        public void SceneEffectsRunAFewHundredFramesAndMoveTheirValues()
        {
            SaveTests.Restart(Path.Combine(Path.GetTempPath(), "debug-" + System.Guid.NewGuid().ToString("N")));
            Program.Run("level Levels/World1/1-1");
            Program.Run("seconds 9");
            Transform rock = GameObject.Find("Background/Rock").transform, ring = GameObject.Find("Background/Ring").transform;
            Transform sign = GameObject.Find("Background/Sign").transform, flag = GameObject.Find("Background/Flag").transform;
            Material glow = GameObject.Find("Background/Glow").GetComponent<MeshRenderer>().material;
            // Boxing the values into object[] lets one loop compare mixed types through each
            // value's own Equals.
            var state = new object[] { rock.position, rock.rotation, ring.rotation, glow.GetColor("_Color"), TimeOfDay.daytime, Object.FindObjectOfType<TimeOfDay>().sun.transform.rotation };
            Program.Run("frames 300");
            var after = new object[] { rock.position, rock.rotation, ring.rotation, glow.GetColor("_Color"), TimeOfDay.daytime, Object.FindObjectOfType<TimeOfDay>().sun.transform.rotation };
            for (int i = 0; i < state.Length; i++)
                Assert.NotEqual(state[i], after[i]);
            // The sign must use exactly the billboard rotation that looks back along the camera's
            // view. The flag's forward must point toward the camera, which means a positive dot
            // product.
            Assert.Equal(Quaternion.LookRotation(-Camera.main.transform.forward, Vector3.up), sign.rotation);
            Assert.True(Vector3.Dot(flag.forward, Camera.main.transform.position - flag.position) > 0);
            Assert.True(GameObject.Find("Background/Clouds").GetComponent<SetCloudHightmap>().textureSet);
            // The effect light must have left plain white after the frames ran.
            Assert.NotEqual(Color.white, GameObject.Find("Background/EffectLight").GetComponent<Light>().color);

            // The audio demo: the sampler key plays its clip, the fly camera moves and the spawner fills up.
            Program.Run("scene demos");
            // Right after the scene command returns, the music source's playback position must lie
            // between 1.5 and 1.6 seconds.
            Assert.InRange(GameObject.Find("Music").GetComponent<AudioSource>().time, 1.5f, 1.6f);
            Program.Run("key Space");
            Assert.True(GameObject.Find("Sampler").GetComponent<AudioSource>().isPlaying);
            Vector3 at = Camera.main.transform.position;
            Program.Run("axis Vertical 1");
            // The axis goes back to 0 straight after one run, so the camera stops and later frames
            // do not keep moving it.
            Input.SetAxis("Vertical", 0);
            Assert.NotEqual(at, Camera.main.transform.position);
            Program.Run("frames 60");
            // One sphere collider is left out of the count. The remaining 50 must have been
            // spawned within the 60 frames.
            Assert.Equal(50, Object.FindObjectsOfType(typeof(SphereCollider)).Length - 1);
        }

        // A still ring in total-time mode with world off, under a turned parent, keeps its place in
        // the parent.
        [Fact]
        public void RotateByTotalTimeInLocalSpaceKeepsItsStartInTheParent()
        {
            var parent = new GameObject("Parent");
            // A 90° turn about y makes the parent's rotation differ from identity, so a ring that
            // drifted from its start in the parent would show.
            parent.transform.rotation = Quaternion.Euler(0, 90, 0);
            var ring = new GameObject("Ring").AddComponent<Rotate>();
            // With worldPositionStays false the ring keeps its identity local rotation, so at the
            // start its world rotation equals the parent's.
            ring.transform.SetParent(parent.transform, false);
            ring.totalTime = true;
            ring.world = ring.lockPosition = false;
            Program.Frames(2);
            // Unity's Quaternion == compares with a small tolerance on the dot product, so tiny
            // float error still passes.
            Assert.True(parent.transform.rotation == ring.transform.rotation);
            // Destroying the parent also destroys the child ring.
            Object.Destroy(parent);
        }

        [Fact]
        public void LevelCsvReadsAndWritesBackTheSameText()
        {
            // ResourcesFolder is static and read by other code, so the old value is saved here and
            // restored in finally even if an assertion fails.
            string old = Engine.ResourcesFolder;
            Engine.ResourcesFolder = Path.Combine(Path.GetTempPath(), "levelcsv" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Engine.ResourcesFolder, "LevelData"));
            File.WriteAllText(Path.Combine(Engine.ResourcesFolder, "LevelData", "Example.csv"), Level);
            try
            {
                // LevelCsv("Example") reads LevelData/Example.csv under the resources folder
                // written above.
                var level = new LevelCsv("Example");
                // The round trip must reproduce the text exactly, including the \r\n line ends and
                // the trailing semicolons.
                Assert.Equal(Level, level.ToString());
                Assert.Equal(3, level.N);
                Assert.Equal(Brimerel.Enumerations.Worlds.World2, level.World);
                Assert.Equal(2, level.Skills.Length);
                Assert.Equal(5f, level.Skills[0].Duration);
                Assert.True(level.Field[2, 1].HasCollectAbleStar);
                Assert.Equal(4, level.Field[1, 1].Type);
                Assert.Equal(Brimerel.Settings.BaseType.Tent, level.Field[1, 1].BaseType);
                Assert.Equal(5, level.Field[2, 0].MaxUnitCount);
                Assert.True(level.isBossLevel);
                Assert.Equal(Brimerel.Settings.BossType.World2, level.BossType);
            }
            finally
            {
                Engine.ResourcesFolder = old;
            }
        }

        // A fractional skill duration is written and read with a point on a machine whose culture
        // writes a comma.
        [Fact]
        public void LevelCsvKeepsAFractionalSkillDurationUnderACommaCulture()
        {
            // Saves the current culture, because CurrentCulture is process-wide and later tests
            // must get it back.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            string old = Engine.ResourcesFolder;
            Engine.ResourcesFolder = Path.Combine(Path.GetTempPath(), "levelcsv" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Engine.ResourcesFolder, "LevelData"));
            // Changes only the first skill's entry from "0|5,3" to "0|2.5,1", so the duration
            // becomes 2.5 instead of 5.
            string text = Level.Replace("\"0|5,3\"", "\"0|2.5,1\"");
            File.WriteAllText(Path.Combine(Engine.ResourcesFolder, "LevelData", "Example.csv"), text);
            try
            {
                // de-DE writes decimals with a comma, and the comma also separates values in this
                // format. The reader and writer must therefore use a point, or 2.5 would not
                // survive the round trip.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                var level = new LevelCsv("Example");
                Assert.Equal(2.5f, level.Skills[0].Duration);
                Assert.Equal(text, level.ToString());
            }
            finally
            {
                // Restores both statics, even when an assertion above fails.
                System.Globalization.CultureInfo.CurrentCulture = culture;
                Engine.ResourcesFolder = old;
            }
        }
    }
}
