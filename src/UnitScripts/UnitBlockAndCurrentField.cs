/*
 * Holds the static obstacle maps that the movement and attack code query, and tracks which grid
 * field each unit stands on. generateRects rebuilds every map from the scene: mountain,
 * block-collider and base rectangles are each filed under their nearest field, and four strips
 * around the grid act as outer walls. Setting RectDirty makes the next Start or Update of any unit
 * do the rebuild; the flag is cleared first, so only one unit rebuilds. Each frame, a unit that
 * has left its field's rectangle moves to the nearest neighbouring field, and the fields'
 * UnitsOnField lists are kept in step. UnitCollision calls changeWalkDirection when a unit hits an
 * obstacle on the field it is heading for.
 */
using System.Collections;
using System.Collections.Generic;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using UnityEngine;
using UnityEngine.Networking;
using Rect = UnityEngine.Rect;

namespace Brimerel.UnitScripts
{
    public class UnitBlockAndCurrentField : NetworkBehaviour
    {
        /// <summary>
        /// Maps each base rectangle to its base. Other code checks for a key here to tell base
        /// rectangles apart from mountain and block ones.
        /// </summary>
        public static Dictionary<Rect, BaseScripts.Base> Bases = new Dictionary<Rect, BaseScripts.Base>();
        /// <summary>
        /// Holds only mountain and block rectangles, so changeWalkDirection treats a rectangle
        /// found here as terrain.
        /// </summary>
        public static Dictionary<Rect, Field> RectFieldLink = new Dictionary<Rect, Field>();
        /// <summary>
        /// Holds every obstacle rectangle grouped by field, base rectangles included. Collision and
        /// sight tests look here only under a unit's field and its neighbours.
        /// </summary>
        public static Dictionary<Field, List<Rect>> FieldRectLink = new Dictionary<Field, List<Rect>>();
        /// <summary>
        /// Holds the four outer wall strips, which UnitCollision checks for every unit whatever its
        /// field.
        /// </summary>
        public static List<Rect> FieldBoundaries = new List<Rect>();

        public static bool RectDirty = false;

        Unit unitScript;
        /// <summary>
        /// The rectangle of the unit's current field, taken in Start from the field its spawner
        /// gave it, so a unit still on that field keeps it.
        /// </summary>
        Rect FieldRect = new Rect(0, 0, 0, 0);
        // Use this for initialization
        void Start()
        {
            unitScript = this.GetComponent<Unit>(); 
            FieldRect = unitScript.currentField.GetRect();
            if (RectDirty)
                generateRects();
        }

        // Update is called once per frame
        void Update()
        {
            if (RectDirty)
                generateRects();
            // If the unit is still inside its field's rectangle on XZ (with allowInverse set),
            // nothing changes.
            if (!FieldRect.Contains(new Vector2(unitScript.transform.position.x, unitScript.transform.position.z), true))
            {
                // Moves the unit at most one field per frame, so a unit that jumped several fields
                // catches up over several frames.
                float minDist = float.MaxValue;
                Field targetField = null;
                Field[] neighbors = unitScript.currentField.GetNeighbors();
                foreach (Field field in neighbors)
                {
                    if(field != null) { 
                        // The comparison is strict, so among equally close neighbours the first in
                        // GetNeighbors order wins.
                        if ((Vector3.Distance(field.transform.position, this.transform.position) < minDist))
                        {
                            minDist = Vector3.Distance(field.transform.position, this.transform.position);
                            targetField = field;
                        }
                    }

                }
                // previousField is saved before currentField changes, because
                // changeWalkDirectionProzess reads it.
                unitScript.previousField = unitScript.currentField;
                unitScript.currentField = targetField;

                // Moving the unit between the UnitsOnField lists keeps the neighbour scans in
                // UnitAttack and UnitCollision correct.
                unitScript.previousField.UnitsOnField.Remove(unitScript);
                unitScript.currentField.UnitsOnField.Add(unitScript);

                FieldRect = unitScript.currentField.GetRect();
            }
        }

