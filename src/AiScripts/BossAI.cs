/*
 * Steers a boss unit toward enemy bases by sampling random routes every physics step and keeping
 * the cheapest. Start caches the unit and collects the special fields of the generated grid.
 * FixedUpdate then picks a random enemy base, builds PathsPerUpdate + 1 candidate routes from the
 * boss's current field with a randomized depth-first search, and scores them with WeightPath. The
 * drawn CurrentPath is trimmed as the boss advances and replaced when the best candidate is
 * lighter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.AudioScripts;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using Brimerel.Skills;
using Brimerel.UnitScripts;
using UnityEngine;

using Random = System.Random;

namespace Brimerel.AiScripts
{
    public class BossAI : AI
    {
        public WinScreen WinScreenScript;
        public Field StartField;
        public Base CurrentBase;
        /// <summary>
        /// Drawn route whose first field should be the boss's current field; FixedUpdate trims or
        /// clears it when that no longer holds.
        /// </summary>
        public List<Field> CurrentPath;
        public List<Field> SpecialFieldList = new List<Field>();
        /// <summary>
        /// Number of extra candidate routes per tick beyond the first. A drawn path of at most this
        /// many fields also starts the boss interlude.
        /// </summary>
        public const int PathsPerUpdate = 10;
        private Unit _currentBoss;
        
        
        /// <summary>
        /// Caches the Unit on this object, whose currentField FixedUpdate reads as the start of
        /// every route.
        /// </summary>
        void Start()
        {
            _currentBoss = GetComponent<Unit>();
            Field[,] _fields = FieldGeneration.main.GetFields();
            int _nMax = _fields.GetLength(0);
            int _mMax = _fields.GetLength(1);
            for (int i = 0; i < _nMax; i++)
            {
                for (int j = 0; j < _mMax; j++)
                {
                    Field field = _fields[i, j];
                    // Only fields typed above EMPTY and below BASE are collected.
                    if (field.GetFieldType() >= Enumerations.FieldType.BASE || field.GetFieldType() == Enumerations.FieldType.EMPTY) continue;
                    SpecialFieldList.Add(field);
                }
            }
        }
        
        

        /// <summary>
        /// A new random enemy base is chosen every tick, so the target can change between ticks.
        /// </summary>
        void FixedUpdate()
        {
            FindNextBase();
            StartField = _currentBoss.currentField;
            List<Field> bestPath = FindNewPath(CurrentBase.BaseField);
            float bestWeight = WeightPath(bestPath);
            // Each sample is a fresh random search. A candidate replaces the best only when it is
            // strictly lighter, so ties keep the earlier route.
            for (int i = 0; i < PathsPerUpdate; i++)
            {
                List<Field> newPath = FindNewPath(CurrentBase.BaseField);
                if (bestWeight > WeightPath(newPath))
                {
                    bestPath = newPath;
                    bestWeight = WeightPath(bestPath);
                }
            }
            // If the boss has moved one field along the path, that field is dropped and the rest
            // is passed to CreatePath again; any other mismatch discards the path. Example: [A, B,
            // C] with the boss now on B becomes [B, C].
            if (CurrentPath.Count != 0 && StartField != CurrentPath[0])
            {
                if(CurrentPath.Count > 1 && CurrentPath[1] == StartField)
                {
                    AIHelpers.RemovePath(CurrentPath, Player);
                    CurrentPath.Remove(CurrentPath[0]);
                    AIHelpers.CreatePath(CurrentPath, Player);
                }
                else
                {
                    AIHelpers.RemovePath(CurrentPath, Player);
                    CurrentPath.Clear();
                }
            }
            // An empty path, or one now heavier than the best sample, is undrawn and replaced by
            // the drawn best route.
            if (CurrentPath.Count == 0 || WeightPath(CurrentPath) > WeightPath(bestPath))
            {
                AIHelpers.RemovePath(CurrentPath, Player);
                CurrentPath = AIHelpers.CreatePath(bestPath, Player);
            }
            //Activate Bossinterlude (not on an empty path: with every route blocked the boss is not near)
            if (CurrentPath.Count > 0 && CurrentPath.Count <= PathsPerUpdate && BossAudioController.main != null) BossAudioController.main.StartInterlude();
        }

        /// <summary>
        /// Draws random bases until one belongs to another team. After 25 redraws it disables this
        /// component, which stops further FixedUpdate calls.
        /// </summary>
        public void FindNextBase()
        {
            CurrentBase = Base.BaseList[UnityEngine.Random.Range(0, Base.BaseList.Count)];
            int i = 0;
            while (CurrentBase.Team == Team)
            {
                CurrentBase = Base.BaseList[UnityEngine.Random.Range(0, Base.BaseList.Count)];
                i++;
                if (i >= 25)
                {
                    enabled = false;
                    return;
                }
            }
        }

        float WeightPath(List<Field> path)
        {
            return path.Sum(field => WeightField(field));
        }
        
        /// <summary>
        /// The weight starts at 1; a non-EMPTY field subtracts 2 and a field in
        /// AbilityScript.EffectedFields adds 200. Example: an empty field scores 1, a special field
        /// -1 and an affected special field 199, so lighter routes favour special fields and avoid
        /// affected ones.
        /// </summary>
        float WeightField(Field field)
        {
            float weight = 1;
            if (field.GetFieldType() != Enumerations.FieldType.EMPTY)
            {
                weight -= 2;
            }

            if (AbilityScript.EffectedFields.Contains(field))
            {
                weight += 200;
            }
            
            return weight;
        }

        /*
         * This method is designed to find a path between 2 points
         */
        protected List<Field> FindPath(Field start, Field target)
        {
            
            List<Field> path = new List<Field>
            {
                start
            };
            List<Field> deadEnds = new List<Field>();
            List<Field> nextFields = new List<Field>();
            //As long the end is not reached, search for neighbors and check if they are pathable
            while (path.Count > 0 && target != path.Last())
            {
                Field currentField = path.Last();
                nextFields.Clear();
                foreach (Field neighbor in currentField.GetNeighbors())
                {
                    // Neighbors already on the path or marked as dead ends are skipped, which
                    // keeps the route free of loops and stops retrying branches that failed.
                    if (neighbor == null || deadEnds.Contains(neighbor) || path.Contains(neighbor) ||
                        !AIHelpers.IsPathable(neighbor, target, currentField)) continue;
                    nextFields.Add(neighbor);
                }

                if (nextFields.Count == 0)
                {
                    
                    // A field with no way on is stepped back from; if start itself becomes a dead
                    // end, the target is unreachable and the path comes back empty.
                    deadEnds.Add(currentField);
                    path.Remove(currentField);
                }
                else
                {
                    // Shuffling makes the choice random, so repeated calls give different routes
                    // to compare.
                    nextFields.Shuffle();
                    path.Add(nextFields[0]);
                }
            }
            // The result runs from start to target inclusive, or is empty when the target cannot
            // be reached.
            return new List<Field>(path);
        }

        
        public List<Field> FindNewPath(Field targetField)
        {
            return FindNewPath(targetField, new List<Field>(), StartField);
        }
        /// <summary>
        /// Chains one search per waypoint. Each leg ends on its waypoint, which is removed so that
        /// the next leg, starting there, adds it only once. Example: start S, waypoint W and target
        /// T give the leg S..W without W, followed by W..T.
        /// </summary>
        public List<Field> FindNewPath(Field targetField, List<Field> additionalWayPoints, Field startField)
        {
            List<Field> finalPath = new List<Field>();
            Field currentStart = startField;
            foreach (Field waypoint in additionalWayPoints)
            {
                // Waypoints that test false or equal the current start are skipped, so no empty
                // leg is searched.
                if (!waypoint || currentStart == waypoint) continue;
                finalPath.AddRange(FindPath(currentStart, waypoint));
                finalPath.Remove(waypoint);
                currentStart = waypoint;
            }
            finalPath.AddRange(FindPath(currentStart, targetField));
            return finalPath;
        }
        
        
        /// <summary>
        /// Leaves the shared AI list. The castle-destroyed report is sent only while field
        /// generation exists and is running and a win screen is set.
        /// </summary>
        private void OnDestroy()
        {
            CurrentAIList.Remove(this);
            if (FieldGeneration.main && FieldGeneration.main.running && WinScreenScript)
            {
                WinScreenScript.CastleIsDestroyed(Player);
            }
        }

    }
    
    
    public static class Extentions
    {
        /// <summary>
        /// Shuffles the list in place, Fisher–Yates style. Walking n down from the end, each slot
        /// swaps with a random index from 0 to n inclusive, since the integer
        /// UnityEngine.Random.Range excludes its upper bound. Lists of zero or one item stay
        /// unchanged.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = UnityEngine.Random.Range(0, n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
