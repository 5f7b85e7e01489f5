using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.BaseScripts;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;

namespace Brimerel.AiScripts
{
    /// <summary>
    /// Path finding on the field grid and the arrows an AI draws for its units. A path is the list
    /// of fields from its start to its target, both included.
    /// </summary>
    public static class AIHelpers
    {
        public static List<Field> FindNewPath(Field target, Field start)
        {
            return FindNewPath(target, new List<Field>(), start);
        }

        /// <summary>
        /// Goes through the waypoints, then the additional ones, in their order.
        /// </summary>
        public static List<Field> FindNewPath(Field target, List<Field> wayPoints, List<Field> additionalWayPoints, Field start)
        {
            List<Field> allWayPoints = new List<Field>(wayPoints ?? new List<Field>());
            if (additionalWayPoints != null)
            {
                allWayPoints.AddRange(additionalWayPoints);
            }
            return FindNewPath(target, allWayPoints, start);
        }

        /// <summary>
        /// Joins the shortest walkable routes from the start through each waypoint to the target;
        /// each waypoint is listed once. Null waypoints and a waypoint equal to the field reached
        /// so far are skipped (a null list counts as none). Null when any section has no way.
        /// </summary>
        public static List<Field> FindNewPath(Field target, List<Field> wayPoints, Field start)
        {
            if (!target || !start)
            {
                return null;
            }
            List<Field> path = new List<Field> { start };
            foreach (Field wayPoint in (wayPoints ?? new List<Field>()).Append(target))
            {
                if (!wayPoint || wayPoint == path.Last())
                {
                    continue;
                }
                List<Field> section = FindPath(path.Last(), wayPoint);
                if (section == null)
                {
                    return null;
                }
                path.AddRange(section.Skip(1));
            }
            return path;
        }

        /// <summary>
        /// Breadth-first search over the neighbours a unit can step to; the first route found is
        /// one of the shortest.
        /// </summary>
        private static List<Field> FindPath(Field start, Field target)
        {
            Dictionary<Field, Field> cameFrom = new Dictionary<Field, Field>(new FieldComparer()) { { start, null } };
            Queue<Field> open = new Queue<Field>();
            open.Enqueue(start);
            while (open.Count > 0)
            {
                Field current = open.Dequeue();
                if (current == target)
                {
                    List<Field> path = new List<Field>();
                    for (Field field = target; !ReferenceEquals(field, null); field = cameFrom[field])
                    {
                        path.Add(field);
                    }
                    path.Reverse();
                    return path;
                }
                foreach (Field neighbor in current.GetNeighbors())
                {
                    if (neighbor == null || cameFrom.ContainsKey(neighbor) || !IsPathable(neighbor, target, current))
                    {
                        continue;
                    }
                    cameFrom.Add(neighbor, current);
                    open.Enqueue(neighbor);
                }
            }
            return null;
        }

        /// <summary>
        /// The game's own step rule (Field.isPathable): no mountain, hole or water without a
        /// bridge, no blocked line between the centres, no frozen field, and a base only as target.
        /// </summary>
        public static bool IsPathable(Field neighbor, Field target, Field current)
        {
            return neighbor.isPathable(target, current);
        }

        /// <summary>
        /// Draws an arrow from each field to the next one for the player and returns the path; no
        /// path gives an empty one. An arrow two paths share is held twice, so taking one path
        /// away leaves the other whole.
        /// </summary>
        public static List<Field> CreatePath(List<Field> path, int player)
        {
            if (path == null)
            {
                return new List<Field>();
            }
            for (int i = 0; i < path.Count - 1; i++)
            {
                path[i].giveKIArrow(path[i + 1], player);
            }
            return path;
        }

        public static void RemovePath(List<Field> path, int player)
        {
            if (path == null)
            {
                return;
            }
            for (int i = 0; i < path.Count - 1; i++)
            {
                path[i].removeKIArrow(path[i + 1], player);
            }
        }

        /// <summary>
        /// The enemy base an ally AI already attacks, so the team's units meet there; otherwise the
        /// enemy base with the shortest way from the field in front of the own base (the castle blocks its own
        /// field). Null when no enemy base is reachable.
        /// </summary>
        public static Base FindNextBase(Base ownBase, int team, AI ai)
        {
            Dictionary<Base, int> distances = new Dictionary<Base, int>();
            foreach (Base enemyBase in Base.BaseList)
            {
                if (!enemyBase || enemyBase.Team == team || enemyBase.Dead || !enemyBase.BaseField)
                {
                    continue;
                }
                List<Field> path = FindNewPath(enemyBase.BaseField, ownBase.SpawnPoint.GetComponent<SpawnScript>().ForwardField);
                if (path != null)
                {
                    distances.Add(enemyBase, path.Count);
                }
            }
            foreach (AI ally in AI.CurrentAIList)
            {
                if (ally && ally != ai && ally.Team == team && ally.Strategy != null && ally.Strategy.CurrentBase
                    && distances.ContainsKey(ally.Strategy.CurrentBase))
                {
                    return ally.Strategy.CurrentBase;
                }
            }
            return distances.Count == 0 ? null : distances.OrderBy(entry => entry.Value).First().Key;
        }

        /// <summary>
        /// The element field that makes the shortest route from the start through it to the
        /// current base; for defense, the nearest element field among the defense fields. Null when
        /// none can be reached.
        /// </summary>
        public static SpecialField FindSpecialField(KIVariables vars, bool defense = false)
        {
            SpecialField best = null;
            int bestLength = Int32.MaxValue;
            foreach (Field field in vars.SpecialFields)
            {
                if (defense && !vars.DefenseFields.Contains(field))
                {
                    continue;
                }
                List<Field> path = FindNewPath(field, vars.StartField);
                if (path == null)
                {
                    continue;
                }
                int length = path.Count;
                if (!defense)
                {
                    List<Field> rest = FindNewPath(vars.CurrentBase.BaseField, field);
                    if (rest == null)
                    {
                        continue;
                    }
                    length += rest.Count;
                }
                if (length < bestLength)
                {
                    bestLength = length;
                    best = new SpecialField(field, path);
                }
            }
            return best;
        }

        public static bool IsFieldMountainOrHole(this Field field)
        {
            return field.GetFieldType() == FieldType.MOUNTAIN || field.GetFieldType() == FieldType.HOLE;
        }

        public static bool IsFieldBase(this Field field)
        {
            return field.GetFieldType() == FieldType.BASE;
        }

        public static List<Field> InvertPath(List<Field> path)
        {
            List<Field> inverted = path == null ? new List<Field>() : new List<Field>(path);
            inverted.Reverse();
            return inverted;
        }

        /// <summary>
        /// Draws the inverted path from one field before the farthest unit of the player on it, so
        /// the units out there walk back to the start field, where the live path picks them up.
        /// Without such a unit nothing is drawn and the path is empty.
        /// </summary>
        public static List<Field> CreateInvertedPath(List<Field> invertedPath, int player)
        {
            int farthest = invertedPath.FindIndex(field => field && field.UnitsOnField.Exists(unit => unit && unit.Player == player));
            if (farthest < 0)
            {
                return new List<Field>();
            }
            int first = Math.Max(farthest - 1, 0);
            return CreatePath(invertedPath.GetRange(first, invertedPath.Count - first), player);
        }
    }
}