        /// <summary>
        /// Nothing happens when f equals lastArrowField. Otherwise the unit is redirected in three
        /// cases: a collision-redirecting Attackable was hit, which is handled on its own and
        /// returns; the rectangle is a mountain or block rectangle; or f holds a base of the unit's
        /// own team.
        /// </summary>
        public void changeWalkDirection(Field f, Rect rect, Attackable attackable = null)
        {
            if(attackable != null && unitScript.lastArrowField != f)
            {
                Debug.Log("Test2");
                changeWalkDirectionProzess(f);
                return;
            }
            if (RectFieldLink.ContainsKey(rect))
                if (unitScript.lastArrowField != f)
                    changeWalkDirectionProzess(f);
            var b = givesBaseWithField(Bases.Values, f);
            if (b)
                if (unitScript.lastArrowField != f && b.Team == unitScript.Team)
                    changeWalkDirectionProzess(f);
        }

        /// <summary>
        /// Acts only when f shares a row (n) or column (m) with lastArrowField. nextField then
        /// becomes currentField if the unit is not yet on f and stands in line with lastArrowField;
        /// otherwise previousField if that lies on the shared line of f and lastArrowField;
        /// otherwise lastArrowField itself. The attack is cancelled in every case, even when the
        /// direction is unchanged.
        /// </summary>
        private void changeWalkDirectionProzess(Field f)
        {
            if (unitScript.lastArrowField.n == f.n || unitScript.lastArrowField.m == f.m)
            {
                if (unitScript.currentField != f && (unitScript.lastArrowField.n == unitScript.currentField.n || unitScript.lastArrowField.m == unitScript.currentField.m))
                {
                    unitScript.nextField = unitScript.currentField;
                }
                else if ((unitScript.previousField.n == f.n && unitScript.previousField.n == unitScript.lastArrowField.n) || (unitScript.previousField.m == f.m && unitScript.previousField.m == unitScript.lastArrowField.m))
                {
                    unitScript.nextField = unitScript.previousField;
                }
                else
                {
                    unitScript.nextField = unitScript.lastArrowField;
                }
                unitScript.lastArrowField = f;
            }
            unitScript.deactivateAttack();
        }

        Base givesBaseWithField(Dictionary<Rect, Base>.ValueCollection bases, Field f)
        {
            foreach (Base b in bases)
                if (b.BaseField == f)
                    return b;
            return null;
        }

