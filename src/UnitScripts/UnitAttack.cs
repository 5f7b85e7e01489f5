/*
 * Runs target finding for one unit on the server in every physics step and writes the results into
 * the sibling Unit component: the attack flags, aggroObject, the attack position and rotation, and
 * the unit's target list. Enemy bases are scanned first, then enemy units on this unit's field and
 * its neighbours, then every registered Attackable. Each hit overwrites aggroObject, so within one
 * step the last match in that order wins. A target that is in range but fails the sight test is
 * put in a time-stamped ignore table and skipped for two seconds. Obstacle rectangles come from
 * UnitBlockAndCurrentField's static maps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.BaseScripts;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.UnitScripts
{
    public class UnitAttack : NetworkBehaviour
    {
        /// <summary>
        /// Number of points UnitCanBeSeen samples along the line to the target.
        /// </summary>
        private const int _CheckInterval = 10;
        Unit unitScript;
        Rect unitRect;
        public float TargetDistance = 3.4f;
        public float _AttackRadius = 0.6f;
        /// <summary>
        /// Maps a target GameObject's hash code to the realtimeSinceStartup at which it failed the
        /// sight test; while its entry exists, the target is neither attacked nor added to the
        /// target list.
        /// </summary>
        private Dictionary<int, float> ignoreDictionary = new Dictionary<int, float>();
        /// <summary>
        /// Static, so it is shared by every unit; each unit checks every entry here, and
        /// UnitCollision also reads this list for collision rectangles.
        /// </summary>
        public static List<Attackable> AttackList = new List<Attackable>();

        // Use this for initialization
        void Start()
        {
            unitScript = this.GetComponent<Unit>();
        }

        void FixedUpdate()
        {
            // Attack decisions are made only on the server; on clients this method does nothing.
            if (isServer)
            {
                // The keys are copied to an array so that entries can be removed inside the loop.
                // For example, a target added at 10.0 s stays ignored until the first step at or
                // after 12.0 s.
                foreach (var enemyHash in ignoreDictionary.Keys.ToArray())
                {
                    if (Time.realtimeSinceStartup - ignoreDictionary[enemyHash] >= 2.0f)
                    {
                        ignoreDictionary.Remove(enemyHash);
                    }
                }
                foreach (BaseScripts.Base b in BaseScripts.Base.BaseList)
                {
                    if (b && b.Team != unitScript.Team)
                    {
                        // The point tested against bases lies one CollisionRadius ahead along the
                        // unit's forward vector, on the XZ plane. This point can reach an enemy
                        // base because UnitCollision does not push units out of enemy base
                        // rectangles.
                        Vector3 attackPoint = unitScript.transform.position + unitScript.transform.forward * unitScript.unitCollision.CollisionRadius;
                        var rectangles = b.GetRects();
                        foreach (Rect rect in rectangles)
                        {
                            if (rect.Contains(new Vector2(attackPoint.x, attackPoint.z), true))
                            {
                                unitScript.attack = true;
                                unitScript.attack_Base = true;
                                unitScript.aggroObject = b.gameObject;
                                // For a base, the stored attack pose is the attacker's own
                                // position and rotation, whereas for a unit it is the enemy's.
                                unitScript.attackVector3 = this.transform.position;
                                unitScript.attackRot = this.transform.rotation;
                            }
                            // With the default values the reach is 3.4 + 0.6 = 4.0. A base counts
                            // as a target if any of its rectangle centres, or its transform, lies
                            // within 4.0 of the attack point, so it can be added several times in
                            // one step.
                            if (Vector2.Distance(new Vector2(attackPoint.x, attackPoint.z), rect.center) < TargetDistance + _AttackRadius)
                                unitScript.AddTargetToTargetList(b.gameObject);
                        }
                        if (Vector2.Distance(new Vector2(attackPoint.x, attackPoint.z), new Vector2(b.transform.position.x, b.transform.position.z)) < TargetDistance + _AttackRadius)
                            unitScript.AddTargetToTargetList(b.gameObject);
                    }
                }
                // Only units on this unit's field and its neighbours are considered, even if
                // TargetDistance would reach farther.
                foreach (Unit ua in getUnityInRange())
                {
                    if (ua && !ignoreDictionary.ContainsKey(ua.gameObject.GetHashCode()))
                    {
                        if ((ua != this) && ua.Team != unitScript.Team && ua.Health > 0)
                        {
                            if (inAttackRange(ua.GetComponent<Unit>()))
                            {
                                // The struck enemy is made to retaliate before this unit commits
                                // to the attack.
                                checkEnemy(ua);
                                unitScript.attack = true;
                                // This is the delay until the hit lands in the animation. For
                                // example, 1.0 * 0.5 / 2 = 0.25 for an animation time of 1.0, a
                                // hit time of 0.5 and an attack speed of 2.
                                unitScript.AttackTime = unitScript.AttackAnimationTime * unitScript.AttackAnimationhitTime / unitScript.AttackSpeed;
                                unitScript.aggroObject = ua.gameObject;
                                unitScript.attackVector3 = ua.transform.position;
                                unitScript.attackRot = ua.transform.rotation;
                            }
                            if (inTargetRange(ua.GetComponent<Unit>()))
                            {
                                // A hidden enemy goes on the ignore list, so it is skipped
                                // entirely for two seconds, even if it steps into view.
                                if (UnitCanBeSeen(ua.gameObject))
                                    unitScript.AddTargetToTargetList(ua.gameObject);
                                else
                                {
                                    if (!ignoreDictionary.ContainsKey(ua.gameObject.GetHashCode()))
                                        ignoreDictionary.Add(ua.gameObject.GetHashCode(), Time.realtimeSinceStartup);
                                }
                            }
                        }
                    }
                }

                foreach (Attackable attackable in AttackList)
                {
                    if (!ignoreDictionary.ContainsKey(attackable.gameObject.GetHashCode()))
                    {
                        if (attackable != null && attackable.gameObject != null)
                        {
                            if (attackable.IsInAttackRange(transform.position))
                            {
                                unitScript.attack = true;
                                unitScript.AttackTime = unitScript.AttackAnimationTime * unitScript.AttackAnimationhitTime / unitScript.AttackSpeed;
                                unitScript.aggroObject = attackable.gameObject;
                                unitScript.attackVector3 = this.transform.position;
                                unitScript.attackRot = this.transform.rotation;
                            }

                            if (attackable.IsEnemyInTargetRange(TargetDistance + _AttackRadius, transform.position))
                            {
                                if (UnitCanBeSeen(attackable.gameObject))
                                    unitScript.AddTargetToTargetList(attackable.gameObject);
                                else
                                {
                                    if (!ignoreDictionary.ContainsKey(attackable.gameObject.GetHashCode()))
                                        ignoreDictionary.Add(attackable.gameObject.GetHashCode(), Time.realtimeSinceStartup);
                                }
                            }
                        }
                    }
                }
            }
        }
        /**
         * gibt alle Units des Feldes der Unit und der umliegenden Felder
         * outputsize: (7)*Unitanzahl
         */
        private System.Collections.ArrayList getUnityInRange()
        {
            System.Collections.ArrayList al = new System.Collections.ArrayList();

            al.AddRange(unitScript.currentField.UnitsOnField);
            foreach (GenerationScripts.Field f in unitScript.currentField.GetNeighbors())
            {
                if (f != null)
                {
                    al.AddRange(f.UnitsOnField);
                }
            }

            return al;
        }

        /// <summary>
        /// The enemy turns on this unit only if it is not already attacking; in that case it stores
        /// its own position and rotation as its attack pose and uses the same AttackTime formula.
        /// </summary>
        private void checkEnemy(Unit enemy)
        {
            if (!enemy.attack)
            {
                enemy.attack = true;
                enemy.AttackTime = enemy.AttackAnimationTime * enemy.AttackAnimationhitTime / enemy.AttackSpeed;
                enemy.aggroObject = this.gameObject;
                enemy.attackVector3 = enemy.transform.position;
                enemy.attackRot = enemy.transform.rotation;
            }
        }

        /// <summary>
        /// Samples ten points from this unit toward the target, at fractions 0.1 to 1.0, so a
        /// target 5 units away is tested every 0.5 units and the last point is the target itself.
        /// Each point is checked against the rectangles filed under this unit's field and its
        /// neighbours, and also, for unit targets, the target's field and its neighbours. The
        /// method returns false at the first point that lies within CollisionRadius of a rectangle
        /// registered in Bases. Mountain and block rectangles are not in Bases, so they never block
        /// the view.
        /// </summary>
        private bool UnitCanBeSeen(GameObject target)
        {
            Vector2 startPoint = new Vector2(target.transform.position.x, target.transform.position.z);
            Vector2 endPoint = new Vector2(transform.position.x, transform.position.z);

            var closestPoint = Vector2.zero;
            for (var i = 1; i <= _CheckInterval; i++)
            {
                closestPoint = Vector2.Lerp(endPoint, startPoint, i * 1f / _CheckInterval);

                var fieldsToCheck = new ArrayList(unitScript.currentField.GetNeighbors());

                fieldsToCheck.Add(unitScript.currentField);

                var targetUnit = target.GetComponent<Unit>();
                if (targetUnit != null)
                {
                    fieldsToCheck.Add(targetUnit.currentField);
                    fieldsToCheck.AddRange(targetUnit.currentField.GetNeighbors());
                }

                foreach (var f in fieldsToCheck)
                {
                    if (f != null && UnitBlockAndCurrentField.FieldRectLink.ContainsKey((GenerationScripts.Field)f))
                    {
                        foreach (var rect in UnitBlockAndCurrentField.FieldRectLink[(GenerationScripts.Field)f])
                        {
                            if (UnitCollision.DistancePointToRectangle(closestPoint, rect) <= unitScript.unitCollision.CollisionRadius
                                && UnitBlockAndCurrentField.Bases.ContainsKey(rect)
                                && UnitBlockAndCurrentField.Bases[rect] != target)
                                return false;
                        }
                    }
                }
            }

            return true;
        }

        float getX()
        {
            return this.transform.position.x;
        }

        float getZ()
        {
            return this.transform.position.z;
        }

        /// <summary>
        /// The test is done separately on each axis, so the range is a square, not a circle. With
        /// _AttackRadius 0.6 and both collision radii 1, the limit is 2.6 per axis, so an offset of
        /// (2.5, 2.5), about 3.54 apart, counts. The bounds are strict, so exactly 2.6 is out of
        /// range.
        /// </summary>
        public bool inAttackRange(Unit ua)
        {
            if (Mathf.Abs(getX() - ua.getX()) < (_AttackRadius + unitScript.unitCollision.CollisionRadius + ua.unitCollision.CollisionRadius) && Mathf.Abs(getZ() - ua.getZ()) < (_AttackRadius + unitScript.unitCollision.CollisionRadius + ua.unitCollision.CollisionRadius))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same square test, but only the target's collision radius is added. With the
        /// defaults and a target radius of 1, the limit is 3.4 + 0.6 + 1 = 5.0 per axis.
        /// </summary>
        public bool inTargetRange(Unit ua)
        {
            if (Mathf.Abs(getX() - ua.getX()) < (TargetDistance + _AttackRadius + ua.unitCollision.CollisionRadius) && Mathf.Abs(getZ() - ua.getZ()) < (TargetDistance + _AttackRadius + ua.unitCollision.CollisionRadius))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
