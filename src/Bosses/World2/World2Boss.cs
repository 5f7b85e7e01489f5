/*
 * Runs the boss fight as a state machine driven by movement, damage and spawning callbacks. Start
 * wires up the BossMovement and BossDamagePart on Head and the BossSpawnPart, creates the health
 * bar, and builds AI paths toward the hole fields. Nothing happens until
 * KnightsStartSpawningEvent. Then the boss flies the StartAnimationPath and SwitchPosition jumps
 * it through random hole fields. After a final move onto a neighboring field, the next phase
 * starts spawning and accepts damage. A phase ends by time, damage or exhausted spawns according
 * to its flags and leads to another SwitchPosition. At zero health a death move plays, the death
 * prefab is spawned and the boss is destroyed.
 */
using Brimerel.AiScripts;
using Brimerel.BaseScripts;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.UI;
using Brimerel.UnitScripts;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.Bosses.World2
{
    public class World2Boss : MonoBehaviour
    {
        /// <summary>
        /// Type flags can combine. Health ends the phase after EndHealth damage since the phase
        /// began, Time after EndTime seconds spent standing still, and Units once the spawner's
        /// MaxUnits are all spawned.
        /// </summary>
        [Serializable]
        public struct Phase
        {
            [Brimerel.Enumerations.EnumFlags]
            public World2BossPhases Type;
            public float EndHealth;
            public float EndTime;

            public int MaxUnits;
            [Range(1, 4)]
            public int UnitsPerIntervall;
            public float Intervall;
        }

        /// <summary>
        /// The sign of Height chooses the jump style in BossMovement.JumpFromPositionToField:
        /// negative dives underground, zero or positive arcs above.
        /// </summary>
        [Serializable]
        private struct BossMovementPoints
        {
            public Field Field;
            public float Height;
        }

        /// <summary>
        /// A TravelSpeed of -1 makes BossMovement use its own Speed for that waypoint.
        /// </summary>
        [Serializable]
        public struct AnimationPoint
        {
            public float TravelSpeed;
            public Vector3 Point;
        }
        
        public int Player;
        public int Team;

        /// <summary>
        /// Filled on first use with HOLE fields whose neighbors all pass CheckHoleField.
        /// SwitchPosition reorders this list in place.
        /// </summary>
        private List<Field> holeFields;

        public int MinHoleJumps = 2;
        public int MaxHoleJumps = 7;
        public float MinHeight = 20;
        public float MaxHeight = 50;

        public float TravelTime = 4;


        /// <summary>
        /// The jumps still to do in the current repositioning, taken from the front in
        /// OnMovmentFinished.
        /// </summary>
        private List<BossMovementPoints> path = new List<BossMovementPoints>();

        private BossMovement movement;
        /// <summary>
        /// bossMoves is true during the hole jumps and toNeighborField during the last move. Either
        /// one pauses the Time phase counter.
        /// </summary>
        private bool bossMoves = false;
        private bool toNeighborField = false;

        public Field PreviousField;
        public Field CurrentField;
        public Field NextField;

        public HealthBarNew healthbarUnit;
        private HealthBarNew healthbar;

        public GameObject Head;

        private BossDamagePart damagePart;

        /// <summary>
        /// The damage part's health when the current phase started, used for the EndHealth
        /// threshold.
        /// </summary>
        private float startHealth = -1;

        public Phase[] Phases;
        private float Timer;
        /// <summary>
        /// The value -1 means no phase has run yet. The first NextPhase makes it 0.
        /// </summary>
        private int currentPhaseIndex = -1;
        private BossSpawnPart spawnPart;

        private bool active;

        private bool StartAnimationIsMoving;
        public List<AnimationPoint> StartAnimationPath = new List<AnimationPoint>();
        private bool StartAnimation = true;

        private bool DeathAnimation;

        [Header("Death Animation")]
        [SerializeField]
        private Vector3 BeforeDeathAnimationPosition;
        [SerializeField]
        private Vector3 DeathAnimationPosition;
        [SerializeField]
        private Quaternion DeathAnimationRotation;
        [SerializeField]
        private GameObject DeathAnimationPrefab;

        [Header("Spawn Hole Animation")]
        public GameObject SpawnHoleAnimation;
        private GameObject SpawnHoleAnimationInstance;

        // Use this for initialization
        void Start()
        {
            movement = Head.GetComponent<BossMovement>();
            movement.MovementFinishedNotification += OnMovmentFinished;

            damagePart = Head.GetComponent<BossDamagePart>();
            damagePart.NotifyDamage += OnDamage;
            damagePart.NotifyAbilityHit += OnAbilityHit;

            spawnPart = GetComponent<BossSpawnPart>();
            spawnPart.MaxUnitsSpawnedNotification += OnAllUnitsSpawned;

            healthbar = Instantiate(healthbarUnit);
            healthbar.attackable = damagePart;
            healthbar.transform.SetParent(CollectionGUI.main.lifebarBoss.transform, false);

            PlayerController.main.KnightsStartSpawningEvent += OnKnightsStartSpawningEvent;

            GeneratePathes();
        }

        private void OnAbilityHit(SkillType type, float damage)
        {
            if(type == SkillType.Meteor)
            {
                damagePart.GiveDamage((int)damage, null);
                damagePart.Deactivate();
                spawnPart.Deactivate();
                // Lowering the index makes the NextPhase that follows the repositioning run this
                // same phase again instead of advancing.
                currentPhaseIndex = currentPhaseIndex - 1; //Hacky but easiest way :D
                SwitchPosition();
            }
        }

        private void GeneratePathes()
        {
            if(holeFields == null || holeFields.Count == 0)
            {
                holeFields = new List<Field>();

                Field[,] fields = FieldGeneration.main.GetFields();
                Field f;
                for (int n = 0; n < fields.GetLength(0); n++)
                {
                    for (int m = 0; m < fields.GetLength(1); m++)
                    {
                        f = fields[n, m];

                        if (f.GetFieldType() == FieldType.HOLE)
                        {
                            if(CheckHoleField(f))
                                holeFields.Add(f);
                        }
                    }
                }
            }

            List<Field> fieldPath;
            foreach (Field f in holeFields)
            {
                foreach (Field fieldNeighbor in f.GetNeighbors())
                {
                    // For each neighbor of each hole field, a path is found from the player's own
                    // base and registered for Player.
                    fieldPath = AIHelpers.FindNewPath(FieldGeneration.main.ownPlayerBase.BaseField, fieldNeighbor);
                    AIHelpers.CreatePath(fieldPath, Player);
                }
            }
        }

        private void OnKnightsStartSpawningEvent(object sender, EventArgs e)
        {
            active = true;
        }

        // Update is called once per frame
        void Update()
        {
            if(active)
            {
                if (DeathAnimation)
                    return;
                if (StartAnimation)
                {
                    UpdateStartAnimation();
                    return;
                }


                // The order of the checks matters: during the first repositioning bossMoves is
                // true, so Phases is never indexed while currentPhaseIndex is still -1.
                if (!bossMoves && !toNeighborField && (Phases[currentPhaseIndex].Type & World2BossPhases.Time) == World2BossPhases.Time)
                {
                    Timer += Time.deltaTime;
                    if (Timer >= Phases[currentPhaseIndex].EndTime)
                        EndPhase();
                }
            }
        }

        /// <summary>
        /// Waypoints are used one at a time. OnMovmentFinished clears StartAnimationIsMoving, and
        /// the next frame takes the next point. The list is consumed, so the animation plays once.
        /// </summary>
        private void UpdateStartAnimation()
        {
            if (!StartAnimationIsMoving)
            {
                if (StartAnimationPath.Count > 0)
                {
                    StartAnimationIsMoving = true;
                    movement.GoNormalToPosition(Head.transform.position, StartAnimationPath[0].Point, StartAnimationPath[0].TravelSpeed);
                    StartAnimationPath.Remove(StartAnimationPath[0]);
                }
                else
                {
                    StartAnimation = false;
                    SwitchPosition();
                }
            }
        }

        private void OnAllUnitsSpawned()
        {
            // Without the Units flag, running out of spawns does not end the phase. It then waits
            // on its other conditions.
            if ((Phases[currentPhaseIndex].Type & World2BossPhases.Units) == World2BossPhases.Units)
                EndPhase();
        }

        private void OnDamage(int health)
        {
            // For example, startHealth 1000 and EndHealth 200 end the phase once health is 800 or
            // less.
            if ((Phases[currentPhaseIndex].Type & World2BossPhases.Health) == World2BossPhases.Health && health <= startHealth - Phases[currentPhaseIndex].EndHealth)
                EndPhase();

            if(health <= 0)
            {
                damagePart.Deactivate();
                Die();
            }
        }

        /// <summary>
        /// Stops every base's spawn point, roots all units, kills every unit whose Player is not 0
        /// (using a copy of the list) and hides both UIs. It then moves the head to
        /// BeforeDeathAnimationPosition at the default speed. Because DeathAnimation is set, the
        /// end of that move spawns the death prefab.
        /// </summary>
        private void Die()
        {
            DeathAnimation = true;

            Base.BaseList.ForEach(b => b.SpawnPoint.SetActive(false));
            Unit.UnitList.ForEach(u => u.isRooted = true);
            new List<Unit>(Unit.UnitList).ForEach(u => { if (u.Player != 0) u.die(); });
            CollectionGUI.main.gameObject.SetActive(false);
            CollectionUI.main.gameObject.SetActive(false);
            damagePart.Deactivate();
            spawnPart.Deactivate();

            movement.GoNormalToPosition(Head.transform.position, BeforeDeathAnimationPosition, -1);
        }

        private void SpawnDeathAnimation()
        {
            GameObject go = Instantiate(DeathAnimationPrefab, DeathAnimationPosition, DeathAnimationRotation);
            go.GetComponent<Boss2DeathAnimation>().Player = Player;
            // NetworkServer.Destroy removes the boss object across the network.
            NetworkServer.Destroy(gameObject);
        }

        private void OnMovmentFinished()
        {
            // The checks run in this order: death, start animation, remaining hole jumps, and
            // finally the end of the neighbor move, which starts the next phase.
            if(DeathAnimation)
            {
                SpawnDeathAnimation();
                return;
            }
            if (StartAnimation)
            {
                StartAnimationIsMoving = false;
                return;
            }
            if (bossMoves)
            {
                if (path.Count > 0)
                {
                    PreviousField = CurrentField;
                    CurrentField = NextField;
                    NextField = path[0].Field;

                    movement.JumpFromPositionToField(Head.transform.position, path[0].Field, path[0].Height, TravelTime);
                    path.Remove(path[0]);
                }
                else
                {
                    PreviousField = CurrentField;
                    CurrentField = NextField;
                    bossMoves = false;
                    // CurrentField is the last hole field here, and CheckHoleField ensured its
                    // neighbors exist and are pathable. One of the first four neighbors is picked.
                    // The hole becomes PreviousField, which StartPhase spawns around.
                    Field f = CurrentField.GetNeighbors()[UnityEngine.Random.Range(0, 4)];
                    CurrentField = f;
                    NextField = f;
                    movement.GoNormalToField(Head.transform.position, f, TravelTime);
                    toNeighborField = true;
                }
            }
            else
            {
                toNeighborField = false;
                NextPhase();
            }
        }

        private void NextPhase()
        {
            currentPhaseIndex++;
            // Past the last phase the index drops back, so the final phase repeats.
            if(currentPhaseIndex > Phases.Length-1)
                currentPhaseIndex = currentPhaseIndex-1;

            Timer = 0.0f;
            StartPhase();
        }

        private void StartPhase()
        {
            UnityEngine.Debug.LogFormat("Phase {0} has started.", currentPhaseIndex);
            startHealth = damagePart.Health;
            damagePart.Activate();
            // Units come out of PreviousField, the hole the boss just emerged from.
            spawnPart.Activate(PreviousField, Phases[currentPhaseIndex].MaxUnits, Phases[currentPhaseIndex].Intervall, Phases[currentPhaseIndex].UnitsPerIntervall);


            if(SpawnHoleAnimation != null)
            {
                SpawnHoleAnimationInstance = Instantiate(SpawnHoleAnimation, PreviousField.transform.position, SpawnHoleAnimation.transform.rotation);
            }
        }

        private void EndPhase()
        {
            UnityEngine.Debug.LogFormat("Phase {0} has ended.", currentPhaseIndex);
            damagePart.Deactivate();
            spawnPart.Deactivate();
            if (SpawnHoleAnimationInstance != null)
            {
                Destroy(SpawnHoleAnimationInstance);
            }
            SwitchPosition();
        }

        private void SwitchPosition()
        {
            path.Clear();
            if (holeFields == null || holeFields.Count == 0)
            {
                holeFields = new List<Field>();

                Field[,] fields = FieldGeneration.main.GetFields();
                Field f;
                for (int n = 0; n < fields.GetLength(0); n++)
                {
                    for (int m = 0; m < fields.GetLength(1); m++)
                    {
                        f = fields[n, m];

                        if (f.GetFieldType() == FieldType.HOLE)
                        {
                            if (CheckHoleField(f))
                                holeFields.Add(f);
                        }
                    }
                }
            }

            Field current = CurrentField;
            Field previous = PreviousField;


            // The integer Random.Range excludes its maximum, so the defaults give 2 to 6 and odd
            // results are rounded up. For example, 3 becomes 4. The loop adds jumpcount + 1
            // points.
            int jumpcount = UnityEngine.Random.Range(MinHoleJumps, MaxHoleJumps);
            if (jumpcount % 2 == 1)
                jumpcount += 1;
            for (int i = 0; i <= jumpcount; i++)
            {
                BossMovementPoints newPoint = new BossMovementPoints();

                // Reshuffles until the front differs from both the current and the previous field,
                // so no field repeats back to back and no A-B-A hop occurs. This needs a hole
                // field other than those two, or the loop does not end.
                while (holeFields[0] == current || holeFields[0] == previous)
                {
                    holeFields.Shuffle();
                }

                newPoint.Field = holeFields[0];
                newPoint.Height = 0;
                previous = current;
                current = newPoint.Field; 
                path.Add(newPoint);
            }

            int indexFromLast = 0;
            for (int i = path.Count-1; i >= 0; i--)
            {
                BossMovementPoints pointDetails = path[i];

                // Heights alternate from the end, and the last point is always negative. With
                // jumpcount 4, five points get −,+,−,+,−. Dropping the first leaves +,−,+,−: an
                // arc first and an underground dive last.
                pointDetails.Height = ((indexFromLast % 2 == 0) ? -1 : 1) * UnityEngine.Random.Range(MinHeight, MaxHeight);

                path[i] = pointDetails;

                indexFromLast += 1;
            }

            path.RemoveAt(0);

            CurrentField = NextField;
            NextField = path[0].Field;

            // The first jump starts right away and leaves its point, so jumpcount − 1 points
            // remain for OnMovmentFinished.
            movement.JumpFromPositionToField(Head.transform.position, path[0].Field, path[0].Height, TravelTime);
            path.Remove(path[0]);
            bossMoves = true;
        }

        private bool CheckHoleField(Field f)
        {
            foreach (Field neighbor in f.GetNeighbors())
            {
                // A hole qualifies only if every neighbor exists and isPathable from the neighbor
                // to the hole.
                if (neighbor == null || neighbor.isPathable(neighbor, f) == false)
                    return false;
            }
            return true;
        }
    }
}