        /// <summary>
        /// The bases whose Player equals player are left out, so they neither block movement nor
        /// hide targets; the default of -1 keeps every base whose Player is not -1. All maps are
        /// cleared first.
        /// </summary>
        public static void generateRects(int player = -1)
        {
            RectDirty = false;
            FieldBoundaries.Clear();
            FieldRectLink.Clear();
            RectFieldLink.Clear();
            Bases.Clear();

            Field[,] fields = PlayerController.main.GetComponent<FieldGeneration>().GetFields();
            Field targetField;
            foreach (var mountain in GameObject.FindGameObjectsWithTag("Mountain"))
            {
                // The rect spans from x - 5 to x + 5 and from z - 5 to z + 5, a 10 by 10 square
                // around the mountain.
                Rect mountainRect = new Rect(mountain.transform.position.x - 5, mountain.transform.position.z - 5, 10, 10);
                targetField = GetFieldToRect(mountainRect, fields);
                RectFieldLink.Add(mountainRect, targetField);
                if (!FieldRectLink.ContainsKey(targetField))
                    FieldRectLink.Add(targetField, new List<Rect>() { mountainRect });
                else
                    FieldRectLink[targetField].Add(mountainRect);
            }

            // Each BoxCollider on a block gives one rectangle. A rectangle that is already
            // registered, for example one identical to a mountain's, is skipped.
            foreach (var block in GameObject.FindGameObjectsWithTag("Block"))
            {
                foreach (var rect in generateRectsOutOfBoxColliders(block.GetComponents<BoxCollider>()))
                {
                    if (!RectFieldLink.ContainsKey((Rect)rect))
                    {
                        targetField = GetFieldToRect((Rect)rect, fields);
                        RectFieldLink.Add((Rect)rect, targetField);
                        if (!FieldRectLink.ContainsKey(targetField))
                            FieldRectLink.Add(targetField, new List<Rect>() { (Rect)rect });
                        else
                            FieldRectLink[targetField].Add((Rect)rect);
                        // A big mountain spans two fields, so its rectangle is also filed under
                        // the second field, whether that one has rectangles yet or not.
                        if (targetField.IsBigMountain)
                        {
                            if (!FieldRectLink.ContainsKey(targetField.BigMountainFieldTwo))
                                FieldRectLink.Add(targetField.BigMountainFieldTwo, new List<Rect>() { (Rect)rect });
                            else
                                FieldRectLink[targetField.BigMountainFieldTwo].Add((Rect)rect);
                        }
                    }
                }

            }
            foreach (BaseScripts.Base b in BaseScripts.Base.BaseList)
            {
                if (b.Player != player)
                {
                    foreach (Rect r in b.GetRects())
                    {
                        Bases.Add(r, b);
                        targetField = b.BaseField;
                        if (!FieldRectLink.ContainsKey(targetField))
                            FieldRectLink.Add(targetField, new List<Rect>() { r });
                        else
                            FieldRectLink[targetField].Add(r);
                    }
                }
            }

            // Gives the half extent of the grid plus a margin, with fields 10 apart. For n = m = 4
            // both values are 15 + 2 * 10 = 35.
            Vector2 fieldGenerationHalf = new Vector2(15 + (FieldGeneration.main.n / 2) * 10, 15 + (FieldGeneration.main.m / 2) * 10);

            // Each strip is 10 thick and (count + 2) * 10 long, anchored at one corner. With n = 4
            // this one starts at (35, 35) with width -60 and height -10.
            Rect boundaryRect = new Rect(fieldGenerationHalf.x, fieldGenerationHalf.y, -(FieldGeneration.main.n + 2) * 10, -10);
            FieldBoundaries.Add(boundaryRect);

            boundaryRect = new Rect(-fieldGenerationHalf.x, fieldGenerationHalf.y, 10, -(FieldGeneration.main.m + 2) * 10);
            FieldBoundaries.Add(boundaryRect);

            boundaryRect = new Rect(-fieldGenerationHalf.x, -fieldGenerationHalf.y, (FieldGeneration.main.n + 2) * 10, 10);
            FieldBoundaries.Add(boundaryRect);

            boundaryRect = new Rect(fieldGenerationHalf.x, -fieldGenerationHalf.y, -10, (FieldGeneration.main.m + 2) * 10);
            FieldBoundaries.Add(boundaryRect);
        }

        static Vector2 getVector2(Vector3 pos)
        {
            return new Vector2(pos.x, pos.z);
        }

        /// <summary>
        /// Projects the collider's world bounds onto XZ. For example, bounds from (2, 0, 3) to (6,
        /// 1, 5) give a rectangle from (2, 3) to (6, 5), with width 4 and height 2.
        /// </summary>
        public static ArrayList generateRectsOutOfBoxColliders(BoxCollider col)
        {
            ArrayList rectList = new ArrayList();
            Rect r = new Rect(0, 0, 0, 0);
            r.min = new Vector2(col.bounds.min.x, col.bounds.min.z);
            r.max = new Vector2(col.bounds.max.x, col.bounds.max.z);
            rectList.Add(r);
            return rectList;
        }
        public static ArrayList generateRectsOutOfBoxColliders(BoxCollider[] cols)
        {
            ArrayList rectList = new ArrayList();
            foreach (var col in cols)
            {
                rectList.AddRange(generateRectsOutOfBoxColliders(col));
            }
            return rectList;
        }

        /// <summary>
        /// Scans all fields linearly by the distance from the rectangle's centre to each field's XZ
        /// position. Because the comparison is &gt;=, a tie goes to the field visited last. The
        /// result is null only for an empty grid.
        /// </summary>
        private static Field GetFieldToRect(Rect rect, Field[,] fields)
        {
            Field returnField = null;
            float currentDistance = float.MaxValue;
            foreach (Field field in fields)
            {
                float newDistance = Vector2.Distance(rect.center, new Vector2(field.transform.position.x, field.transform.position.z));
                if (currentDistance >= newDistance)
                {
                    currentDistance = newDistance;
                    returnField = field;
                }

            }
            return returnField;
        }
    }
}
