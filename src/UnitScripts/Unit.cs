/*
 * Runs one networked lane unit: the server advances it from field to field, picks the nearest
 * target, paces attacks and handles its death, and clients mirror the results through synchronized
 * variables and client RPCs. Update runs the logic on every second frame, and FrameUpdateTimer
 * carries the time since the last logic pass into movement, rotation and timers. LateUpdate, on
 * the server only, times damage ticks with accumulator and AttackTime. A unit joins the static
 * UnitList in Start and leaves it in die or OnDestroy. Other code adds targets through
 * AddTargetToTargetList and deals damage through GiveDamage, and the unit's element sets damage
 * multipliers, meshes, weapons and sounds.
 */
using Brimerel.BaseScripts;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.Singleplayer;
using Brimerel.Utility;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.UnitScripts
{

    /// <summary>
    /// Main Unit script who inherate all Knight units
    /// </summary>
    public class Unit : NetworkBehaviour
    {
        /// <summary>
        /// Seconds between position broadcasts in FixedUpdate. syncTimer adds fixedDeltaTime until
        /// it reaches this value, so with 1 and a fixed step of 0.02 the server sends one position
        /// every 50 physics steps.
        /// </summary>
        protected const int syncTime = 1;

        //##### public #####
        public delegate void Notify(Unit unit, DamageType type);
        /// <summary>
        /// Invoked from die with this unit and the damage type stored at the killing hit. In the
        /// shown code die runs only inside updateServer, so listeners are told on the server side.
        /// </summary>
        public Notify DieNotification;

        /*    Static List of all living and spawend units     */
        public static List<Unit> UnitList = new List<Unit>();

        //Type
        public enum UnitType
        {
            /// <summary>
            /// The numeric order is relied on elsewhere: TypeMaterial is indexed with type minus
            /// one, Settings mesh and color tables with the plain value, and UpdateUnitType casts
            /// FieldType values straight to this enum.
            /// </summary>
            None,
            Red,
            Green,
            Blue
        };
        /// <summary>
        /// On clients the hook runs from OnDeserialize when a changed type arrives; on the server
        /// the NetworkType setter calls updateType itself before storing the value.
        /// </summary>
        [SyncVar(hook = "updateType")]
        public UnitType Type;
        /// <summary>
        /// Indexed as (int)type - 1, so entry 0 is Red, 1 Green and 2 Blue; at least three entries
        /// are needed before any element is applied.
        /// </summary>
        public Material[] TypeMaterial;
        /// <summary>
        /// Selects this player's row in Settings.main.PlayerUnitMeshes and is passed to
        /// Field.getNextField, so it decides which path the unit follows.
        /// </summary>
        [SyncVar]
        public int Player;
        /// <summary>
        /// Passed to unitCollision.moveTo with every movement step.
        /// </summary>
        [SyncVar]
        public int Team;
        public SkinnedMeshRenderer ownMeshRenderer;

        //Field movement
        public Field previousField;
        /// <summary>
        /// The field the unit left just before it last reached a field that still had a successor
        /// on the path. GetNextFieldAndUpdate extrapolates the walking direction from it when the
        /// path runs out.
        /// </summary>
        public Field lastArrowField;
        /// <summary>
        /// The field the unit last reached. die removes the unit from its UnitsOnField, so it has
        /// to be set by the time the unit dies.
        /// </summary>
        public Field currentField;
        /// <summary>
        /// The field the unit is walking to. Both updateServer and updateClients read its position
        /// with no null check, so it has to be assigned before the first logic pass; clients
        /// receive it through RpcUpdateNextField.
        /// </summary>
        public Field nextField;

        /// <summary>
        /// Made visible with the element's material in updateType and hidden again by GiveDamage on
        /// the killing hit.
        /// </summary>
        public GameObject TypeSymbolObject;
        /// <summary>
        /// Counts time only while currentField equals nextField; once it reaches NextFieldTime,
        /// checkForNextField forces an advance. GetNextFieldAndUpdate resets it.
        /// </summary>
        private float TimeSinceEnterNextField;
        [SerializeField]
        private float NextFieldTime = 3;


        // GhostScripts
        public GameObject Ghost_Prefab;

        // Geräusche Knight
        public AudioClip[] HitSound;
        /// <summary>
        /// Hit clips per element. playHitSound picks one at random from the array matching Type, so
        /// any array that can be chosen must have at least one clip.
        /// </summary>
        public AudioClip[] HitWaterSound;
        public AudioClip[] HitFireSound;
        public AudioClip[] HitForestSound;

        /// <summary>
        /// Played once from updateType when the unit takes on that element; the same non-empty
        /// requirement applies.
        /// </summary>
        public AudioClip[] BuffWaterSound;
        public AudioClip[] BuffFireSound;
        public AudioClip[] BuffForestSound;

        /// <summary>
        /// A random clip from this array is played on the spawned ghost in SpawnGhost.
        /// </summary>
        public AudioClip[] DieSound;

        // Geräusch Quelle
        public AudioSource audiosource;

        /// <summary>
        /// Fetched in Start and used in every logic pass on both server and clients, for the Idle,
        /// Attack, Death and multiplier parameters.
        /// </summary>
        protected Animator animator;
        /// <summary>
        /// Performs the actual position change in moveTo; this class never writes its own position
        /// except from RpcSyncPosition.
        /// </summary>
        public UnitCollision unitCollision;

        /// <summary>
        /// Units per second in moveTo, part of the rotation slerp factor in RotateTo, and halved
        /// for the walk and element animation multipliers in Start.
        /// </summary>
        [SyncVar]
        public float Speed;
        /// <summary>
        /// Divides AttackAnimationTime to give the time between hits, and is fed to the animator as
        /// the attack multiplier.
        /// </summary>
        [SyncVar]
        public float AttackSpeed;
        //Damage
        [SyncVar]
        public int Health;
        [SyncVar]
        public int MaxHealth;
        /// <summary>
        /// Base damage. calculateDamage scales it by element for units and other attackables, while
        /// bases receive it unscaled.
        /// </summary>
        [SyncVar]
        public int Damage;

        // Deaktivieren der Standard Idle animation
        [SerializeField]
        protected bool deaktiveIdle;

        //Target unity
        public GameObject aggroObject;
        /// <summary>
        /// While true on the server, updateServer takes the attack branch and LateUpdate can deal
        /// damage. updateServer only ever clears it, when the target is gone, dead or out of range.
        /// </summary>
        [SyncVar]
        public bool attack;

        public Vector3 attackVector3 = Vector3.zero;
        public Quaternion attackRot = new Quaternion();
        //Aggro
        protected ArrayList _Target_List = new ArrayList();
        /// <summary>
        /// Minimum seconds between target reselections while a target is already held; with no
        /// target, selection runs on every logic pass.
        /// </summary>
        public float _AggroUpdateInterval = 1;
        protected float _LastAggroSelectionTime;

        //Attack
        public float AttackTime;

        /// <summary>attack to the home base 
        /// not reset when a unit sdies
        /// </summary>
        public bool attack_Base;

        // attack Deaktivieren nachdem hitzbox wieder inaktive wird
        protected bool attackIsDeactivated;
        /// <summary>
        /// Length of the pause in seconds started by deactivateAttack; attackIsDeactivatedTimer
        /// adds FrameUpdateTimer until it reaches this value.
        /// </summary>
        public float attackIsDeactivatedTime = 1;
        protected float attackIsDeactivatedTimer;

        //Elements
        public GameObject Shield;
        /// <summary>
        /// updateType switches on exactly one element weapon and switches off the normal weapon;
        /// replaceWeapons recolors the three element weapons for the owning player.
        /// </summary>
        public GameObject NormalWeapon;
        public GameObject NatureWeapon;
        public GameObject FireWeapon;
        public GameObject WaterWeapon;

        //Gegenstände
        public GameObject shadow;


        //Communication
        protected float syncTimer;

        //Die
        protected bool dieUnit;
        /// <summary>
        /// Damage type of the killing hit, stored once by GiveDamage and passed to DieNotification.
        /// </summary>
        protected DamageType dieType;
        /// <summary>
        /// Once true, FixedUpdate stops position syncing, Update plays the death state and lets the
        /// server destroy the object after DestroyUnit, and LateUpdate runs a short final attack
        /// window.
        /// </summary>
        [SyncVar]
        protected bool dieAnimation = false;
        protected float dieAnimationTimer;

        //root movment
        public bool isRooted = false;

        #region FX
        /// <summary>
        /// Multipliers applied by calculateDamage, with the result truncated to int: with Damage 7,
        /// Superior gives 14, Stronger gives 10 (from 10.5) and Weaker gives 3.
        /// </summary>
        public float DamageGreat = 2;
        public float DamageGood = 1.5f;
        public float DamageBad = 0.5f;

        public float dieAnimationTime = 2f;
        /// <summary>
        /// Divided by AttackSpeed to give AttackTime: 1 / 2 gives a hit every 0.5 s. Divided again
        /// by 8 it gives the death delay, 0.0625 s in the same case.
        /// </summary>
        public float AttackAnimationTime = 1f;
        public float AttackAnimationhitTime = 0.8f;

        /// <summary>
        /// -1 means no killer has been recorded; die credits a kill only when this holds another
        /// value.
        /// </summary>
        protected int _Killer = -1;

        // free roaming radius where the units can select a new field
        [SerializeField]
        protected float nextFieldRadius = 1.5f;

        /// <summary>
        /// time should equal to the dying animation The animation should start imediatly when deathdelaytime is >= -
        /// do not use -2
        /// </summary>
        protected float deathDelayTime = -1f;

        /// <summary>
        /// Sprite shown by SpriteHit after spriteColorAndScaling tints and sizes it.
        /// </summary>
        [SerializeField]
        private GameObject HitGameObject;

        [SerializeField]
        private GameObject ShieldHitGameObject;

        /// <summary>
        /// Hit sprite scale when this unit's element beats the target's (Stronger or Superior) or
        /// loses to it (Weaker); every other case keeps scale 1.
        /// </summary>
        private float scalingStrength = 2.0f;
        private float scalingWeakness = 0.5f;
        #endregion

        /// <summary>
        /// Supplies TargetDistance, _AttackRadius and inAttackRange, which updateServer uses to
        /// decide when to keep or drop a target.
        /// </summary>
        private UnitAttack unitAttack;

        //Timer for Animation and Attack
        protected float accumulator = 0f;

        // ***** FrameUpdate Var *****
        // updaten nur jeden zweiten Frame. Gleichmäßige Abwechslung des Bool flags
        protected bool UpdateFlag;
        /// <summary>
        /// Time gathered since the last logic pass; with logic on alternate frames it holds about
        /// two frames' deltaTime. It is the step time for moveTo, RotateTo, checkForNextField and
        /// deactivateAttackTimer, and is reset after each pass.
        /// </summary>
        protected float FrameUpdateTimer;

        // Destroying Process -> client first 
        private bool destroyUnitFlag = false; // wenn flag true is dann non destructiv. nur spiel isnt zerstöhrt
        /// <summary>
        /// Runs in LateUpdate during death until it reaches deathDelayTime, which ends the final
        /// attack window.
        /// </summary>
        protected float deathDelayTimer;

        /// <summary>
        /// Message ids of the five client RPCs. The static constructor assigns them and registers
        /// an invoker for each, and each CallRpc method writes its id so the receiver reaches the
        /// matching invoker.
        /// </summary>
        private static int kRpcRpcUpdateNextField;
        private static int kRpcRpcSyncPosition;
        private static int kRpcRpcUpdateAggroObject;
        private static int kRpcRpcSendChangePlayerAndTeam;
        private static int kRpcRpcGetDamage;


        /// <summary>
        /// Caches the sibling components and sets the animator multipliers from the values at
        /// start: with Speed 4 the walk and element multipliers are 2. Setting NetworkType to None
        /// runs updateType on the server, which returns at once for None. The unit then joins
        /// UnitList.
        /// </summary>
        public virtual void Start()
        {
            unitCollision = GetComponent<UnitCollision>();
            unitAttack = GetComponent<UnitAttack>();
            animator = GetComponent<Animator>();
            animator.SetFloat("WalkMultiplier", Speed / 2);
            animator.SetFloat("AttackMultiplier", AttackSpeed);
            animator.SetFloat("getElementMultiplier", Speed / 2);
            NetworkType = UnitType.None;
            UnitList.Add(this);
        }

        /// <summary>
        /// Removes the unit from UnitList if die has not already done so, for example when the
        /// object is destroyed without dying.
        /// </summary>
        void OnDestroy()
        {
            if (UnitList.Contains(this))
            {
                UnitList.Remove(this);
            }
        }

        /// <summary>
        /// Positions stop being broadcast once the death animation starts.
        /// </summary>
        void FixedUpdate()
        {
            if (dieAnimation) return;

            /**  Server ist authoritativ und synchronisiert seine Position alle paar Frames damit die Bewegung ruckelfrei bleibt  **/
            if (isServer)
            {
                // Leftover time past syncTime is dropped on reset, so the interval is at least
                // syncTime and at most one fixed step longer.
                syncTimer += Time.fixedDeltaTime;
                if (syncTimer >= syncTime)
                {
                    CallRpcSyncPosition(this.transform.position);
                    syncTimer = 0;
                }
            }
        }


        #region Update
        /// <summary>
        /// UpdateFlag flips every frame, so the logic below runs on alternate frames while
        /// FrameUpdateTimer keeps adding time on every frame: frames of 0.016 and 0.017 s give a
        /// 0.033 s step.
        /// </summary>
        void Update()
        {
            // das Update nur jeden zeiten Frame ausführen
            UpdateFlag = !UpdateFlag;
            FrameUpdateTimer += Time.deltaTime;
            if (UpdateFlag)
            {
                /** DIE ANIMATION **/
                if (dieAnimation)
                {
                    // Repeated on every death pass so that a late attack flag or a late shadow
                    // toggle cannot bring those states back.
                    animator.SetBool("Attack", false);
                    animator.SetBool("Death", dieAnimation);
                    shadow.SetActive(false);

                    // Der Server hat die Kontrolle und will die verwaltung des Units da beenden. dafür wird die Zeit gemessen bist zum löschen
                    if (isServer)
                    {
                        // FrameUpdateTimer holds the time since the last main update, so it is
                        // reset once added.
                        dieAnimationTimer += FrameUpdateTimer;
                        FrameUpdateTimer = 0;

                        // destroyUnitFlag is set only through DestroyUnit, so a dying unit stays
                        // in the scene in its death state until that call; NetworkServer.Destroy
                        // then removes the networked object on the server and its clients.
                        if (destroyUnitFlag)
                        {
                            if (this.gameObject)
                                if (this.gameObject != null)
                                    if (GetComponent<NetworkIdentity>() != null)
                                    {
                                        NetworkServer.Destroy(this.gameObject);
                                    }

                        }
                    }
                }
                else
                {
                    // Only the server runs targeting and attack decisions; clients just walk and
                    // turn toward the targets the server sent them.
                    if (isServer)
                    {
                        updateServer();
                    }
                    else
                    {
                        updateClients();
                    }

                    // Runs on server and clients alike, because deactivateAttack sets the pause
                    // flag on whichever side calls it.
                    deactivateAttackTimer();

                    // Timer zurück setzen. Dadurch wird die bewegungslogik verlängert
                    FrameUpdateTimer = 0;

                    // The shadow is shown only at quality levels above 0, and SetActive is called
                    // only when the state differs.
                    if (shadow.activeSelf != (PlayerPrefSave.GetQuality() > 0))
                    {
                        shadow.SetActive((PlayerPrefSave.GetQuality() > 0));
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Server-only damage pacing. It runs while the unit is alive, and also for a short window
        /// after death begins so that a swing already under way can still land.
        /// </summary>
        private void LateUpdate()
        {
            //Server kontrolliert alles: Bewegung wer was wohin usw
            if (isServer)
            {
                // deathDelayTime is -1 only until death begins; setting it here opens the window
                // once, since nothing shown sets it back to -1.
                if (dieAnimation && deathDelayTime == -1f)
                {
                    deathDelayTimer = 0;
                    deathDelayTime = AttackAnimationTime / AttackSpeed / 8;
                }
                // wen lebendig oder in der Deathzeit. Believe it or not. Achtung!! c# unterscheidet von lazy to evil ! hier ist es eine gute sache
                if (!dieAnimation || (dieAnimation && deathDelayTimer < deathDelayTime))
                {
                    // wenn in der sterbephase dan solange warten bis die timer abgelaufen ist
                    if (dieAnimation)
                    {
                        deathDelayTimer += Time.deltaTime;
                    }


                    // Once deathDelayTime is set, this holds even though die has cleared attack,
                    // so hits can still fire inside the death window.
                    if (attack || deathDelayTime != -1f)
                    {
                        if (aggroObject != null)
                        {
                            // accumulator grows every frame; when it reaches AttackTime a hit is
                            // dealt and AttackTime is recalculated. The first hit therefore uses
                            // whatever AttackTime held before any hit, and updateServer resets
                            // accumulator to 0 whenever an attack stops.
                            accumulator = accumulator + Time.deltaTime;
                            if (accumulator >= AttackTime)
                            {
                                AttackTime = AttackAnimationTime / AttackSpeed;

                                attackDamage();
                                accumulator = 0;
                            }
                        }
                    }
                }

            }

        }

        #region Update methods
        //"Main Logic" on Server
        public virtual void updateServer()
        {
            // GiveDamage sets dieUnit; die then runs on the next logic pass and sets dieAnimation,
            // after which Update no longer calls this method.
            if (dieUnit)
            {
                die();
            }
            else
            {
                //check if next field is reached to get a new one
                checkForNextField();

                /* Move or Attack */
                if (!attack || attackIsDeactivated)
                {
                    // (0, -1, 0) marks "no destination": it stays when targets are listed but none
                    // could be chosen, and the move is then skipped.
                    Vector3 aggroObjectPosition = new Vector3(0, -1, 0); // -1 um Fehler zu finden

                    // With no targets, or while attack is paused after deactivateAttack, the unit
                    // heads for its next path field.
                    if (_Target_List.Count <= 0 || attackIsDeactivated) // keine Feinde auf dem weg? Dan am nexten field orientiren
                    {
                        aggroObjectPosition = nextField.transform.position;
                    }
                    else // es stehen Feinde auf unserem dorf
                    {
                        // aggroObject dynamisch aktualisieren wenn entweder aggroobject nicht belegt is oder 
                        if (aggroObject == null || Time.time - _LastAggroSelectionTime >= _AggroUpdateInterval)
                        {
                            _LastAggroSelectionTime = Time.time;

                            // Before choosing again, the current target is dropped from the list
                            // if it is gone, has no Unit component or has no health left; this
                            // drops non-Unit targets such as attackables on each reselection.
                            if (aggroObject == null || aggroObject.GetComponent<Unit>() == null || aggroObject.GetComponent<Unit>().Health <= 0)
                            {
                                _Target_List.Remove(aggroObject);
                            }

                            // Clients get the new target by network id. When no target is found no
                            // message is sent, so clients keep their previous aggroObject.
                            aggroObject = getNearestTarget();
                            if (aggroObject)
                            {
                                CallRpcUpdateAggroObject(aggroObject.GetComponent<NetworkIdentity>().netId);
                            }
                        }

                        if (aggroObject)
                        {
                            // aggroObject positiions sichern
                            aggroObjectPosition = aggroObject.transform.position;

                            // wenn ziel ein attackableobject ist aber das aggroObject aus der reichweite ist
                            if (aggroObject.GetComponent<Attackable>() != null && !aggroObject.GetComponent<Attackable>().IsEnemyInTargetRange(unitAttack.TargetDistance + unitAttack._AttackRadius, this.transform.position, Player))
                            {
                                _Target_List.Remove(aggroObject);
                                aggroObject = null;
                            }
                        }
                    }

                    if (aggroObjectPosition != new Vector3(0, -1, 0))
                    {
                        moveTo(aggroObjectPosition);
                    }
                }
                else // attack conditions
                {

                    // A lost or dead target ends the attack. Clearing accumulator makes the next
                    // attack wait a full AttackTime, and the animator is given the now-false
                    // attack flag.
                    if (aggroObject == null ||
                        aggroObject != null && aggroObject.GetComponent<Unit>() != null && aggroObject.GetComponent<Unit>().Health <= 0)
                    {
                        _Target_List.Remove(aggroObject);
                        Networkattack = false;
                        accumulator = 0;
                        animator.SetBool("Attack", attack);
                        return;
                    }

                    // Unit targets are range-checked by UnitAttack.inAttackRange and attackable
                    // targets by their own IsInAttackRange; leaving range ends the attack the same
                    // way.
                    if (aggroObject.GetComponent<Unit>() != null && !unitAttack.inAttackRange(aggroObject.GetComponent<Unit>()))
                    {
                        Networkattack = false;
                        accumulator = 0;
                        animator.SetBool("Attack", attack);
                        return;
                    }
                    else if (aggroObject.GetComponent<Attackable>() != null && !aggroObject.GetComponent<Attackable>().IsInAttackRange(this.transform.position, Player))
                    {
                        Networkattack = false;
                        accumulator = 0;
                        animator.SetBool("Attack", attack);
                        return;
                    }

                    // The target is still valid: face it, leave idle unless idle is disabled, and
                    // keep the attack animation in step with AttackSpeed.
                    RotateTo(aggroObject.transform.position);
                    if (!deaktiveIdle)
                        animator.SetBool("Idle", false);
                    animator.SetBool("Attack", attack);
                    animator.SetFloat("AttackMultiplier", AttackSpeed);

                }
            }
        }

        //All "Main Logic" done on Server just Rotation and Animations here
        public void updateClients()
        {
            // Clients walk toward the aggroObject from RpcUpdateAggroObject, or else toward the
            // nextField from RpcUpdateNextField, so that movement between RpcSyncPosition snaps
            // stays close to the server's.
            if (!attack)
            {
                Vector3 aggroObjectPosition;

                if (aggroObject) //dynmaisch auf aggroObjects reagieren: rotation kommt vom server
                {
                    aggroObjectPosition = aggroObject.transform.position;
                }
                else
                    aggroObjectPosition = nextField.transform.position;

                moveTo(aggroObjectPosition);
            }

            if (aggroObject != null)
            {
                RotateTo(aggroObject.transform.position);
            }

            animator.SetBool("Attack", attack);
            animator.SetFloat("AttackMultiplier", AttackSpeed);
        }
        #endregion

        #region unit movement and rotation
        //Get new nextField if unit is inside nextFieldRadius. or alternative: timer for nextfield
        protected void checkForNextField()
        {
            //Timer can get next field if nothing happens
            if (nextField != null && currentField == nextField)
            {
                // After NextFieldTime seconds (3 by default) with the waypoint equal to the
                // reached field, the unit advances anyway so that it cannot stand still for good.
                TimeSinceEnterNextField += FrameUpdateTimer;
                if (TimeSinceEnterNextField >= NextFieldTime)
                {
                    GetNextFieldAndUpdate();
                }
            }

            //raidus check to get next field
            if (nextField != null)
            {
                // Distance is measured on the XZ plane only: a field at (10, 0, 5) and a unit at
                // (9, 2, 5) are 1 apart, which is under the default radius of 1.5, so the unit
                // advances.
                if (Vector2.Distance(new Vector2(nextField.transform.position.x, nextField.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z)) < nextFieldRadius)
                {
                    GetNextFieldAndUpdate();
                }
            }
        }

        //destroys unit to play destroy animation
        public void DestroyUnit()
        {
            // Only raises the flag; Update destroys the networked object on the server once
            // dieAnimation is true.
            destroyUnitFlag = true;
        }

        private void GetNextFieldAndUpdate()
        {
            // Asks the reached field for this player's successor, moves currentField to it and
            // applies its element. When no successor exists, it extrapolates one cell beyond the
            // reached field, clamped to the grid, and broadcasts the result.
            TimeSinceEnterNextField = 0.0f;
            Field newNextField = nextField.getNextField(Player);

            // when path has turn, update lastarrowfield
            if (newNextField != null)
            {
                // At this point currentField is still the field left behind, so lastArrowField
                // records the step that led to a field whose path continues.
                lastArrowField = currentField;
            }

            currentField = nextField;
            nextField = newNextField;

            // Applies the element of the field just reached; UpdateUnitType ignores field types
            // that carry no element.
            UpdateUnitType(currentField.GetFieldType());

            //if out of array bounds, get a new random next field
            if (nextField == null)
            {
                int nmod = 0;
                int mmod = 0;

                // Same row n means the unit was moving along m, so it steps one more cell in that
                // direction: lastArrowField (4,6) and currentField (4,5) give (4,4). Otherwise it
                // was moving along n: (3,5) and (4,5) give (5,5).
                if (lastArrowField.n == currentField.n)
                {
                    nmod = lastArrowField.n;

                    if (currentField.m < lastArrowField.m)
                    {
                        mmod = currentField.m - 1;
                    }
                    else
                    {
                        mmod = currentField.m + 1;
                    }

                }
                else
                {
                    mmod = lastArrowField.m;

                    if (currentField.n < lastArrowField.n)
                    {
                        nmod = currentField.n - 1;
                    }
                    else
                    {
                        nmod = currentField.n + 1;
                    }
                }


                // Stepping off the grid bounces to index 1 or to size minus 2: with m of 10 and
                // the unit at m 9 moving up, mmod 10 becomes 8. lastArrowField is set to
                // currentField so that the next fallback keeps walking back inward.
                if (mmod < 0)
                {
                    mmod = 1;
                    lastArrowField = currentField;
                }

                if (mmod >= FieldGeneration.main.m)
                {
                    mmod = FieldGeneration.main.m - 2;
                    lastArrowField = currentField;
                }

                if (nmod < 0)
                {
                    nmod = 1;
                    lastArrowField = currentField;
                }

                if (nmod >= FieldGeneration.main.n)
                {
                    nmod = FieldGeneration.main.n - 2;
                    lastArrowField = currentField;
                }

                // Fields is indexed [n, m], bounded by FieldGeneration.main.n and .m.
                nextField = FieldGeneration.main.Fields[nmod, mmod].GetComponent<Field>();

            }
            // Clients look the field up by the same indices, so their grid has to match the
            // server's.
            CallRpcUpdateNextField(nextField.n, nextField.m);
        }

        //slerps rotation to target
        public void RotateTo(Vector3 Target)
        {
            // The direction is flattened to yaw only, and a zero direction is skipped. The slerp
            // factor Speed * FrameUpdateTimer, for example 3 * 0.033 = 0.1, turns about a tenth of
            // the remaining angle per pass; values of 1 or more snap straight to the target.
            Vector3 FromTo = (Target - this.transform.position).normalized;
            if (FromTo != Vector3.zero)
            {
                Quaternion newRotation = Quaternion.LookRotation(FromTo);
                newRotation.eulerAngles = new Vector3(0, newRotation.eulerAngles.y, 0);

                this.transform.rotation = Quaternion.Slerp(this.transform.rotation, newRotation, Speed * FrameUpdateTimer);
            }
        }

        //sets Speed
        public void SetSpeed(float speed)
        {
            // Goes through NetworkSpeed so the value replicates; the animator multipliers set in
            // Start are not recalculated here.
            NetworkSpeed = speed;
        }

        #endregion

        /* ost movement as a target to de unit and the unit will sloly move in that direction */
        protected virtual void moveTo(Vector3 moveTarget)
        {
            // A rooted or zero-speed unit does not move and switches to idle unless idle is
            // disabled.
            if (!isRooted && Speed > 0)
            {
                if (!deaktiveIdle)
                    animator.SetBool("Idle", false);

                Vector3 directedMove = (moveTarget - this.transform.position).normalized;
                if (directedMove != Vector3.zero)
                {
                    // Steps Speed * FrameUpdateTimer toward the target (2 * 0.033 = 0.066 units)
                    // with height pinned to 0, and hands the new position to unitCollision rather
                    // than setting it directly.
                    Vector3 Pos = (this.transform.position + (directedMove * Speed * FrameUpdateTimer));
                    Pos.y = 0;
                    unitCollision.moveTo(Pos, this.transform.position, Team);
                }
            }
            else
            {
                if (!deaktiveIdle)
                    animator.SetBool("Idle", true);
            }
        }

        public void AttackAnimationEventHandler(AnimationEvent animationEvent)
        {
        }

        #region  Attack/Damage
        /* calls attack from Attack Script when in range
         * based on unit type it will apply stats buffs from weapon multipliers
         * attaks only from servers side for authentification 
         */
        protected void attackDamage()
        {
            // The sound plays wherever this is called; damage is dealt only on the server.
            playHitSound();

            if (isServer)
            {
                if (aggroObject)
                {
                    // Damage is chosen by tag: "Enemy" objects need a Unit and get the element
                    // multiplier, "Base" objects need a Base and take plain Damage, and anything
                    // else needs an Attackable and is scaled by its ElementType.
                    if (aggroObject.tag == "Enemy")
                    {
                        int damage = calculateDamage(aggroObject.GetComponent<Unit>().Type);
                        aggroObject.GetComponent<Unit>().GiveDamage(damage, Player, DamageType.Melee);
                    }
                    else if (aggroObject.tag == "Base")
                    {
                        aggroObject.GetComponent<Base>().GiveDamage(Damage, Player);
                    }
                    else
                    {
                        Attackable attackable = aggroObject.GetComponent<Attackable>();
                        int damage = calculateDamage(attackable.ElementType);
                        aggroObject.GetComponent<Attackable>().GiveDamage(damage, this);
                    }
                }
            }
        }

        ///
        /// Give stats multipliers to damage based on rock paper schere pattern of types
        private int calculateDamage(UnitType type)
        {
            // With Damage 10: Superior 20, Stronger 15, Same 10, Weaker 5. The default of 0
            // applies only to a comparison value not handled here.
            switch (compareWithElement(type))
            {
                case ElementCompare.Superior:
                    return (int)(Damage * DamageGreat);
                case ElementCompare.Stronger:
                    return (int)(Damage * DamageGood);
                case ElementCompare.Same:
                    return Damage;
                case ElementCompare.Weaker:
                    return (int)(Damage * DamageBad);
                default:
                    return 0;
            }
        }

        /// Update Type when on spezielized field
        public void UpdateUnitType(FieldType type)
        {
            // Only field types outside the six excluded ones change the element, by casting their
            // numeric value to UnitType, so those FieldType values must line up with Red, Green
            // and Blue. A field of the current type is ignored, which avoids replaying the buff
            // effects.
            if (type != FieldType.EMPTY && type != FieldType.BASE && type != FieldType.WALL && type != FieldType.WATER && type != FieldType.MOUNTAIN 
                && type != FieldType.HOLE && (int)Type != (int)type)
            {
                NetworkType = (UnitType)type;
            }
        }

        /// <summary>
        /// Hook for Type. It runs on the server from the NetworkType setter and on clients from
        /// OnDeserialize. None returns at once, so the reset in Start shows no effects.
        /// </summary>
        protected void updateType(UnitType type)
        {
            if (type == UnitType.None)
                return;

            if (TypeSymbolObject != null)
            {
                //load Material from Element 
                TypeSymbolObject.SetActive(true);
                // Red uses material 0, Green 1 and Blue 2.
                TypeSymbolObject.GetComponent<Renderer>().material = TypeMaterial[(int)type - 1];
            }

            if (animator)
            {
                animator.SetTrigger("Element");
            }

            // The mesh and shield come from tables keyed by player and element.
            replaceMesh(Player, (int)type);
            replaceShield(Player, (int)type);
            // Goes back through the setter. On the server syncVarHookGuard is raised during this
            // call, so the hook does not run again and the value is stored. On clients this is the
            // only place the received type is stored, because OnDeserialize passes it here instead
            // of assigning Type.
            NetworkType = type;

            // Each element plays a random buff clip and leaves only its own weapon active; the
            // matching Buff array must not be empty.
            switch (type)
            {
                case UnitType.Red:
                    audiosource.PlayOneShot(BuffFireSound[Random.Range(0, BuffFireSound.Length)]);
                    if (NormalWeapon != null)
                        NormalWeapon.SetActive(false);
                    if (WaterWeapon != null)
                        WaterWeapon.SetActive(false);
                    if (NatureWeapon != null)
                        NatureWeapon.SetActive(false);
                    if (FireWeapon != null)
                        FireWeapon.SetActive(true);
                    break;
                case UnitType.Green:
                    audiosource.PlayOneShot(BuffForestSound[Random.Range(0, BuffForestSound.Length)]);
                    if (NormalWeapon != null)
                        NormalWeapon.SetActive(false);
                    if (FireWeapon != null)
                        FireWeapon.SetActive(false);
                    if (WaterWeapon != null)
                        WaterWeapon.SetActive(false);
                    if (NatureWeapon != null)
                        NatureWeapon.SetActive(true);
                    break;
                case UnitType.Blue:
                    audiosource.PlayOneShot(BuffWaterSound[Random.Range(0, BuffWaterSound.Length)]);
                    if (NormalWeapon != null)
                        NormalWeapon.SetActive(false);
                    if (FireWeapon != null)
                        FireWeapon.SetActive(false);
                    if (NatureWeapon != null)
                        NatureWeapon.SetActive(false);
                    if (WaterWeapon != null)
                        WaterWeapon.SetActive(true);
                    break;
                default:
                    break;
            }


        }
        /*
         * dynamically update the color and saturation of material
         */
        public void UpdateMaterialColor(Color color, float saturation)
        {
            // rend.materials gives each renderer its own material instances, so other objects that
            // share the materials keep their colors. The shaders need _Color and _Saturation
            // properties.
            Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in renderers)
            {
                foreach (Material material in rend.materials)
                {
                    material.SetColor("_Color", color);
                    material.SetFloat("_Saturation", saturation);
                }
            }
        }

        /*
         * replaces meshmaterial for the knights
         */
        protected void replaceMesh(int player, int typ)
        {
            // Falls back to the first SkinnedMeshRenderer among the children when none was
            // assigned in the inspector.
            if (ownMeshRenderer == null)
            {
                ownMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            }

            // Column 0 is used for None, so the table needs a column for every UnitType value.
            ownMeshRenderer.sharedMesh = Settings.main.PlayerUnitMeshes[player, typ];
        }

        /*
         * replaces meshmaterial for the shields
         */
        protected void replaceShield(int player, int typ)
        {
            if (Shield != null)
            {
                // MeshFilter.mesh gives this object its own mesh instance, so the recoloring
                // affects only this shield.
                Mesh Shieldmesh = Shield.GetComponent<MeshFilter>().mesh;
                MeshUtility.ReplaceVectorColor(Shieldmesh, Settings.main.ElementReplacmentColor, Settings.main.ElementColor[typ]);

                // After the placeholder, every other element color is repainted too, so a shield
                // that was Red and is now Blue has its red vertices turned blue.
                foreach (Color elementColor in Settings.main.ElementColor)
                {
                    if (elementColor != (Color)Settings.main.ElementColor[typ])
                        MeshUtility.ReplaceVectorColor(Shieldmesh, elementColor, Settings.main.ElementColor[typ]);
                }
            }
        }

        /*
         * replaces meshmaterial for the weapons 
         */
        protected void replaceWeapons(Color32 color)
        {
            // Each element weapon gets the player color in place of the player placeholder and its
            // fixed element color in place of the element placeholder.
            if (WaterWeapon)
            {
                Mesh WaterWeaponmesh = WaterWeapon.GetComponent<MeshFilter>().mesh;
                MeshUtility.ReplaceVectorColor(WaterWeaponmesh, Settings.main.PlayerReplacementColor, color);
                MeshUtility.ReplaceVectorColor(WaterWeaponmesh, Settings.main.ElementReplacmentColor, Settings.main.ElementColor[(int)UnitType.Blue]);
            }
            if (NatureWeapon)
            {
                Mesh NatureWeaponmesh = NatureWeapon.GetComponent<MeshFilter>().mesh;
                MeshUtility.ReplaceVectorColor(NatureWeaponmesh, Settings.main.PlayerReplacementColor, color);
                MeshUtility.ReplaceVectorColor(NatureWeaponmesh, Settings.main.ElementReplacmentColor, Settings.main.ElementColor[(int)UnitType.Green]);
            }
            if (FireWeapon)
            {
                Mesh FireWeaponmesh = FireWeapon.GetComponent<MeshFilter>().mesh;
                MeshUtility.ReplaceVectorColor(FireWeaponmesh, Settings.main.PlayerReplacementColor, color);
                MeshUtility.ReplaceVectorColor(FireWeaponmesh, Settings.main.ElementReplacmentColor, Settings.main.ElementColor[(int)UnitType.Red]);
            }
        }
        #endregion

        /* upadtes which field the client sould go next */
        public void SendUpdateNextField(int n, int m)
        {
            // Server-side override of the waypoint; the indices are sent so clients resolve the
            // same grid cell.
            nextField = FieldGeneration.main.Fields[n, m].GetComponent<Field>();
            CallRpcUpdateNextField(n, m);
        }

        /* server tells clients to update the next field */
        [ClientRpc]
        public void RpcUpdateNextField(int n, int m)
        {
            // Requires the client's FieldGeneration grid to hold a Field at the same [n, m].
            nextField = FieldGeneration.main.Fields[n, m].GetComponent<Field>();
        }

        /* server synchronizes the unit position with the client every serveral frames so the movement is seamless
        */
        [ClientRpc]
        public void RpcSyncPosition(Vector3 pos)
        {
            // A hard snap with no smoothing; client-side moveTo continues from here until the next
            // snap.
            transform.position = pos;
        }
        #region aggro object
        [ClientRpc]
        public void RpcUpdateAggroObject(NetworkInstanceId netID)
        {
            // The server already holds its own target. The default id, sent by deactivateAttack,
            // clears the target, and an id with no local object leaves the previous target in
            // place.
            if (!isServer)
            {
                if (netID == default(NetworkInstanceId))
                {
                    aggroObject = null;
                    return;
                }

                GameObject go = ClientScene.FindLocalObject(netID);
                if (go)
                {
                    aggroObject = go;
                }
            }
        }
        #endregion
        /*
         * Send over RPC to change the team/player fractions of knights and set it as default for future game runs
         */
        public void InitialKnight(int player, int team)
        {
            // Has to run on an active server, because CallRpcSendChangePlayerAndTeam only sends
            // there. The server stores the synced values, applies the visuals locally and tells
            // the clients to do the same.
            NetworkPlayer = player;
            NetworkTeam = team;
            changePlayer(player, team);
            CallRpcSendChangePlayerAndTeam(player, team);
        }

        [ClientRpc]
        protected void RpcSendChangePlayerAndTeam(int player, int team)
        {
            changePlayer(player, team);
        }

        /*
         * Updates Knights Mesh, Weapon Material and Color
         */
        protected void changePlayer(int player, int team)
        {
            // The player color comes from the parameters, while the mesh and shield use the
            // current Player and Type fields. GetChild(0) requires at least one child transform.
            Color color = Settings.main.GetColor(player, team);
            replaceMesh(Player, (int)Type);
            replaceShield(Player, (int)Type);
            replaceWeapons(color);
            if (transform.GetChild(0).GetComponent<Renderer>())
            {
                transform.GetChild(0).GetComponent<Renderer>().material.color = color;
            }
        }

        #region Basic methods
        /*
         * Goes throug the List of Targets and searches for the closest Target
         */
        protected GameObject getNearestTarget()
        {
            float minDistance = float.MaxValue;
            GameObject target = null;

            // Iterates over a clone so that destroyed entries can be removed from _Target_List
            // during the loop.
            ArrayList copyList = (ArrayList)_Target_List.Clone();
            foreach (GameObject go in copyList)
            {
                if (go)
                {
                    // The first Base-tagged entry in list order is returned at once, whatever its
                    // distance.
                    if (go.tag == "Base")
                    {
                        return go;
                    }

                    // folgendes wird benötigt shon bevor synchronisierung des tades stimmt. um zusehen das zu tode synchonisiert werden kann
                    if (go.GetComponent<Attackable>() || go.GetComponent<Unit>().Health > 0)
                    {
                        // Keeps the closest candidate; on equal distances the earlier entry stays.
                        if (Mathf.Abs(Vector3.Distance(go.transform.position, this.transform.position)) < minDistance)
                        {
                            minDistance = Mathf.Abs(Vector3.Distance(go.transform.position, this.transform.position));
                            target = go;
                        }
                    }
                }
                else
                {
                    // Destroyed GameObjects test false through Unity's null check and are pruned
                    // from the live list.
                    _Target_List.Remove(go);
                }
            }

            return target;
        }

        /*
         * Triggers the hit sound effekt method. (Animation Effekt)
         */
        protected void playHitSound()
        {
            // Picks a random clip for the current element; Random.Range with ints excludes the
            // upper bound, so every index is valid for a non-empty array.
            switch (Type)
            {
                // in case, none specified or not normal = None.                                
                case UnitType.None:
                    audiosource.PlayOneShot(HitSound[Random.Range(0, HitSound.Length)]);
                    break;

                case UnitType.Blue:
                    audiosource.PlayOneShot(HitWaterSound[Random.Range(0, HitWaterSound.Length)]);
                    break;

                case UnitType.Red:
                    audiosource.PlayOneShot(HitFireSound[Random.Range(0, HitFireSound.Length)]);
                    break;

                case UnitType.Green:
                    audiosource.PlayOneShot(HitForestSound[Random.Range(0, HitForestSound.Length)]);
                    break;
            }
        }
        /*
         * public acess method to add a target into the targetlist from other classes
         */
        #region Targetlist
        public void AddTargetToTargetList(GameObject target)
        {
            // Duplicates are ignored, so a target reported again does not get extra weight.
            if (!_Target_List.Contains(target))
            {
                _Target_List.Add(target);
            }
        }
        #endregion
        #endregion


        #region TAKING DAMAGE
        /*
         * Public method to give the hit/damage to the unit from other classes. Only applyable from the server
         * 
         * Reduces the health --> refreshs gui and stats. if health low the death state will triggerd and updated to the clients 
         */
        public void GiveDamage(int damage, int targetPlayer, DamageType type)
        {
            // Health may go below zero: 12 minus 15 gives -3. Death is handled only on the server
            // and only once, because dieUnit blocks later lethal hits from replacing the recorded
            // killer or damage type.
            NetworkHealth = Health - damage;
            if (Health <= 0 && isServer && !dieUnit)
            {
                dieUnit = true;
                dieType = type;
                _Killer = targetPlayer;
                if (TypeSymbolObject)
                    TypeSymbolObject.SetActive(false);

                if (GetComponentInChildren<CircleController>())
                    GetComponentInChildren<CircleController>().gameObject.SetActive(false);
            }
            // Broadcasts the new health; a negative value is sent as a packed uint and comes back
            // as the same int through the casts.
            CallRpcGetDamage(Health);
        }

        /*
         * Server Rpc to update the Health of the knights on client side
         */
        [ClientRpc]
        public void RpcGetDamage(int health)
        {
            // Clients take the server's value and hide the element circle once health reaches 0 or
            // below.
            NetworkHealth = health;

            if (Health <= 0)
            {
                CircleController elementCircle = GetComponentInChildren<CircleController>();
                if (elementCircle != null)
                {
                    elementCircle.gameObject.SetActive(false);
                }
            }
        }
        #endregion

        #region DIE

        /// <summary>
        /// Forwards to SpawnGhost.
        /// </summary>
        public void SpawnGhostEventHandler()
        {
            SpawnGhost();
        }

        /*
         * Spawn a Ghost at dieing place when graphics settings is medium
         */
        protected void SpawnGhost()
        {
            // Spawns only when quality is exactly 1 and a prefab is set. The ghost is a local
            // Instantiate, not a network spawn, and takes a random die clip plus this unit's
            // player and element.
            if (PlayerPrefSave.GetQuality() == 1 && Ghost_Prefab != null)
            {
                GameObject ghostObject = Instantiate(Ghost_Prefab, transform.position, transform.rotation);
                ghostObject.GetComponent<AudioSource>().PlayOneShot(DieSound[Random.Range(0, DieSound.Length)]);
                ghostObject.GetComponent<GhostScript>().ChangeColor(Player, Type);
            }
        }

        /*
         * Server side behavior on unit death
         * 
         * calls only when the deathrunes are over (animation calls)
         */
        public virtual void die()
        {
            // Records the death, credits the killer when one was stored, notifies listeners, drops
            // all targets and leaves UnitList and the current field. Setting NetworkdieAnimation
            // last moves Update, FixedUpdate and LateUpdate into their death handling;
            // currentField must not be null.
            Statistics.main.AddDeath(Player);
            if (_Killer != -1)
            {
                Statistics.main.AddKill(_Killer);
            }

            //Events
            if (DieNotification != null)
            {
                DieNotification(this, dieType);
            }

            _Target_List.Clear();
            UnitList.Remove(this);

            // remove self from currentfield
            if (currentField.UnitsOnField.Contains(this))
            {
                currentField.UnitsOnField.Remove(this);
            }

            Networkattack = false;
            NetworkdieAnimation = true;
        }

        #endregion
        /*
         *   wenn ein rüstungsstück abgeschossen wird dan wird ein deaktivisions flag auf den unit gesetzt.
         * augenblickliche ziel wird aus den aggro targets entfernt
         */
        /// <summary>
        /// deactivates attack for some time 
        /// </summary>
        public void deactivateAttack()
        {
            // Pauses attacking for attackIsDeactivatedTime. On the server the target and the whole
            // target list are also forgotten, and clients receive the default id, which clears
            // their aggroObject.
            attackIsDeactivated = true;
            if (isServer)
            {
                aggroObject = null;
                _Target_List.Clear();
                CallRpcUpdateAggroObject(new NetworkInstanceId());
            }

        }

        protected void deactivateAttackTimer()
        {
            if (attackIsDeactivated == true)
            {
                // With a pause of 1 s and 0.033 s per logic pass, the pause ends after about 31
                // passes, about 62 frames.
                attackIsDeactivatedTimer += FrameUpdateTimer;
                if (attackIsDeactivatedTimer >= attackIsDeactivatedTime)
                {
                    attackIsDeactivatedTimer = 0;
                    attackIsDeactivated = false;
                }
            }
        }

        public float getX()
        {
            return transform.position.x;
        }

        public float getZ()
        {
            return transform.position.z;
        }

        public ArrayList getTargetList()
        {
            // Returns the live list, not a copy, so changes made by callers affect targeting.
            return _Target_List;
        }

        public void victory()
        {
            animator.SetTrigger("Victory");
        }
        public void SpriteHit()
        {
            // The sprite is tinted and sized for the current target before it is shown.
            if (HitGameObject != null)
            {
                spriteColorAndScaling(HitGameObject);
                HitGameObject.SetActive(true);
            }
        }

        public void SpriteHitShield()
        {
            if (ShieldHitGameObject != null)
            {
                spriteColorAndScaling(ShieldHitGameObject);
                ShieldHitGameObject.SetActive(true);
            }
        }

        private void spriteColorAndScaling(GameObject go)
        {
            // Scales all four color components, alpha included, by 1.75. The scale is reset to 1
            // first, so a missing target, a non-Unit target or an equal match shows the normal
            // size.
            go.GetComponent<SpriteRenderer>().color = (Color)Settings.main.ElementColor[(int)Type] * 1.75f;
            go.transform.localScale = Vector3.one;
            if (aggroObject == null)
            {
                return;
            }
            if (aggroObject.GetComponent<Unit>() == null)
            {
                return;
            }
            UnitType targetType = aggroObject.GetComponent<Unit>().Type;

            switch (compareWithElement(targetType))
            {
                case ElementCompare.Stronger:
                case ElementCompare.Superior:
                    go.transform.localScale = Vector3.one * scalingStrength;
                    break;
                case ElementCompare.Weaker:
                    go.transform.localScale = Vector3.one * scalingWeakness;
                    break;
            }
        }



        private ElementCompare compareWithElement(UnitType type)
        {
            // Blue beats Red, Red beats Green and Green beats Blue, each as Superior. Any element
            // against None is Stronger; None against anything, or equal elements, fall through to
            // Same. Example: this Blue against Red gives Superior, so damage is doubled.
            if (type == UnitType.Red)
            {
                if (this.Type == UnitType.Blue)
                {
                    return ElementCompare.Superior;
                }
                else if (this.Type == UnitType.Green)
                {
                    return ElementCompare.Weaker;
                }
            }
            else if (type == UnitType.Green)
            {
                if (this.Type == UnitType.Red)
                {
                    return ElementCompare.Superior;
                }
                else if (this.Type == UnitType.Blue)
                {
                    return ElementCompare.Weaker;
                }
            }
            else if (type == UnitType.Blue)
            {
                if (this.Type == UnitType.Green)
                {
                    return ElementCompare.Superior;
                }
                else if (this.Type == UnitType.Red)
                {
                    return ElementCompare.Weaker;
                }
            }
            else if (type == UnitType.None)
            {
                if (this.Type != UnitType.None)
                {
                    return ElementCompare.Stronger;
                }
            }
            return ElementCompare.Same;
        }




        private void UNetVersion()
        {
        }

        public UnitType NetworkType
        {
            get
            {
                return Type;
            }
            [param: In]
            set
            {
                UnitType Value_To_Send = value;
                uint Dirty_Bit_To_Set = 1 << 0;
                // On the server the hook runs first and syncVarHookGuard prevents it re-entering
                // when updateType sets NetworkType again; bit 1 << 0 is the Type bit tested in
                // OnSerialize and OnDeserialize.
                if (isServer && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    updateType(value);
                    syncVarHookGuard = false;
                }
                else
                {
                    Value_To_Send = value;
                }
                base.SetSyncVar(Value_To_Send, ref Type, Dirty_Bit_To_Set);
            }
        }
        /// <summary>
        /// Each setter stores its field through SetSyncVar with its own bit: Player 2, Team 4,
        /// Speed 8, AttackSpeed 16, Health 32, MaxHealth 64, Damage 128, attack 256, dieAnimation
        /// 512. The serializer and deserializer test the same bits in the same order, so all of
        /// them must change together.
        /// </summary>
        public int NetworkPlayer
        {
            get
            {
                return Player;
            }
            [param: In]
            set
            {
                int Value_To_Send = value;
                uint Dirty_Bit_To_Set = 1 << 1;
                base.SetSyncVar(Value_To_Send, ref Player, Dirty_Bit_To_Set);
            }
        }
        public int NetworkTeam
        {
            get
            {
                return Team;
            }
            [param: In]
            set
            {
                int Value_To_Send = value;
                uint Dirty_Bit_To_Set = 1 << 2;
                base.SetSyncVar(Value_To_Send, ref Team, Dirty_Bit_To_Set);
            }
        }
        public float NetworkSpeed
        {
            get
            {
                return Speed;
            }
            [param: In]
            set
            {
                float Value_To_Send = value;
                uint Dirty_Bit_To_Set = 1 << 3;
                base.SetSyncVar(Value_To_Send, ref Speed, Dirty_Bit_To_Set);
            }
        }
        public float NetworkAttackSpeed
        {
            get
            {
                return AttackSpeed;
            }
            [param: In]
            set
            {
                float Value_To_Send = value;
                uint Dirty_Bit_To_Set = 1 << 4;
                base.SetSyncVar(Value_To_Send, ref AttackSpeed, Dirty_Bit_To_Set);
            }
        }
        public int NetworkHealth
        {
            get
            {
                return Health;
            }
            [param: In]
            set
            {
                int Value_To_Send = value;
                uint Dirty_Bit_To_Set = 1 << 5;
                base.SetSyncVar(Value_To_Send, ref Health, Dirty_Bit_To_Set);
            }
        }
        public int NetworkMaxHealth
        {
            get
            {
                return MaxHealth;
            }
            [param: In]
            set
            {
                int Value_To_Send = value;
                uint Dirty_Bit_To_Set = 1 << 6;
                base.SetSyncVar(Value_To_Send, ref MaxHealth, Dirty_Bit_To_Set);
            }
        }
        public int NetworkDamage
        {
            get
            {
                return Damage;
            }
            [param: In]
            set
            {
                int Value_To_Send = value;
                uint Dirty_Bit_To_Set = 1 << 7;
                base.SetSyncVar(Value_To_Send, ref Damage, Dirty_Bit_To_Set);
            }
        }

        public bool Networkattack
        {
            get
            {
                return attack;
            }
            [param: In]
            set
            {
                bool Value_To_Send = value;
                uint Dirty_Bit_To_Set = 1 << 8;
                base.SetSyncVar(Value_To_Send, ref attack, Dirty_Bit_To_Set);
            }
        }
        public bool NetworkdieAnimation
        {
            get
            {
                return dieAnimation;
            }
            [param: In]
            set
            {
                bool Value_To_Send = value;
                uint Dirty_Bit_To_Set = 1 << 9;
                base.SetSyncVar(Value_To_Send, ref dieAnimation, Dirty_Bit_To_Set);
            }
        }
        /// <summary>
        /// Client-side entry for an incoming RPC: it logs and ignores the call when no client is
        /// active, and otherwise reads the arguments in the order the matching CallRpc wrote them.
        /// </summary>
        protected static void InvokeRpcRpcUpdateNextField(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcUpdateNextField called on server.");
                return;
            }
            ((Unit)obj).RpcUpdateNextField((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }
        protected static void InvokeRpcRpcSyncPosition(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSyncPosition called on server.");
                return;
            }
            ((Unit)obj).RpcSyncPosition(reader.ReadVector3());
        }

        protected static void InvokeRpcRpcUpdateAggroObject(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcUpdateAggroObject called on server.");
                return;
            }
            ((Unit)obj).RpcUpdateAggroObject(reader.ReadNetworkId());
        }

        protected static void InvokeRpcRpcSendChangePlayerAndTeam(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSendChangePlayerAndTeam called on server.");
                return;
            }
            ((Unit)obj).RpcSendChangePlayerAndTeam((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
        }

        protected static void InvokeRpcRpcGetDamage(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcGetDamage called on server.");
                return;
            }
            ((Unit)obj).RpcGetDamage((int)reader.ReadPackedUInt32());
        }
        /// <summary>
        /// Pairs each RPC id with its invoker for the Unit type, so an incoming message reaches the
        /// right method. The CallRpc methods write the same static ids, which keeps both sides in
        /// agreement.
        /// </summary>
        static Unit()
        {
            kRpcRpcUpdateNextField = -1593286428;
            RegisterRpcDelegate(typeof(Unit), kRpcRpcUpdateNextField, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUpdateNextField));
            kRpcRpcSyncPosition = 1256875198;
            RegisterRpcDelegate(typeof(Unit), kRpcRpcSyncPosition, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSyncPosition));
            kRpcRpcUpdateAggroObject = 2104634298;
            RegisterRpcDelegate(typeof(Unit), kRpcRpcUpdateAggroObject, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUpdateAggroObject));
            kRpcRpcSendChangePlayerAndTeam = -766178271;
            RegisterRpcDelegate(typeof(Unit), kRpcRpcSendChangePlayerAndTeam, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSendChangePlayerAndTeam));
            kRpcRpcGetDamage = -49531701;
            RegisterRpcDelegate(typeof(Unit), kRpcRpcGetDamage, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcGetDamage));
            NetworkCRC.RegisterBehaviour("Unit", 0);
        }
        public void CallRpcUpdateNextField(int n, int m)
        {
            // Sends only on an active server; on a client it logs and returns without sending.
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcUpdateNextField called on client.");
                return;
            }
            // Writes a fixed two-short header, the RPC id, this object's netId and then the
            // arguments in exactly the order InvokeRpcRpcUpdateNextField reads them.
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateNextField);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)n);
            networkWriter.WritePackedUInt32((uint)m);
            SendRPCInternal(networkWriter, 0, "RpcUpdateNextField");
        }

        public void CallRpcSyncPosition(Vector3 pos)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSyncPosition called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSyncPosition);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // The position is written unpacked as a Vector3 and read back with ReadVector3.
            networkWriter.Write(pos);
            SendRPCInternal(networkWriter, 0, "RpcSyncPosition");
        }

        public void CallRpcUpdateAggroObject(NetworkInstanceId netID)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcUpdateAggroObject called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateAggroObject);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // A default id tells clients to clear their target.
            networkWriter.Write(netID);
            SendRPCInternal(networkWriter, 0, "RpcUpdateAggroObject");
        }

        public void CallRpcSendChangePlayerAndTeam(int player, int team)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSendChangePlayerAndTeam called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSendChangePlayerAndTeam);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)player);
            networkWriter.WritePackedUInt32((uint)team);
            SendRPCInternal(networkWriter, 0, "RpcSendChangePlayerAndTeam");
        }

        public void CallRpcGetDamage(int health)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcGetDamage called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcGetDamage);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // A negative health is sent wrapped: -3 goes out as 4294967293 and is read back as -3.
            networkWriter.WritePackedUInt32((uint)health);
            SendRPCInternal(networkWriter, 0, "RpcGetDamage");
        }

        /* when networkserver dirties the class i serialize send data to all clients updating their own versions for the unit
        */
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            // The full state writes all ten fields unconditionally in a fixed order and reports a
            // change.
            if (forceAll)
            {
                writer.Write((int)Type);
                writer.WritePackedUInt32((uint)Player);
                writer.WritePackedUInt32((uint)Team);
                writer.Write(Speed);
                writer.Write(AttackSpeed);
                writer.WritePackedUInt32((uint)Health);
                writer.WritePackedUInt32((uint)MaxHealth);
                writer.WritePackedUInt32((uint)Damage);
                writer.Write(attack);
                writer.Write(dieAnimation);
                return true;
            }
            // A delta writes the dirty mask once, before the first changed field, and then only
            // the changed fields in bit order: Health and attack dirty give mask 288, then Health,
            // then attack.
            bool Write_Header = false;
            if ((base.syncVarDirtyBits & 1u) != 0u)
            {
                if (!Write_Header)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    Write_Header = true;
                }
                writer.Write((int)Type);
            }
            if ((base.syncVarDirtyBits & 2u) != 0u)
            {
                if (!Write_Header)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    Write_Header = true;
                }
                writer.WritePackedUInt32((uint)Player);
            }
            if ((base.syncVarDirtyBits & 4u) != 0u)
            {
                if (!Write_Header)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    Write_Header = true;
                }
                writer.WritePackedUInt32((uint)Team);
            }
            if ((base.syncVarDirtyBits & 8u) != 0u)
            {
                if (!Write_Header)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    Write_Header = true;
                }
                writer.Write(Speed);
            }
            if ((base.syncVarDirtyBits & 16u) != 0u)
            {
                if (!Write_Header)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    Write_Header = true;
                }
                writer.Write(AttackSpeed);
            }
            if ((base.syncVarDirtyBits & 32u) != 0u)
            {
                if (!Write_Header)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    Write_Header = true;
                }
                writer.WritePackedUInt32((uint)Health);
            }
            if ((base.syncVarDirtyBits & 64u) != 0u)
            {
                if (!Write_Header)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    Write_Header = true;
                }
                writer.WritePackedUInt32((uint)MaxHealth);
            }
            if ((base.syncVarDirtyBits & 128u) != 0u)
            {
                if (!Write_Header)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    Write_Header = true;
                }
                writer.WritePackedUInt32((uint)Damage);
            }
            if ((base.syncVarDirtyBits & 256u) != 0u)
            {
                if (!Write_Header)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    Write_Header = true;
                }
                writer.Write(attack);
            }
            if ((base.syncVarDirtyBits & 512u) != 0u)
            {
                if (!Write_Header)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    Write_Header = true;
                }
                writer.Write(dieAnimation);
            }
            // With no dirty field the mask is still written, and false reports that nothing
            // changed.
            if (!Write_Header)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
            }
            return Write_Header;
        }

        /* when the dirty process finished the client de serialize */
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            // The initial state is read in the same order OnSerialize writes it and assigned
            // directly, so updateType does not run for a unit's first type.
            if (initialState)
            {
                Type = (UnitType)reader.ReadInt32();
                Player = (int)reader.ReadPackedUInt32();
                Team = (int)reader.ReadPackedUInt32();
                Speed = reader.ReadSingle();
                AttackSpeed = reader.ReadSingle();
                Health = (int)reader.ReadPackedUInt32();
                MaxHealth = (int)reader.ReadPackedUInt32();
                Damage = (int)reader.ReadPackedUInt32();
                attack = reader.ReadBoolean();
                dieAnimation = reader.ReadBoolean();
                return;
            }
            // A delta must be read field by field in the same bit order OnSerialize uses; any
            // mismatch shifts every later value.
            int Dirty_Bits = (int)reader.ReadPackedUInt32();
            if ((Dirty_Bits & 1) != 0)
                updateType((UnitType)reader.ReadInt32());
            if ((Dirty_Bits & 2) != 0)
                Player = (int)reader.ReadPackedUInt32();
            if ((Dirty_Bits & 4) != 0)
                Team = (int)reader.ReadPackedUInt32();
            if ((Dirty_Bits & 8) != 0)
                Speed = reader.ReadSingle();
            if ((Dirty_Bits & 16) != 0)
                AttackSpeed = reader.ReadSingle();
            if ((Dirty_Bits & 32) != 0)
                Health = (int)reader.ReadPackedUInt32();
            if ((Dirty_Bits & 64) != 0)
                MaxHealth = (int)reader.ReadPackedUInt32();
            if ((Dirty_Bits & 128) != 0)
                Damage = (int)reader.ReadPackedUInt32();
            if ((Dirty_Bits & 256) != 0)
                attack = reader.ReadBoolean();
            if ((Dirty_Bits & 512) != 0)
                dieAnimation = reader.ReadBoolean();
        }
    }
}
