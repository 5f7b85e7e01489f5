/*
 * Tests the multiplayer lobby in host mode and the map generator behind its match. Map runs
 * FieldGeneration's map steps through a small subclass on a minimal skin, in which every object
 * slot holds one empty model, and returns the FieldType grid for a size, player count and seed.
 * The symmetry tests check that grid directly, and the hosted-lobby test compares it with the play
 * scene's map for the lobby's seed. InLobby loads the lobby scene, runs steps against
 * OwnLobbyManager.main, and always stops the host and clears the manager, so no host outlives a
 * test.
 */
using System.IO;
using System.Linq;
using Brimerel;
using Brimerel.BaseScripts;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.LevelScripts;
using Brimerel.NetworkScripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Program = Player.Program;

namespace Game.Tests
{
    // The multiplayer lobby in host mode and the random symmetric map of its match.
    [Collection("Engine")]
    public class LobbyTests
    {
        // FieldGeneration's map steps in the order its multiplayer path runs them.
        class MapGeneration : FieldGeneration
        {
            /// <summary>
            /// Sets the fields the generation steps read (the four-player flag, n, m and the global
            /// seed), then calls the four steps in the multiplayer order. Finally it copies each
            /// field's type into the grid at [n, m].
            /// </summary>
            public FieldType[,] Generate(int size, bool fourPlayers, int seed)
            {
                over2Player = fourPlayers;
                n = m = size;
                // Reseeding on every call makes two calls with one seed build equal maps.
                UnityEngine.Random.seed = seed;
                generateFields(size, size);
                generateSpecialFields();
                generateMountains();
                generateWallFields();
                var types = new FieldType[size, size];
                foreach (Field f in Fields)
                    types[f.n, f.m] = f.GetFieldType();
                return types;
            }
        }

        static FieldType[,] Map(int size, bool fourPlayers, int seed)
        {
            // One model with weight 1 serves every slot, so each pick of an object is the same
            // empty prefab and only the field types carry information.
            var model = new LevelSkin.FieldObjectModel { Weight = 1, NormalPrefab = Engine.Prefab(new GameObject("Model")) };
            var skin = new LevelSkin();
            var models = new[] { model };
            skin.Field_Objects = new LevelSkin.FieldObject { Base = models, Ground = models, Red = models, Green = models, Blue = models, Mountain = models, Wall = models, Hole = model, Water = model };
            var generation = new GameObject("Generation").AddComponent<MapGeneration>();
            // A disabled component gets no Start or Update from Unity, so only Generate drives it.
            generation.enabled = false;
            generation.Level = new Level();
            generation.Level.Skin = skin;
            generation.Gamefield.Prefab_Field = Engine.Prefab(new GameObject("Field", typeof(Field)));
            generation.FieldParent = new GameObject("Fields");
            return generation.Generate(size, fourPlayers, seed);
        }

        static int Count(FieldType[,] map, FieldType type)
        {
            // Cast flattens the 2D array so Count can scan all cells, for example 49 cells for a
            // 7x7 map.
            return map.Cast<FieldType>().Count(t => t == type);
        }

        // Starts the lobby scene, plays the given steps against its manager, then stops the host
        // and goes back to the main menu.
        static void InLobby(System.Action<OwnLobbyManager> play)
        {
            // Each lobby run gets its own data folder.
            Program.Start(Path.Combine(Path.GetTempPath(), "lobby-test-" + System.Guid.NewGuid()));
            Program.Run("scene Lobby");
            var manager = OwnLobbyManager.main;
            try
            {
                play(manager);
            }
            finally
            {
                // The cleanup runs in finally, so a failed assertion still stops the host and
                // leaves the main menu loaded.
                manager.StopHost();
                Object.Destroy(manager.gameObject);
                // Clearing main makes the next lobby scene's manager register itself fresh.
                OwnLobbyManager.main = null;
                Program.Run("scene MainMenu");
            }
        }

