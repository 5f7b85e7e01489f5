/*
 * Makes one part of the world-two boss hittable. While activated, damage lowers its health, tilts
 * the snake's head and reports the new health through NotifyDamage, and range checks use the XZ
 * footprint of AttackableObject's box collider. While deactivated, it takes no damage and is never
 * in range. Ability hits are only passed on through NotifyAbilityHit.
 */
using UnityEngine;
using UnityEngine.Networking;
using Brimerel;
using Brimerel.UnitScripts;
using Brimerel.Enumerations;
using UnityEngine.UI;
using Brimerel.UI;
using DG.Tweening;

namespace Brimerel.Bosses.World2
{
    public class BossDamagePart : Attackable
    {
        public delegate void NotifyDamageDelegate(int health);

        public NotifyDamageDelegate NotifyDamage;

        public delegate void NotifyAbilityHitDelegate(SkillType type,float damage);

        public NotifyAbilityHitDelegate NotifyAbilityHit;

        private bool isAttackable = false;
        public GameObject AttackableObject;
        BoxCollider AttackableCollider;

        public Snake SnakeScript;

        Quaternion OnHitStartRotation;
        [SerializeField] Quaternion OnHitHeadRotation = Quaternion.identity;
        [SerializeField] float OnHitRotationBackTime = 1f;
        /// <summary>
        /// Starting at float.MaxValue keeps the head recoil idle until the first hit.
        /// </summary>
        [SerializeField] float OnHitRotationBackTimer = float.MaxValue;
        // Use this for initialization
        public override void Start()
        {
            base.Start();
            AttackableCollider = AttackableObject.GetComponent<BoxCollider>();

        }

        // Update is called once per frame
        void Update()
        {
            // Lerps the head from the tilted pose back to its pre-hit pose over
            // OnHitRotationBackTime seconds; with 1 s, the head is halfway back half a second
            // after a hit.
            if (OnHitRotationBackTimer <= OnHitRotationBackTime)
            {
                OnHitRotationBackTimer += Time.deltaTime;
                // snake head animation back

                if (isAttackable)
                    SnakeScript.Head.rotation = Quaternion.Lerp(OnHitStartRotation * OnHitHeadRotation, OnHitStartRotation, OnHitRotationBackTimer / OnHitRotationBackTime);
            }
        }

        public void Activate()
        {
            isAttackable = true;
        }

        public void Deactivate()
        {
            isAttackable = false;
        }

        void HitAnimation()
        {

            // The start pose is taken only when no recoil is running, so a hit during a recoil
            // returns the head to the pose before the first hit.
            if (OnHitRotationBackTimer > OnHitRotationBackTime)
                OnHitStartRotation = SnakeScript.Head.rotation;

            SnakeScript.AddShakeEffect(-3);
            OnHitRotationBackTimer = 0;

        }

        public override void GiveDamage(int damage, Unit unit)
        {
            if (isAttackable)
            {
                Health -= damage;

                HitAnimation();

                // NotifyDamage is called directly, so it must be assigned before the part is
                // activated.
                NotifyDamage(Health);
            }
        }

        public override void AbilityHit(SkillType skillType, int damage)
        {
            if (NotifyAbilityHit != null)
                NotifyAbilityHit(skillType, damage);
        }

        public override bool IsInAttackRange(Vector3 attacker, int player = -1)
        {
            // Only the default -1 or player 0 can reach this part, and any positive player number
            // is out of range.
            if (player > 0)
                return false;

            if (isAttackable)
            {
                Rect r = GetRect();

                // allowInverse true lets Contains work even if the rect's min and max come out
                // swapped.
                return r.Contains(new Vector2(attacker.x, attacker.z), true);
            }


            return false;
        }

        Rect GetRect()
        {
            // The collider is fetched again here because range checks can run before Start.
            if (AttackableCollider == null)
                AttackableCollider = AttackableObject.GetComponent<BoxCollider>();


            Rect TempRec = new Rect();

            TempRec.min = new Vector2(AttackableCollider.bounds.min.x, AttackableCollider.bounds.min.z);
            TempRec.max = new Vector2(AttackableCollider.bounds.max.x, AttackableCollider.bounds.max.z);

            return TempRec;
        }

        public override bool IsEnemyInTargetRange(float targetDistance, Vector3 attackPosition, int player = -1)
        {

            if (player > 0)
                return false;

            if (isAttackable)
            {
                // player is not passed on, so the base check uses its default.
                return base.IsEnemyInTargetRange(targetDistance, attackPosition);
            }


            return false;
        }
    }
}
