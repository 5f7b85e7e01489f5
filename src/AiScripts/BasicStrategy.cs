/*
 * Plans attack and defense routes with the same steps as the advanced strategy, except that its
 * Attack picks its own base rather than one handed in. An attack that starts from any state other
 * than BaseAttack first undraws the defense paths and the current path, queueing them as
 * InvertedPaths, so planning restarts from an empty path. IsDefenseNeeded fills Targets from enemy
 * units on the defense fields, and Defend drains that queue to aim one defense path. The join
 * methods mostly set flags; the attack and help joins call Attack or Defend right away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Brimerel.AiScripts
{
    public class BasicStrategy : AIStrategy
    {
        public BasicStrategy(StrategyVariables vars, Base ownBase) : base(ownBase)
        {
            UpdateVars(vars);
        }

        /// <summary>
        /// Plans only while no path is drawn, so an attack in progress keeps its route from call to
        /// call. Nothing is planned while IsJoiningAttack is set.
        /// </summary>
        public override void Attack()
        {
            if (PreviousAiState != AI.AIState.BaseAttack)
            {
                if (CurrentDefensePaths.Count > 0)
                {
                    foreach (List<Field> path in CurrentDefensePaths)
                    {
                        AIHelpers.RemovePath(path, Player);
                        InvertedPaths.Add(new InvertedPath(path, Player));
                    }

                    CurrentDefensePaths.Clear();
                }
                AIHelpers.RemovePath(CurrentPath, Player);
                InvertedPaths.Add(new InvertedPath(CurrentPath, Player));
                CurrentPath.Clear();
            }
            if (!IsJoiningAttack)
            {
                if (CurrentPath.Count == 0)
                {
                    // With no enemy base found, the call ends with CurrentPath still empty, so the
                    // next call searches again.
                    CurrentBase = AIHelpers.FindNextBase(OwnBase, Team, AIScript);
                    if(CurrentBase == null) return;
                    // A suitable special field leads to two searches. The first route through the
                    // special field yields the standard fields after it, and a second search uses
                    // them as extra waypoints.
                    SpecialField sf = AIHelpers.FindSpecialField(new KIVariables(Team, Player, StartField, CurrentBase, SpecialFieldsList, DefenseFields));
                    if (sf != null)
                    {
                        List<Field> newPath = AIHelpers.FindNewPath(CurrentBase.BaseField, new List<Field>() { sf.Field }, StartField);
                        // Only fields below BASE count, so the special field index is
                        // looked up among standard fields.
                        List<Field> newStandardPath = newPath.Where(x => x.GetFieldType() < Enumerations.FieldType.BASE).ToList();
                        int spIndex = newStandardPath.IndexOf(sf.Field);
                        List<Field> additionalPaths = new List<Field>();
                        // Example: with standard fields [A, S, B, C] and S special, spIndex is 1
                        // and B, C become waypoints. An IndexOf of -1 would start at 0 and take
                        // every standard field.
                        for (int i = spIndex+1; i < newStandardPath.Count; i++)
                        {
                            additionalPaths.Add(newStandardPath[i]);
                        }
                        CurrentPath = AIHelpers.CreatePath(AIHelpers.FindNewPath(CurrentBase.BaseField, new List<Field>() { sf.Field }, additionalPaths, StartField), Player);
                    }
                    else
                    {
                        // A null route leaves CurrentPath empty, so planning is retried on the
                        // next call.
                        List<Field> newPath = AIHelpers.FindNewPath(CurrentBase.BaseField, StartField);
                        if (newPath != null)
                        {
                            CurrentPath = AIHelpers.CreatePath(newPath, Player);
                        }
                    }
                }
                // Only reached with a null base; with no enemy base left there is nothing to attack.
                if (CurrentBase == null)
                {
                    AIHelpers.RemovePath(CurrentPath, Player);
                    InvertedPaths.Add(new InvertedPath(CurrentPath, Player));
                    CurrentBase = AIHelpers.FindNextBase(OwnBase, Team, AIScript);
                    if (CurrentBase != null) CurrentPath = AIHelpers.CreatePath(AIHelpers.FindNewPath(CurrentBase.BaseField, StartField), Player);
                }
            }
        }

        /// <summary>
        /// Runs its steps while IsJoiningDefense is clear. It undraws the defense fields on the
        /// attack path and every earlier defense path, then searches one new route from the first
        /// non-null queued target toward StartField.
        /// </summary>
        public override void Defend()
        {
            if (!IsJoiningDefense)
            {
                //remove defensefields from currentpath, we are curently already there
                if (PreviousAiState != AI.AIState.Defense && CurrentPath.Count > 0)
                {
                    // Example: with CurrentPath [P, D1, Q] and D1 a defense field, the list
                    // becomes [P, Q] and both D1 and P are undrawn.
                    List<Field> currentFields = CurrentPath.Where(field => DefenseFields.Contains(field)).ToList();
                    foreach (Field defenseField in currentFields)
                    {
                        CurrentPath.Remove(defenseField);
                    }
                    currentFields.Add(CurrentPath[0]);
                    AIHelpers.RemovePath(currentFields, Player);
                }
                if (CurrentDefensePaths.Count > 0)
                {
                    foreach (List<Field> path in CurrentDefensePaths)
                    {
                        AIHelpers.RemovePath(path, Player);
                        InvertedPaths.Add(new InvertedPath(path, Player));
                    }
                    CurrentDefensePaths.Clear();
                }
                SpecialField sf = AIHelpers.FindSpecialField(new KIVariables(Team, Player, StartField, CurrentBase, SpecialFieldsList, DefenseFields), true);
                // Null entries are skipped until a unit is found or the queue empties. With no
                // unit found, no defense path is added.
                Unit target = Targets.Dequeue();
                while (target == null && Targets.Count > 0)
                {
                    target = Targets.Dequeue();
                }
                if (target != null)
                {
                    TargetUnit = target;
                    List<Field> wayPoints = new List<Field>();
                    if (sf != null)
                    {
                        wayPoints.Add(sf.Field);
                    }
                    List<Field> eventPath;
                    // A unit on or entering StartField is met from its current field, or from its
                    // previous one once it is on StartField, so the search never starts at its
                    // end.
                    if (TargetUnit.nextField == StartField)
                    {
                        if (TargetUnit.currentField == StartField)
                        {
                            eventPath = AIHelpers.FindNewPath(TargetUnit.previousField, wayPoints, StartField);
                        }
                        else
                        {
                            eventPath = AIHelpers.FindNewPath(TargetUnit.currentField, wayPoints, StartField);
                        }
                    }
                    else
                    {
                        // For a unit entering the own base, its current field (or its previous one
                        // when already on the base) becomes a waypoint after any special field.
                        if (TargetUnit.nextField == OwnBase.BaseField)
                        {
                            if (TargetUnit.currentField == OwnBase.BaseField)
                            {
                                wayPoints.Add(TargetUnit.previousField);
                            }
                            else
                            {
                                wayPoints.Add(TargetUnit.currentField);
                            }
                        }
                        eventPath = AIHelpers.FindNewPath(TargetUnit.nextField, wayPoints, StartField);
                    }
                    CurrentDefensePaths.Add(AIHelpers.CreatePath(eventPath, Player));
                }
            }
        }

        /// <summary>
        /// The given base is not stored; Attack picks its own target, which FindNextBase makes the
        /// base an ally attacks. No joining flag is kept, since Attack plans nothing while one is.
        /// </summary>
        public override void JoinAttack(Base enemyBase)
        {
            IsJoiningAttack = IsJoiningDefense = IsJoiningRepath = false;
            Attack();
        }
        
        public override void JoinHelp(Field defenseField)
        {
            IsJoiningAttack = IsJoiningRepath = false;
            IsJoiningDefense = true;
            Defend();
        }

        /// <summary>
        /// Only the flags change; clearing IsJoiningAttack lets a following Attack plan its own
        /// route.
        /// </summary>
        public override void JoinRepath(List<Field> pathToAvoid)
        {
            IsJoiningAttack = IsJoiningDefense = false;
            IsJoiningRepath = true;
        }

        /// <summary>
        /// Only units nearer than all earlier ones are queued, with priority Int32.MaxValue minus
        /// the truncated x/z distance. Example: 4.8 then 2.1 gives MaxValue - 4 and MaxValue - 2.
        /// Any enemy unit on a defense field makes the result true.
        /// </summary>
        public override bool IsDefenseNeeded()
        {
            float closestTarget = Single.MaxValue;
            bool needsDefense = false;
            foreach (Field defenseField in DefenseFields)
            {
                foreach (Unit unit in defenseField.UnitsOnField)
                {
                    if (unit.Team == Team)
                    {
                        continue;
                    }
                    float dis = Vector2.Distance(new Vector2(unit.transform.position.x, unit.transform.position.z), new Vector2(AIScript.transform.position.x, AIScript.transform.position.z));
                    if (closestTarget > dis)
                    {
                        closestTarget = dis;
                        Targets.Enqueue(unit, Int32.MaxValue - (int) dis);
                    }
                    needsDefense = true;
                }
            }
            return needsDefense;
        }
    }
}
