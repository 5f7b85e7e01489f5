/*
 * Ranks how one element compares to another, from Weaker (zero) through to Superior (three).
 */
using UnityEngine;

namespace Brimerel.Enumerations
{
    public enum ElementCompare { Weaker, Same, Stronger, Superior }
}
