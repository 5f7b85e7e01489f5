/*
 * Serializable level data: skills, per-cell field models stored as a flat array, boss settings,
 * and links to a skin and a tutorial. Helpers convert the field between grid and array and look up
 * the level's saved progress by Name.
 */
using UnityEngine;
using Brimerel.Enumerations;
using UnityEngine.SceneManagement;
using Brimerel.Singleplayer;
using UnityEngine.Rendering.PostProcessing;
using Brimerel.UI;
using Brimerel.GenerationScripts;
using DG.Tweening;
using Brimerel.Singleplayer.NewTutorial;
using Brimerel.Skills;

namespace Brimerel.LevelScripts
{
    [System.Serializable]
    public class SkillModel
    {
        public Skills.SkillActivation.SkillTypes Type;
        public float Duration;
        public SkillModel()
        {
            Type = Skills.SkillActivation.SkillTypes.Thorn;
            Duration = -1;
        }
    }


    [System.Serializable]
    public class FieldModel
    {
        public int Type; // Id in the //Constants/Terrain
        public int Direction = 0; // Left = 0 / Right = 1 (2 Header needs 2 entries) /--> Bridge: 0 - H , 1 - V
        public int Player = 0; // Player owner of the spawn / Bridge H: Player number 
        public int Team = 0; // Team of the Player owner of the spawn / Bridge V: Team
        public Settings.UnitType UnitType; // Spawnable unit type
        public Settings.BaseType BaseType;
        public int MaxUnitCount = -1; // max amount of units for this spawn
        public bool HasCollectAbleStar;
        public bool Bridge;

        /// <summary>
        /// Bridge is set by neither constructor and keeps its default false.
        /// </summary>
        public FieldModel() 
        {
            this.Type = 6;
            this.Direction = 0;
            this.Player = 0;
            this.Team = 0;
            this.UnitType = Settings.UnitType.Knight;
            this.BaseType = Settings.BaseType.KnightBase;
            this.MaxUnitCount = -1;
            this.HasCollectAbleStar = false;
        }

        public FieldModel(int typ, int direction, int player, int team, Settings.UnitType unitTyp, Settings.BaseType baseTyp, int maxUnits, bool star) 
        {
            this.Type = typ;
            this.Direction = direction;
            this.Player = player;
            this.Team = team;
            this.UnitType = unitTyp;
            this.BaseType = baseTyp;
            this.MaxUnitCount = maxUnits;
            this.HasCollectAbleStar = star;
        }
    }

    public class Level : ScriptableObject
    {
        public string Name;
        public int Version;
        public bool UseSeed;
        public Random.State SeedState;
        public bool IsBossLevel;
        public Enumerations.Worlds World;
        public LevelSkin Skin;

        // only Bosslevel
        public int N = 5;
        public int M = 5;
        public Settings.BossType BossType = Settings.BossType.World1;

        // Tutorial
        public TutorialObject Tutorial;

        public int MaxStars = 3;
        public string LeaderboardID = string.Empty;

        [SerializeField]
        public SkillModel[] Skills = new SkillModel[0];

        // field
        public int Rows;
        public int Columns;

        /// <summary>
        /// The grid stored row by row, Rows times Columns entries.
        /// </summary>
        [SerializeField]
        public FieldModel[] FieldModelArray;

        /// <summary>
        /// Rebuilds the 2D grid from the row-major array: cell (i, j) is at i * Columns + j, e.g.
        /// with 3 columns cell (1, 2) reads index 5. The array must hold at least Rows * Columns
        /// entries. The cells are the same FieldModel objects as in the array, so editing one
        /// changes the level asset.
        /// </summary>
        public FieldModel[,] GetField() 
        {
            FieldModel[,] Field = new FieldModel[Rows, Columns];
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Columns; j++)
                {
                    Field[i, j] = this.FieldModelArray[i * this.Columns + j];
                }
            }
            return Field;
        }

        /// <summary>
        /// Inverse of GetField: dimension 0 becomes Rows and dimension 1 Columns, and a new flat
        /// array is filled with references to the given cells.
        /// </summary>
        public void SetField(FieldModel[,] Field)
        {
            this.Rows = Field.GetLength(0);
            this.Columns = Field.GetLength(1);

            this.FieldModelArray = new FieldModel[this.Rows * this.Columns];
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Columns; j++)
                {
                    this.FieldModelArray[i * this.Columns + j] = Field[i, j];
                }
            }
        }
        
        /// <summary>
        /// Returns the saved record stored under this level's Name, or null when the
        /// finished-levels save has no entry for it.
        /// </summary>
        public LevelSave GetSave()
        {
            if (PlayerPrefSave.GetFinishedLevels().ContainsKey(Name))
                return PlayerPrefSave.GetFinishedLevels()[Name];
            return null;
        }

        public LevelMetaSave GetLevelMeta()
        {
            return PlayerPrefSave.GetLevelMeta(Name);    
        }
    }
}
