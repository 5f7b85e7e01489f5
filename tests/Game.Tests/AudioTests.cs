/*
 * Each test builds a scene with a setup callback, spawns an audio controller prefab and advances
 * game time through `Program` commands. It then checks which `AudioSource`s play and at what
 * volume. The level, overworld map, boss and button-sound controllers are covered. Tests in the
 * "Engine" collection run one at a time, which the shared engine and the static fields of
 * `Brimerel.Audio` need. The test that sets those static fields puts them back in a `finally`
 * block so later tests start from their resting values.
 */
using Brimerel.AudioScripts;
using Brimerel.GenerationScripts;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Music and sound follow the game (issue 20).
    [Collection("Engine")]
    public class AudioTests : GameRun
    {
        /// <summary>
        /// Clones the prefab and returns its component of type `T`; the cast is needed because this
        /// `Instantiate` overload returns an `Object`.
        /// </summary>
        static T Spawn<T>(GameObject prefab) where T : Component
        {
            return ((GameObject)Object.Instantiate(prefab)).GetComponent<T>();
        }

        static FieldGeneration Fields()
        {
            // The component is disabled at once, so its per-frame code does not run, and the grid
            // exists only through the explicit `generateFields(3, 3)` call below.
            var generation = new GameObject("Generation").AddComponent<FieldGeneration>();
            generation.enabled = false;
            // Each field of the grid is cloned from a prefab that holds just a `Field` component.
            generation.Gamefield.Prefab_Field = Engine.Prefab(new GameObject("Field", typeof(Field)));
            generation.FieldParent = new GameObject("Fields");
            generation.generateFields(3, 3);
            return generation;
        }

        [Fact]
        public void CastleClickPlaysTheFanfareAndCrossfadesIntoTheVariants()
        {
            PlayLevel();
            var music = AudioController.main;
            // Before the castle click only the intro loop is playing.
            Assert.True(music.introLoop.isPlaying);
            // Tapping the castle's click trigger starts the game; three seconds are enough for the
            // crossfade to end with the intro at 0 and the first variant between 0.05 and 0.2.
            Program.Run("tap object StartGame(Clone)/ClickTrigger(Clone)");
            Program.Run("seconds 3");
            Assert.Contains("Fanfare [AudioSource: Fanfare playing 1.00]", Program.Dump());
            Assert.Equal(0, music.introLoop.volume);
            Assert.True(music.musicVariants[0].isPlaying);
            Assert.InRange(music.musicVariants[0].volume, 0.05f, 0.2f);
        }

        [Fact]
        public void MapMusicFollowsTheCamera()
        {
            // The empty scene is loaded first, and World1 is then loaded directly; one second
            // gives the overworld controller time to set its `main`.
            Load("Empty", () => { });
            SceneManager.LoadScene("World1");
            Program.Run("seconds 1");
            var music = OverworldAudioController.main;
            var map = Object.FindObjectOfType<OverworldController>().transform;
            // At x = -30 the first of the three variants ends at full volume and the others at 0;
            // at x = 300 the third (index 2) takes over.
            map.position = new Vector3(-30, 0, 0);
            Program.Run("seconds 6");
            Assert.Equal(new[] { 1f, 0f, 0f }, System.Array.ConvertAll(music.musicVariants, v => v.volume));
            map.position = new Vector3(300, 0, 0);
            Program.Run("seconds 6");
            Assert.Equal(2, music.currentVariant);
            Assert.Equal(new[] { 0f, 0f, 1f }, System.Array.ConvertAll(music.musicVariants, v => v.volume));
        }

        [Fact]
        public void LevelMusicPlaysIntroFanfareVariantsAssaultAndVictory()
        {
            FieldGeneration generation = null;
            GameObject prefab = null;
            // The setup callback runs while the scene is being loaded, and the locals are captured
            // by the closure for use afterwards.
            Load("LevelAudioTest", () => { generation = Fields(); prefab = Scenes.LevelAudioPrefab(); });
            var music = Spawn<AudioController>(prefab);
            Program.Run("seconds 1");
            Assert.True(music.introLoop.isPlaying);
            // The variants stay silent until `StartGame` is called.
            Assert.False(music.musicVariants[0].isPlaying);

            music.StartGame();
            Program.Frames(1);
            Assert.True(music.fanfare.isPlaying);
            Program.Run("seconds 10");
            Assert.Equal(0, music.introLoop.volume);
            Assert.True(music.musicVariants[1].isPlaying);
            Assert.Equal(1, music.currentVariant);

            // Adds 20 null entries to the centre field of the 3 by 3 grid; within one second the
            // chosen variant must rise from 1 to 2.
            for (int i = 0; i < 20; i++)
                generation.GetFields()[1, 1].UnitsOnField.Add(null);
            Program.Run("seconds 1");
            Assert.Equal(2, music.currentVariant);

            // The assault intro starts one frame after `SetEnemyAssault`.
            music.SetEnemyAssault();
            Program.Frames(1);
            Assert.True(music.enemyAssaultIntro.isPlaying);

            // `underAttack` is cleared and `victory` set, so the victory song starts on the next
            // frame; by 1.1 seconds every variant is at volume 0.
            music.underAttack = 0;
            music.victory = true;
            Program.Frames(1);
            Assert.True(music.victorySong.isPlaying);
            Program.Run("seconds 1.1");
            Assert.All(music.musicVariants, v => Assert.Equal(0, v.volume));
        }

        [Fact]
        public void BossMusicPlaysIntroInterludeAndFadesOverTheEndingTime()
        {
            GameObject prefab = null;
            Load("BossAudioTest", () => prefab = Scenes.BossAudioPrefab());
            var music = Spawn<BossAudioController>(prefab);
            Program.Run("seconds 1");
            Assert.True(music.preGame.isPlaying);

            music.StartGame();
            // After 10.5 seconds the first variant is at full volume, and four seconds later the
            // boss intro has stopped.
            Program.Run("seconds 10.5");
            Assert.Equal(0, music.currentVariant);
            Assert.Equal(1, music.musicVariants[0].volume);
            Program.Run("seconds 4");
            Assert.False(music.intro.isPlaying);

            // Nine seconds after `StartInterlude` the second variant plays; 3.5 seconds later it
            // reaches volume 1.
            music.StartInterlude();
            Program.Run("seconds 9");
            Assert.Equal(1, music.currentVariant);
            Assert.True(music.musicVariants[1].isPlaying);
            Program.Run("seconds 3.5");
            Assert.Equal(1, music.musicVariants[1].volume);

            music.victory = true;
            // Half a second after `victory` is set, the victory song plays and the second variant
            // has dropped into the 0.4 to 0.6 range.
            Program.Run("seconds 0.5");
            Assert.True(music.victorySong.isPlaying);
            Assert.InRange(music.musicVariants[1].volume, 0.4f, 0.6f);
        }

        // With the music below full volume, the pre-game track still stops once the first variant
        // is up, and stays off after the intro.
        [Fact]
        public void BossPreGameStopsAtAMusicVolumeBelowOne()
        {
            GameObject prefab = null;
            Load("BossAudioTest", () => prefab = Scenes.BossAudioPrefab());
            var music = Spawn<BossAudioController>(prefab);
            // Set before the first second passes, so the first variant tops out at 0.5 instead of
            // 1.
            music.musicVolume = 0.5f;
            Program.Run("seconds 1");
            music.StartGame();
            Program.Run("seconds 16");
            Assert.False(music.intro.isPlaying);
            Assert.Equal(0.5f, music.musicVariants[0].volume);
            Assert.False(music.preGame.isPlaying);
        }

        // Once the match is won, the level and boss music still fade the cutscene track, and the
        // boss music still clears its one-frame start flags.
        [Fact]
        public void CutsceneMusicFadesAfterVictory()
        {
            GameObject level = null, boss = null;
            // Both controllers share one scene, together with a 3 by 3 field grid.
            Load("EndingAudioTest", () => { Fields(); level = Scenes.LevelAudioPrefab(); boss = Scenes.BossAudioPrefab(); });
            var levelMusic = Spawn<AudioController>(level);
            var bossMusic = Spawn<BossAudioController>(boss);
            Program.Run("seconds 1");
            levelMusic.victory = bossMusic.victory = true;
            // These are static, so the `finally` block below must reset them, or they would carry
            // over into later tests.
            Brimerel.Audio.cutsceneVolumeTarget = true;
            Brimerel.Audio.cutsceneVolumeTime = 1;
            try
            {
                // Half of the one-second cutscene fade leaves both cutscene tracks between 0.4 and
                // 0.6.
                Program.Run("seconds 0.5");
                bossMusic.StartInterlude();
                Program.Frames(1);
                Assert.InRange(levelMusic.cutsceneMusic.volume, 0.4f, 0.6f);
                Assert.InRange(bossMusic.cutsceneMusic.volume, 0.4f, 0.6f);
                // `interludeStarts` must be back to false one frame after `StartInterlude`, even
                // after victory.
                Assert.False(bossMusic.interludeStarts);
            }
            finally
            {
                Brimerel.Audio.cutsceneVolumeTarget = false;
                Brimerel.Audio.cutsceneVolumeTime = 0;
            }
        }

        // The pause snapshot setter is the first to look for the mixer (as in a new process).
        [Fact]
        public void PauseThatFindsTheMixerFirstTransitions()
        {
            Load("BossAudioTest", () => Spawn<BossAudioController>(Scenes.BossAudioPrefab()));
            // Clears the private static mixer and both snapshots by reflection, so the
            // `PauseSnapshot` setter has to look them up itself.
            typeof(Brimerel.Audio).GetField("mixer", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Brimerel.Audio.snapshotPause = Brimerel.Audio.snapshotDefault = null;
            Brimerel.Audio.PauseSnapshot = true;
            // Setting `PauseSnapshot` to true switches the mixer to the "Pause" snapshot, and
            // false switches it back to "Default".
            Assert.Equal("Pause", Scenes.Mixer().currentSnapshot.name);
            Brimerel.Audio.PauseSnapshot = false;
            Assert.Equal("Default", Scenes.Mixer().currentSnapshot.name);
        }

        [Fact]
        public void ButtonSoundPlaysOncePerDebounce()
        {
            Button button = null;
            GameObject prefab = null;
            Load("SfxTest", () =>
            {
                prefab = Scenes.SfxAudioPrefab();
                Scenes.EventSystem();
                button = Scenes.Button("Button", Scenes.Canvas("Canvas").transform);
                Scenes.ButtonSound(button);
            });
            Spawn<ownSfxAudioController>(prefab);
            // 0.3 seconds let the controller set `main`; its sources are collected before the two
            // quick clicks, and only one of them may be playing afterwards.
            Program.Run("seconds 0.3");
            var clicks = ownSfxAudioController.main.GetComponentsInChildren<AudioSource>();
            Program.Run("click Canvas/Button");
            Program.Run("click Canvas/Button");
            Assert.Single(clicks, s => s.isPlaying);
        }
    }
}
