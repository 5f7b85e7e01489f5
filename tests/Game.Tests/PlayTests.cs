using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimerel;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using Brimerel.Singleplayer;
using Brimerel.UnitScripts;
using Brimerel.Utility;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;
using Program = Player.Program;
using PlayerController = Brimerel.PlayerController;

namespace Game.Tests
{
    // Playing a level from the start program: LevelManager -> loading scene -> host -> play scene,
    // castle click, paths, fights and the end of the level (jobs 6 and 8), and the rules beneath.
    [Collection("Engine")]
    public class PlayTests
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "play-tests-" + Guid.NewGuid().ToString("N"));

        // Starts level 1-1 through the game's flow (in a fresh start) and waits for the intro to end.
        static Field[,] StartLevel(string data)
        {
            SaveTests.Restart(data);
            Program.Run("level Levels/World1/1-1");
            Program.Run("seconds 9");
            Assert.Equal(Player.Scenes.PlaySceneName, SceneManager.GetActiveScene().name);
            return FieldGeneration.main.GetFields();
        }

        static List<Unit> Knights(int player)
        {
            return Unit.UnitList.Where(u => u.Player == player).ToList();
        }

        [Fact]
        public void LevelStartsAndKnightsWalkTheDrawnPath()
        {
            Field[,] fields = StartLevel(data);
            Assert.Equal(3 * 6, fields.Length);
            Assert.Single(fields.Cast<Field>(), f => f.GetFieldType() == Brimerel.Enumerations.FieldType.MOUNTAIN);
            Assert.Equal(1, GameObject.Find("Fields").GetComponentsInChildren<Transform>().Count(t => t.name == "Mountain(Clone)"));
            Assert.Equal(2, Base.BaseList.Count);
            Program.Run("seconds 2");
            Assert.Empty(Unit.UnitList);

            Program.Run("tap field 1 5");
            Program.Run("seconds 0.4");
            Assert.Empty(Knights(0));
            Program.Run("seconds 0.2");
            Assert.Single(Knights(0));
            Program.Run("seconds 2");
            Assert.Equal(2, Knights(0).Count);

            foreach (string step in new[] { "press field 1 4", "drag field 1 3", "drag field 0 3", "drag field 0 2", "release field 0 2" })
                Program.Run(step);
            Assert.Same(fields[1, 3], fields[1, 4].getNextField(0));
            Assert.Same(fields[0, 3], fields[1, 3].getNextField(0));
            Assert.Equal(1, fields[1, 4].GetComponentsInChildren<Transform>().Count(t => t.name == "Arrow(Clone)"));

            Program.Run("seconds 6");
            Assert.Contains(Knights(0), u => u.Type == Unit.UnitType.Red);
        }

        // The preview shows each path while it is drawn (the second one too) and clears at release.
        [Fact]
        public void ThePathPreviewShowsEachPathWhileItIsDrawn()
        {
            StartLevel(data);
            Program.Run("tap field 1 5");
            Program.Run("seconds 2");
            MeshFilter preview = UnityEngine.Object.FindObjectOfType<Brimerel.UI.ShowPath>().GetComponent<MeshFilter>();
            foreach (string target in new[] { "field 1 3", "field 2 4" })
            {
                Program.Run("press field 1 4");
                Program.Run("drag " + target);
                Assert.NotEqual(0, preview.sharedMesh.vertexCount);
                Program.Run("release " + target);
                Program.Run("frames 1");
                Assert.Equal(0, preview.sharedMesh.vertexCount);
            }
        }

        // Knights at the end of a path that leads into the mountain stop before it.
        [Fact]
        public void KnightsDoNotWalkOverAMountain()
        {
            Field[,] fields = StartLevel(data);
            Program.Run("tap field 1 5");
            Program.Run("seconds 2");
            foreach (string step in new[] { "press field 1 4", "drag field 2 4", "drag field 2 3", "release field 2 3", "seconds 12" })
                Program.Run(step);
            Assert.Contains(fields[2, 3].UnitsOnField, u => u && u.Player == 0);
            Assert.DoesNotContain(new[] { fields[2, 2], fields[2, 1], fields[2, 0] }.SelectMany(f => f.UnitsOnField), u => u && u.Player == 0);

            // A knight pushed a little into the mountain is put back out.
            Unit knight = fields[2, 3].UnitsOnField.First(u => u && u.Player == 0);
            Vector3 mountain = fields[2, 2].transform.position;
            knight.transform.position = mountain + (fields[2, 3].transform.position - mountain).normalized * 4;
            Program.Run("frames 4");
            Assert.False(UnitBlockAndCurrentField.FieldRectLink[fields[2, 2]][0].Contains(new Vector2(knight.transform.position.x, knight.transform.position.z)));
        }

        // A knight picks the nearest of its targets once a second: a nearer enemy that turns up is
        // taken at the next choice, not before.
        [Fact]
        public void KnightsChooseTheirTargetOnceASecond()
        {
            Field[,] fields = StartLevel(data);
            Program.Run("tap field 1 5");
            Program.Run("seconds 1");
            Unit knight = Knights(0).Single();
            Func<Vector3, GameObject> enemy = at =>
            {
                var unit = new GameObject("Enemy", typeof(NetworkIdentity)).AddComponent<Unit>();
                unit.enabled = false;
                unit.Team = 1;
                unit.Health = 10;
                unit.transform.position = at;
                knight.AddTargetToTargetList(unit.gameObject);
                return unit.gameObject;
            };
            GameObject far = enemy(fields[1, 0].transform.position);
            Program.Run("frames 2");
            Assert.Same(far, knight.aggroObject);
            GameObject near = enemy(knight.transform.position + (fields[1, 5].transform.position - knight.transform.position).normalized * 3);
            Program.Run("seconds 0.5");
            Assert.Same(far, knight.aggroObject);
            Program.Run("seconds 0.6");
            Assert.Same(near, knight.aggroObject);
            UnityEngine.Object.Destroy(far);
            UnityEngine.Object.Destroy(near);
        }

        [Fact]
        public void VictorySavesStarsAndTime()
        {
            StartLevel(data);
            // Signed in, as the start-up scene does.
            GooglePlayGames.PlayGamesPlatform.Activate();
            Social.localUser.Authenticate(ok => Assert.True(ok));
            Program.Run("tap field 1 5");
            Program.Run("seconds 1");
            Base enemy = Base.BaseList.Single(b => b.Player == 1);
            enemy.GiveDamage(enemy.MaxHealth, 0);
            Program.Run("seconds 8");

            LevelSave save = PlayerPrefSave.GetFinishedLevels()["1-1"];
            Assert.Equal(2, save.Stars);
            Assert.True(save.VictoryStar && save.InvincibleStar && !save.HiddenStar);
            Assert.InRange(save.TotalTimeSeconds, 1, 20);
            Assert.True(PlayerPrefSave.GetLevelMeta("1-1").levelBeaten);
            Assert.Contains("VictoryScreen [VictoryScreen]", Program.Dump());
            string time = TimeSpan.FromSeconds(save.TotalTimeSeconds).ToString(@"mm\:ss");
            Assert.Contains("Time [Text: \"" + time + "\"]", Program.Dump());
            string board = File.ReadAllText(Path.Combine(data, "PlayGames", "scores_lb_1-1.txt"));
            Assert.EndsWith("\t" + (long)(save.TotalTimeSeconds * 1000), board.Trim());
        }

        // A level list left for the map midway, then a single level won: Next goes back to the map,
        // not on to the rest of the old list.
        [Fact]
        public void NextAfterASingleLevelSkipsAnAbandonedList()
        {
            SaveTests.Restart(data);
            foreach (string step in new[] { "level Levels/World1/1-2 Levels/World1/1-3", "seconds 9", "key Escape", "click Canvas/PauseMenu/Map", "seconds 8" })
                Program.Run(step);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Program.Run("level Levels/World1/1-1");
            Program.Run("seconds 9");
            Program.Run("tap field 1 5");
            Base enemy = Base.BaseList.Single(b => b.Player == 1);
            enemy.GiveDamage(enemy.MaxHealth, 0);
            Program.Run("seconds 8");
            Program.Run("click Canvas/WinScreen/VictoryScreen/Buttons/Next");
            Program.Run("seconds 1");
            Assert.True(LevelManager.main.BackToMap);
        }

        // A lost level counts a try; after more than three tries the defeat screen offers the skip.
        [Fact]
        public void DefeatCountsTriesAndOffersTheSkip()
        {
            StartLevel(data);
            Program.Run("tap field 1 5");
            PlayerPrefSave.GetLevelMeta("1-1").Tries = 3;
            Base own = Base.BaseList.Single(b => b.Player == 0);
            own.GiveDamage(own.MaxHealth, 1);
            Program.Run("seconds 6");

            Assert.Equal(4, PlayerPrefSave.GetLevelMeta("1-1").Tries);
            Assert.False(PlayerPrefSave.GetFinishedLevels().ContainsKey("1-1"));
            string screen = Program.Dump();
            Assert.Contains("DefeatScreen", screen);
            Assert.Contains("Skip [Button]", screen);
            Assert.DoesNotContain("VictoryScreen", screen);
        }

        // A drag on empty ground pans the view, which stops at the map's bounds; a drag from the
        // castle draws a path and does not pan. The wheel and a pinch zoom within minZoom..maxZoom
        // and the audio listener follows.
        [Fact]
        public void DragPansWithinTheMapWheelAndPinchZoom()
        {
            StartLevel(data);
            Program.Run("tap field 1 5");
            Program.Run("seconds 1");
            Transform view = PlayerController.main.transform;
            Vector3 center = view.position;
            foreach (string step in new[] { "press field 1 5", "drag field 1 4", "release field 1 4" })
                Program.Run(step);
            Assert.Equal(center, view.position);
            Assert.NotNull(FieldGeneration.main.GetFields()[1, 5].getNextField(0));

            Program.Run("press 60 60");
            Program.Run("drag 160 60");
            Assert.Equal(100 * 2 * Camera.main.orthographicSize / 1080, (view.position - center).magnitude, 3);
            Program.Run("drag 1900 1000");
            Program.Run("release");
            Vector3 bound = view.position;
            foreach (string step in new[] { "press 60 60", "drag 1900 1000", "release" })
                Program.Run(step);
            Assert.Equal(bound, view.position);

            Program.Run("scroll 1 60");
            Assert.Equal(PlayerController.main.minZoom, Camera.main.orthographicSize);
            Program.Run("scroll -1 60");
            Assert.Equal(PlayerController.main.maxZoom, Camera.main.orthographicSize);
            Assert.Equal(35, (Camera.main.transform.Find("AudioListener").position - view.position).magnitude, 3);
            foreach (string step in new[] { "press 60 540", "finger 400 540", "finger 1900 540", "finger", "release" })
                Program.Run(step);
            Assert.Equal(PlayerController.main.minZoom, Camera.main.orthographicSize);
        }

        // Runs the steps and gives the text of the exceptions they logged (null: none).
        internal static string Exceptions(Action steps)
        {
            string errors = null;
            Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) errors += text; };
            Application.logMessageReceived += log;
            try
            {
                steps();
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            return errors;
        }

        // A second finger during a path drag throws the half-drawn path away; the finger left on the
        // screen then draws nothing, and the next press draws again.
        [Fact]
        public void PinchDuringAPathDragDropsThePath()
        {
            Field[,] fields = StartLevel(data);
            Program.Run("tap field 1 5");
            Program.Run("seconds 1");
            Assert.Null(Exceptions(() =>
            {
                foreach (string step in new[] { "press field 1 4", "drag field 1 3", "finger 400 540", "finger", "drag field 0 3", "release field 0 3",
                    "press field 1 4", "drag field 1 3", "release field 1 3" })
                    Program.Run(step);
            }));
            Assert.Null(fields[1, 3].getNextField(0));
            Assert.Same(fields[1, 3], fields[1, 4].getNextField(0));
        }

        // Rock, paper, scissors: blue beats red beats green beats blue; an element beats none.
        [Theory]
        [InlineData(Unit.UnitType.Blue, Unit.UnitType.Red, 20)]
        [InlineData(Unit.UnitType.Green, Unit.UnitType.Red, 5)]
        [InlineData(Unit.UnitType.Red, Unit.UnitType.Red, 10)]
        [InlineData(Unit.UnitType.Red, Unit.UnitType.None, 15)]
        [InlineData(Unit.UnitType.None, Unit.UnitType.Green, 10)]
        public void ElementDecidesDamage(Unit.UnitType attacker, Unit.UnitType target, int damage)
        {
            var unit = new GameObject("Attacker").AddComponent<Unit>();
            unit.Type = attacker;
            unit.Damage = 10;
            var calculate = typeof(Unit).GetMethod("calculateDamage", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.Equal(damage, calculate.Invoke(unit, new object[] { target }));
            UnityEngine.Object.DestroyImmediate(unit.gameObject);
        }

        // A drawn path gets arrows where it starts and where it turns; a straight run needs none.
        [Fact]
        public void PathArrowsStandAtStartAndTurns()
        {
            var generation = new GameObject("Generation").AddComponent<FieldGeneration>();
            generation.enabled = false;
            generation.Gamefield.Prefab_Field = Engine.Prefab(new GameObject("Field", typeof(Field)));
            generation.FieldParent = new GameObject("Fields");
            generation.n = generation.m = 4;
            generation.generateFields(4, 4);
            Field[,] f = generation.GetFields();
            Program.Frames(1);

            var straight = PlayerController.PathList2ListOfArrowFields(new List<Field> { f[0, 3], f[0, 2], f[0, 1], f[0, 0] }, 0);
            Assert.Equal(new[] { f[0, 3], f[0, 2] }, straight);
            var turn = PlayerController.PathList2ListOfArrowFields(new List<Field> { f[0, 3], f[0, 2], f[1, 2], f[2, 2] }, 0);
            Assert.Equal(new[] { f[0, 3], f[0, 2], f[0, 2], f[1, 2] }, turn);
            Assert.Empty(PlayerController.PathList2ListOfArrowFields(new List<Field> { f[0, 0] }, 0));
            UnityEngine.Object.Destroy(generation.gameObject);
            UnityEngine.Object.Destroy(generation.FieldParent);
            Program.Frames(1);
        }

        // A path piece fades out over FadeOutTime (halfway at half its alpha), then is gone.
        [Fact]
        public void PathPieceFadesOutOverItsTime()
        {
            var piece = new GameObject("Piece", typeof(MeshRenderer), typeof(FadeInOut)).GetComponent<FadeInOut>();
            piece.MeshRenderer = piece.GetComponent<MeshRenderer>();
            piece.MeshRenderer.sharedMaterial = new Material(Shader.Find("Path")) { color = new Color(1, 1, 1, 0.8f) };
            Program.Frames(1);
            piece.Despawn();
            Program.Run("seconds 0.1");
            Assert.Equal(0.4f, piece.MeshRenderer.material.color.a, 2);
            Program.Run("seconds 0.2");
            Assert.True(piece == null);
        }

        // One star for the win, one for an unhurt own castle, one for the hidden star; none on a loss.
        [Fact]
        public void StarsFollowTheLevelRules()
        {
            var castle = new GameObject("Castle").AddComponent<Base>();
            castle.Health = castle.MaxHealth = 100;
            var stats = new Statistics(2);

            Assert.Equal(0, new LevelSave(stats, 0, "L", false).Stars);
            Assert.Equal(2, new LevelSave(stats, 0, "L", true).Stars);
            stats.hiddenStar = true;
            Assert.Equal(3, new LevelSave(stats, 0, "L", true).Stars);
            castle.Health = 60;
            LevelSave hurt = new LevelSave(stats, 0, "L", true);
            Assert.Equal(2, hurt.Stars);
            Assert.False(hurt.InvincibleStar);
            UnityEngine.Object.DestroyImmediate(castle.gameObject);
        }
    }
}
