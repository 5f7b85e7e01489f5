/*
 * Plans this AI player's attack and defense routes across the field grid, draws them for Player,
 * and queues each route it takes off the board as an InvertedPath. Attack either chooses its own
 * target base or, after JoinAttack, follows the base handed in and marks the AI as helping
 * another. JoinRepath only stores fields and a flag, which the next planning Attack turns into
 * extra waypoints. IsDefenseNeeded scans the defense fields for enemy units and queues the nearer
 * ones in Targets, which Defend then drains to aim a defense path. All calls share CurrentPath,
 * CurrentDefensePaths, InvertedPaths, the joining flags and the AI states kept by AIStrategy.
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
    public class AdvancedStrategy : AIStrategy
    {

        /// <summary>
        /// Fields handed over by JoinRepath; while IsJoiningRepath is set they are added as
        /// waypoints to the next planned attack path.
        /// </summary>
        public List<Field> RepathFields;

        /// <summary>
        /// The base constructor runs with ownBase first, and UpdateVars then applies the passed
        /// strategy variables.
        /// </summary>
        public AdvancedStrategy(StrategyVariables vars, Base ownBase) : base(ownBase)
        {
            UpdateVars(vars);
        }

        /// <summary>
        /// Works in three stages. First, old paths are torn down when an attack is just starting.
        /// Then, unless joining another attack, a path is planned toward a base of its own
        /// choosing. Otherwise it follows the joined base and marks the AI as helping. A path is
        /// only planned when none is drawn or a reroute is pending, so repeated calls keep the same
        /// route.
        /// </summary>
        public override void Attack()
        {
            // Coming from any other state than attacking, or than helping the attack it still
            // joins, every defense path and the current path are taken off the board and queued as
            // inverted paths, so planning restarts from an empty path.
            if (PreviousAiState != AI.AIState.BaseAttack && !(IsJoiningAttack && PreviousAiState == AI.AIState.IsHelpingOther))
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
                // Clearing leaves CurrentPath empty, which the planning step below takes as the
                // cue to pick a base and a route.
                AIHelpers.RemovePath(CurrentPath, Player);
                InvertedPaths.Add(new InvertedPath(CurrentPath, Player));
                CurrentPath.Clear();
            }
            if (!IsJoiningAttack)
            {
                if (CurrentPath.Count == 0 || IsJoiningRepath)
                {
                    // A null result ends the call before the reroute flag is cleared, so a pending
                    // reroute is tried again on the next call.
                    CurrentBase = AIHelpers.FindNextBase(OwnBase, Team, AIScript);
                    if(CurrentBase == null) return;
                    // A rerouted path replaces the drawn one, which leaves the board as in the
                    // teardown above.
                    if (CurrentPath.Count > 0)
                    {
                        AIHelpers.RemovePath(CurrentPath, Player);
                        InvertedPaths.Add(new InvertedPath(CurrentPath, Player));
                        CurrentPath.Clear();
                    }
                    // When a special field suits this target, two searches run. The first route
                    // through the special field only serves to collect the standard fields that
                    // follow it. Those fields are then passed as extra waypoints to a second
                    // search, so the final path keeps the same course after the detour.
                    SpecialField sf = AIHelpers.FindSpecialField(new KIVariables(Team, Player, StartField, CurrentBase, SpecialFieldsList, DefenseFields));
                    if (sf != null)
                    {
                        List<Field> newPath = AIHelpers.FindNewPath(CurrentBase.BaseField, new List<Field>() { sf.Field }, StartField);
                        // Only fields whose type ranks below BASE are kept, so the index of
                        // the special field is looked up among standard fields only.
                        List<Field> newStandardPath = newPath.Where(x => x.GetFieldType() < Enumerations.FieldType.BASE).ToList();
                        int spIndex = newStandardPath.IndexOf(sf.Field);
                        List<Field> additionalPaths = new List<Field>();
                        // Example: with newStandardPath [A, S, B, C] and S the special field,
                        // spIndex is 1 and B, C become waypoints. If S is not among the standard
                        // fields, IndexOf gives -1 and every standard field is used.
                        for (int i = spIndex+1; i < newStandardPath.Count; i++)
                        {
                            additionalPaths.Add(newStandardPath[i]);
                        }
                        if (IsJoiningRepath)
                        {
                            // The fields to avoid come after the special field's tail, so they are
                            // the last waypoints before the base.
                            additionalPaths.AddRange(RepathFields);
                        }
                        CurrentPath = AIHelpers.CreatePath(AIHelpers.FindNewPath(CurrentBase.BaseField, new List<Field>() { sf.Field }, additionalPaths, StartField), Player);
                    }
                    else
                    {
                        // Without a special field, a reroute passes the avoidance fields alone as
                        // waypoints; otherwise the route is searched with no waypoints at all.
                        List<Field> newPath = IsJoiningRepath ? AIHelpers.FindNewPath(CurrentBase.BaseField, RepathFields, StartField) : AIHelpers.FindNewPath(CurrentBase.BaseField, StartField);
                        // With no route found no path is drawn; the next call plans again.
                        if (newPath != null)
                        {
                            CurrentPath = AIHelpers.CreatePath(newPath, Player);
                        }
                    }
                    // The reroute is done; later calls keep this path.
                    IsJoiningRepath = false;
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
            else
            {
                // A first call in state None is handled as if an attack had come before it, so the
                // planning block below is entered on the very first helping call.
                if (CurrentAiState == AI.AIState.None)
                {
                    PreviousAiState = AI.AIState.BaseAttack;
                }
                CurrentAiState = AI.AIState.IsHelpingOther;
                if (PreviousAiState == AI.AIState.BaseAttack || PreviousAiState == AI.AIState.IsHelpingOther)
                {
                    // The base set by JoinAttack is kept; a path is planned only when none exists
                    // yet. With no base left, the joining ends below.
                    if (CurrentPath.Count == 0 && CurrentBase != null)
                    {
                        SpecialField sf = AIHelpers.FindSpecialField(new KIVariables(Team, Player, StartField, CurrentBase, SpecialFieldsList, DefenseFields));
                        if (sf != null)
                        {
                            List<Field> newPath = AIHelpers.FindNewPath(CurrentBase.BaseField, new List<Field>() {sf.Field}, StartField);
                            List<Field> newStandardPath = newPath.Where(x => x.GetFieldType() < Enumerations.FieldType.BASE).ToList();
                            int spIndex = newStandardPath.IndexOf(sf.Field);
                            List<Field> additionalPaths = new List<Field>();
                            for (int i = spIndex + 1; i < newStandardPath.Count; i++)
                            {
                                additionalPaths.Add(newStandardPath[i]);
                            }
                            if (IsJoiningRepath)
                            {
                                additionalPaths.AddRange(RepathFields);
                            }
                            CurrentPath = AIHelpers.CreatePath(AIHelpers.FindNewPath(CurrentBase.BaseField, new List<Field>() { sf.Field }, additionalPaths, StartField), Player);
                        }
                        else
                        {
                            List<Field> newPath = IsJoiningRepath ? AIHelpers.FindNewPath(CurrentBase.BaseField, RepathFields, StartField) : AIHelpers.FindNewPath(CurrentBase.BaseField, StartField);
                            if (newPath != null)
                            {
                                CurrentPath = AIHelpers.CreatePath(newPath, Player);
                            }
                        }
                    }
                }
                // When the joined base is null, joining ends. The next state is Defense if
                // IsDefenseNeeded finds enemies on a defense field, which also queues them in
                // Targets; otherwise it is None.
                if (CurrentBase == null)
                {
                    IsJoiningAttack = false;
                    CurrentAiState = IsDefenseNeeded() ? AI.AIState.Defense : AI.AIState.None;
                }
                // Set last so the next call sees this state, which keeps the joined path (and plans
                // one if it is still empty).
                PreviousAiState = AI.AIState.IsHelpingOther;
            }
        }

        /// <summary>
        /// Aims one defense path at the next queued enemy. The defense fields on the attack path
        /// are undrawn, every older defense path is taken off and queued inverted, and a new route
        /// is searched from the target's position toward StartField. Both branches run the same
        /// steps, whether or not the AI joined another's defense.
        /// </summary>
        public override void Defend()
        {
            if (!IsJoiningDefense)
            {
                //remove defensefields from currentpath, we are curently already there
                if (PreviousAiState != AI.AIState.Defense && CurrentPath.Count > 0)
                {
                    // Example: with CurrentPath [P, D1, Q, D2] and D1, D2 defense fields,
                    // CurrentPath becomes [P, Q]. D1, D2 and P are undrawn, while P stays in the
                    // list.
                    List<Field> currentFields = CurrentPath.Where(field => DefenseFields.Contains(field)).ToList();
                    foreach (Field defenseField in currentFields)
                    {
                        CurrentPath.Remove(defenseField);
                    }
                    currentFields.Add(CurrentPath[0]);
                    AIHelpers.RemovePath(currentFields, Player);
                }
                // Only one defense path is kept: each earlier one is undrawn and queued inverted
                // before a new one is added.
                if (CurrentDefensePaths.Count > 0)
                {
                    foreach (List<Field> path in CurrentDefensePaths)
                    {
                        AIHelpers.RemovePath(path, Player);
                        InvertedPaths.Add(new InvertedPath(path, Player));
                    }
                    CurrentDefensePaths.Clear();
                }
                // A special field found here becomes the first waypoint of the defense route.
                SpecialField sf = AIHelpers.FindSpecialField(new KIVariables(Team, Player, StartField, CurrentBase, SpecialFieldsList, DefenseFields), true);
                // Null entries are dropped until a unit is found or the queue runs out. A null
                // result draws no defense path, which leaves CurrentDefensePaths empty after the
                // clearing above.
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
                    // A unit stepping onto StartField is met from the field it stands on. Once it
                    // is already on StartField, it is met from its previous field instead, so the
                    // search does not begin on its own end.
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
                        // A unit heading into the own base is tracked from its next field. The
                        // field it now holds, or its previous one when it is already on the base,
                        // is added as a waypoint after any special field.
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
            else
            {
                //remove defensefields from currentpath, we are curently already there
                if (PreviousAiState != AI.AIState.Defense && CurrentPath.Count > 0)
                {
                    // This branch takes the same teardown and targeting steps as the one above.
                    // IsJoiningDefense only selects the branch and is not cleared here.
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
        /// The base is stored before Attack runs, so the helping branch plans toward it. Clearing
        /// the other flags drops any pending reroute or defense join.
        /// </summary>
        public override void JoinAttack(Base enemyBase)
        {
            IsJoiningDefense = IsJoiningRepath = false;
            IsJoiningAttack = true;
            this.CurrentBase = enemyBase;
            Attack();
        }

        /// <summary>
        /// Clears the attack and reroute flags, so a later Attack plans its own route again, and
        /// builds a defense path at once from Targets.
        /// </summary>
        public override void JoinHelp(Field defenseField)
        {
            IsJoiningAttack = IsJoiningRepath = false;
            IsJoiningDefense = true;
            Defend();
        }

        /// <summary>
        /// Stores the list reference itself and plans nothing yet. The next Attack replans with
        /// these fields in its own-attack branch; in the helping branch they are used only when an
        /// empty path gets planned.
        /// </summary>
        public override void JoinRepath(List<Field> pathToAvoid)
        {
            RepathFields = pathToAvoid;
            IsJoiningRepath = true;
        }

        /// <summary>
        /// Distances are measured on the x/z plane between each enemy unit and the AI script's
        /// object. A unit is queued only when it is nearer than every unit seen before it, with
        /// priority Int32.MaxValue minus the truncated distance. Example: distances 5.2, 7.0 and
        /// 3.9 queue the first (MaxValue - 5) and the third (MaxValue - 3). The 7.0 unit is not
        /// queued but still makes the result true.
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
