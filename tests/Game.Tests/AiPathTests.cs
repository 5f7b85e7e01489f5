/*
 * Builds small grids of empty fields with the game's own field generation and checks
 * AIHelpers.FindNewPath on them. Each call names the target first and the start last, with any
 * waypoint lists in between. The tests block fields by retyping them, then expect a detour,
 * waypoints visited in order, or null.
 */
using System.Collections.Generic;
using Brimerel.AiScripts;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The AI's path finding on a field grid built by FieldGeneration.generateFields.
    public class AiPathTests
    {
        /// <summary>
        /// AiTests also uses this. The first index runs below n and the second below m.
        /// </summary>
        internal static Field[,] Grid(int n, int m)
        {
            FieldGeneration generation = new GameObject("Generation").AddComponent<FieldGeneration>();
            generation.enabled = false;
            generation.Gamefield.Prefab_Field = Engine.Prefab(new GameObject("Field", typeof(Field)));
            generation.FieldParent = new GameObject("Fields");
            generation.n = n;
            generation.m = m;
            generation.generateFields(n, m);
            foreach (Field field in generation.GetFields())
            {
                field.SetFieldTyp(FieldType.EMPTY);
            }
            return generation.GetFields();
        }

        /// <summary>
        /// Checks only the two ends and that each consecutive pair are neighbours. The length
        /// asserts are what catch a detour that is longer than it should be.
        /// </summary>
        static void AssertWalk(List<Field> path, Field start, Field target)
        {
            Assert.Same(start, path[0]);
            Assert.Same(target, path[path.Count - 1]);
            for (int i = 1; i < path.Count; i++)
            {
                Assert.True(path[i - 1].HasNeighbor(path[i]));
            }
        }

        [Theory]
        [InlineData(FieldType.MOUNTAIN)]
        [InlineData(FieldType.HOLE)]
        [InlineData(FieldType.WATER)]
        [InlineData(FieldType.BASE)]
        public void PathGoesAroundABlockedField(FieldType blocked)
        {
            Field[,] f = Grid(5, 3);
            f[2, 1].SetFieldTyp(blocked);

            List<Field> path = AIHelpers.FindNewPath(f[4, 1], f[0, 1]);

            AssertWalk(path, f[0, 1], f[4, 1]);
            Assert.DoesNotContain(f[2, 1], path);
            // A straight row from f[0,1] to f[4,1] has 5 fields. Going around f[2,1] through a
            // neighbouring row adds two, which gives 7.
            Assert.Equal(7, path.Count);
        }

        [Fact]
        public void PathRunsThroughTheWaypointsInOrder()
        {
            Field[,] f = Grid(5, 3);

            List<Field> path = AIHelpers.FindNewPath(f[4, 0], new List<Field> { f[2, 2] }, f[0, 0]);
            AssertWalk(path, f[0, 0], f[4, 0]);
            Assert.Single(path, f[2, 2]);
            Assert.Equal(9, path.Count);

            path = AIHelpers.FindNewPath(f[0, 2], new List<Field> { f[0, 0] }, new List<Field> { f[4, 2] }, f[2, 1]);
            AssertWalk(path, f[2, 1], f[0, 2]);
            // Index 3, index 9 and a count of 14 mean legs of 3, 6 and 4 steps: from the start to
            // f[0,0], on to f[4,2], then to f[0,2].
            Assert.Equal(3, path.IndexOf(f[0, 0]));
            Assert.Equal(9, path.IndexOf(f[4, 2]));
            Assert.Equal(14, path.Count);
        }

        [Fact]
        public void NoPathWhenTheTargetIsWalledOff()
        {
            Field[,] f = Grid(5, 3);
            f[2, 0].SetFieldTyp(FieldType.MOUNTAIN);
            f[2, 1].SetFieldTyp(FieldType.BASE);
            f[2, 2].SetFieldTyp(FieldType.HOLE);

            Assert.Null(AIHelpers.FindNewPath(f[4, 1], f[0, 1]));
            // The start f[1,1] and the target f[0,1] have x below 2, while the waypoint f[4,2]
            // lies beyond the wall. One unreachable waypoint is therefore enough to give null.
            Assert.Null(AIHelpers.FindNewPath(f[0, 1], new List<Field> { f[4, 2] }, f[1, 1]));
            // A base is reached as a target, though no path passes it.
            Assert.Equal(3, AIHelpers.FindNewPath(f[2, 1], f[0, 1]).Count);
        }
    }
}
