using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel;
using Brimerel.AiScripts;
using Brimerel.BaseScripts;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.Singleplayer;
using Brimerel.UnitScripts;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Program = Player.Program;

namespace Game.Tests
{
    // AI opponents on a level (job 7): the AI base of level 1-1 draws its own path to the player's
    // castle through the red field, its knights walk it, it defends when threatened, and its arrows
    // go with its castle; then the rules beneath.
    [Collection("Engine")]
    public class AiTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "ai-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(data))
                Directory.Delete(data, true);
        }

        // The fields the player's arrows lead through from start, first arrow of each field.
        static List<Field> Follow(Field start, int player)
        {
            var path = new List<Field> { start };
            while (path.Count < 20 && path.Last().nextFields[player].Count > 0)
                path.Add((Field)path.Last().nextFields[player][0]);
            return path;
        }

        [Fact]
        public void AiAttacksDefendsAndFalls()
        {
            SaveTests.Restart(data);
            Program.Run("level Levels/World1/1-1");
            Program.Run("seconds 9");
            Field[,] f = FieldGeneration.main.GetFields();
            AI ai = AI.CurrentAIList.Single(a => a.Player == 1);
            Assert.Equal(AIDifficulty.Easy, ai.Difficulty);
            Assert.IsType<BasicStrategy>(ai.Strategy);
            Assert.Equal(new[] { f[1, 1], f[0, 1], f[0, 2], f[0, 3], f[1, 3], f[1, 4], f[1, 5] }, Follow(f[1, 1], 1));

            // Left alone, the player's knights walk toward the AI castle: the AI turns to defence
            // with a path to the threatened field, while its knights took the red field's element.
            Program.Run("tap field 1 5");
            Program.Run("seconds 10");
            Assert.Equal(AI.AIState.Defense, ai.Strategy.CurrentAiState);
            Assert.Contains(f[1, 2], f[1, 1].nextFields[1].Cast<Field>());
            Assert.Contains(f[1, 2].UnitsOnField, u => u.Player == 0);
            Assert.Contains(Unit.UnitList, u => u.Player == 1 && u.Type == Unit.UnitType.Red);

            // The AI castle falls: its arrows go with it.
            ai.OwnBase.GiveDamage(ai.OwnBase.MaxHealth, 0);
            Program.Run("seconds 8");
            Assert.True(ai == null);
            Assert.DoesNotContain(f.Cast<Field>(), x => x.nextFields[1].Count > 0);
            Assert.Contains("VictoryScreen [VictoryScreen]", Program.Dump());
        }

        static Field[,] Grid(int n, int m)
        {
            Field[,] fields = AiPathTests.Grid(n, m);
            Program.Frames(1);
            return fields;
        }

        // A castle as generation places it, never started: base field, spawn point with the
        // field in front.
        static Base Castle(Field at, Field forward, int player, int team)
        {
            var castle = new GameObject("Castle").AddComponent<Base>();
            castle.Player = player;
            castle.Team = team;
            castle.BaseField = at;
            castle.transform.position = at.transform.position;
            castle.SpawnPoint = new GameObject("Spawn", typeof(SpawnScript));
            castle.SpawnPoint.GetComponent<SpawnScript>().ForwardField = forward;
            at.SetFieldTyp(FieldType.BASE);
            return castle;
        }

        static AI Ai(Base castle)
        {
            AI ai = castle.gameObject.AddComponent<AI>();
            ai.Player = castle.Player;
            ai.Team = castle.Team;
            ai.OwnBase = castle;
            ai.Strategy = new BasicStrategy(new StrategyVariables(ai, ai.Player, ai.Team), castle);
            return ai;
        }

        static void Clear(params Base[] castles)
        {
            foreach (Base castle in castles)
            {
                UnityEngine.Object.DestroyImmediate(castle.SpawnPoint);
                UnityEngine.Object.DestroyImmediate(castle.gameObject);
            }
            UnityEngine.Object.DestroyImmediate(FieldGeneration.main.FieldParent);
            UnityEngine.Object.DestroyImmediate(FieldGeneration.main.gameObject);
        }

        // The target is the base an ally of the team attacks, else the live enemy base nearest to
        // the field in front of the own castle (the castle blocks steps out of its own field);
        // none when no enemy is left.
        [Fact]
        public void NextBaseIsTheAllysTargetElseTheNearestLiveEnemy()
        {
            Field[,] f = Grid(5, 5);
            Base own = Castle(f[0, 2], f[1, 2], 1, 1);
            foreach (Field next in f[0, 2].GetNeighbors().Where(x => x))
            {
                f[0, 2].AddNotAllowedField(next);
                next.AddNotAllowedField(f[0, 2]);
            }
            Base near = Castle(f[4, 2], f[3, 2], 0, 0);
            Base far = Castle(f[4, 4], f[3, 4], 3, 2);
            Base mate = Castle(f[0, 0], f[1, 0], 2, 1);
            AI ally = Ai(mate);

            Assert.Same(near, AIHelpers.FindNextBase(own, 1, null));
            ally.Strategy.CurrentBase = far;
            Assert.Same(far, AIHelpers.FindNextBase(own, 1, null));
            ally.Strategy.CurrentBase = null;
            near.Dead = true;
            Assert.Same(far, AIHelpers.FindNextBase(own, 1, null));
            far.Dead = true;
            Assert.Null(AIHelpers.FindNextBase(own, 1, null));
            Clear(own, near, far, mate);
        }

        // When the last enemy castle falls, an attacking AI of either strategy takes its path away
        // and has nothing left to attack.
        [Fact]
        public void AttackWithNoEnemyLeftTakesThePathAway()
        {
            Field[,] f = Grid(5, 3);
            Base own = Castle(f[0, 1], f[1, 1], 1, 1);
            AI ai = Ai(own);
            foreach (AIStrategy strategy in new AIStrategy[] { ai.Strategy, new AdvancedStrategy(new StrategyVariables(ai, 1, 1), own) })
            {
                Base enemy = Castle(f[4, 1], f[3, 1], 0, 0);
                strategy.UpdateAIState(AI.AIState.Attacking);
                strategy.Attack();
                Assert.Contains(f.Cast<Field>(), x => x.nextFields[1].Count > 0);
                UnityEngine.Object.DestroyImmediate(enemy.SpawnPoint);
                UnityEngine.Object.DestroyImmediate(enemy.gameObject);
                strategy.UpdateAIState(AI.AIState.Attacking);
                strategy.Attack();
                Assert.True(strategy.CurrentBase == null);
                Assert.DoesNotContain(f.Cast<Field>(), x => x.nextFields[1].Count > 0);
            }
            Clear(own);
        }

        static int Arrows(Field[,] f, int player)
        {
            return f.Cast<Field>().Sum(x => x.nextFields[player].Count);
        }

        // An AI of either strategy asked to join an attack keeps one path to that base on the
        // physics steps that follow, and after a defence; a reroute replaces the advanced AI's
        // path by one through the given fields, once.
        [Fact]
        public void JoinedAttacksAndReroutesKeepOnePathToTheBase()
        {
            Field[,] f = Grid(5, 3);
            Base own = Castle(f[0, 1], f[1, 1], 1, 1);
            Base enemy = Castle(f[4, 1], f[3, 1], 0, 0);
            AI ai = Ai(own);
            var advanced = new AdvancedStrategy(new StrategyVariables(ai, 1, 1), own);
            Action<AIStrategy> steps = strategy => { for (int i = 0; i < 2; i++) { strategy.UpdateAIState(AI.AIState.Attacking); strategy.Attack(); } };
            foreach (AIStrategy strategy in new AIStrategy[] { ai.Strategy, advanced })
            {
                strategy.JoinAttack(enemy);
                steps(strategy);
                Assert.Equal(new[] { f[1, 1], f[2, 1], f[3, 1], f[4, 1] }, Follow(f[1, 1], 1));
                strategy.UpdateAIState(AI.AIState.Defending);
                strategy.Defend();
                steps(strategy);
                Assert.Equal(new[] { f[1, 1], f[2, 1], f[3, 1], f[4, 1] }, Follow(f[1, 1], 1));
                Assert.Equal(3, Arrows(f, 1));
                strategy.OnDestroy();
            }

            var rerouting = new AdvancedStrategy(new StrategyVariables(ai, 1, 1), own);
            steps(rerouting);
            rerouting.JoinRepath(new List<Field> { f[2, 2] });
            for (int i = 0; i < 2; i++)
            {
                rerouting.UpdateAIState(AI.AIState.Attacking);
                rerouting.Attack();
                Assert.Contains(f[2, 2], Follow(f[1, 1], 1));
                Assert.Same(f[4, 1], Follow(f[1, 1], 1).Last());
                Assert.Equal(Follow(f[1, 1], 1).Count - 1, Arrows(f, 1));
            }
            Clear(own, enemy);
        }

        // The defence watches the fields within the AI's radius of its castle, for other teams'
        // units only.
        [Fact]
        public void DefenceIsNeededForEnemiesWithinTheRadius()
        {
            Field[,] f = Grid(6, 3);
            Base castle = Castle(f[0, 1], f[1, 1], 1, 1);
            AI ai = Ai(castle);
            var knight = new GameObject("Knight").AddComponent<Unit>();
            knight.Team = 0;

            f[3, 1].UnitsOnField.Add(knight);
            Assert.False(ai.Strategy.IsDefenseNeeded());
            f[2, 1].UnitsOnField.Add(knight);
            knight.transform.position = f[2, 1].transform.position;
            Assert.True(ai.Strategy.IsDefenseNeeded());
            knight.Team = 1;
            Assert.False(ai.Strategy.IsDefenseNeeded());
            UnityEngine.Object.DestroyImmediate(knight.gameObject);
            Clear(castle);
        }

        // Two paths of one AI may share an arrow: taking one away leaves the other whole. An
        // abandoned path is drawn backwards from its farthest unit, so its knights walk home.
        [Fact]
        public void SharedArrowsStayAndAbandonedPathsLeadBack()
        {
            Field[,] f = Grid(4, 2);
            List<Field> attack = AIHelpers.CreatePath(new List<Field> { f[0, 0], f[1, 0], f[2, 0], f[3, 0] }, 1);
            List<Field> defence = AIHelpers.CreatePath(new List<Field> { f[0, 0], f[1, 0], f[1, 1] }, 1);
            AIHelpers.RemovePath(defence, 1);
            Assert.Equal(attack, Follow(f[0, 0], 1));

            var knight = new GameObject("Knight").AddComponent<Unit>();
            knight.Player = 1;
            f[2, 0].UnitsOnField.Add(knight);
            AIHelpers.RemovePath(attack, 1);
            InvertedPath back = new InvertedPath(attack, 1);
            Assert.Equal(new[] { f[3, 0], f[2, 0], f[1, 0], f[0, 0] }, back.Path);
            Assert.Equal(back.Path, Follow(f[3, 0], 1));
            UnityEngine.Object.DestroyImmediate(knight.gameObject);
            Clear();
        }
    }
}
