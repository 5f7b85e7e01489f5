/*
 * Runs a turret's targeting and firing on the server. Each frame, while the parent base is alive,
 * it picks the nearest usable entry from a target list that other components fill through
 * addTarget and removeTarget. It then builds up time in accumulator, and once that reaches
 * Attackspeed it spawns a networked projectile at the target. Targets that the shot is expected to
 * kill move to alreadyKilledTargets, so later shots skip them while the projectile is still in
 * flight. A charging effect object is switched on before a shot and switched off after
 * ParticleDespawnTime. Every instance runs the switch-off countdown, but only the server starts
 * the effect.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System;
using Brimerel.UnitScripts;

namespace Brimerel.BaseScripts {

    public class Turret : MonoBehaviour {
        /// <summary>
        /// Parameterless callback signature used for LightningNotification.
        /// </summary>
        public delegate void Notify();

        /// <summary>
        /// Invoked once per fired projectile, after spawning and before the hit effect, if anything
        /// has subscribed.
        /// </summary>
        public Notify LightningNotification;

        /// <summary>
        /// Set in Start from the nearest Base up the hierarchy; Update reads its Dead, isServer and
        /// Player members.
        /// </summary>
        public Base ParentBaseScript { get; set; }

        public int Damage = 8;
        /// <summary>
        /// Seconds that must build up in accumulator between shots, so a larger value fires more
        /// slowly.
        /// </summary>
        public float Attackspeed = 0.500f;
        public GameObject Projectile_Prefab;
        public GameObject Target;
        public GameObject HitPrefab;
        /// <summary>
        /// An existing child object that is switched on and off, never instantiated.
        /// </summary>
        public GameObject CrytsalLoadingPrefab;

        private Collider targetCol;
        /// <summary>
        /// Seconds gathered toward the next shot while a target exists; it resets to 0 after a shot
        /// or when no target is found.
        /// </summary>
        private float accumulator;
        /// <summary>
        /// Countdown in seconds that hides the charging effect when it crosses zero.
        /// </summary>
        private float particleAccumulator;
        /// <summary>
        /// Candidate targets; addTarget keeps duplicates out.
        /// </summary>
        private ArrayList target_Liste = new ArrayList();
        /// <summary>
        /// Targets that already have a lethal shot on the way; getNearestTarget ignores them even
        /// if they are added again.
        /// </summary>
        private ArrayList alreadyKilledTargets = new ArrayList();

        public float ParticleDespawnTime = 1.5f;

        private AudioSource audioSource;

        void Start() {
            this.audioSource = GetComponentInChildren<AudioSource>();
            this.ParentBaseScript = GetComponentInParent<Base>();
        }

        void Update() {
            if (!ParentBaseScript.Dead) {
                // Keeps the turret sound in step with slow-motion or sped-up game time.
                this.audioSource.pitch = Time.timeScale;
                if (particleAccumulator > 0) {
                    particleAccumulator -= Time.deltaTime;
                    if (particleAccumulator <= 0 && CrytsalLoadingPrefab != null && CrytsalLoadingPrefab.activeSelf) {
                        CrytsalLoadingPrefab.SetActive(false);
                    }
                }
                if (ParentBaseScript.isServer) {
                    if (target_Liste.Count > 0) {
                        
                        // The target is picked again every frame, so a closer enemy takes over
                        // even partway through a charge.
                        Target = getNearestTarget();
                        if (Target) {
                            Vector3 look = (Target.transform.position - transform.position).normalized;

                            Quaternion lookRotation = Quaternion.LookRotation(look);

                            accumulator += Time.deltaTime;
                            // With the default Attackspeed of 0.5 the threshold is -0.5, which
                            // accumulator always meets, so the effect starts on the first frame
                            // that has a target.
                            if (accumulator >= Attackspeed - 1.0f && CrytsalLoadingPrefab != null && !CrytsalLoadingPrefab.activeSelf) {
                                particleAccumulator = ParticleDespawnTime;
                                CrytsalLoadingPrefab.SetActive(true);
                                this.audioSource.Play();
                            }
                            if (accumulator >= Attackspeed) {
                                if (target_Liste.Count > 0) {
                                    //wenn das Ziel nicht schon tot ist
                                    if (Target != null) {
                                        if (Target.GetComponent<Unit>() != null) {
                                            // A target that is already dead is dropped from both
                                            // lists without firing. Returning here skips the
                                            // reset, so the next frame can fire at once at another
                                            // target.
                                            if (Target.GetComponent<Unit>().Health <= 0) {

                                                target_Liste.Remove(Target);
                                                alreadyKilledTargets.Remove(Target);
                                                return;
                                            }
                                            // Predicts the kill before the projectile lands. For
                                            // example, Health 8 minus Damage 8 gives 0, so the
                                            // target leaves the candidate list and is marked as
                                            // killed, and no second shot is wasted on it.
                                            if (Target.GetComponent<Unit>().Health - Damage <= 0) {

                                                target_Liste.Remove(Target);
                                                alreadyKilledTargets.Add(Target);
                                            }
                                        }
                                        // Attackable gets the same prediction check; an object
                                        // carrying both components is checked twice.
                                        if (Target.GetComponent<Attackable>() != null) {
                                            if (Target.GetComponent<Attackable>().Health - Damage <= 0) {
                                                target_Liste.Remove(Target);
                                                alreadyKilledTargets.Add(Target);
                                            }
                                        }

                                        GameObject bullet = Instantiate(Projectile_Prefab, transform.position, lookRotation);
                                        NetworkServer.Spawn(bullet);
                                        bullet.GetComponent<Projectile>().Target = Target;
                                        bullet.GetComponent<Projectile>().attack = Damage;
                                        bullet.GetComponent<Projectile>().updateTarget(Target, ParentBaseScript.Player); // setzt auch den Player
                                        if (LightningNotification != null) {
                                            LightningNotification();
                                        }
                                        if (HitPrefab != null) {
                                            // The hit effect is a plain local Instantiate at the
                                            // target's position, not a network spawn.
                                            Instantiate(HitPrefab, Target.transform.position, transform.transform.rotation);
                                        }
                                    } else {
                                        // The target was destroyed, so its stale reference is
                                        // cleared from both lists.
                                        target_Liste.Remove(Target);
                                        alreadyKilledTargets.Remove(Target);
                                    }
                                }
                                // Clearing the target and the timer starts the wait for the next
                                // shot over.
                                Target = null;
                                accumulator = 0;
                            }
                        } else {
                            // With no usable target the charge is dropped, so a new target always
                            // waits a full Attackspeed.
                            accumulator = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan for the closest entry that is neither destroyed nor marked as killed.
        /// Because the comparison is strict, the first of two equally distant entries wins. It
        /// returns null when nothing qualifies.
        /// </summary>
        GameObject getNearestTarget() {

            float compare = float.MaxValue;
            GameObject result = null;

            foreach (GameObject go in target_Liste) {
                if (go && !alreadyKilledTargets.Contains(go)) {
                    if (Mathf.Abs((Vector3.Distance(go.transform.position, this.transform.position))) < compare) {
                        compare = Mathf.Abs((Vector3.Distance(go.transform.position, this.transform.position)));
                        result = go;
                    }
                }
            }
            return result;
        }

        public void addTarget(GameObject target) {
            if (!target_Liste.Contains(target))
                target_Liste.Add(target);
        }
        public bool isinTargetListe(GameObject target) {
            return target_Liste.Contains(target);
        }
        /// <summary>
        /// Returns the live list itself, so callers that change it change what the turret can aim
        /// at.
        /// </summary>
        public ArrayList GetTargetList() {
            return target_Liste;
        }

        /// <summary>
        /// Leaves alreadyKilledTargets untouched, so a removed target stays excluded if it is added
        /// again.
        /// </summary>
        public void removeTarget(GameObject target) {
            if (target_Liste.Contains(target))
                target_Liste.Remove(target);
        }
    }
}
