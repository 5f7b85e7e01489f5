using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.GooglePlay;
using Brimerel.UnitScripts;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.Skills
{
    /// <summary>
    /// This is a lazily created singleton that runs every active meteor from the fall to the end of
    /// its burn.
    /// </summary>
    public class MeteorController : MonoBehaviour
    {
        /* setupstuff */
        private const string GameObjectName = "MeteorController";
        public static MeteorController main; //singleton


        /* all active Skills*/
        private ArrayList allElements = new ArrayList();

        /// <summary>
        /// Setup the controller
        /// </summary>
        public void Initial()
        {
            // The most recent Initial call replaces main.
            main = this;
        }

        /// <summary>
        /// Adds the meteor damager to a new empty gameobject, which will handle the damage over time system
        /// </summary>
        public static void SpawnCircleControllerHandler()
        {
            GameObject g = new GameObject(GameObjectName);
            MeteorController controller = g.AddComponent<MeteorController>();
            controller.Initial();
        }

        /// <summary>
        /// Add a ability to the handler, to recognize the system
        /// </summary>
        /// <param name="meteorSystem">holds all meteor information</param>
        public static void AddToHandler(MeteorSystem meteorSystem)
        {
            // The first meteor creates the controller's game object.
            if (main == null)
                SpawnCircleControllerHandler();

            main.allElements.Add(meteorSystem);
        }

        /// <summary>
        /// removes the handled system and destroy the spawned fire
        /// </summary>
        /// <param name="meteorSystem">holds all meteor information</param>
        public static void RemoveFromHandler(MeteorSystem meteorSystem)
        {
            // Fire is only spawned on the server, so only the server destroys it.
            if(meteorSystem.isServer)
                NetworkServer.Destroy(meteorSystem.Fire);

            TrophySystem.Main.NotifyUsedAbilityFinished(meteorSystem.GetHashCode());
            meteorSystem.skillScript.RemoveEffectedField(meteorSystem.SpawnField);
            main.allElements.Remove(meteorSystem);
        }


        /// <summary>
        /// Updatefunction to controll all meteors effects
        /// </summary>
        private void Update()
        {
            // The loop iterates over a copy because RemoveFromHandler removes items from
            // allElements during the loop.
            ArrayList allElementsClone = (ArrayList)allElements.Clone();
            foreach (MeteorSystem meteorSystem in allElementsClone)
            {
                if (meteorSystem == null)
                    continue;
                   
                // Meteor fall timer
                if (meteorSystem.Meteor != null && !meteorSystem.HasHitted)
                {

                    // cout when the meteor hits the stone
                    meteorSystem.FallTimer += Time.deltaTime;
                    // The meteor falls from its start position onto the field until the impact.
                    meteorSystem.Meteor.transform.position = Vector3.Lerp(meteorSystem.MeteorStartPosition, meteorSystem.SpawnField.transform.position, meteorSystem.FallTimer / meteorSystem.TimeToHit);

                    // Only the server triggers the impact. Without it, HasHitted never becomes
                    // true.
                    if (meteorSystem.isServer && meteorSystem.FallTimer >= meteorSystem.TimeToHit)
                        meteorHit(meteorSystem);
                }

                // This will be triggert after the meteor has hitted the stone
                if (meteorSystem.HasHitted)
                {
                    // Cout time for all intervals
                    meteorSystem.AfterHitTimer += Time.deltaTime;

                    // Ticks come at 0, 1, 2 … seconds after impact. With DamageTime 5, the tick
                    // due at 5 also runs before removal, giving 6 ticks. At most one tick runs per
                    // frame.
                    if (meteorSystem.isServer && meteorSystem.AfterHitTimer >= meteorSystem.DamageInterval)
                    {
                        ApplyDamageOverTime(meteorSystem, meteorSystem.DamageOverTime);
                        meteorSystem.DamageInterval++;
                    }
                       


                    // destroy the meteor effect
                    if (meteorSystem.AfterHitTimer >= meteorSystem.DamageTime)
                        RemoveFromHandler(meteorSystem);
                }
            }
        }

        /// <summary>
        /// this will be triggert when the meteor hits the stone
        /// </summary>
        /// <param name="meteorSystem">holds all meteor information</param>
        private void meteorHit(MeteorSystem meteorSystem)
        {
            meteorSystem.Fire = Instantiate(meteorSystem.FieldFirePrefab, meteorSystem.SpawnField.transform.position, meteorSystem.FieldFirePrefab.transform.rotation);
            NetworkServer.Spawn(meteorSystem.Fire);

            // Impact damage uses the plain base damage. HasHitted then stops the fall timer.
            ApplyDamage(meteorSystem, meteorSystem.Damage);
            meteorSystem.HasHitted = true;
        }


        /// <summary>
        /// Gives every Unit on the spawned field damage and the burning status, also every attackable
        /// </summary>
        /// <param name="meteorSystem">holds all meteor information</param>
        /// <param name="damage">only used base damage, the same for every ability</param>
        private void ApplyDamage(MeteorSystem meteorSystem, int damage)
        {
            foreach (Unit u in Unit.UnitList)
            {
                // Only units standing on exactly this field are hit.
                if (u.currentField == meteorSystem.SpawnField)
                {
                    TrophySystem.Main.NotifyAbilityInfluencedUnit(meteorSystem.GetHashCode(), u);
                    u.GiveDamage(damage, -1, DamageType.Ability);
                    u.GetComponent<BuffManager>().AddBuff(BuffManager.BuffTypes.Burning);
                }
            }

            foreach (Attackable a in UnitAttack.AttackList)
            {
                // Attackables are hit within range 5 of the field centre.
                if(a.IsEnemyInTargetRange(5, meteorSystem.SpawnField.transform.position, -1))
                    a.AbilityHit(SkillType.Meteor, damage);
            }
        }



        /// <summary>
        /// Gives every Unit on the spawned field Damage over time
        /// </summary>
        /// <param name="meteorSystem">holds all meteor information</param>
        /// <param name="damage">only used base damage, the same for every ability</param>
        private void ApplyDamageOverTime(MeteorSystem meteorSystem, int damage)
        {
            foreach (Unit u in Unit.UnitList)
            {
                if (u.currentField == meteorSystem.SpawnField)
                {
                    TrophySystem.Main.NotifyAbilityInfluencedUnit(meteorSystem.GetHashCode(), u);
                    // Burn ticks go through ElementDamage, unlike the impact.
                    u.GiveDamage(meteorSystem.skillScript.ElementDamage(damage, u), -1, DamageType.Ability);
                    u.GetComponent<BuffManager>().AddBuff(BuffManager.BuffTypes.Burning);
                }
            }
        }

        /// <summary>
        /// Holds all information for the ability
        /// </summary>
        public class MeteorSystem
        {
            #region Variables
            public MeteorAbility skillScript;
            public GameObject Meteor;
            public bool HasHitted = false;
            public float FallTimer = 0f;
            public float AfterHitTimer = 0f;
            public Vector3 MeteorStartPosition;
            public float TimeToHit;
            public float DamageInterval;
            public int DamageOverTime;
            public float DamageTime;
            public Field SpawnField;
            public bool isServer;
            public GameObject FieldFirePrefab;
            public GameObject Fire;
            public int Damage;
            #endregion

            #region Construct
            /// <summary>
            /// Creating an instance also marks the field as affected, spawns the meteor on the
            /// network and reports the use to the trophy system.
            /// </summary>
            public MeteorSystem(MeteorAbility meteorAbility, Field spawnField, GameObject meteorPrefab, bool server)
            {
                skillScript = meteorAbility;
                FieldFirePrefab = meteorAbility.FieldFirePrefab;
                SpawnField = spawnField;
                TimeToHit = meteorAbility.TimeToHit;
                DamageInterval = meteorAbility.DamageInterval;
                DamageTime = meteorAbility.DamageTime;
                DamageOverTime = meteorAbility.DamageOverTime;
                isServer = server;
                Damage = meteorAbility.Damage;

                skillScript.AddEffectedField(spawnField);

                MeteorStartPosition = spawnField.transform.position + meteorAbility.Position;

                // The meteor gets a random yaw of 0, 90, 180 or 270 degrees.
                Meteor = Instantiate(meteorPrefab, MeteorStartPosition, Quaternion.AngleAxis(Random.Range(0, 4) * 90, Vector3.up));
                NetworkServer.Spawn(Meteor);

                TrophySystem.Main.NotifyAbilityUsed(GetHashCode(), meteorAbility.GetSkillType());
            }
            #endregion
        }
    }
}
