/*
 * Spawns the boss's units from the field it stands on. Activate sets a unit budget, a round
 * interval, the spawns per round and the mode; castle mode picks one fixed neighbour, and ground
 * mode picks random neighbours without repeats. Update runs the rounds. It builds paths to the
 * enemy base once. On the ground it queues fields and sets the animation trigger, and the
 * spellcast event later calls SpawnSpellcastUnits; in other stages it spawns at once. Living units
 * are tracked in UnitList until their DieNotification removes them. The spawner turns itself off
 * and notifies when the budget is spent or the living count passes the stage limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using Brimerel.Utility;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.Bosses.World3
{
    public class BossWorld3Spawn : NetworkBehaviour
    {
        /// <summary>
        /// Parameterless callback type used for MaxUnitsSpawnedNotification.
        /// </summary>
        public delegate void Notification();

        public GameObject UnitPrefab;
        /// <summary>
        /// Invoked from Update in the same frame the spawner deactivates itself.
        /// </summary>
        public Notification MaxUnitsSpawnedNotification;
        public Field CurrentField { get; set; }
        /// <summary>
        /// Counts only units that were still in UnitList when removed, so a repeated death notice
        /// for one unit counts once.
        /// </summary>
        public int DeadUnitCount { get; private set; }
        /// <summary>
        /// Remaining budget, decremented once per chosen field in Update rather than per unit
        /// actually created.
        /// </summary>
        public int MaxUnitsPerActivation;
        public int SpawnsPerInterval;

        public List<Unit> UnitList = new List<Unit>();
        private Vector3 spawnPosition;
        private Quaternion spawnRotation;
        /// <summary>
        /// Seconds between rounds; 1 until Activate overwrites it.
        /// </summary>
        private float spawnIntervall = 1f;
        private bool isActivated;
        /// <summary>
        /// Cached in Awake; Update and SpawnUnit dereference it without checks.
        /// </summary>
        private BossWorld3 Boss;
        /// <summary>
        /// Every path created by BuildPathsToEnemyBase is kept here so DeleteAllPaths can remove it
        /// again for Boss.Player.
        /// </summary>
        private readonly List<List<Field>> _deployedPaths = new List<List<Field>>();
        private bool IsCastle;
        /// <summary>
        /// Target neighbour of the unit being spawned. Update, BuildPathsToEnemyBase and SpawnUnit
        /// all read it, so it must be set before each of them runs.
        /// </summary>
        private Field SpawnField;
        /// <summary>
        /// Latch that limits path building to one time until DeleteAllPaths clears it.
        /// </summary>
        private bool PathsDeployed;
        /// <summary>
        /// Fields queued during the ground stage, waiting for the spellcast animation event.
        /// </summary>
        private readonly List<Field> _spellcastFields = new List<Field>();

        private void Awake()
        {
            Boss = GetComponent<BossWorld3>();
        }

        /// <summary>
        /// Overwrites the budget instead of adding to it. The timer, UnitList, DeadUnitCount and
        /// the deployed paths carry over from the previous activation.
        /// </summary>
        public void Activate(Field field, int maxUnits, float intervall, int spawnsPerInterval, bool isCastle)
        {
            CurrentField = field;
            MaxUnitsPerActivation = maxUnits;
            spawnIntervall = intervall;
            SpawnsPerInterval = spawnsPerInterval;
            isActivated = true;
            IsCastle = isCastle;
        }

        /// <summary>
        /// Also turns SpawnUnit into a no-op, so spellcast fields queued before this produce no
        /// units.
        /// </summary>
        public void Deactivate()
        {
            isActivated = false;
        }

        /// <summary>
        /// Accumulates frame time and is zeroed after each round; any overshoot past the interval
        /// is dropped.
        /// </summary>
        private float timer;
        private void Update()
        {
            if (!isActivated)
            {
                return;   
            }
            // With <= a round can still start when the living count equals the stage limit, and it
            // may add SpawnsPerInterval units. Example: budget 5 with 2 per round gives rounds of
            // 2, 2 and 1, and the next frame takes the else branch.
            if (MaxUnitsPerActivation > 0 && UnitList.Count <= Boss.MaxUnitsInCurrentStage())
            {
                timer += Time.deltaTime;
                if (timer >= spawnIntervall)
                {
                    // Only pathable non-null neighbours are candidates; when none is left, the
                    // interval spawns no more.
                    var neighbors = CurrentField.GetNeighbors().Where(f => f != null && CurrentField.isPathable(f, f)).ToList();
                    for (int i = 0; i < SpawnsPerInterval; i++)
                    {
                        if (MaxUnitsPerActivation <= 0 || neighbors.Count == 0)
                        {
                            break;
                        }

                        var spawnTargetVector = Vector3.forward;
                        SpawnField = null;
                        if (IsCastle)
                        {
                            // Castle mode looks for the neighbour closest to the point 5 units
                            // along the boss's negative up axis. That field is not removed, so
                            // every spawn in the round goes toward it, and a tie goes to the first
                            // in neighbour order.
                            var min = neighbors.Min(field => Vector3.Distance(field.transform.position, gameObject.transform.position + -gameObject.transform.up*5f));
                            SpawnField =
                                neighbors.FirstOrDefault(
                                    field => Vector3.Distance(field.transform.position, gameObject.transform.position + -gameObject.transform.up * 5f) == min);
                            spawnTargetVector = (SpawnField.transform.position - CurrentField.transform.position).normalized;
                        }
                        else
                        {
                            // Ground mode removes each chosen field from the candidates, so one
                            // interval spreads units over different neighbours; more spawns than
                            // candidates exhaust the list, which ends the interval above.
                            SpawnField = neighbors[UnityEngine.Random.Range(0, neighbors.Count)];
                            neighbors.Remove(SpawnField);
                            spawnTargetVector = (SpawnField.transform.position - CurrentField.transform.position).normalized;
                        }

                        // Paths are built only here, after SpawnField is set, because the castle
                        // case builds its single path to that field.
                        if (!PathsDeployed)
                        {
                            BuildPathsToEnemyBase();
                        }
                        spawnRotation = Quaternion.LookRotation(spawnTargetVector);
                        // Places the spawn 6 units from the field's centre toward the chosen
                        // neighbour; SpawnUnit then adds 0–1 units of jitter on x and z.
                        spawnPosition = CurrentField.transform.position + spawnTargetVector * 6;
                        // On the ground the unit is created later by the animation's spellcast
                        // event; the budget is still decremented now, when the trigger is set. A
                        // trigger set again in the same frame fires once, so each chosen field
                        // waits for that event, which spawns toward all of them.
                        if (Boss.CurrentStage == Boss3Stage.OnGround)
                        {
                            _spellcastFields.Add(SpawnField);
                            Boss.Animator.SetTrigger("Spellcast");
                        }
                        else
                        {
                            SpawnUnit();
                        }

                        MaxUnitsPerActivation--;
                    }
                    // Zeroed even when the round ended early through the break.
                    timer = 0;
                }
            }
            else
            {
                // Reached both when the budget is gone and when living units exceed the stage
                // limit. In both cases the spawner stops for good rather than pausing until units
                // die.
                if (MaxUnitsSpawnedNotification != null)
                {
                    MaxUnitsSpawnedNotification();
                }

                isActivated = false;
            }
        }

        /// <summary>
        /// Matches the unit's DieNotification signature; the damage type is ignored.
        /// </summary>
        public void RemoveUnitFromList(Unit unit, Enumerations.DamageType type)
        {
            if (UnitList.Contains(unit))
            {
                UnitList.Remove(unit);
                DeadUnitCount++;
            }
        }

        private void Start()
        {
            DeadUnitCount = 0;
        }

        private void OnDestroy()
        {

            // Iterates a copy so that RemoveUnitFromList, if reached through die(), can edit
            // UnitList without breaking the loop.
            var list = new List<Unit>(UnitList);
            foreach (var item  in list)
            {
                // Unity's bool conversion skips units whose objects are already destroyed.
                if (item)
                {
                    item.die();
                }
            }
        }

        private void BuildPathsToEnemyBase()
        {
            // On the castle, one path goes to SpawnField. On the ground, a path goes to every grid
            // field that is not mountain or hole, which is n*m path searches. Any other stage
            // builds nothing and leaves PathsDeployed false, so the next spawn tries again.
            switch (Boss.CurrentStage)
            {
                case Boss3Stage.OnCastle:
                    if (SpawnField != null)
                    {
                        var path = AiScripts.AIHelpers.FindNewPath(Boss.EnemyBase.BaseField, SpawnField);
                        AiScripts.AIHelpers.CreatePath(path, Boss.Player);
                        _deployedPaths.Add(path);
                    }

                    // Set even when SpawnField is null, so that case builds no path until
                    // DeleteAllPaths resets the latch.
                    PathsDeployed = true;
                    break;
                case Boss3Stage.OnGround:
                    var fields = FieldGeneration.main.Fields;
                    for (int n = 0; n < fields.GetLength(0); n++)
                    {
                        for (int m = 0; m < fields.GetLength(1); m++)
                        {
                            var field = fields[n, m];
                            if (!AiScripts.AIHelpers.IsFieldMountainOrHole(field))
                            {
                                var path = AiScripts.AIHelpers.FindNewPath(Boss.EnemyBase.BaseField, field);
                                AiScripts.AIHelpers.CreatePath(path, Boss.Player);
                                _deployedPaths.Add(path);
                            }
                        }
                    }

                    PathsDeployed = true;
                    break;
            }
        }

        public void DeleteAllPaths()
        {
            foreach (var deployedPath in _deployedPaths)
            {
                AiScripts.AIHelpers.RemovePath(deployedPath, Boss.Player);
            }
            _deployedPaths.Clear();
            // Lets the next spawn rebuild paths for the stage that is current then.
            PathsDeployed = false;
        }

        /// <summary>
        /// The ground stage's spellcast event: a unit toward each field chosen since the last one.
        /// </summary>
        public void SpawnSpellcastUnits()
        {
            // Direction and position are computed from CurrentField as it is when the event fires,
            // not when the field was queued.
            foreach (Field field in _spellcastFields)
            {
                SpawnField = field;
                var spawnTargetVector = (SpawnField.transform.position - CurrentField.transform.position).normalized;
                spawnRotation = Quaternion.LookRotation(spawnTargetVector);
                spawnPosition = CurrentField.transform.position + spawnTargetVector * 6;
                SpawnUnit();
            }
            // Cleared even when SpawnUnit returned early, so queued fields are dropped rather than
            // kept.
            _spellcastFields.Clear();
        }

        /// <summary>
        /// Uses spawnPosition, spawnRotation and SpawnField as left by the caller, and does nothing
        /// while deactivated.
        /// </summary>
        public void SpawnUnit()
        {
            if (!isActivated)
            {
                return;
            }
        
            GameObject newUnit = Instantiate(UnitPrefab,
                spawnPosition + new Vector3(UnityEngine.Random.Range(0.0f, 1.0f), 0,
                    UnityEngine.Random.Range(0.0f, 1.0f)),
                spawnRotation);
            // Spawns the instance over the network before parenting it under the unit container.
            NetworkServer.Spawn(newUnit);
            newUnit.transform.SetParent(FieldGeneration.main.UnitParent.transform);
            Unit unit = (Unit) newUnit.GetComponent("Unit");
            // The unit starts registered on the boss's field, added to its UnitsOnField at most
            // once, with SpawnField as its first step.
            unit.lastArrowField = CurrentField;
            unit.currentField = CurrentField;

            if (!unit.currentField.UnitsOnField.Contains(unit))
            {
                unit.currentField.UnitsOnField.Add(unit);
            }

            unit.nextField = SpawnField;
            // Sends the next field's grid indices n and m.
            unit.SendUpdateNextField(SpawnField.n, SpawnField.m);

            unit.InitialKnight(Boss.Player, Boss.Team);
            UnitList.Add(unit);

            // Subscribing here is what lets a dying unit leave UnitList and raise DeadUnitCount.
            unit.DieNotification += RemoveUnitFromList;

            if (Boss.CurrentStage == Boss3Stage.OnGround)
            {
                // Ground stage returns the animator to Idle after each unit.
                Boss.Animator.SetTrigger("Idle");
            }
        }
    }
}
