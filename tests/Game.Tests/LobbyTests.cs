using System.Linq;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.LevelScripts;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The multiplayer lobby in host mode and the random symmetric map of its match.
    [Collection("Engine")]
    public class LobbyTests
    {
        // FieldGeneration's map steps in the order its multiplayer path runs them.
        class MapGeneration : FieldGeneration
        {
            public FieldType[,] Generate(int size, bool fourPlayers, int seed)
            {
                over2Player = fourPlayers;
                n = m = size;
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
            var model = new LevelSkin.FieldObjectModel { Weight = 1, NormalPrefab = Engine.Prefab(new GameObject("Model")) };
            var skin = new LevelSkin();
            var models = new[] { model };
            skin.Field_Objects = new LevelSkin.FieldObject { Base = models, Ground = models, Red = models, Green = models, Blue = models, Mountain = models, Wall = models, Hole = model, Water = model };
            var generation = new GameObject("Generation").AddComponent<MapGeneration>();
            generation.enabled = false;
            generation.Level = new Level();
            generation.Level.Skin = skin;
            generation.Gamefield.Prefab_Field = Engine.Prefab(new GameObject("Field", typeof(Field)));
            generation.FieldParent = new GameObject("Fields");
            return generation.Generate(size, fourPlayers, seed);
        }

        static int Count(FieldType[,] map, FieldType type)
        {
            return map.Cast<FieldType>().Count(t => t == type);
        }

        [Fact]
        public void TwoPlayerMapIsPointSymmetricWithABaseEachAndRepeatsFromItsSeed()
        {
            for (int seed = 1; seed <= 20; seed++)
            {
                var map = Map(7, false, seed);
                for (int i = 0; i < 7; i++)
                    for (int j = 0; j < 7; j++)
                        Assert.Equal(map[i, j], map[6 - i, 6 - j]);
                Assert.Equal(2, Count(map, FieldType.BASE));
                Assert.Equal(map, Map(7, false, seed));
            }
            Assert.NotEqual(Map(7, false, 1), Map(7, false, 2));
        }

        [Fact]
        public void FourPlayerMapIsSymmetricUnderQuarterTurnsWithFourBases()
        {
            for (int seed = 1; seed <= 40; seed++)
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
