/*
 * Controls a world-one boss unit on top of the shared Unit logic. It starts rooted, spawns its
 * health bar under the boss life bar, and moves only after StartTheBoss unroots it. Every second
 * frame, the server walks it toward the nearest target or its next field and chooses between a
 * single attack and an area attack. Animation events then call SingleHit, AoEHit and
 * AttackFinished, and attacking blocks a new attack until AttackFinished. Below half health, it
 * asks the boss music to begin its interlude.
 */
using Brimerel.AiScripts;
using Brimerel.BaseScripts;
using Brimerel.UI;
using Brimerel.UnitScripts;
using Brimerel.Utility;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.Bosses.World1
{
    public class BossUnit : Unit
    {
        //Our Gameobject wich crumbles
        public GameObject CrumbleGameObject;
        
        public HealthBarNew healthbarUnit;
        private HealthBarNew healthbar;

        /// <summary>
        /// The area attack fires on its own once at least this many objects are in the target list
        /// and the cooldown has run out.
        /// </summary>
        [SerializeField] private int AoEUnitsTriggerCount = 5;
        [SerializeField] private float AoERadius = 7;
        [SerializeField] private float AoEDelay = 2;
        /// <summary>
        /// Set to AoEDelay after each area hit, and an area attack is allowed again when it reaches
        /// zero or below.
        /// </summary>
        private float AoEDelayTimer;


        // Sound
        public AudioSource spawnSound, deathSound, AoESound, SingleHitSound;
        public float AoEForwardMultiplier = 10;
        /// <summary>
        /// Inverse chance of an area attack when a single attack would start, so 3 means one in
        /// three.
        /// </summary>
        public int AoEProbability = 3;

        private bool attacking = false;

        // Particle
        public GameObject SpawnParticle;
        public ParticleSystem LegLeftParticle, LegRightParticle, HandParticle;
        public GameObject DeathParticle, AoEEffect;

        // Use this for initialization
        public override void Start()
        {
            base.Start();

            healthbar = Instantiate(healthbarUnit);
            healthbar.unit = this;

            // Passing false keeps the bar's local layout instead of its world position.
            healthbar.transform.SetParent(CollectionGUI.main.lifebarBoss.transform, false);

            isRooted = true;
            deaktiveIdle = true;
            // The spawn animation starts when the player controller raises its knight-spawning
            // event.
            PlayerController.main.KnightsStartSpawningEvent += OnStartKnightSpawningEvent;
        }

        private void OnStartKnightSpawningEvent(object sender, System.EventArgs e)
        {
            GetComponent<Animator>().SetTrigger("TriggerSpawn");
        }
        public void StartTheBoss()
        {
            isRooted = false;
        }

        public void SingleHit()
        {
            SingleHitSound.Play();
            HandParticle.Play();
            attackDamage();
            deactivateAttack();
        }

        public void AttackFinished()
        {
            attacking = false;
        }

        void FixedUpdate()
        {

            if (dieAnimation)
                return;


            if (isServer)
            {
                // Sync position every second, send from server to client
                syncTimer += Time.fixedDeltaTime;
                // syncTimer grows by the fixed step, so with a 0.02 s step the server sends its
                // position every 50 steps.
                if (syncTimer >= 1)
                {
                    RpcSyncPosition(transform.position);
                    syncTimer = 0;
                }

                checkForNextField();

                // A target that is gone or whose Unit health is zero or less is dropped, and the
                // attack state is cleared.
                if (aggroObject == null || (aggroObject!= null && aggroObject.GetComponent<Unit>()!=null && aggroObject.GetComponent<Unit>().Health <=0))
                {
                    _Target_List.Remove(aggroObject);
                    attack = false;
                    accumulator = 0f;
                }

                if (AoEDelayTimer > 0)
                    AoEDelayTimer -= FrameUpdateTimer;

                if (!attacking && _Target_List.Count >= AoEUnitsTriggerCount && AoEDelayTimer <= 0)
                    AoEAttack();
            }

            // Runs on every machine. With MaxHealth 1000, a health of 499 gives 0.499, so
            // StartInterlude is called on every fixed step and the audio controller plays the
            // interlude once.
            if ((float)Health / (float)MaxHealth < 0.5 && Brimerel.AudioScripts.BossAudioController.main != null)
            {
                Brimerel.AudioScripts.BossAudioController.main.StartInterlude();
            }
        }

        void AoEAttack()
        {
            AoESound.Play();
            attacking = true;
            // The boss stays rooted from here until the AoEHit event releases it.
            animator.SetTrigger("AoE"); 
            isRooted = true;
        }

        public void AoEHit()
        {
            // Damages targets around a point AoEForwardMultiplier units ahead of the boss, where
            // the effect is spawned.
            Instantiate(AoEEffect, transform.position + transform.forward * AoEForwardMultiplier, transform.rotation);

            foreach (GameObject attackableGameobject in _Target_List)
            {
                if (attackableGameobject == null)
                    continue;

                // Distance is measured on the XZ plane; with AoEForwardMultiplier 10 and AoERadius
                // 7, a target straight ahead is hit between 3 and 17 units away.
                if (Vector2.Distance(GetVector2(transform.position + (transform.forward * AoEForwardMultiplier)), GetVector2(attackableGameobject.transform.position)) <= AoERadius)
                {
                    // attackDamage acts on aggroObject, so each target in range becomes the aggro
                    // object in turn, and the last one hit stays selected.
                    aggroObject = attackableGameobject;
                    attackDamage();
                }
            }

            isRooted = false;

            AoEDelayTimer = AoEDelay;
            deactivateAttack();
        }

        Vector2 GetVector2(Vector3 pos)
        {
            return new Vector2(pos.x, pos.z);
        }


        // Update is called once per frame
        void Update()
        {
            // Toggling the flag makes the body below run every second frame; FrameUpdateTimer sums
            // both frames' deltaTime until it is cleared.
            UpdateFlag = !UpdateFlag;

            FrameUpdateTimer += Time.deltaTime;

            if (!UpdateFlag)
                return;

            if (dieAnimation)
            {
                // This is for every machine, so everybody can see the animation
                animator.SetBool("Death", dieAnimation);

                if (isServer)
                {
                    dieAnimationTimer += FrameUpdateTimer;
                    FrameUpdateTimer = 0;
                }

            }
            else
            {

                if (isServer)
                    updateServer();

                deactivateAttackTimer();

                FrameUpdateTimer = 0;
            }
        }

        //only server
        public override void updateServer()
        {
            //exit update function and die
            if (dieUnit)
            {
                die();
                return;
            }

            checkForNextField();

            // Move the unit
            if (!attack || attackIsDeactivated)
            {
                // (0,-1,0) marks no destination, so moveTo is skipped when neither a field nor a
                // target applies.
                Vector3 moveDestination = new Vector3(0, -1, 0);


                // nextfield, because thats going to be the last one
                if (_Target_List.Count <= 0 || attackIsDeactivated)
                    moveDestination = nextField.transform.position;
                else
                {
                    // The target is chosen again when there is none or when _AggroUpdateInterval
                    // seconds have passed, and clients learn the new target by its network id.
                    if (aggroObject == null || Time.time - _LastAggroSelectionTime >= _AggroUpdateInterval)
                    {
                        // Updating those time variables
                        _LastAggroSelectionTime = Time.time;

                        if (aggroObject == null || aggroObject.GetComponent<Unit>() == null || aggroObject.GetComponent<Unit>().Health <= 0)
                        {
                            _Target_List.Remove(aggroObject);
                        }

                        aggroObject = getNearestTarget();

                        if (aggroObject)
                            RpcUpdateAggroObject(aggroObject.GetComponent<NetworkIdentity>().netId);
                    }

                    if (aggroObject)
                        moveDestination = aggroObject.transform.position;
                }

                if (moveDestination != new Vector3(0, -1, 0))
                    moveTo(moveDestination);

            }
            else
            {

                // attackablegameobject instead of aggroobject
                if (aggroObject == null || (aggroObject != null && aggroObject.GetComponent<Unit>() != null && aggroObject.GetComponent<Unit>().Health <= 0))
                {
                    _Target_List.Remove(aggroObject);
                    attack = false;
                    accumulator = 0f;
                }
                else if (aggroObject != null && aggroObject.GetComponent<Attackable>() != null && aggroObject.GetComponent<Attackable>().Health <= 0)
                {
                    _Target_List.Remove(aggroObject);
                    attack = false;
                    accumulator = 0f;
                }
                else if (!attacking)
                {
                    // Random.Range with integers excludes the upper bound, so with AoEProbability
                    // 3 it returns 0, 1 or 2, and an area attack is chosen one time in three if
                    // the cooldown allows.
                    if (Random.Range(0, AoEProbability) == 0 && AoEDelayTimer <= 0)
                        AoEAttack();
                    else
                    {
                        attacking = true;

                        RotateTo(aggroObject.transform.position);

                        if (!deaktiveIdle)
                            animator.SetBool("Idle", false);

                        animator.SetTrigger("Single");
                        animator.SetFloat("AttackMultiplier", AttackSpeed);
                    }
                }

            }


        }

        void LateUpdate()
        {
        }


        public void LegRightParticleSpawn()
        {
            LegRightParticle.Play();
        }

        public void LegLeftParticleSpawn()
        {
            LegLeftParticle.Play();
        }


        public void ParticleSpawnStart()
        {
            spawnSound.Play();
            SpawnParticle.SetActive(true);
        }

        public void ParticleDeathStart()
        {
            deathSound.Play();
            if (DeathParticle != null)
            {
                DeathParticle.SetActive(true);
            }
            else
                Debug.LogError("WTF where is the particle system???");
        }

        /// <summary>
        /// Swaps the boss for its crumbling copy after handing that mesh and this boss's element
        /// colour to MeshUtility, then freezes the battle by rooting every unit and hiding every
        /// base's spawn point.
        /// </summary>
        public void StartCrumble()
        {
            // First replace the mesh
            SkinnedMeshRenderer smr = CrumbleGameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            MeshUtility.ReplaceVectorColor(smr.sharedMesh, Settings.main.ElementReplacmentColor, Settings.main.ElementColor[(int)Type]);

            // then deactivate our gameobject and activate crumbling gameobject
            ownMeshRenderer.enabled = false;
            CrumbleGameObject.SetActive(true);

            // root all units
            foreach (Unit u in Unit.UnitList)
                u.isRooted = true;

            // deactivate spawning
            foreach (Base b in Base.BaseList)
                b.SpawnPoint.SetActive(false);


        }
        public void DespawnBossMesh()
        {
            // also called from animation
            ownMeshRenderer.enabled = false;
        }
        /// <summary>
        /// Reached by SendMessage from Boss1DeathAnimationHandler when that handler targets this
        /// object.
        /// </summary>
        public void DeathFinished()
        {

            Destroy(GetComponent<BossAI>());
        }
    }
}