        // Host in the lobby: the settings reach the host's client as a message; ready loads the play
        // scene, whose map comes from the settings' seed and whose base appears once the loading
        // screen has counted the player.
        [Fact]
        public void HostedLobbyPlaysAMapFromTheSettingsSeed()
        {
            // The host's settings must arrive as a rebuilt message: after hosting, PlayerColor is
            // a different array with the same contents. Readying then loads a map equal to Map(7,
            // false, Seed).
            InLobby(manager =>
            {
                var colours = manager.PlayerColor;
                Program.Run("click Lobby/Host");
                Assert.NotSame(colours, manager.PlayerColor);
                Assert.Equal(colours, manager.PlayerColor);
                Assert.Equal(new[] { 0, 1, 2, 3 }, manager.PlayerInTeam);
                // FieldSize 7 is why the scene's map is read into a 7x7 grid below.
                Assert.Equal(7, manager.FieldSize);
                Assert.Equal("Player 1", Program.Find("Lobby/Slots/Slot0/PlayerListItem/PlayerName").GetComponent<UnityEngine.UI.Text>().text);

                Program.Run("click Lobby/Slots/Slot0/PlayerListItem/PlayerReady");
                // 1.2 seconds is enough for the ready click to load the multiplayer play scene.
                Program.Run("seconds 1.2");
                Assert.Equal("Multiplayer_PlayScene", SceneManager.GetActiveScene().name);
                var generation = FieldGeneration.main;
                var map = new FieldType[7, 7];
                foreach (Field f in generation.GetFields())
                    map[f.n, f.m] = f.GetFieldType();
                // The scene's map must equal the one Map builds from the same seed with the same
                // steps.
                Assert.Equal(Map(7, false, manager.Seed), map);
                var own = Assert.Single(Base.BaseList);
                Assert.Equal(FieldType.BASE, own.BaseField.GetFieldType());
                Assert.Same(own, generation.ownPlayerBase);
                Assert.True(generation.running);
                Assert.False(generation.LoadingScreen.LoadingScreenPanel.activeSelf);
                // Once the player is counted, the loading panel is hidden and its bar width reads
                // 0.
                Assert.Equal(0f, generation.LoadingScreen.LoadingBarContent.sizeDelta.x);
            });
        }

        // Another player's machine (`remote`) joins the hosted lobby and sends its base; the host's
        // knights walk a path drawn to that castle (map of seed 0) and take it: the match ends in
        // the victory screen.
        [Fact]
        public void HostedMatchAgainstARemotePlayerEndsInVictory()
        {
            InLobby(manager =>
            {
                // Fixes the global random state before any step, so the match map, and with it the
                // fields of the drag path, is the same on each run.
                UnityEngine.Random.InitState(0);
                // The remote player joins, the host readies, and six seconds let the match load.
                // The press on the own base at 3,1 then drags through the listed fields to the
                // castle at 3,5 and releases there.
                foreach (string step in new[] { "remote", "click Lobby/Host", "click Lobby/Slots/Slot0/PlayerListItem/PlayerReady", "seconds 6",
                    "press field 3 1", "drag field 3 2", "drag field 2 2", "drag field 1 2", "drag field 0 2", "drag field 0 3",
                    "drag field 0 4", "drag field 1 4", "drag field 2 4", "drag field 3 4", "drag field 3 5", "release field 3 5" })
                    Program.Run(step);
                Assert.Equal(2, manager.numPlayers);
                // The two bases are point-symmetric on a 7x7 map: 3,1 maps to 6−3, 6−1 = 3,5.
                Assert.Equal(new[] { "0 0 3,1", "1 1 3,5" }, Base.BaseList.Select(b => b.Player + " " + b.Team + " " + b.BaseField.n + "," + b.BaseField.m));
                // Runs at most 60 × 10 = 600 game seconds and stops early once the victory screen
                // shows.
                for (int i = 0; i < 60 && !WinScreen.main.victoryScreen.activeSelf; i++)
                    Program.Run("seconds 10");
                Assert.True(WinScreen.main.victoryScreen.activeSelf);
                Assert.Equal(WinScreen.NextScreen.Victory, WinScreen.main.nextScreen);
                Assert.Equal(1, WinScreen.main.currentText);
                // Only player 0's base is left after the castle is taken.
                Assert.Equal(0, Assert.Single(Base.BaseList).Player);
            });
        }

        [Fact]
        public void TwoPlayerMapIsPointSymmetricWithABaseEachAndRepeatsFromItsSeed()
        {
            // Checks several seeds, because one seed could be symmetric by chance.
            for (int seed = 1; seed <= 8; seed++)
            {
                var map = Map(7, false, seed);
                for (int i = 0; i < 7; i++)
                    for (int j = 0; j < 7; j++)
                        Assert.Equal(map[i, j], map[6 - i, 6 - j]);
                Assert.Equal(2, Count(map, FieldType.BASE));
                // The same seed must rebuild the same map, while seeds 1 and 2 must differ.
                Assert.Equal(map, Map(7, false, seed));
            }
            Assert.NotEqual(Map(7, false, 1), Map(7, false, 2));
        }

        [Fact]
        public void FourPlayerMapIsSymmetricUnderQuarterTurnsWithFourBases()
        {
            for (int seed = 1; seed <= 8; seed++)
            {
                var map = Map(7, true, seed);
                for (int i = 0; i < 7; i++)
                    for (int j = 0; j < 7; j++)
                        Assert.Equal(map[i, j], map[6 - j, i]);
                Assert.Equal(4, Count(map, FieldType.BASE));
            }
        }
    }
}
