using System.Collections.Generic;
using Brimerel.GenerationScripts;
using UnityEngine;

namespace Brimerel.AiScripts
{
    /// <summary>
    /// Two fields are equal when both grid coordinates match.
    /// </summary>
    public class FieldComparer : IEqualityComparer<Field>
    {
        public bool Equals(Field x, Field y)
        {
            if (x == null && y == null)
                return true;

            if (x == null || y == null)
                return false;

            if (x.n == y.n & x.m == y.m)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The hash is taken from the coordinates, as Equals is, so two objects at the same
        /// coordinates hash alike.
        /// </summary>
        public int GetHashCode(Field obj)
        {
            return obj.n * 397 ^ obj.m;
        }
    }
}
