using System.Collections.Generic;
using System.Linq;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Brimerel.AiScripts
{
    /// <summary>
    /// State the strategies share. Every path starts at StartField, the field in front of the own
    /// base where new units ask for their first arrow.
    /// </summary>
    public abstract class AIStrategy
    {
        public AI.AIState CurrentAiState { get; set; }
        protected AI.AIState PreviousAiState;

        protected int Player;
        protected int Team;
        protected AI AIScript;

        protected Base OwnBase;
        // Public so that FindNextBase can see which base the allies attack.
        public Base CurrentBase;
        protected Field StartField;

        protected List<Field> CurrentPath = new List<Field>();
        protected List<Field> DefenseFields = new List<Field>();
        protected List<List<Field>> CurrentDefensePaths = new List<List<Field>>();
        protected List<InvertedPath> InvertedPaths = new List<InvertedPath>();
        protected List<Field> SpecialFieldsList = new List<Field>();

        protected Unit TargetUnit;
        protected PriorityQueue<Unit> Targets = new PriorityQueue<Unit>();

        protected bool IsJoiningAttack;
        protected bool IsJoiningDefense;
        protected bool IsJoiningRepath;

        protected AIStrategy(Base ownBase)
        {
            OwnBase = ownBase;
            StartField = ownBase.SpawnPoint.GetComponent<SpawnScript>().ForwardField;
            // The element fields of the map, where units take an element on their way.
            foreach (Field field in FieldGeneration.main.GetFields())
            {
                if (field.IsElementField())
                {
                    SpecialFieldsList.Add(field);
                }
            }
        }

        /// <summary>
        /// Takes the AI's player and team; the defense fields are all fields whose centre lies
        /// within the AI's Radius of the base on the ground plane.
        /// </summary>
        protected void UpdateVars(StrategyVariables vars)
        {
            AIScript = vars.Script;
            Player = vars.Player;
            Team = vars.Team;
            Vector2 basePosition = new Vector2(AIScript.transform.position.x, AIScript.transform.position.z);
            DefenseFields.Clear();
            foreach (Field field in FieldGeneration.main.GetFields())
            {
                if (Vector2.Distance(new Vector2(field.transform.position.x, field.transform.position.z), basePosition) <= AIScript.Radius)
                {
                    DefenseFields.Add(field);
                }
            }
        }

        public void UpdateAIState(AI.AIState state)
        {
            PreviousAiState = CurrentAiState;
            CurrentAiState = state;
        }

        /// <summary>
        /// An inverted path only brings back the units still out on an abandoned path. It is taken
        /// off the board once none of this player's units stands on it; its last field and fields
        /// of a live path do not count, since the live path leads the units on from there.
        /// </summary>
        public void CleanUpInvertedPaths()
        {
            foreach (InvertedPath inverted in InvertedPaths.ToList())
            {
                bool unitsLeft = inverted.Path.Take(inverted.Path.Count - 1).Any(field => !IsOnLivePath(field)
                    && field.UnitsOnField.Exists(unit => unit && unit.Player == Player));
                if (unitsLeft)
                {
                    continue;
                }
                AIHelpers.RemovePath(inverted.Path, Player);
                InvertedPaths.Remove(inverted);
            }
        }

        private bool IsOnLivePath(Field field)
        {
            return CurrentPath.Contains(field) || CurrentDefensePaths.Exists(path => path.Contains(field));
        }

        /// <summary>
        /// Takes every arrow this strategy drew off the board.
        /// </summary>
        public void OnDestroy()
        {
            AIHelpers.RemovePath(CurrentPath, Player);
            CurrentPath.Clear();
            foreach (List<Field> path in CurrentDefensePaths)
            {
                AIHelpers.RemovePath(path, Player);
            }
            CurrentDefensePaths.Clear();
            foreach (InvertedPath inverted in InvertedPaths)
            {
                AIHelpers.RemovePath(inverted.Path, Player);
            }
            InvertedPaths.Clear();
        }

        public abstract void Attack();

        public abstract void Defend();

        public abstract void JoinAttack(Base enemyBase);

        public abstract void JoinHelp(Field defenseField);

        public abstract void JoinRepath(List<Field> pathToAvoid);

        public abstract bool IsDefenseNeeded();
    }
}
