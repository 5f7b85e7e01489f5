/*
 * Runs a boss that moves through three stages: on the castle, then on the ground, then as a giant,
 * and after that it counts as dead. Each stage is a BossWorld3Behavior object that holds the
 * health, the per-frame actions and the condition for moving on. Update polls that condition,
 * switches stage when it holds, runs the behavior and copies its health back. The PlayerController
 * knights-start event creates the shared BossWorld3Attacks and the first stage, so it must fire
 * before Update reaches the behavior. Hit tests flatten box colliders onto the XZ plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using Brimerel.UI;
using Brimerel.UnitScripts;
using Brimerel.Utility;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.Bosses.World3
{
    public class BossWorld3 : Attackable
    {
        // Variables
        public int Player;
        public int Team;

        public Boss3Stage CurrentStage { get; private set; }

        public Animator Animator;

        public List<BoxCollider> CollisionColliders;

        public Field CurrentField;
        public Base EnemyBase;

        /// <summary>
        /// Null until OnPlayerStartsLevel runs, and replaced at each stage change.
        /// </summary>
        private BossWorld3Behavior _currentBehavior;
        private BossWorld3Attacks _attackScript;
        public BossWorld3Spawn Spawn;
        private Collider _collider;
        private SkinnedMeshRenderer _meshRenderer;

        [Header("Stage 1")]
        public int MaxHealthStage1;
        public int MaxUnitsStage1 = 30;
        public float SpawnIntervallStage1 = 3f;
        public int SpawnPerIntervallStage1 = 1;
        public Mesh Stage1CastleMesh;
        public GameObject Stage1Explosion;
        public GameObject BombGameObject;
        public GameObject FireBombGameObject;
        public GameObject WaterBombGameObject;
        public GameObject NatureBombGameObject;
        public Vector3 Stage1AttackColliderSize;
        

        [Header("Stage 2")]
        public int MaxHealthStage2;
        public int MaxUnitsStage2 = 30;
        public float SpawnIntervallStage2 = 3f;
        public int SpawnPerIntervallStage2 = 1;
        public GameObject Boss3GameObject;
        public GameObject Boss3ArmGameObject;
        public GameObject TeleportSmoke;
        public Vector3 Stage2AttackColliderSize;
        public GameObject SummonEffect;
        public GameObject AttackMagicGameObject;

        [Header("Stage 3")]

        public GameObject CrystalGameObject;
        public GameObject RockGameObject;
        public int MaxHealthStage3;
        public int NumberOfCrystals = 3;
        public Vector3 Stage3AlchemistPosition;
        public Vector3 Stage3AlchemistRotation;
        public float Stage3AlchemistScaleFactor = 11;
        public GameObject Stage3FloatingCloud;

        public bool Defeated = false;

        public Mesh CurrentSkin;

        public HealthBarNew healthbarUnit;
        private HealthBarNew healthbar;

        /// <summary>
        /// Advances exactly one stage from CurrentStage, rebuilds the scene objects for it and
        /// creates the next behavior. The spawner is deactivated at the start of every call,
        /// including the call that ends the fight.
        /// </summary>
        private void ChangeStageOnConditionMatch()
        {
            Spawn.Deactivate();

            switch (CurrentStage)
            {
                case Boss3Stage.OnCastle:
                    Instantiate(Stage1Explosion, CurrentField.transform.position, Stage1Explosion.transform.rotation);
                    _meshRenderer.enabled = false;
                    // The castle mesh is hidden, and the standing figure is placed at the boss's
                    // origin at double scale.
                    Boss3GameObject.transform.localPosition = new Vector3(0, 0, 0);
                    Boss3GameObject.transform.localScale = new Vector3(2, 2, 2);

                    if (CollisionColliders.Count > 0)
                    {
                        // Only the first collision collider is resized, to 4 by 4 by 7; any others
                        // keep their size.
                        CollisionColliders.First().size = new Vector3(4, 4, 7);
                    }

                    ((BoxCollider)_collider).size = Stage2AttackColliderSize;
                    Spawn.DeleteAllPaths();
                    CurrentStage = Boss3Stage.OnGround;
                    _currentBehavior = new BossWorld3StageOnGround(Player, Team, EnemyBase.BaseField, _attackScript, MaxHealthStage2, gameObject, this);
                    break;
                case Boss3Stage.OnGround:
                    // Smoke appears at the old field and again at the stage 3 position, which is
                    // set before the second smoke is placed.
                    Instantiate(TeleportSmoke, CurrentField.transform.position, TeleportSmoke.transform.rotation);
                    gameObject.transform.localPosition = Stage3AlchemistPosition;
                    Boss3GameObject.transform.localScale = new Vector3(Stage3AlchemistScaleFactor, Stage3AlchemistScaleFactor, Stage3AlchemistScaleFactor);
                    gameObject.transform.localRotation = Quaternion.Euler(Stage3AlchemistRotation);
                    Instantiate(TeleportSmoke, gameObject.transform.position, TeleportSmoke.transform.rotation);
                    Instantiate(Stage3FloatingCloud, gameObject.transform.position, Stage3FloatingCloud.transform.rotation);
                    // The holding point is a copied Vector3, so it must be read again from the arm
                    // after the move; otherwise later throws would start from the arm's old place.
                    _attackScript.BombHoldingPoint = Boss3ArmGameObject.transform.position;
                    _meshRenderer.enabled = false;

                    CurrentStage = Boss3Stage.Giant;
                    _currentBehavior = new BossWorld3StageGiant(Player, Team, EnemyBase.BaseField, _attackScript, CrystalGameObject, MaxHealthStage3, this, NumberOfCrystals);
                    // From the giant stage on, the boss is taken out of UnitAttack.AttackList.
                    UnitAttack.AttackList.Remove(this);
                    break;
                case Boss3Stage.Giant:
                    CurrentStage = Boss3Stage.Dead;
                    Defeated = true;
                    // Reports the boss's player to the WinScreen. Defeated makes every later
                    // Update return early.
                    FindObjectOfType<WinScreen>().CastleIsDestroyed(Player);
                    break;
                default:
                    return;
            }
        }

        public override void Start()
        {
            base.Start();
            FindObjectOfType<PlayerController>().KnightsStartSpawningEvent += OnPlayerStartsLevel;

            // This renderer is recoloured below and hidden at each stage change.
            _meshRenderer = GetComponent<SkinnedMeshRenderer>();

            if (_collider == null)
            {
                _collider = GetComponentInChildren<BoxCollider>();
            }

            // A -90 degree turn about X, applied once at start.
            transform.Rotate(new Vector3(-90, 0, 0));

            // This edits the shared mesh, so every renderer that uses that mesh gets the player's
            // colour.
            MeshUtility.ReplaceVectorColor(_meshRenderer.sharedMesh, Settings.main.PlayerReplacementColor,
                Settings.main.GetColor(Player, Team));

            healthbar = Instantiate(healthbarUnit);
            healthbar.attackable = this;
            // false keeps the bar's own local layout when it is parented under the boss life bar.
            healthbar.transform.SetParent(CollectionGUI.main.lifebarBoss.transform, false);
           
            
        }

        private void OnPlayerStartsLevel(object sender, EventArgs e)
        {
            
            // The player's own base is the target for every stage, and its field is passed to the
            // attacks and to each behavior.
            EnemyBase = FieldGeneration.main.ownPlayerBase;
            _attackScript = new BossWorld3Attacks(
                BombGameObject,
                FireBombGameObject,
                WaterBombGameObject,
                NatureBombGameObject,
                RockGameObject,
                Boss3ArmGameObject.transform.position,
                EnemyBase.BaseField, CurrentField, this);
            CurrentStage = Boss3Stage.OnCastle;
            // The cast below holds because _collider was found with
            // GetComponentInChildren<BoxCollider> in Start.
            _currentBehavior = new BossWorld3StageOnCastle(Player, Team, EnemyBase.BaseField, _attackScript, MaxHealthStage1, this);

            ((BoxCollider)_collider).size = Stage1AttackColliderSize;
        }

        /// <summary>
        /// Projects the collider's world bounds onto the XZ plane: bounds from (1,0,2) to (5,3,6)
        /// give a rect spanning x 1..5 and y 2..6. The collider is fetched lazily in case this runs
        /// before Start.
        /// </summary>
        private Rect GetRect()
        {
            if (_collider == null)
            {
                _collider = GetComponentInChildren<BoxCollider>();
            }

            Rect rect = new Rect(0, 0, 0, 0);
            rect.min = new Vector2(_collider.bounds.min.x, _collider.bounds.min.z);
            rect.max = new Vector2(_collider.bounds.max.x, _collider.bounds.max.z);
            return rect;
        }

        public override bool IsEnemyInTargetRange(float targetDistance, Vector3 attackPosition, int player = -1)
        {
            // Units of the boss's own player never count it as a target; the default of -1 falls
            // through to the base check.
            if (player == Player)
                return false;

            return base.IsEnemyInTargetRange(targetDistance, attackPosition, player);
        }

        public override bool IsInAttackRange(Vector3 attacker, int player = -1)
        {
            if (player == Player)
                return false;

            // true lets Contains accept a rect whose min and max are swapped.
            return GetRect().Contains(new Vector2(attacker.x, attacker.z), true);
        }

        public override void GiveDamage(int damage, Unit unit)
        {
            // The attacking unit is ignored. Health lives in the behavior and reaches Health on
            // the next Update.
            _currentBehavior.Damage(damage);
        }

        void Update()
        {
            // Nothing happens until field generation is running. After that, _currentBehavior must
            // already exist.
            if (!FieldGeneration.main.running)
            {
                return;
            }

            if (Defeated)
            {
                return;
            }

            // The condition is checked before DoBehavior, so on the frame of a switch the new
            // stage's behavior runs at once.
            if (_currentBehavior.ChangeStageCondition())
            {
                ChangeStageOnConditionMatch();
            }
            _currentBehavior.DoBehavior();
            Health = _currentBehavior.Health;
        }

        public void OnEventAnimation(string name)
        {
            _currentBehavior.OnAnimationEvent(name);
        }

        public override List<Rect> GetCollisionRects(int player = -1)
        {
            return CollisionColliders.Select(GenerateRectsOutOfBoxColliders).ToList();
        }

        /// <summary>
        /// Same XZ projection as GetRect, made static so GetCollisionRects can map each collision
        /// collider with it.
        /// </summary>
        public static Rect GenerateRectsOutOfBoxColliders(BoxCollider col)
        {
            return new Rect(0, 0, 0, 0){
                min = new Vector2(col.bounds.min.x, col.bounds.min.z),
                max = new Vector2(col.bounds.max.x, col.bounds.max.z),
            };
        }

        /// <summary>
        /// Giant and Dead stages allow no units and return 0.
        /// </summary>
        public int MaxUnitsInCurrentStage()
        {
            if (CurrentStage == Boss3Stage.OnCastle)
            {
                return MaxUnitsStage1;
            }
            if (CurrentStage == Boss3Stage.OnGround)
            {
                return MaxUnitsStage2;
            }
            return 0;
        }

        private void UNetVersion()
        {

        }

        /// <summary>
        /// Adds no data of its own; both directions only defer to Attackable.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            var retval = base.OnSerialize(writer, forceAll);

            return retval;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
