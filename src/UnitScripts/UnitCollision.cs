/*
 * Moves a unit and resolves overlaps on the XZ plane. moveTo places the unit at the target and
 * pushes it out of the units it overlaps on its own and neighbouring fields. It then pushes the
 * unit out of obstacle rectangles, wall strips and colliding Attackables, sets the height to zero
 * and turns the unit toward its travel direction. When a rectangle the unit was pushed out of lies
 * on its nextField, the unit's UnitBlockAndCurrentField is asked to change direction. UnitAttack
 * also uses the two static geometry helpers for its sight test.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.GenerationScripts;
using UnityEngine;
using Rect = UnityEngine.Rect;
using System;
using Object = System.Object;

namespace Brimerel.UnitScripts
{
    public class UnitCollision : MonoBehaviour
    {
        /// <summary>
        /// Radius of the unit's circle on XZ. It is used for spacing between units, for push-out
        /// from rectangles and in UnitAttack's range tests.
        /// </summary>
        public float CollisionRadius = 1f;

        const int CheckPositionCount = 8;

        /// <summary>
        /// When set, moveTo skips spacing against other units but still collides with rectangles
        /// and walls.
        /// </summary>
        public bool IgnoreOtherUnits;

        Unit myUnit;

        UnitBlockAndCurrentField blockScript;

        public void moveTo(Vector3 moveTarget, Vector3 origin, int selfTeam)
        {
            transform.position = moveTarget;
            if (!IgnoreOtherUnits)
            {
                foreach (Unit u in getUnitsInRange())
                {
                    if (u != null)
                    {
                        if (intersect(u, transform.position))
                        {
                            Vector3 normalized = (transform.position - u.transform.position);
                            normalized.Normalize();
                            // Places the unit exactly at touching distance along the line from the
                            // other unit's centre. For example, radii of 1 and 1 at 1.5 apart end
                            // 2.0 apart. Overlaps are resolved one unit at a time, in list order.
                            transform.position = u.transform.position + normalized * (CollisionRadius + u.unitCollision.CollisionRadius);
                        }
                    }
                }
            }

            // Rectangles are resolved after units, so obstacles override the spacing between
            // units.
            HandleRectIntersection(transform.position);
            Vector3 position = transform.position;
            position.y = 0;
            transform.position = position;

            // Skipped when the unit did not move, because LookRotation needs a non-zero direction.
            if (transform.position != origin) 
            { 
                Quaternion newRotation = Quaternion.LookRotation(transform.position - origin);
                // Only the yaw is kept. Slerp turns part of the way on each call; for example,
                // Speed 5 at 0.02 s per frame covers a tenth of the remaining angle.
                newRotation.eulerAngles = new Vector3(0, newRotation.eulerAngles.y, 0);
                transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, myUnit.Speed * Time.deltaTime);
            }
        }

        /**
         * gibt alle Units des Feldes der Unit und der umliegenden Felder
         * outputsize: (7)*Unitanzahl
         */
        private System.Collections.ArrayList getUnitsInRange()
        {
            if (myUnit == null)
                myUnit = GetComponent<Unit>();
            System.Collections.ArrayList al = new System.Collections.ArrayList();

            al.AddRange(myUnit.currentField.UnitsOnField);
            foreach (Field f in myUnit.currentField.GetNeighbors())
            {
                if (f != null)
                {
                    al.AddRange(f.UnitsOnField);
                }
            }

            return al;
        }

        private void HandleRectIntersection(Vector3 origin)
        {
            if (myUnit == null)
                myUnit = GetComponent<Unit>();
            if (blockScript == null)
                blockScript = GetComponent<UnitBlockAndCurrentField>();

            ArrayList fieldList = new ArrayList();
            fieldList.Add(myUnit.currentField);
            fieldList.AddRange(myUnit.currentField.GetNeighbors());

            //Check collision with fields
            foreach (var field in fieldList)
            {
                if (field != null && UnitBlockAndCurrentField.FieldRectLink.ContainsKey((Field)field))
                {
                    foreach (var rect in UnitBlockAndCurrentField.FieldRectLink[((Field)field)])
                    {
                        // Enemy base rectangles are skipped, so units can enter enemy bases, and
                        // UnitAttack's attack-point test depends on this. Own-team bases,
                        // mountains and blocks push the unit out.
                        if (!UnitBlockAndCurrentField.Bases.ContainsKey(rect) || UnitBlockAndCurrentField.Bases[rect].Team == myUnit.Team)
                            RectCollisionProgress(rect, (Field)field);
                    }
                }
            }

            //Check collision with Boundaries
            foreach (var rect in UnitBlockAndCurrentField.FieldBoundaries)
            {
                // Wall strips pass no field, so they never change the walking direction.
                RectCollisionProgress(rect);
            }

            //Check collision with attackable objects
            foreach (var attackable in UnitAttack.AttackList.Where(a => a.UnitCollision))
            {
                if (attackable.UnitCollisionChangesWalkDirection)
                {
                    // Sorts all fields to find the one nearest the Attackable; passing that field
                    // lets changeWalkDirection react to this obstacle.
                    Field attackableField = FieldGeneration.main.Fields.Cast<Field>().OrderBy(
                        (Field field) => Vector4.Distance(
                            attackable.transform.position, 
                            field.transform.position)
                        ).First();
                    attackable.GetCollisionRects().ForEach(rect => RectCollisionProgress(rect, attackableField, attackable));
                }
                else
                {
                    attackable.GetCollisionRects().ForEach(rect => RectCollisionProgress(rect));
                }
            }
        }

        /// <summary>
        /// Acts when the unit's centre lies within CollisionRadius of the rectangle. The position
        /// is read afresh on each call, so rectangles checked later see earlier pushes.
        /// </summary>
        private void RectCollisionProgress(Rect rect, Field field = null, Attackable attackable = null)
        {
            Vector2 unitPosition = new Vector2(myUnit.transform.position.x, myUnit.transform.position.z);
            if (DistancePointToRectangle(unitPosition, rect) <= CollisionRadius)
            {
                Vector2 point = GetClosestPointInRect(unitPosition, rect);
                // Inside the rectangle the closest point is the unit's own position, which gives no
                // direction: the nearest edge is taken instead, and the correction points out.
                if (rect.Contains(unitPosition))
                {
                    // Ties between equally near edges go to xMin, then xMax, then yMin, then yMax.
                    float[] edges = { unitPosition.x - rect.xMin, rect.xMax - unitPosition.x, unitPosition.y - rect.yMin, rect.yMax - unitPosition.y };
                    float nearest = Mathf.Min(edges);
                    if (nearest == edges[0]) point.x = rect.xMin;
                    else if (nearest == edges[1]) point.x = rect.xMax;
                    else if (nearest == edges[2]) point.y = rect.yMin;
                    else point.y = rect.yMax;
                }
                Vector3 correctionVector = transform.position - new Vector3(point.x, 0, point.y);

                if (rect.Contains(unitPosition)) //maybe seems odd, but without it units in Rectangles can stuck
                    correctionVector *= -1;

                // Outside the rectangle, the unit keeps its old gap plus a full CollisionRadius: a
                // radius of 1 and a gap of 0.4 leave it 1.4 from the edge. Inside, take x 9.7 in a
                // rectangle from 0 to 10: point.x is 10, the correction -0.3 flips to 0.3, and the
                // unit lands at 10 + 0.3 + 1 = 11.3.
                transform.position = new Vector3(point.x, 0, point.y) + correctionVector + correctionVector.normalized * CollisionRadius;

                // Only obstacles on the field the unit is heading for can redirect it.
                if (field != null && field == myUnit.nextField) 
                {
                    blockScript.changeWalkDirection(field, rect, attackable);
                }
            }
        }

        private bool isEnemyBaseField(Field f)
        {
            foreach (BaseScripts.Base b in BaseScripts.Base.BaseList)
                if (b.BaseField == f && b.Team != myUnit.Team)
                    return true;
            return false;
        }

        /// <summary>
        /// Strict test on XZ distance; the other unit's UnitCollision is looked up and cached on
        /// first use.
        /// </summary>
        public bool intersect(Unit other, Vector3 position)
        {
            if (other.unitCollision == null)
                other.unitCollision = other.GetComponent<UnitCollision>();
            if (Vector2.Distance(new Vector2(position.x, position.z), new Vector2(other.transform.position.x, other.transform.position.z)) < (this.CollisionRadius + other.unitCollision.CollisionRadius))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public float getX()
        {
            return this.transform.position.x;
        }

        public float getZ()
        {
            return this.transform.position.z;
        }

        /// <summary>
        /// Returns the distance to the nearest point of the axis-aligned rectangle: zero inside or
        /// on the border, the gap on one axis beside a side, and the corner distance in a diagonal
        /// region. For example, a rectangle from (0, 0) to (10, 10) and the point (13, 14) give the
        /// corner (10, 10) and a distance of 5.
        /// </summary>
        public static float DistancePointToRectangle(Vector2 point, Rect rect)
        {
            if (point.x < rect.xMin)
            {
                if (point.y < rect.yMin)
                    return (point - new Vector2(rect.xMin, rect.yMin)).magnitude;
                if (point.y > rect.yMax)
                    return (point - new Vector2(rect.xMin, rect.yMax)).magnitude;
                return rect.xMin - point.x;
            }
            if (point.x > rect.xMax)
            {
                if (point.y < rect.yMin)
                    return (point - new Vector2(rect.xMax, rect.yMin)).magnitude;
                if (point.y > rect.yMax)
                    return (point - new Vector2(rect.xMax, rect.yMax)).magnitude;
                return point.x - rect.xMax;
            }
            if (point.y < rect.yMin)
                return rect.yMin - point.y;
            return point.y > rect.yMax ? (point.y - rect.yMax) : 0.0f;
        }

        /// <summary>
        /// Clamps each coordinate into the rectangle on its own. With the rectangle above, (13, 14)
        /// gives (10, 10), and a point inside is returned unchanged.
        /// </summary>
        public static Vector2 GetClosestPointInRect(Vector2 point, Rect rect)
        {
            Vector2 closestPoint;
            closestPoint = new Vector2();

            if (point.x < rect.xMin)
                closestPoint.x = rect.xMin;
            else if (point.x > rect.xMax)
                closestPoint.x = rect.xMax;
            else
                closestPoint.x = point.x;

            if (point.y < rect.yMin)
                closestPoint.y = rect.yMin;
            else if (point.y > rect.yMax)
                closestPoint.y = rect.yMax;
            else
                closestPoint.y = point.y;

            return closestPoint;
        }

    }
}
