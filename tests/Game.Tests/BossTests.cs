using System;
using System.IO;
using System.Linq;
using Brimerel;
using Brimerel.AudioScripts;
using Brimerel.Bosses.World1;
using Brimerel.Bosses.World2;
using Brimerel.Bosses.World3;
using Brimerel.Singleplayer;
using Brimerel.UnitScripts;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Program = Player.Program;

namespace Game.Tests
{
    // The three boss levels played from the start program to the victory screen (job 10).
    [Collection("Engine")]
    public class BossTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "boss-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (NetworkServer.active)
                NetworkManager.singleton.StopHost();
            if (LevelManager.main)
                UnityEngine.Object.Destroy(LevelManager.main.gameObject);
            if (SinglePlayerNetworkManager.main)
                UnityEngine.Object.Destroy(SinglePlayerNetworkManager.main.gameObject);
            Program.Frames(1);
            if (Directory.Exists(data))
                Directory.Delete(data, true);
        }

        // Starts a boss level in a fresh start and clicks the castle once the intro is over.
        void Start(string level)
        {
            SaveTests.Restart(data);
            Program.Run("level " + level);
            Program.Run("frames 600");
            Program.Run("tap field 3 6");
        }

        // Runs until the victory screen shows (or about a minute of game time has passed).
        static bool Victory(Action eachSecond = null)
        {
            for (int i = 0; i < 60 && !Program.Dump().Contains("VictoryScreen [VictoryScreen]"); i++)
            {
                eachSecond?.Invoke();
                Program.Run("frames 60");
            }
            return Program.Dump().Contains("VictoryScreen [VictoryScreen]");
        }

        [Fact]
        public void World1BossWalksItsPathsAndItsFallIsTheVictory()
        {
            Start("Levels/World1/1-Boss");
            Program.Run("frames 300");
            BossUnit boss = UnityEngine.Object.FindObjectOfType<BossUnit>();
            Assert.False(boss.isRooted);
            Assert.NotEmpty(boss.GetComponent<Brimerel.AiScripts.BossAI>().CurrentPath);
            Assert.Contains(Unit.UnitList, u => u.Player == 0);
            boss.GiveDamage(boss.Health - boss.MaxHealth / 3, 0, Brimerel.Enumerations.DamageType.Melee);
            Program.Run("frames 2");
            // The interlude has begun (BossAI asks for it too once its path is short).
            Assert.True(BossAudioController.main.interlude.isPlaying || BossAudioController.main.musicVariants[1].isPlaying);
            boss.GiveDamage(boss.Health, 0, Brimerel.Enumerations.DamageType.Melee);
            Assert.True(Victory());
            Assert.True(PlayerPrefSave.GetFinishedLevels()["1-Boss"].VictoryStar);
        }

        // A kept path of one field the boss has left is replanned from where it stands; with every
        // field frozen no route is left and the boss draws none, without errors.
        [Fact]
        public void World1BossReplansAOneFieldPathAndDrawsNoneWhenEveryRouteIsBlocked()
        {
            Start("Levels/World1/1-Boss");
            Program.Run("frames 300");
            BossUnit boss = UnityEngine.Object.FindObjectOfType<BossUnit>();
            var ai = boss.GetComponent<Brimerel.AiScripts.BossAI>();
            string errors = PlayTests.Exceptions(() =>
            {
                ai.CurrentPath = new System.Collections.Generic.List<Brimerel.GenerationScripts.Field> { boss.currentField.GetNeighbors().First(f => f) };
                Program.Run("frames 2");
                Assert.Same(boss.currentField, ai.CurrentPath[0]);
                foreach (var field in Brimerel.GenerationScripts.FieldGeneration.main.GetFields())
                    field.FreezeField(60);
                Program.Run("frames 60");
            });
            Assert.Empty(ai.CurrentPath);
            Assert.Null(errors);
        }

        // Starts the World 2 boss level and waits until the snake has come up and spawns knights.
        BossDamagePart Snake()
        {
            Start("Levels/World2/2-Boss");
            for (int i = 0; i < 40 && !Unit.UnitList.Any(u => u.Player == 1); i++)
                Program.Run("frames 60");
            return UnityEngine.Object.FindObjectOfType<BossDamagePart>();
        }

        [Fact]
        public void World2SnakeJumpsSpawnsKnightsAndDiesWithItsHud()
        {
            BossDamagePart head = Snake();
            Assert.Contains(Unit.UnitList, u => u.Player == 1);
            Assert.True(Victory(() => head.GiveDamage(40, null)));
            Assert.False(Brimerel.UI.CollectionGUI.main.gameObject.activeSelf);
            Assert.DoesNotContain(Unit.UnitList, u => u.Player == 1);
            Assert.True(PlayerPrefSave.GetFinishedLevels()["2-Boss"].VictoryStar);
        }

        [Fact]
        public void World2MeteorHitOnTheSnakeForcesAJump()
        {
            BossDamagePart head = Snake();
            Vector3 inHole = head.transform.position;
            int health = head.Health;
            head.AbilityHit(Brimerel.Enumerations.SkillType.Meteor, 5);
            Assert.Equal(health - 5, head.Health);
            Assert.False(head.IsInAttackRange(inHole));
            Program.Run("frames 30");
            Assert.NotEqual(inHole, head.transform.position);
        }

        // Beats the first two stages by hand until the giant stands behind its crystals.
        static void Giant(BossWorld3 boss)
        {
            for (int i = 0; i < 60 && boss.CurrentStage != Boss3Stage.Giant; i++)
            {
                boss.GiveDamage(30, null);
                Program.Run("frames 60");
            }
        }

        [Fact]
        public void World3BossEndsWhenItsCrystalsBreakAlsoInAReplayedFight()
        {
            Start("Levels/World3/3-Boss");
            Program.Run("frames 60");
            BossWorld3 first = UnityEngine.Object.FindObjectOfType<BossWorld3>();
            // The stage-one bar starts full.
            Assert.Equal(first.MaxHealth, first.Health);
            Giant(first);
            Start("Levels/World3/3-Boss");
            BossWorld3 boss = UnityEngine.Object.FindObjectOfType<BossWorld3>();
            Giant(boss);
            var crystals = UnityEngine.Object.FindObjectsOfType(typeof(BossWorld3Crystal)).Cast<BossWorld3Crystal>().ToArray();
            Assert.Equal(boss.NumberOfCrystals, crystals.Length);
            Assert.All(crystals, c => Assert.Equal(boss.MaxHealthStage3, c.Health));
            Assert.True(Victory(() => Array.ForEach(crystals, c => { if (c) c.GiveDamage(30, null); })));
            Assert.True(boss.Defeated);
            Assert.True(PlayerPrefSave.GetFinishedLevels()["3-Boss"].VictoryStar);
        }

        // On the ground each spawn of an interval goes toward another free neighbour of the
        // alchemist's field; more spawns than free neighbours end the interval there.
        [Fact]
        public void World3GroundSpawnsOfAnIntervalGoTowardDifferentNeighbours()
        {
            Start("Levels/World3/3-Boss");
            Program.Run("frames 60");
            BossWorld3 boss = UnityEngine.Object.FindObjectOfType<BossWorld3>();
            boss.SpawnPerIntervallStage2 = 5;
            for (int i = 0; i < 10 && boss.CurrentStage != Boss3Stage.OnGround; i++)
            {
                boss.GiveDamage(30, null);
                Program.Run("frames 1");
            }
            var before = Unit.UnitList.ToList();
            var towards = new System.Collections.Generic.Dictionary<Unit, Brimerel.GenerationScripts.Field>();
            Assert.Null(PlayTests.Exceptions(() =>
            {
                for (int i = 0; i < 300; i++)
                {
                    Program.Run("frames 1");
                    foreach (Unit unit in Unit.UnitList.Where(u => u.Team == boss.Team && !before.Contains(u) && !towards.ContainsKey(u)))
                        towards[unit] = unit.nextField;
                }
            }));
            Assert.InRange(towards.Count, 2, 4);
            Assert.Equal(towards.Count, towards.Values.Distinct().Count());
        }

        // Right after the castle click no knight of the player stands on the map yet: the rock
        // meant for one is not thrown.
        [Fact]
        public void World3RockAtAnEnemyKnightWithNoneOnTheMapIsNotThrown()
        {
            Start("Levels/World3/3-Boss");
            Program.Run("frames 2");
            BossWorld3 boss = UnityEngine.Object.FindObjectOfType<BossWorld3>();
            Assert.DoesNotContain(Unit.UnitList, u => u.Team != boss.Team);
            var attacks = (BossWorld3Attacks)typeof(BossWorld3).GetField("_attackScript", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(boss);
            attacks.ThrowRockToRandomEnemyUnit();
            Assert.Null(UnityEngine.Object.FindObjectOfType<Rock>());
        }

        [Fact]
        public void TheCastleFallingOnABossLevelIsADefeat()
        {
            Start("Levels/World1/1-Boss");
            Brimerel.BaseScripts.Base own = Brimerel.BaseScripts.Base.BaseList.Single(b => b.Player == 0);
            own.GiveDamage(own.MaxHealth, 1);
            Program.Run("frames 400");
            string screen = Program.Dump();
            Assert.Contains("DefeatScreen", screen);
            Assert.DoesNotContain("VictoryScreen", screen);
            Assert.False(PlayerPrefSave.GetFinishedLevels().ContainsKey("1-Boss"));
        }
    }
}
